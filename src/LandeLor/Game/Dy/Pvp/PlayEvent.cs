/*
 * Plays a PvP special short event and then returns to the PvP root menu. The entry transition
 * starts Co_Execute without waiting for it. Co_Execute fades out, hides the menu background, loads
 * the event, fades in, runs the event, fades out, restores the background, finishes the event,
 * reports the playback to the server, and moves to the root menu.
 */
using System;
using System.Collections;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Core;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// pvpプレイイベント.
	/// </summary>
	public class PlayEvent : BaseMenu
	{
		/// <summary>isSkip</summary>
		private bool m_isSkip		= false;

		///<summary>
		///開始.
		///</summary>
		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

			// The skip flag is reset on each start.
			m_isSkip	= false;
		}

		///<summary>
		///開始時전환.
		///</summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Not awaited, so the entry transition ends at once while the event runs on its own
			// coroutine.
			StartCoroutine(Co_Execute());
			yield break;
		}

		///<summary>
		///実行.
		///</summary>
		private IEnumerator Co_Execute()
		{
			// Argument 0 is the PvP event id and argument 1 the event id; a missing argument gives
			// -1.
			int pvpEventID	= TransitionArgs != null ? ((0<TransitionArgs.Length)? (int)TransitionArgs[0] : -1) : -1;
			int eventID		= TransitionArgs != null ? ((1<TransitionArgs.Length)? (int)TransitionArgs[1] : -1) : -1;
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}

			Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
			
			bool backTips	= Singleton<LandeLor.Game.Common.IndicatorController>.Instance.IsShow();
			Singleton<LandeLor.Game.Common.IndicatorController>.Instance.HideTips();
			
			// Saves the background's visibility so it can be restored after the event.
			bool back2DBG	= DyScene.Instance.MenuBG.isShow;
			DyScene.Instance.MenuBG.isShow	= false;

			Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();
			
			DyTalkManager talkMgr	= DyScene.Instance.TalkManager;
			
			talkMgr.LoadShortEvent_SpecialEvent(eventID);
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}

			Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();

			GameManager.FadeIn(0.0f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			
			talkMgr.StartShortEvent();
			while (talkMgr.IsInShortEvent)
			{
				yield return null;
			}

			GameManager.FadeOut(0.0f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			
			DyScene.Instance.MenuBG.isShow	= back2DBG;
			
			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}
			
			// Sent after the event finishes and before the move to the root menu; whatever the
			// result, the move still happens.
			NetPvpResultPlayback net	= new NetPvpResultPlayback(pvpEventID, eventID);
			yield return StartCoroutine(Co_RequestNet(net));
			
			Singleton<LandeLor.Game.Common.IndicatorController>.Instance.ShowTips();
			
			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PvpRootMenu, true, null);
		}
	}
}
