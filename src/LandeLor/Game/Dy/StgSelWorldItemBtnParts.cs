/*
 * Turns a decided press (the Off to OffIdle state change) into a call to the owning
 * StgSelWorldItem's OnClick_World, and does nothing without an owner.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy  {
	public class StgSelWorldItemBtnParts : AnimButtonBaseEx {
		[SerializeField]
		private StgSelWorldItem m_root;

		protected override void CallbackChangeState(State preState, State nextState) {
			if (preState == State.Off && nextState == State.OffIdle) {
				this.CallbackDecide();
			}
		}

		private void CallbackDecide() {
			if (m_root == null) {
				return;
			}

			m_root.OnClick_World();
		}
	} // class StgSelWorldItemBtnParts
} // namespace LandeLor.Game.Dy
