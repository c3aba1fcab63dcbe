/*
 * A button in the detail screen's title section. When a press completes, it calls OnClick_Manual
 * on the PvpDetailTitleItem set as its root. That method in turn calls the root's onClickWebManual
 * callback if one is assigned. Illegal or a missing root does nothing.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細のタイトル箇所のボタンパーツ
    /// </summary>
    public class PvpDetailTitleItemBtnParts : AnimButtonBaseEx
    {
        #region Define
        /// <summary>
        /// パーツ識別子
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// Default for an unassigned part. It falls into the default branch, so pressing does
            /// nothing.
            /// </summary>
            Illegal = 0,                   // 異常値

            Manual,                     // 仕様書へ
        }
        #endregion // Define

        #region Variable
        /// <summary>
        /// m_root is typed as PvpDetailTitleItem because OnClick_Manual is declared there, not on
        /// PvpDetailItemBase.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;      // パーツ識別子
        [SerializeField]
        private PvpDetailTitleItem m_root = null;            // ルート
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

            // Returns true regardless of the base result and adds no setup of its own.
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
            // The base handles the state change first; the press check follows.
            base.CallbackChangeState(preState, nextState);

            // OffからOffIdleへ変更時
            if (preState == State.Off && nextState == State.OffIdle)
            {
                // The change from Off to OffIdle is the only transition treated as a press.
                CallbackDecide();
            }
        }
        #endregion // OverrideFunction

        #region Function
        /// <summary>
        /// 押下判定
        /// </summary>
        private void CallbackDecide()
        {
            // With no root assigned, the press is ignored.
            if (m_root == null) { return; }

            switch (m_partsType)
            {
                case PartsType.Manual:
                    // 仕様書へ
                    m_root.OnClick_Manual();
                    break;
                // Any other part type, including Illegal, is ignored.
                default:
                    break;
            }
        }
        #endregion // Function
    }
}
