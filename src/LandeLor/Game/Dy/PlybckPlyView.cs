/*
 * Drives cutscene playback through the scene's DyTalkManager. Prepare, Begin, End and Finish each
 * run one step as a coroutine in a single m_work slot, and each stops whatever step is still
 * running. isExecuting stays true while a step runs, so callers poll it. The overlay's finish
 * button sets m_isSkip, and Co_Begin turns that into a skip of the short event.
 */
using System.Collections;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class PlybckPlyView : UIObject
	{
		private PlybckPlayUI m_playUI;

		//--------------------------------------------------------------------
		#region アクセサ

		public System.Action onCallbackFinishPlay { get; set; }
		#endregion

		#region Initialize
		/// <summary>
		/// Loads the overlay prefab, parents it here and wires its finish click. Begin and End
		/// assume m_playUI was set by this step.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();

			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PlybckPlayUI, delegate(UnityEngine.GameObject loadObj)
			{
				m_playUI = loadObj.GetComponent<PlybckPlayUI>();
			}, true));
			m_playUI.SetParent(transform);
			m_playUI.onClickFinish = OnClick_Finish;
			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			if (m_playUI != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.PlybckPlayUI, m_playUI.gameObject);
				m_playUI = null;
			}
			this.SubRefreshCount();

			yield break;
		}
		#endregion
		#region アクセサ

		public bool isExecuting
		{
			get
			{
				return m_isExecuting;
			}
		}
		#endregion

		#region 演出
		/// <summary>
		/// Stops the running step before replacing it, so only one step uses m_work and
		/// m_isExecuting at a time.
		/// </summary>
		public void Prepare(int _eventID)
		{
			if (m_work != null)
			{
				StopCoroutine(m_work);
			}

			m_work = Co_Prepare(_eventID);
			StartCoroutine(m_work);
		}

		/// <summary>
		/// 動作前準備(シナリオセットアップ)
		/// </summary>
		/// <returns>The co prepare.</returns>
		public IEnumerator Co_Prepare(int _eventID)
		{
			m_isExecuting = true;

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;

			// PV演出以外はOpeningとしてロードする
			if (_eventID / 1000000 == 65) // たまにくる余分な引数を切る (65000000 はサンドボックス再生用
			{
				talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.Opening, new System.Collections.Generic.List<int>(), _eventID / 100 % 100, 0);
			}
			else
			{
				talkMgr.LoadShortEvent_SpecialEvent(_eventID);
			}
			
			// 読み込み待ち
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}

			m_isExecuting = false;
			m_work = null;
		}
		#endregion

		#region 後処理

		public void Finish()
		{
			if (m_work != null)
			{
				StopCoroutine(m_work);
			}

			m_work = Co_Finish();
			StartCoroutine(m_work);
		}

		protected virtual IEnumerator Co_Finish()
		{
			m_isExecuting = true;

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			// Polls IsInFinishShortEvent until the talk manager reports the end is done.
			talkMgr.FinishShortEvent();

			// 終了待ち
			while (talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}

			m_isExecuting = false;
			m_work = null;
		}
		#endregion

		#region 動作開始
		public void Begin()
		{
			if (m_work != null)
			{
				StopCoroutine(m_work);
			}

			m_work = Co_Begin();
			StartCoroutine(m_work);
		}

		private IEnumerator Co_Begin()
		{
			// m_isSkip is cleared first, so a click from an earlier run cannot skip the new one.
			m_isExecuting = true;

			// スキップ情報を更新
			m_isSkip = false;

			// 入る前に遷移演出を行う
			m_playUI.AppearMain();


			DyTalkManager talkMgr = DyScene.Instance.TalkManager;

			// スキップはボタン操作に応じて行うので
			// AUTO設定に設定せずにすぐに再生を開始する
			talkMgr.StartShortEvent();

			// 待機完了待ち
			while (!m_isSkip && talkMgr.IsInShortEvent)
			{
				yield return null;
			}

			while (talkMgr.IsInShortEvent)
			{
				if (m_isSkip)
				{
					talkMgr.SkipShortEvent();
					m_isSkip = false;
				}
				yield return null;
			}

			// Called after the event ends, whether it ran out or was skipped.
			if (onCallbackFinishPlay != null)
			{
				onCallbackFinishPlay();
			}

			m_isExecuting = false;
			m_work = null;
		}
		#endregion

		#region 停止(次の演出がないので終わりに行えない)

		public void End()
		{
			if (m_work != null)
			{
				StopCoroutine(m_work);
			}

			m_work = Co_End();
			StartCoroutine(m_work);
		}

		private IEnumerator Co_End()
		{
			m_isExecuting = true;

			// Waits only for the overlay's leave animation; the talk manager is left to Finish.
			m_playUI.LeaveMain();
			while (m_playUI.isPlayTransition)
			{
				yield return null;
			}

			m_isExecuting = false;
			m_work = null;
		}
		#endregion

		#region 操作
		public void OnClick_Finish()
		{
			m_isSkip = true;
		}
		#endregion

		#region 内部データ
		private bool m_isSkip = false;
		private System.Collections.IEnumerator m_work = null;

		private bool m_isExecuting = false;
		#endregion
	}
}
