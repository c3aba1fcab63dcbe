/*
 * Runs the terms list menu. Setup waits for the view to be ready and then binds each of the seven
 * button callbacks to a handler here. Most handlers open an external page whose URL comes from
 * NetController or, for credits, from DyUtility. The purchase button instead opens the terms info
 * window as a child menu over this one.
 */
using System;
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 利用規約一覧.
	/// </summary>
	public class TermsList : MenuBase
	{
		/// <summary>MyView</summary>
		TrmsLstView m_myView;

		/// <summary>
		/// ビューを取得.
		/// </summary>
		TrmsLstView myView
		{
			get
			{
				if (m_myView == null) {
					m_myView = m_menuView as TrmsLstView;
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
			while (!myView.isReady) {
				yield return null;
			}
            // Callbacks are assigned only after isReady. A button decided before setup completes
            // finds no callback and does nothing.
            myView.onClickUserPolicy   = OnClick_UserPolicy;
            myView.onClickSpecific     = OnClick_Specific;
            myView.onClickSettlement   = OnClick_Settlement;
            myView.onClickPurchase     = OnClick_Purchase;
            myView.onClickCredit       = OnClick_Credit;
            myView.onClickPrivatePolicy = OnClick_PrivatePolicy;
            myView.onClickUseGuide = OnClick_UseGuide;
        }

		/// <summary>
		/// 開始前処理を実行する.
		/// </summary>
		protected override IEnumerator ExecutePreTransition()
		{
			// Nothing needs doing before the transition, so the coroutine ends at once.
			yield break;
		}

        /// <summary>
        /// 利用規約ボタン押下
        /// </summary>
        public void OnClick_UserPolicy()
        {
            GameManager.OpenURL(Net.NetController.termsURL);
        }

        /// <summary>
        /// 特定商取引法に基づく表記ボタン押下
        /// </summary>
        public void OnClick_Specific()
        {
            GameManager.OpenURL(Net.NetController.specifiedURL);
        }

        /// <summary>
        /// 決済事業法への対応ボタン押下
        /// </summary>
        public void OnClick_Settlement()
        {
            GameManager.OpenURL(Net.NetController.settlementURL);
        }

        /// <summary>
        /// Mcやチケットの購入ボタン押下
        /// </summary>
        public void OnClick_Purchase()
        {
            // Opens TermsInfoWindow as a child menu over the list; that window's back button calls
            // PrevTransition.
            DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.TermsInfoWindow, null, true);
        }

        /// <summary>
        /// クレジットボタン押下
        /// </summary>
        public void OnClick_Credit()
        {
            GameManager.OpenURL(DyUtility.GetCreditURL());
        }

        /// <summary>
        /// プライバシーポリシーボタン押下
        /// </summary>
        public void OnClick_PrivatePolicy()
        {
            GameManager.OpenURL(Net.NetController.privacyPolicyURL);
        }

        /// <summary>
        /// ご利用ガイドボタン押下
        /// </summary>
        public void OnClick_UseGuide()
        {
            GameManager.OpenURL(Net.NetController.useGuideURL);
        }
    }
}
