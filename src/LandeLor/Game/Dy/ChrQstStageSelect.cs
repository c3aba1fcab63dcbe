/*
 * Menu step listing one character's quest areas and routing to party formation or the reward list.
 * ExecuteStart takes the character id from the transition arguments, writes a fixed play-area ID
 * into the shared sortie data and requests that stage; on success the Normal difficulty area list
 * goes to the view. A toggle switches the list between normal and reward buttons, and selecting an
 * unlocked area stores its records in the sortie data before moving to Formation. The reward
 * button opens the AreaReward menu over this one with the area's four reward lists.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game.Common;


// ReSharper disable once CheckNamespace
namespace LandeLor.Game.Dy
{
	public class ChrQstStageSelect : QuestMenuBase
	{
		public int	CharaId { get; private set; }
		public enum eBtnMode
		{
			Normal = 0,
			Reward ,
			Num
		}
		public eBtnMode BtnMode { get; private set; }
		
		private Net.NetBattleGetStage	m_net_battle_getStage;
		/// <summary>
		/// Button mode toggled by OnClickChangeButtonType; it is a field, so the mode chosen is
		/// kept for as long as this instance lives.
		/// </summary>
		private eBtnMode				m_e_btnMode;
		
		private ChrQstStageSelectView myView {
			get {	return (m_menuView as ChrQstStageSelectView);		}
		}
		
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
		}

		protected override IEnumerator ExecuteStart()
		{
			// Without arguments CharaId keeps its previous value, which is 0 on a fresh instance.
			if(TransitionArgs != null && TransitionArgs.Length > 0) {
				CharaId = (int)TransitionArgs[0];
			}
			

			// エリア情報を取得
			var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			sdb.sortieData.playAreaID.questType = 9;
			sdb.sortieData.playAreaID.eventID = DyConst.GetCharaQuestEventID(CharaId);
			sdb.sortieData.playAreaID.difficulty = 1;	// エリアひとつ目固定
			sdb.sortieData.playAreaID.worldIndex = 1;	// エリアひとつ目固定
			sdb.sortieData.playAreaID.stageIndex = 1;	// エリアひとつ目固定
			m_net_battle_getStage = null;
			var net = new Net.NetBattleGetStage();
			// The request id is read back from playAreaID after the fields above are set, so those
			// writes must come first.
			net.reqStageID = sdb.sortieData.playAreaID.stageID;
			yield return StartCoroutine(Co_RequestNet(net));
			if ( isLatestRequestNetSuccess ) {
				m_net_battle_getStage = net;
				// Only the first returned stage is used, and its area list is taken from the
				// Normal difficulty entry.
				NetBattleGetStage.StageData sd = m_net_battle_getStage.retStageList[0];
				List<NetBattleGetStage.AreaData> AreaList = sd.diffStageDic[DyConst.DifficultyType.Normal].areaList;
				myView.SetAreaList(AreaList);
			}

			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// リスト展開
			myView.ChangeBtnMode(m_e_btnMode);
			myView.Rebuild();

			// 共通メニュー表示
			var comMenu = DyScene.Instance.CommonMenu4Menu;
			if(comMenu != null && !comMenu.slideMgr.isShow) comMenu.slideMgr.Appear(null);

			// メニューを表示
			if(m_menuView != null) {
				m_menuView.AppearMain();
				while(m_menuView.isPlayTransition) yield return null;
			}

		}

		protected override IEnumerator ExecuteExitTransition()
		{
			bool bLeaveComMenu = false;
			var nxtTrans = nextTransition;
			if(nxtTrans == UIAssetManager.Type.PREV) {
				// A back transition is resolved to the actual destination so returning to
				// ChrQstSelect also keeps the common menu.
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			if( nxtTrans == UIAssetManager.Type.ChrQstSelect) {

			}else{
				// 上記以外は共通メニューを非表示へ
				bLeaveComMenu = true;
				DyScene.Instance.CommonMenu4Menu.slideMgr.Leave(null);
			}

			// メニュー終了
			if(IsVisible && m_menuView != null) {
				m_menuView.LeaveMain();
				while(m_menuView.isPlayTransition) yield return null;
			}

			// 共通メニュー非表示待ち
			if(bLeaveComMenu) {
				while(DyScene.Instance.CommonMenu4Menu.slideMgr.isShow) yield return null;
			}

		}

		protected override IEnumerator ExecuteEnd()
		{
			yield return StartCoroutine(base.ExecuteEnd());
		}

		public void OnClickStageSelectButton(NetBattleGetStage.AreaData _areaDat)
		{
			// Locked areas ignore the click and leave the sortie data unchanged.
			if( !_areaDat.isUnlocked ) return;

			// パーティー選択用にクエスト情報を記憶しておく

			var areaDat = _areaDat;
			var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			sdb.sortieData.playAreaID.stageIndex = 1;	// エリアひとつ目固定
			sdb.sortieData.playAreaID.areaIndex = areaDat.index;
			sdb.sortieData.playAreaID.difficulty = (int)areaDat.difficulty;
			sdb.sortieData.areaHighScore = areaDat.highScore;
			sdb.sortieData.areaBestTime = areaDat.bestTime;
			sdb.sortieData.areaBestRank = (int)areaDat.rank;
			sdb.sortieData.beginEventID = areaDat.beginCutSceneID;
			sdb.sortieData.endEventID = areaDat.endCutSceneID;

			// The battle background is reserved before the transition so it is ready when
			// Formation opens.
			DyScene.Instance.MenuBG.ReserveNextBG(MenuBG.BGType.BattleBG);
			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Formation, false, null);

		}
		public void OnClickChangeButtonType()
		{
			// Toggles between Normal and Reward; any other value is kept, and the view is updated
			// in every case.
			switch (m_e_btnMode) {
			case eBtnMode.Normal:
				m_e_btnMode = eBtnMode.Reward;
				break;
			case eBtnMode.Reward:
				m_e_btnMode = eBtnMode.Normal;
				break;
			default:
				break;
			}
			myView.ChangeBtnMode(m_e_btnMode);
		}
		public void OnClickReward( NetBattleGetStage.AreaData _areaData )
		{
			if( _areaData != null){
				// The lists follow the parameter order of AreaRwrdView.RefreshList: clear, rank,
				// perfect, score.
				object[] transArgs = { _areaData.rewardList,_areaData.achieveRankList,_areaData.achievePerfectList,_areaData.achieveScoreList };
				DyScene.Instance.ChildMenuOverTransition( LandeLor.Game.Common.UIAssetManager.Type.AreaReward, transArgs, true );
			}
		}

	}
}
