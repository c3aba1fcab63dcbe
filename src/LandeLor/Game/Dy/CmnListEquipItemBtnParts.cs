/*
 * Button part for an equipment row. Lock rests on the st_bot_imp pose. Select, ForceDecideIdle and
 * every finished off animation start the looping decide animation. After the base state handling,
 * a change from Off to OffIdle calls the root's OnClick_Equip.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnListEquipItemBtnParts : AnimButtonBaseEx
    {
        [UnityEngine.SerializeField]
        private CmnListEquipItem m_root;

        public void Lock()
        {
            if (absLyt != null)
            {
                absLyt.StartSiblingAnimGoStop("st_bot_imp", "st_bot_imp");
            }
        }

        public void Select()
        {
            if (absLyt != null)
            {
                absLyt.StartSiblingAnimLoop("logo_bot_decide", "loen_bot_decide");
            }
        }

        protected override void OnFinishOffAnim()
        {
            base.OnFinishOffAnim();
            // Unlike the crystal part, this loop starts after every off animation, since there is
            // no selection flag here.
            if (absLyt != null)
            {
                absLyt.StartSiblingAnimLoop("logo_bot_decide", "loen_bot_decide");
            }
        }

        public override void ForceDecideIdle()
        {
            base.ForceDecideIdle();
            if (absLyt != null)
            {
                absLyt.StartSiblingAnimLoop("logo_bot_decide", "loen_bot_decide");
            }
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            // The base handling runs before the decide check.
            base.CallbackChangeState(preState, nextState);

            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        private void CallbackDecide()
        {
            // An unassigned root makes a decide do nothing.
            if (m_root == null)
            {
                return;
            }

            m_root.OnClick_Equip();
        }
    }
}
