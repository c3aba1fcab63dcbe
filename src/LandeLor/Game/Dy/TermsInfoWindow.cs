/*
 * Runs the terms info window as a menu. Setup waits for its view to be ready and then wires the
 * back callback. Entry refreshes the displayed texts and MC amounts, then plays the main and sub
 * appearances one after another. Back returns through the scene's previous transition.
 */
using System.Collections;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 利用規約情報ウィンドウメニュークラス.
    /// </summary>
    public class TermsInfoWindow : WindowMenuBase
    {
        /// <summary>MyView</summary>
        TrmsInfoWndwView m_myView;

        /// <summary>
        /// ビューを取得.
        /// </summary>
        TrmsInfoWndwView myView
        {
            get
            {
                // The view is cast from m_menuView on first access and cached. If the cast fails,
                // the field stays null and the cast is tried again on the next access.
                if (m_myView == null) {
                    m_myView = m_menuView as TrmsInfoWndwView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// 準備を実行する.
        /// </summary>
        protected override IEnumerator ExecuteSetup()
        {
            // 初期化
            myView.Setup(null);
            while (!myView.isReady)
            {
                yield return null;
            }
            myView.onClickBack = OnClick_Back;
        }

		/// <summary>
		/// 開始処理を実行する.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
            myView.Refresh();
            // Refresh sets isRefreshing before it returns, so this loop waits until the texts and
            // MC amounts are filled before the window appears.
            while (myView.isRefreshing)
            {
                yield return null;
            }

            // メイン出現
            myView.AppearMain();
            while (myView.isPlayTransition)
            {
                yield return null;
            }
            // サブ出現
            myView.AppearSub();
            while (myView.isPlayTransition)
            {
                yield return null;
            }
        }
        /// <summary>
        /// 戻るボタン押下
        /// </summary>
        public override void OnClick_Back()
        {
            DyScene.Instance.PrevTransition(true, null);
        }
	}
}
