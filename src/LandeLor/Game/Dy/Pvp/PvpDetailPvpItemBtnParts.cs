/*
 * A button in the detail screen's personal-list menu. When a press completes, it forwards to the
 * PvpDetailItemBase set as m_root, choosing the hook by the part type set in the inspector. Reward
 * calls OnClick_PointReward, Shop calls OnClick_GoShopPt and ExchangeReward calls
 * OnClick_Exchange. Illegal or a missing root does nothing.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細画面の個人リストのメニューのボタンパーツ
    /// </summary>
    public class PvpDetailPvpItemBtnParts : AnimButtonBaseEx
    {
        #region Define
        /// <summary>
        /// パーツ識別子
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// Default value for a part whose type was never set. No case handles it, so such a
            /// button does nothing when pressed.
            /// </summary>
            Illegal = 0,                   // 異常値

            Reward,                     // 報酬受け取りページへ
            Shop,                       // 交換所へ
            ExchangeReward,             // 溜めた報酬を確認する
        }
        #endregion // Define

        #region Variable
        /// <summary>
        /// Both fields are filled only through the inspector; no code here assigns them.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;      // パーツ識別子
        [SerializeField]
        private PvpDetailItemBase m_root = null;            // ルート
        #endregion // Variable

        #region Property
        public PartsType partsType { get { return m_partsType; } }
        #endregion // Property

        #region Initialize
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // 親の初期化
            base.InitializeFromLayout(layout, uvMan);

            // Returns true whatever the base initialization returned, and adds no setup of its
            // own.
            return true;
        }
        #endregion // Initialize

        #region OverrideFunction
        /// <summary>
        /// 状態変更コールバック
        /// </summary>
        /// <param name="preState"> 変更前の状態 </param>
        /// <param name="nextState"> 変更後の状態 </param>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            // The base runs first so its own state handling finishes before the press is acted on.
            base.CallbackChangeState(preState, nextState);

            // OffからOffIdleへ変更時
            if (preState == State.Off && nextState == State.OffIdle)
            {
                // Only the change from Off to OffIdle counts as a press, so no other state change
                // triggers an action.
                CallbackDecide();
            }
        }
        #endregion // OverrideFunction

        #region Function
        /// <summary>
        /// 決定押下時の処理
        /// </summary>
        private void CallbackDecide()
        {
            // With no root assigned, there is nothing to forward the press to.
            if (m_root == null) { return; }

            switch (m_partsType)
            {
                case PartsType.Reward:
                    // 報酬受け取りページへ
                    m_root.OnClick_PointReward();
                    break;
                case PartsType.Shop:
                    // 交換所へ
                    m_root.OnClick_GoShopPt();
                    break;
                case PartsType.ExchangeReward:
                    // 溜めた報酬を確認する
                    m_root.OnClick_Exchange();
                    break;
            }
        }
        #endregion // Function
    }
}
