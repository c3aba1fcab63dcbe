/*
 * A button part that turns a finished press into a call on its leader button item. The part type
 * set in the inspector chooses the call. The base class reports state changes, and only the move
 * from Off to OffIdle counts as a decision.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>リーダーボタン項目のボタン群</summary>
    public class FrmLeaderButtonItemBtnParts : AnimButtonBaseEx
    {
        /// <summary>ボタン類の種類</summary>
        public enum PartsType
        {
            Illegal = 0,
            Select,
        }

        [SerializeField] private PartsType m_partsType;
        [SerializeField] private FrmLeaderButtonItem m_root;

        public PartsType partsType
        {
            get
            {
                return m_partsType;
            }
        }
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Any other pair of states goes through the base handler only.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// ボタン操作を受け付け、結果の実行をする関数
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            // Illegal and any type without a case fall through without effect, and a missing root
            // ends early.
            switch (m_partsType)
            {
                case PartsType.Select:
                    m_root.OnClick_Select();
                    break;
            }
        }
    }
}
