/*
 * Menu step for choosing a character whose quests are listed next. ExecuteStart requests the
 * character stage list and hands it to ChrQstSelectView; the entry transition builds the list,
 * shows the common menu and plays the view's appear animation. The exit transition hides the
 * common menu unless the next menu is ChrQstStageSelect. A chosen character id is passed to that
 * menu as its first transition argument.
 */
using System.Collections;


// ReSharper disable once CheckNamespace
namespace LandeLor.Game.Dy
{
	public class ChrQstSelect : QuestMenuBase
	{
		private Net.NetBattleGetCharacterStage m_net_getCharacterStage;

		private ChrQstSelectView myView {
			get {	return (m_menuView as ChrQstSelectView);		}
		}
		
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
		}

		protected override IEnumerator ExecuteStart()
		{
			// キャラ情報を取得
			m_net_getCharacterStage = null;
			var net = new Net.NetBattleGetCharacterStage();
			// On failure m_net_getCharacterStage stays null and the view keeps no new list;
			// ExecuteEntryTransition checks the same flag and does nothing.
			yield return StartCoroutine(Co_RequestNet(net));
			if ( isLatestRequestNetSuccess ) {
				m_net_getCharacterStage = net;
				myView.SetStageList(m_net_getCharacterStage.retCharaStageList);
			}

			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			if( !isLatestRequestNetSuccess) yield break;

			// リスト展開
			myView.Rebuild();

			// 共通メニュー表示
			var comMenu = DyScene.Instance.CommonMenu4Menu;
			// The common menu is only slid in when it is not already shown, e.g. when returning
			// from ChrQstStageSelect, which keeps it up.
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
			// ChrQstStageSelect keeps the common menu on screen, so it is neither hidden nor
			// waited for.
			if ( nextTransition == LandeLor.Game.Common.UIAssetManager.Type.ChrQstStageSelect ) {

			}else{
				// 共通メニューを非表示へ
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

		public void OnClickButton( int _chara_id )
		{
			// クエスト種類選択へ
			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.ChrQstStageSelect, false, new object[]{	_chara_id	} );
		}
	}
}
