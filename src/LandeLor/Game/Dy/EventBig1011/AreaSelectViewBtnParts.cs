/*
 * Button on the area-select screen that reports a confirmed press to its AreaSelectView. The
 * serialized part type decides whether the press means back, area or reward. Area and reward
 * presses pass along the serialized area type.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011
{
    /// <summary>
    /// エリア選択
    /// ボタンパーツクラス
    /// .
    /// </summary>
    public class AreaSelectViewBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// ボタンの種類.
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// This is the zero value, so a part whose type was never set falls to the default case
            /// and does nothing on press.
            /// </summary>
            Illegal,

            /// <summary>戻る</summary>
            Back,
            
            /// <summary>エリア押下.</summary>
            Area,

            /// <summary>報酬押下</summary>
            Reward,
        }

        [SerializeField]
        private PartsType m_partsType;
        public PartsType partsType { get { return m_partsType; } }
        
        [SerializeField]
        private Const.ShootingAreaType m_areaType;
        public Const.ShootingAreaType areaType { get { return m_areaType; } }
        
        [SerializeField]
        private AreaSelectView m_root;
        
        /// <summary>
        /// ボタン状態が切り替わった時に呼ばれる.
        /// .
        /// </summary>
        /// <param name="preState">Pre state.</param>
        /// <param name="nextState">Next state.</param>
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // A decision fires only on the Off to OffIdle transition. Other state changes just run
            // the base behaviour.
            if(preState == State.Off && nextState == State.OffIdle)
            {
                // 決定.
                CallbackDecide();
            }
        }

        /// <summary>
        /// このパーツが押された時に呼ばれる処理.
        /// .
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }
            
            switch (m_partsType)
            {
                case PartsType.Back:
                    m_root.OnClick_Back();
                    break;
                
                case PartsType.Reward:
                    // Reward and Area both send the same serialized area type; only the callback
                    // differs.
                    m_root.OnClick_Reward(areaType);
                    break;
                
                case PartsType.Area:
                    m_root.OnClick_Area(areaType);
                    break;
                
                default:
                    break;
            }
        }
    }
}
