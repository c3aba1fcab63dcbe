/*
 * Menu listing the areas of the event's special stage. Start requests a fixed stage ID, waits for
 * the event's setting assets, takes the sound settings and hands the first stage's
 * Normal-difficulty areas to the view. Entry plays the configured BGM without waiting on a view
 * rebuild, and entry and exit skip the base steps when the latest request failed. An area click
 * fills the shared sortie data with a fixed event ID and moves to Formation with RootMenu as the
 * return menu, and a reward click opens the reward child menu for that area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1021 
{
	public class SpStg : QuestMenuBase
	{
		// ----------------------------------------------------
		// memeber fields.

		private OpenEventSoundSetting m_sound_setting = null;
		/// <summary>
		/// Filled in ExecuteStart; both click handlers index it by the view's zero-based area
		/// index.
		/// </summary>
		private List<NetBattleGetStage.AreaData> m_list_areadata = null;
		private SpStgView m_myView = null;

		// ----------------------------------------------------
		// public methods.

		public SpStg()
		{
		}

		// ----------------------------------------------------
		// accessor methods.

		private SpStgView myView{
			get{
				if( m_myView == null ) m_myView = m_menuView as SpStgView;
				return m_myView;
			}
		}
		// ----------------------------------------------------
		// override methods.

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			myView.onClickArea = OnClick_Area;
			myView.onClickReward = OnClick_Reward;
		}

		protected override IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = Database.Instance.school;
			string strStageId = "B_01_001_N_1022";
			m_list_areadata = new List<NetBattleGetStage.AreaData>();
			
			NetBattleGetStage netBtlGetStage = new NetBattleGetStage(strStageId, false);
			yield return StartCoroutine(Co_RequestNet(netBtlGetStage));

			// On failure the base start is skipped, and the entry and exit overrides then do
			// nothing too.
			if (isLatestRequestNetSuccess) {

				OpenEventSettingAssetManager.openEventSettingAssets assets = null;

				OpenEventSettingAssetManager.Instance.LoadStart(sdb.joinOpenEventData.EventID , (OpenEventSettingAssetManager.openEventSettingAssets s)=>{
					assets = s;
				});

				// Polls once per frame until the LoadStart callback has handed over the assets.
				while (assets == null) {
					yield return null;
				}

				m_sound_setting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

				// ステージ情報
				NetBattleGetStage.StageData stgData = netBtlGetStage.retStageList[0];
				// Only the first returned stage and its Normal difficulty are used.
				m_list_areadata.AddRange(stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList);

				// 画面セッティング
				myView.SetStageList(strStageId, m_list_areadata);

				yield return StartCoroutine(base.ExecuteStart());
			}
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			if( !isLatestRequestNetSuccess ) {
				yield break;
			}

			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// BGM.
			OpenEventSoundSetting.Data bgmSetting = this.m_sound_setting.GetSoundSetting("BGM_SpStg");
			if (bgmSetting != null) {
				DyScene.Instance.PlayBGM(bgmSetting.BgmID);
			}
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			if( isLatestRequestNetSuccess ) {
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
		}

		protected override IEnumerator ExecuteEnd()
		{
			yield return StartCoroutine(base.ExecuteEnd());
		}

		// ----------------------------------------------------
		// event methods.

		public void OnClick_Area(int _areaIndex) {

			NetBattleGetStage.AreaData areaData = this.m_list_areadata[_areaIndex];

			// ステージデータをセーブ
			SortieData sortieData = Database.Instance.school.sortieData;
			sortieData.playAreaID.questType  = 8;
			// The event ID is a fixed number here rather than the joined event's ID, and
			// playAreaID.difficulty is not written, so it keeps its previous value.
			sortieData.playAreaID.eventID    = 1022;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.stageIndex = 1;
			// Example: area index 2 is stored as areaIndex 3.
			sortieData.playAreaID.areaIndex  = _areaIndex+1;   // インデックス情報とはズレているので注意.
			sortieData.areaHighScore  = areaData.highScore;
			sortieData.areaBestTime   = areaData.bestTime;
			sortieData.areaBestRank   = (int)areaData.rank;
			sortieData.beginEventID   = areaData.beginCutSceneID;
			sortieData.endEventID     = areaData.endCutSceneID;

			// 挑戦準備へ.
			Database.Instance.school.SetReturnMenuFromShooter(
				UIAssetManager.Type.EvBig1021RootMenu,
				null
			);
			// The return menu is set first, so leaving the shooter comes back to RootMenu.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true);
		}

		public void OnClick_Reward(int _areaIndex) {

			NetBattleGetStage.AreaData areaData = null;
			// An index at or past the list's end, or a missing list, leaves no area and the click
			// is ignored.
			if (this.m_list_areadata != null && m_list_areadata.Count > _areaIndex) {
				areaData = this.m_list_areadata[_areaIndex];
			}
			if (areaData == null) {
				return;
			}

			object[] param = new object[] {
				areaData.rewardList,
				areaData.achieveRankList,
				areaData.achievePerfectList,
				areaData.achieveScoreList
			};

			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.AreaReward, param, true);
		}
	}
}
