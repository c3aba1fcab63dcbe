/*
 * Runs the stage-selection submenu. Start fetches the stage list for one fixed stage ID and keeps
 * each stage's Normal difficulty data. It then loads messages, the unlock date format and sound
 * settings. Entry rebuilds the view from the current time and that list, plays the BGM and runs
 * the base entry, while exit runs the base exit only when the most recent request succeeded.
 * Choosing an area copies that stage's first area record into the shared sortie data, sets the
 * return menu and opens the formation screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1041 {
	public class SubStg : BaseMenu {
		private enum eNetResult {
			None = 0,
			Working,
			Success,
			Fail,
		}
		private OpenEventSoundSetting m_sound_settings;
		private eNetResult m_e_netresult_on_menu_start;
		/// <summary>
		/// Holds one Normal entry per stage in server list order, and OnClick_AreaSelect indexes it
		/// directly. It stays null until the stage request succeeds.
		/// </summary>
		private List<Net.NetBattleGetStage.StageDifficultyData> m_stages;
		public System.Collections.Generic.List<Net.NetBattleGetStage.StageDifficultyData> ListStageData{
			get{ return m_stages;}
		}

		private SubStgView myView {
			get {
				if (m_myView == null) {
					m_myView = m_menuView as SubStgView;
				}
				return m_myView;
			}
		}
		private SubStgView m_myView;

		public SubStg() {
		}

		protected override IEnumerator ExecuteSetup() {
			yield return StartCoroutine(base.ExecuteSetup());

			// イベントハンドラ
			myView.onClickAreaSelect = new System.Action<int>(this.OnClick_AreaSelect);
		}
		protected override IEnumerator ExecuteStart() {
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			string strStageId = "B_01_000_0_1042";

			// ステージ情報
			m_stages = null;
			Net.NetBattleGetStage netBtlGetStage = new Net.NetBattleGetStage(strStageId,true);
			yield return StartCoroutine(Co_RequestNet(netBtlGetStage));
			// On failure m_stages stays null and start ends before base start, messages or sound
			// settings run. Entry and exit then skip their work through the same success flag.
			if (!isLatestRequestNetSuccess) {
				yield break;
			}
			m_stages = new List<Net.NetBattleGetStage.StageDifficultyData>();
			for (int i = 0; i < netBtlGetStage.retStageList.Count; ++i) {
				Net.NetBattleGetStage.StageData stgDat = netBtlGetStage.retStageList[i];
				// ビジュアル上、通常のみで表示させる
				m_stages.Add(stgDat.diffStageDic[DyConst.DifficultyType.Normal]);
			}

			yield return StartCoroutine(base.ExecuteStart());

			JoinOpenEventData joinEvData = sdb.joinOpenEventData;
			// メッセージ
			if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1041")) {
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1041);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
					yield return null;
				}
			}
			myView.strFormatUnlock = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "format_date_unlock");
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(
				joinEvData.EventID,
				s => { assets = s; }
			);
			while (assets == null) {
				yield return null;
			}
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
		}
		protected override IEnumerator ExecuteEntryTransition() {
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// The view is built only when the most recent request succeeded.
			if (!isLatestRequestNetSuccess) {
				yield break;
			}
			long nowTm = TimeUtility.GetCurrentTime();
			myView.Rebuild(nowTm, m_stages);
			while (myView.isRefreshing_) { yield return null; }

			// The BGM is skipped when the sound settings were not loaded.
			if (null != m_sound_settings) {
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_SubStg");
				if (bgmSetting != null) {
					DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
				}
			}
			
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		protected override IEnumerator ExecuteExitTransition() {
			if (isLatestRequestNetSuccess) {
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
		}

		public void OnClick_AreaSelect(int _areaIndex) {
			// Uses the chosen stage's first area and forces Normal difficulty before copying its
			// record into the sortie.
			Net.NetBattleGetStage.AreaData areaData = m_stages[_areaIndex].areaList[0];
			areaData.difficulty = DyConst.DifficultyType.Normal;
			SortieData sortie = SingletonBehaviour<Database>.Instance.school.sortieData;
			sortie.playAreaID.questType = 8;
			sortie.playAreaID.eventID = 1042;
			sortie.playAreaID.worldIndex = 1;
			// The stage index is one-based, so area index 0 becomes stage 1. The area index stays
			// 1 because only Normal is shown.
			sortie.playAreaID.stageIndex = _areaIndex+1;
			// ノーマルだけ表示
			sortie.playAreaID.areaIndex = 1;
			sortie.playAreaID.difficulty = (int)areaData.difficulty;
			sortie.areaHighScore = areaData.highScore;
			sortie.areaBestTime = areaData.bestTime;
			sortie.areaBestRank = (int)areaData.rank;
			sortie.beginEventID = areaData.beginCutSceneID;
			sortie.endEventID = areaData.endCutSceneID;
			// After the shooter stage, play returns to this event's root menu.
			SingletonBehaviour<Database>.Instance.school.SetReturnMenuFromShooter(
			UIAssetManager.Type.EvBig1041RootMenu,
				null
			);
			
			DyScene.Instance.MenuTransition(
			UIAssetManager.Type.Formation,
				true,
				null);
		}

	}
}
