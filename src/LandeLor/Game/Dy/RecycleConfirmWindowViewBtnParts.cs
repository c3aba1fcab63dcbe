/*
 * Yes or No button of the recycle confirmation. When its animation state moves from Off to
 * OffIdle, it calls OnClick_Yes or OnClick_No on its root view, chosen by partsType. The default
 * Illegal type and a missing root do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UI = UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class RecycleConfirmWindowViewBtnParts : AnimButtonBaseEx
    {
        public enum PartsType
        {
            Illegal,
            Yes,
            No,
        }

        [SerializeField] private PartsType m_partsType = PartsType.Illegal;
        [SerializeField] private RecycleConfirmWindowView m_root;
        
        public PartsType partsType { get { return m_partsType; } }

        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only the Off-to-OffIdle change counts as a decision. The base handler runs first.
            if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// 所属するレイアウトへのコールバック.
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            // Illegal matches no case, so such a part never forwards a click.
            switch(m_partsType)
            {
                case PartsType.Yes:
                    m_root.OnClick_Yes();
                    break;
                case PartsType.No:
                    m_root.OnClick_No();
                    break;
            }
        }
    }
}
