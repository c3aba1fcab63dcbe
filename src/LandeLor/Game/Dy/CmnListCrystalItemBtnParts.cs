/*
 * Button part for a crystal row that animates selected and unselected variants. m_isSelect picks
 * the "_01" animations in SetSelect, PlayOffAnim and OnFinishExitAnim. A finished off animation
 * while selected starts a looping decide animation. ForceOffIdle clears the selection. A state
 * change from Off to OffIdle calls the root's OnClick_Crystal, which forwards the row to
 * onClickCrystal.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnListCrystalItemBtnParts : AnimButtonBaseEx
    {
        [UnityEngine.SerializeField]
        private CmnListCrystalItem m_root;

        private bool m_isSelect;

        public void SetSelect(bool isSelect)
        {
            // ForceOffIdle resets m_isSelect to false, so it must run before the assignment. In
            // the other order the new selection would be lost at once.
            ForceOffIdle();
            m_isSelect = isSelect;
            if (absLyt != null)
            {
                if (m_isSelect)
                {
                    absLyt.StartSiblingAnimGoStop("st_bot_decide_01", "st_bot_decide_01");
                }
                else
                {
                    absLyt.StartSiblingAnimGoStop("st_bot_decide", "st_bot_decide");
                }
            }
        }

        /// <summary>
        /// Every forced idle also drops the selection, including the one from
        /// CmnListCrystalItem.ResetButton during restart.
        /// </summary>
        public override void ForceOffIdle()
        {
            base.ForceOffIdle();
            m_isSelect = false;
        }

        protected override void PlayOffAnim()
        {
            if(absLyt != null)
            {
                // Plays the go animation, then rests on the matching st pose for the current
                // selection.
                if (m_isSelect)
                {
                    absLyt.StartSiblingAnimGoStop("go_bot_decide_01", "st_bot_decide_01");
                }
                else
                {
                    absLyt.StartSiblingAnimGoStop("go_bot_decide", "st_bot_decide");
                } 
            }
        }

        protected override void OnFinishOffAnim()
        {
            base.OnFinishOffAnim();
            // The loop runs only when selected; an unselected part stays on the stop pose from
            // PlayOffAnim.
            if (m_isSelect && absLyt != null)
            {
                absLyt.StartSiblingAnimLoop("logo_bot_decide_01", "loen_bot_decide_01");
            }
        }

        protected override void OnFinishExitAnim()
        {
            base.OnFinishExitAnim();
            if (absLyt != null)
            {
                // Returns to the resting pose for the current selection after an exit.
                if (m_isSelect)
                {
                    absLyt.StartSiblingAnimGoStop("st_bot_decide_01", "st_bot_decide_01");
                }
                else
                {
                    absLyt.StartSiblingAnimGoStop("st_bot_decide", "st_bot_decide");
                }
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
            m_root.OnClick_Crystal();
        }
    }
}
