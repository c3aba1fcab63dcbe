/*
 * Opening sequence menu that plays one short talk event per OpeningID value, in order, and then
 * moves on to the title's menu. Each event is loaded, started with the movie UI's skip button
 * forwarding skips, and cleared before the next one loads. For events after the first, AppStart
 * phases are advanced while the event runs: up to Start3 before the movie UI enters, and up to
 * Start4 after. For the first event, the sequence instead waits after the event for any running
 * phase to finish.
 */
using UnityEngine;
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Scene;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class Opening : MenuBase
	{
		private enum OpeningID
		{
			_01,
			_02,
		}

		/// <summary>
		/// Seconds between starting an event and calling the movie UI's Entry.
		/// </summary>
		private const float SKIP_WAIT_SECOND = 2f;

		private bool m_isSkip;

		private CmnMovie m_movieUI;

		protected override IEnumerator ExecuteStart()
		{
			// 動画UIを探しておく
			foreach(TransitionRoot child in childMenus){
				if(child.transitionName == UIAssetManager.Type.CmnMovie ){
					m_movieUI = child.GetComponent<CmnMovie>();
					m_movieUI.IsManualMove = true;
					break;
				}
			}

			yield break;
		}
		
		protected override IEnumerator ExecuteEntryTransition()
		{
			// The opening runs in its own coroutine, so the entry transition does not wait for it.
			StartCoroutine(Co_ExecuteOpening());

			return base.ExecuteStart();
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}

		private IEnumerator Co_ExecuteOpening()
		{
			if (m_movieUI != null)
			{
				m_movieUI.onClickSkip = () => { m_isSkip = true; };
			}

			// One event per OpeningID member; the index i selects the event data in Co_SetupEvent.
			int openingEventCount = LanbeTix.Utility.EnumCount<OpeningID>();
			for (int i = 0; i < openingEventCount; i += 1)
			{
				bool isFirstEvent = (i == 0);

				GameManager.FadeOut( 0f );
				yield return StartCoroutine(Co_SetupEvent(i));

				// なぜか2個目の最初にフレームが飛ぶので、待つ
				Coroutine coExecEvent = StartCoroutine(Co_ExecEvent());
				// Co_ExecEvent runs alongside the steps below. Each frame with no phase executing,
				// AppStart advances one phase unless it is already at Start3; the loop also ends
				// once AppStart finishes.
				if (!isFirstEvent)
				{
					while (!AppStart.IsFinished())
					{
						if (!AppStart.IsExecutingPhase())
						{
							if (AppStart.GetCurrentPhase() == AppStart.Phase.Start3) break;
							AppStart.MoveNextPhase();
						}
						yield return null;
					}
				}
				yield return new WaitForSeconds(SKIP_WAIT_SECOND);

				StartCoroutine(m_movieUI.Entry());

				if (!isFirstEvent)
				{
					while(!AppStart.IsFinished())
					{
						if (!AppStart.IsExecutingPhase())
						{
							if (AppStart.GetCurrentPhase() == AppStart.Phase.Start4) break;
							AppStart.MoveNextPhase();
						}
						yield return null;
					}
				}
				// Waits for the event itself to end before the movie UI exits and the event is
				// cleared.
				yield return coExecEvent;

				if (isFirstEvent)
				{
					while(AppStart.IsExecutingPhase())
					{
						yield return null;
					}
				}

				StartCoroutine(m_movieUI.Exit());

				yield return StartCoroutine(Co_ClearEvent());
			}

			if (m_movieUI != null)
			{
				m_movieUI.ResetSetting();
			}
			StartCoroutine(Title.CoroutineGotoMenu());
		}

		private IEnumerator Co_SetupEvent(int _eventIndex)
		{
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.Opening, new System.Collections.Generic.List<int>(), _eventIndex);
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
		}

		private IEnumerator Co_ClearEvent()
		{
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}
		}

		private IEnumerator Co_ExecEvent()
		{
			// Reset so a skip pressed before this event started is not applied to it; each press
			// triggers one skip and is then cleared.
			m_isSkip = false;
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.StartShortEvent();
			while (talkMgr.IsInShortEvent)
			{
				if (m_isSkip)
				{
					talkMgr.SkipShortEvent();
					m_isSkip = false;
				}
				yield return null;
			}
		}

	}
}
