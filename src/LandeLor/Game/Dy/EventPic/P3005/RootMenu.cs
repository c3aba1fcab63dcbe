/*
 * Runs the startup and transitions of one event picture menu with a shorter network chain than the
 * base: only event and stage data are fetched. As a result, m_net_activeEvInfo stays null and no
 * item or character lists are requested. ExecuteStart records the event's fixed quest position in
 * the sortie data, runs that chain alongside the settings load, and skips the base start on
 * failure. The entry transition rebuilds the view and starts its music without any active-event
 * text. The exit transition fades the screen only when heading to the active-event transition. The
 * event item button keeps the base no-op.
 */
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventPic.P3005
{
	public class RootMenu : global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu
	{
		/// <summary>
		/// None until the network chain's callback runs. The transitions read it to skip work after
		/// a failed start.
		/// </summary>
		private global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult m_net_resut_on_execute_start;

		private RootMenuView m_myView;

		private RootMenuView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = (m_menuView as RootMenuView);
				}
				return m_myView;
			}
		}

		protected override System.Collections.IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = global::LanbeTix.SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;
			sortieData.playAreaID.questType = 5;
			sortieData.playAreaID.eventID = eventID;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.stageIndex = 1;
			m_net_resut_on_execute_start = global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None;
			// The chain is not awaited here; it runs alongside the settings load, and the loop
			// below waits for its result.
			StartCoroutine(co_networking_on_execute_start(sortieData.playAreaID.stageID, delegate(global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult e)
			{
				m_net_resut_on_execute_start = e;
			}));
			yield return StartCoroutine(co_loadinfo_on_execute_start());
			while (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None)
			{
				yield return null;
			}
			if (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail)
			{
				yield break;
			}
			// Reached only when the network chain reported Success.
			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			if (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail)
			{
				yield break;
			}
			myView.Rebuild();
			// The background music starts only after the rebuilt view finishes refreshing.
			while (myView.isRefreshing_)
			{
				yield return null;
			}
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_RootMenu");
			if (bgmSetting != null)
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			// The base exit transition runs only after a successful start. The fade check below
			// runs in every case.
			if (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Success)
			{
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
			UIAssetManager.Type nxtTrans = nextTransition;
			// PREV is resolved to the current transition before the comparison.
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			// A fade-out happens only when the next menu is the active-event transition, and the
			// coroutine waits until it finishes.
			if (m_activeEventTransition == nxtTrans)
			{
				GameManager.FadeOut(0.4f);
				while (GameManager.IsFading())
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Replaces the base chain with two requests, event then stage, and stops at the first
		/// failure. m_net_activeEvInfo is cleared and never set here, so code needing active-event
		/// info cannot rely on it in this menu.
		/// </summary>
		protected override System.Collections.IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult> _callback)
		{
			m_net_activeEvInfo = null;
			NetEventGetEvent netEvent = new NetEventGetEvent(NetEventGetEvent.SceneType.None);
			yield return StartCoroutine(Co_RequestNet(netEvent));
			if (!isLatestRequestNetSuccess)
			{
				_callback(global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail);
				yield break;
			}
			NetBattleGetStage netGetStage = new NetBattleGetStage(_battleStage, false);
			yield return StartCoroutine(Co_RequestNet(netGetStage));
			if (!isLatestRequestNetSuccess)
			{
				_callback(global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail);
				yield break;
			}
			NetBattleGetStage.StageData stgData = null;
			if (netGetStage.retStageList != null && netGetStage.retStageList.Count > 0)
			{
				stgData = netGetStage.retStageList[0];
				m_areaDataList.Clear();
				m_areaDataList.AddRange(stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList);
			}
			// Success is reported even when no stage came back; the area list then keeps its
			// earlier contents.
			_callback(global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Success);
		}
	}
}
