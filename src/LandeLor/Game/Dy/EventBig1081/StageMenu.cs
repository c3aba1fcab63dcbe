/*
 * Builds the area list for an event stage menu from two stage requests and turns an area tap into
 * sortie data and a move to the formation menu. ExecuteStart starts the request coroutine, waits
 * for base info loading and for the request result, reads two lock strings, then runs the base
 * start. The entry and exit transitions skip most of their work when the requests failed. The
 * first request adds only uncleared Normal areas tagged 1083, and its failure is tolerated. The
 * second adds every Normal area tagged 1081, and its failure reports Fail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Menu;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1081 {
	public class StageMenu : LandeLor.Game.Dy.EventPic.Base.BaseRootMenu {
		/// <summary>
		/// Pairs an area with the event ID and stage index that OnClick_Area copies into the sortie
		/// data.
		/// </summary>
		public class extAreaData {
			public int EventId { get; set; }	// 開催中のイベントID
			public int Stage { get; set; }		// 対象エリアのステージ番号
			public LandeLor.Net.NetBattleGetStage.AreaData AreaData { get; set; }
		}
		/// <summary>
		/// Areas from the first request come first, then those from the second; OnClick_Area
		/// indexes this list directly.
		/// </summary>
		private List<extAreaData> m_extAreaList = new List<extAreaData>();
		public List<extAreaData> extAreaList { get { return m_extAreaList; } }

		/// <summary>
		/// None until the request coroutine calls back, then Success or Fail; ExecuteStart polls
		/// while it is None.
		/// </summary>
		private LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult m_net_resut_on_execute_start;

		public StageMenu() {

		}

		private StageMenuView m_myView;
		private StageMenuView myView {
			get {
				if(null == m_myView) { m_myView = m_menuView as StageMenuView; }
				return m_myView;
			}
		}

		protected override IEnumerator ExecuteStart() {

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;

			setMessageBank("big_event_1081", MessageLoader.eSheet.big_event_1081);

			// 通信チェック
			m_net_resut_on_execute_start = LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None;
			// The callback runs only at the end of the coroutine, so None here means the requests
			// are still running.
			StartCoroutine(
				co_networking_on_execute_start(null,
					(e) => { m_net_resut_on_execute_start = e; })
			);


			// 通信待ち
			yield return StartCoroutine(co_loadinfo_on_execute_start());
			// Base info loading is awaited first, then the loop polls until the stage requests
			// have reported.
			while(m_net_resut_on_execute_start == eNetResult.None) { yield return null; }

			// 失敗した場合は、そのまま何もせず終了
			if(m_net_resut_on_execute_start == eNetResult.Fail) {
				// On Fail the base start is never run, and the entry transition also returns at
				// once.
				yield break;
			}

			// 言語
			myView.strLockEP = string.Empty;
			myView.strLockPreArea = string.Empty;
			if(Singleton<MessageManager>.Instance.IsExistBank("big_event_1081")) {
				myView.strLockEP = Singleton<MessageManager>.Instance.GetMessage("big_event_1081", "format_ep_unlock");
				myView.strLockPreArea = Singleton<MessageManager>.Instance.GetMessage("big_event_1081", "warning_locked_prearea");
			}

			// メニュー初期化等
			yield return StartCoroutine(base.ExecuteStart());

		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition() {
			// 通信失敗した場合は、即終了
			if(m_net_resut_on_execute_start == eNetResult.Fail) {
				yield break;
			}

			// BGM and the base entry start only after the rebuilt view has finished refreshing.
			myView.Rebuild();
			while(myView.isRefreshing_) { yield return null; }

			// BGM再生
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_StageMenu");
			if(bgmSetting != null) {
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}


			// メニューSetup/Startup
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}


		/// <summary>
		/// The base exit runs only on Success. The fade check after it runs on every result. When
		/// the resolved destination equals m_activeEventTransition, it fades out and waits until
		/// fading ends.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition() {
			if(m_net_resut_on_execute_start == eNetResult.Success) {
				yield return StartCoroutine(base.ExecuteExitTransition());
			}

			// 外見が変化しない遷移先なら、暗転入れて騙し討ち
			UIAssetManager.Type nxtTrans = nextTransition;
			if(nxtTrans == UIAssetManager.Type.PREV) {
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			if(m_activeEventTransition == nxtTrans) {
				GameManager.FadeOut(0.4f);
				while(GameManager.IsFading()) { yield return null; }
			}
		}

		protected override IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<eNetResult> _callback) {
			// Cleared first, so a repeated run does not append areas twice.
			m_extAreaList.Clear();
			m_net_activeEvInfo = null;

			// エリア情報
			LandeLor.Net.NetBattleGetStage netGetStageArea = new LandeLor.Net.NetBattleGetStage("B_01_000_0_1083", false);
			yield return StartCoroutine(Co_RequestNet(netGetStageArea));
			// A failed first request does not report Fail; the list simply has no areas from it,
			// and the second request still runs.
			if(isLatestRequestNetSuccess) {
				LandeLor.Net.NetBattleGetStage.StageData stgData = null;
				if(netGetStageArea.retStageList != null && netGetStageArea.retStageList.Count > 0) {
					// あったらあったで入れておく
					for(int iStg = 0; iStg < netGetStageArea.retStageList.Count; ++iStg) {
						stgData = netGetStageArea.retStageList[iStg];
						DyConst.DifficultyType difficulty = DyConst.DifficultyType.Normal;
						List<LandeLor.Net.NetBattleGetStage.AreaData> lstArea = stgData.diffStageDic[difficulty].areaList;
						for(int i = 0; i < lstArea.Count; ++i) {
							// Only uncleared areas are added; for example, a stage with three
							// areas, one of them cleared, adds two entries.
							if(!lstArea[i].isCleared) {
								extAreaData exAD = new extAreaData();
								exAD.EventId = 1083;
								exAD.Stage = stgData.index;
								exAD.AreaData = lstArea[i];
								m_extAreaList.Add(exAD);
							}
						}
					}
				}
			}
			{
				LandeLor.Net.NetBattleGetStage netGetStage = new LandeLor.Net.NetBattleGetStage("B_01_001_N_1081", false);
				yield return StartCoroutine(Co_RequestNet(netGetStage));
				// Only this second request's failure reports Fail to the caller.
				if(!isLatestRequestNetSuccess) {
					_callback(eNetResult.Fail);
					yield break;
				}

				{
					LandeLor.Net.NetBattleGetStage.StageData stgData = null;
					if(netGetStage.retStageList != null && netGetStage.retStageList.Count > 0) {
						// あったらあったで入れておく
						for(int iStg = 0; iStg < netGetStage.retStageList.Count; ++iStg) {
							stgData = netGetStage.retStageList[iStg];
							DyConst.DifficultyType difficulty = DyConst.DifficultyType.Normal;
							List<LandeLor.Net.NetBattleGetStage.AreaData> lstArea = stgData.diffStageDic[difficulty].areaList;
							// Unlike the first request, every Normal area is added, cleared or
							// not.
							for(int i = 0; i < lstArea.Count; ++i) {
								extAreaData exAD = new extAreaData();
								exAD.EventId = 1081;
								exAD.Stage = stgData.index;
								exAD.AreaData = lstArea[i];
								m_extAreaList.Add(exAD);
							}
						}
					}
				}
			}

			_callback(eNetResult.Success);
		}

		/// <summary>
		/// _areaIndex must be a valid index into extAreaList. The chosen area's identity and
		/// records go into the shared sortie data, this menu is set as the return target, and the
		/// scene moves to Formation.
		/// </summary>
		public override void OnClick_Area(int _areaIndex) {
			extAreaData exAD = extAreaList[_areaIndex];
			LandeLor.Net.NetBattleGetStage.AreaData area = exAD.AreaData;

			SortieData sortieData = SingletonBehaviour<Database>.Instance.school.sortieData;
			sortieData.playAreaID.questType = 8;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.eventID = exAD.EventId;
			sortieData.playAreaID.areaIndex = area.index;
			sortieData.playAreaID.stageIndex = exAD.Stage;
			sortieData.playAreaID.difficulty = (int)area.difficulty;

			sortieData.areaHighScore = area.highScore;
			sortieData.areaBestTime = area.bestTime;
			sortieData.areaBestRank = (int)area.rank;
			sortieData.beginEventID = area.beginCutSceneID;
			sortieData.endEventID = area.endCutSceneID;

			SingletonBehaviour<Database>.Instance.school.SetReturnMenuFromShooter(this.transitionName);

			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true);
		}

		protected override IEnumerator Co_CatchNetExceptionError(LandeLor.Net.NetConst.ReturnCode _returnCode, LandeLor.Net.NetBase _net) {
			// Only a stage request that fails with BATTLE_OUT_PERIOD for the first stage ID is
			// ended quietly; any other error goes to the base handler.
			LandeLor.Net.NetBattleGetStage netBattleGetStage = _net as LandeLor.Net.NetBattleGetStage;
			if(netBattleGetStage != null) {
				if(_returnCode == LandeLor.Net.NetConst.ReturnCode.BATTLE_OUT_PERIOD &&
					netBattleGetStage.reqStageID.CompareTo("B_01_000_0_1083") == 0) {
					// ちょこれーしょんバレットのステージIDを取得していた場合
					// ここに入った場合は、情報なしなので、取得成功した体で終了する
					yield break;
				}
			}
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
		}
	}
}
