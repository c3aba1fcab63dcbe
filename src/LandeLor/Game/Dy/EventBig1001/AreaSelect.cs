/*
 * Runs the area-selection menu of this event. On start it makes sure the event's message bank is
 * loaded, then fetches the event areas and then the ranking. The entry transition either shows an
 * expiry popup and returns home when no areas exist, or fills AreaSelectView and plays it in
 * alongside the common menu. AreaSelectView forwards a chosen index to NotifySelected, which opens
 * the event detail screen for index 0 or prepares the sortie data and moves to formation for other
 * indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class AreaSelect : QuestMenuBase
	{
		private bool m_b_next_adventuremap;

		private bool m_b_success_get_netifno;

		private NetEventGetRanking m_net_get_eventrank;

		private NetEventGetEventArea m_net_get_eventarea;

		private AreaSelectView areaSelectView
		{
			get
			{
				return (AreaSelectView)(object)base.m_menuView;
			}
		}

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
		}

		protected override IEnumerator ExecutePreTransition()
		{
			yield break;
		}

		protected override IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			m_b_next_adventuremap = false;
			if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1001"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1001);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}
			// The flag turns true only when both requests succeed; the ranking is not requested if
			// the area request fails.
			m_b_success_get_netifno = false;
			int eventId = sdb.sortieData.playAreaID.eventID;
			m_net_get_eventarea = new NetEventGetEventArea(eventId);
			yield return StartCoroutine(Co_RequestNet(m_net_get_eventarea));
			if (isLatestRequestNetSuccess)
			{
				m_net_get_eventrank = new NetEventGetRanking(eventId, string.Empty);
				yield return StartCoroutine(Co_RequestNet(m_net_get_eventrank));
				if (isLatestRequestNetSuccess)
				{
					m_b_success_get_netifno = true;
				}
			}
			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Nothing is shown when the data fetch failed.
			if (!m_b_success_get_netifno)
			{
				yield break;
			}
			int areaNum = m_net_get_eventarea.retAreaList.Count;
			// An empty area list is treated as an expired event: the popup blocks until it is
			// closed, then the menu goes home.
			if (areaNum == 0)
			{
				PopupWindow sysPop = GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
				string strMessage = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
				sysPop.SetupText(string.Empty, strMessage);
				sysPop.Open();
				while (sysPop.visible)
				{
					yield return null;
				}
				DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true, null);
			}
			else
			{
				bool bCommonAppeared = false;
				CommonMenu2 comMenu2 = DyScene.Instance.CommonMenu4Menu;
				comMenu2.onClickBack = OnClick_Back;
				comMenu2.isEnableBackButton = true;
				comMenu2.slideMgr.Appear(delegate
				{
					bCommonAppeared = true;
				});
				// Ranking data is used here, so this branch relies on both requests having
				// succeeded.
				areaSelectView.SetEventArea(m_net_get_eventarea.retAreaList, m_net_get_eventrank.retTotalPoint, m_net_get_eventrank.retRank);
				GameManager.FadeIn(0.4f);
				areaSelectView.AppearMain();
				// Waiting ends as soon as either the view's transition finishes or the common menu
				// reports that it has appeared.
				while (areaSelectView.isPlayTransition && !bCommonAppeared)
				{
					yield return null;
				}
			}
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			// Removes the back handler set on entry before the common menu slides out.
			comMenu.onClickBack = null;
			comMenu.isEnableBackButton = true;
			comMenu.slideMgr.Leave(null);
			areaSelectView.LeaveMain();
			while (areaSelectView.isPlayTransition)
			{
				yield return null;
			}
		}

		protected override IEnumerator ExecuteEnd()
		{
			yield return StartCoroutine(base.ExecuteEnd());
			// Waits for any screen fade to finish after the base end step.
			while (GameManager.IsFading())
			{
				yield return null;
			}
		}

		protected override IEnumerator ExecutePostTransition()
		{
			yield break;
		}

		public void NotifySelected(int _areaIndex)
		{
			SchoolDatabase schoolDB = SingletonBehaviour<Database>.Instance.school;
			SortieData sortie = schoolDB.sortieData;
			// Index 0 opens the event detail screen with the first area's start and end dates,
			// provided area data was fetched; an empty list makes it do nothing.
			if (_areaIndex == 0 && m_net_get_eventarea != null)
			{
				if (m_net_get_eventarea.retAreaList != null && m_net_get_eventarea.retAreaList.Count > 0)
				{
					long startDate = m_net_get_eventarea.retAreaList[0].startDate;
					long endDate = m_net_get_eventarea.retAreaList[0].endDate;
					DyScene.Instance.MenuTransition(UIAssetManager.Type.EventBigDetail, true, sortie.playAreaID.eventID, startDate, endDate);
				}
				return;
			}
			// Any other index is stored for the following screens. The transition after formation
			// is set to the adventure map, the supporter step is skipped, and the world, stage and
			// area ids are all set to 1.
			sortie.eventAreaIndex = _areaIndex;
			sortie.exceptTransition = UIAssetManager.Type.EvBig1001AdventureMap;
			sortie.exceptSkipSupporter = true;
			sortie.playAreaID.worldIndex = 1;
			sortie.playAreaID.stageIndex = 1;
			sortie.playAreaID.areaIndex = 1;
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, false, null);
			m_b_next_adventuremap = true;
		}
	}
}
