/*
 * Button part for a clothing list row. A state change from Off to OffIdle counts as a decided
 * press and is forwarded to the serialized root's OnClick_Equip. Lock plays the st_bot_imp
 * animation on the sibling layout.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnClotheListItemBtnParts : AnimButtonBaseEx
    {
        [UnityEngine.SerializeField]
        private CmnClotheListItem m_root;

        public void Lock()
        {
            if (absLyt != null)
            {
                absLyt.StartSiblingAnimGoStop("st_bot_imp", "st_bot_imp");
            }
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            m_root.OnClick_Equip();
        }
    }
}
