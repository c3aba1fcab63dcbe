/*
 * Drives the paged title list window. Co_Open shows the indicator, sets up the view if it is not
 * ready, and hooks the view's previous, next and close buttons to this window. It then restarts
 * the view and plays the main and then the sub entry transitions, waiting on a view flag after
 * each step. Only then is the indicator hidden and page 1 requested. Co_UpdateView fetches one
 * page of titles and passes the page, max page and list to the view. Co_Close undoes the opening
 * by leaving the sub transition, then the main one, then clearing.
 */
namespace LandeLor.Game.Dy {
	public class MedalWindow : LandeLor.Game.Common.WindowBase {
		//================================================
		// シリアライズメンバ
		//================================================
		[UnityEngine.SerializeField]
		MedalWindowView m_myView;

		//================================================
		// プライベート
		//================================================
		// ウィンドウを開く
		protected override System.Collections.IEnumerator Co_Open() {
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();

			if(!m_myView.isReady) {
				m_myView.Setup(null);
				while(!m_myView.isReady) yield return null;
			}
			// コールバック登録
			m_myView.onClickPagePrev = OnClick_PagePrev;
			m_myView.onClickPageNext = OnClick_PageNext;
			m_myView.onClickClose = OnClick_Close;

			m_myView.Restart();
			while(m_myView.doRefreshing) yield return null;
			// アピール
			m_myView.AppearMain();
			while(m_myView.isPlayTransition) yield return null;
			m_myView.AppearSub();
			while(m_myView.isPlayTransition) yield return null;
			
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();

			StartCoroutine(Co_UpdateView(1));
		}
		// ウィンドウを閉じる
		protected override System.Collections.IEnumerator Co_Close() {
			m_myView.LeaveSub();
			while(m_myView.isPlayTransition) yield return null;
			m_myView.LeaveMain();
			while(m_myView.isPlayTransition) yield return null;
			m_myView.Clear();
			while(m_myView.doRefreshing) yield return null;
		}
		// 称号リストの更新
		System.Collections.IEnumerator Co_UpdateView(int _page) {
			// Touch input is turned off until the request and any list refresh finish. The
			// matching call at the end turns it back on whether or not the request succeeded.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			// 称号リストを取得
			LandeLor.Net.NetUserGetTitleList net = new LandeLor.Net.NetUserGetTitleList(_page);
			yield return StartCoroutine(LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(net));
			if (net.returnCode == 0) {
				m_myView.RefreshList(net.retPage, net.retMaxPage, net.retTitleList);
				while (m_myView.isRefreshing_) {
					yield return null;
				}
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		//================================================
		// コールバック
		//================================================
		// 閉じる
		public void OnClick_Close() {
			CloseOwn();
		}
		// 前ページ表示ボタン
		public void OnClick_PagePrev() {
			int nextPage = m_myView.currentPage - 1;
			if(nextPage < 1) nextPage = 1;
			StartCoroutine(Co_UpdateView(nextPage));
		}
		// 次ページ表示ボタン
		public void OnClick_PageNext() {
			// Clamped to maxPage: on page 3 of 3 the sum is 4, which is lowered to 3, so page 3 is
			// requested again.
			int nextPage = m_myView.currentPage + 1;
			if(m_myView.maxPage < nextPage) nextPage = m_myView.maxPage;
			StartCoroutine(Co_UpdateView(nextPage));
		}
	}
}
