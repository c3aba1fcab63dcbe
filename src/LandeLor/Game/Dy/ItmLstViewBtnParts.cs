/*
 * Switch button for ItmLstView, which hides parts of type Switch on every restart. When the button
 * state changes from Off to OffIdle it runs CallbackDecide, which returns early if no parent view
 * is set and otherwise branches on the part type.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// [パーツ仕様] 切替・ボタン
    /// </summary>
	public class ItmLstViewBtnParts : AnimButtonBaseEx
	{
        /// <summary>パーツの種類</summary>
        public enum PartsType
        {
            /// <summary>
            /// Illegal is the default for a part whose type was never set in the inspector.
            /// </summary>
            Illegal = 0,    // 非正規
            Switch,         // 切替
        }

        /// <summary>パーツの種類</summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;
        /// <summary>パーツの種類</summary>
        public PartsType partsType { get { return m_partsType; } }

        /// <summary>親ビュー</summary>
        [SerializeField]
        private ItmLstView m_root = null;

	#region method
        /// <summary>
        /// 状態設定のコールおバック
        /// </summary>
        /// <param name="preState">前の状態</param>
        /// <param name="nextState">次の状態</param>
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only the Off to OffIdle change leads to CallbackDecide; other changes do just the
            // base work.
            if (preState == AnimButtonBaseEx.State.Off && 
                nextState == AnimButtonBaseEx.State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// 決定ボタンが押された
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            switch (m_partsType)
            {
                case PartsType.Switch:
                    break;
            }
        }
	#endregion // method
    }
}
