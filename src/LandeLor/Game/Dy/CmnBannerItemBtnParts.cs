/*
 * A button part inside the banner carousel. When a press completes, it calls the parent carousel's
 * OnClick_Prev or OnClick_Next, depending on its configured arrow type.
 * CmnBannerItem.UpdateArrowButton reads its PartsType to find the arrow parts it should show or
 * hide.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// バナーアイテム内のボタン.
    /// </summary>
    public class CmnBannerItemBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// 矢印のタイプ.
        /// </summary>
        public enum ArrowType
        {
            Left,
            Right,
        }

        /// <summary>
        /// ボタンの種類.
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// 不正.
            /// </summary>
            Illegal,

            /// <summary>
            /// 矢印.
            /// </summary>
            Arrow,
        }

        /// <summary>
        /// パーツタイプ.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;

        /// <summary>
        /// 矢印タイプ.
        /// </summary>
        [SerializeField]
        private ArrowType m_arrowType = ArrowType.Left;

        /// <summary>
        /// 親のバナーアイテム.
        /// </summary>
        [SerializeField]
        private CmnBannerItem m_root;

        /// <summary>
        /// 矢印タイプ.
        /// </summary>
        public ArrowType arrowType
        {
            get
            {
                return m_arrowType;
            }
        }

        /// <summary>
        /// パーツタイプ.
        /// </summary>
        public PartsType partsType
        {
            get
            {
                return m_partsType;
            }
        }

        /// <summary>
        /// ボタンの状態遷移コールバック.
        /// </summary>
        /// <param name="preState">前の状態.</param>
        /// <param name="nextState">次状態.</param>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            // Only the Off to OffIdle transition counts as a completed press. All other state
            // changes are ignored, and the base handler is not called.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// ボタン確定時のコールバック.
        /// </summary>
        private void CallbackDecide()
        {
            // A part with no parent does nothing. The Illegal part type matches no case and also
            // does nothing.
            if (m_root == null)
            {
                return;
            }

            switch (partsType)
            {
                case PartsType.Arrow:
                    switch (arrowType)
                    {
                        case ArrowType.Left:
                            m_root.OnClick_Prev();
                            break;
                        case ArrowType.Right:
                            m_root.OnClick_Next();
                            break;
                    }
                    break;
            }
        }
    }
}
