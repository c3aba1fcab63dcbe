/*
 * Button part for a friend mission row: when its state changes from Off to OffIdle, it calls
 * OnClick_Receive on m_root and does nothing if m_root is unset.
 */
namespace LandeLor.Game.Dy {
    using UnityEngine;

    public class MssnFriendListItemBtnParts : AnimButtonBaseEx {

        [SerializeField]
        MssnFriendListItem m_root;

        override protected void CallbackChangeState(State preState, State nextState) {
            base.CallbackChangeState(preState, nextState);

            if (preState == State.Off && nextState == State.OffIdle) {
                CallbackDecide();
            }
        }

        void CallbackDecide() {

            if (m_root == null) {
                return;
            }
            m_root.OnClick_Receive();
        }

    }
}
