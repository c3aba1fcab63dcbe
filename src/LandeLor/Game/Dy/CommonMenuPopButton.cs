/*
 * A button whose completed press, from Off to OffIdle, asks its manager to open the pop menu.
 * While the manager reports the menu as open, every input update override returns true without
 * calling the base update, so the button ignores touches. When the menu is closed, each override
 * passes the base result through.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
    public class CommonMenuPopButton : AnimButtonBaseEx
    {
        [SerializeField]
        CommonMenuSlideManager m_manager;

        public CommonMenuPopButton() { }

        protected override bool UpdateOnAction()
        {
            if (m_manager.isOpenMenu == false)
            {
                return base.UpdateOnAction();
            }

            return true;
        }

        protected override bool UpdateDownAction()
        {
            if (m_manager.isOpenMenu == false)
            {
                return base.UpdateDownAction();
            }

            return true;
        }

        protected override bool UpdateExitAction()
        {
            if (m_manager.isOpenMenu == false)
            {
                return base.UpdateExitAction();
            }

            return true;
        }

        protected override bool UpdateDecideAction()
        {
            if (m_manager.isOpenMenu == false)
            {
                return base.UpdateDecideAction();
            }

            return true;
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            // The base class handles the state change before the pop request is sent.
            base.CallbackChangeState(preState, nextState);

            if (preState == State.Off && nextState == State.OffIdle)
            {
                m_manager.OnDecide_Pop();
            }
        }
    }
}
