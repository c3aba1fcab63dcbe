/*
 * A button in the detail screen's top menu. When a press completes, it calls OnClick_Back or
 * OnClick_GoEvent on the PvpDetailTop set as its root, according to its inspector-chosen part
 * type. Illegal or a missing root does nothing.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細の上部メニューのボタンパーツ
    /// </summary>
    public class PvpDetailTopBtnParts : AnimButtonBaseEx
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

            Back,                       // 戻る
            GoEvent,                    // PVPへ
        }
        #endregion // Define

        #region Variable
        /// <summary>
        /// m_root is the PvpDetailTop menu itself rather than a list part; OnClick_Back and
        /// OnClick_GoEvent receive the press there.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;      // パーツ識別子
        [SerializeField]
        private PvpDetailTop m_root = null;                     // ルート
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
            // The base state handling runs before the press check.
            base.CallbackChangeState(preState, nextState);

            // OffからOffIdleへ変更時
            if (preState == State.Off && nextState == State.OffIdle)
            {
                // A press is dispatched only on the change from Off to OffIdle.
                CallbackDecide();
            }
        }
        #endregion // OverrideFunction

        #region Function
        private void CallbackDecide()
        {
            // With no menu assigned, the press is ignored.
            if (m_root == null) { return; }

            switch (m_partsType)
            {
                case PartsType.Back:
                    // 戻る
                    m_root.OnClick_Back();
                    break;
                case PartsType.GoEvent:
                    // PVPへ
                    this.m_root.OnClick_GoEvent();
                    break;
                // Any other part type, including Illegal, is ignored.
                default:
                    break;
            }
        }
        #endregion // Function
    }
}
