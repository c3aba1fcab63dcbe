/*
 * Button part for a daily mission row: when its state changes from DownIdle to Off, it calls
 * OnClick_Receive on m_root and does nothing if m_root is unset.
 */
namespace LandeLor.Game.Dy {
    using UnityEngine;

    public class MssnDailyListItemBtnParts : AnimButtonBaseEx {

        [SerializeField]
        MssnDailyListItem m_root;

        override protected void CallbackChangeState(State preState, State nextState) {
            base.CallbackChangeState(preState, nextState);

            if (preState == State.DownIdle && nextState == State.Off) {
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
