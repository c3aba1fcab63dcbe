/*
 * Button part of the age row that reports a decide to its CnfgAgeListItem when its state changes
 * from Off to OffIdle.
 */
namespace LandeLor.Game.Dy {
	public class CnfgAgeListItemBtnParts : AnimButtonBaseEx {
		[UnityEngine.SerializeField]
		private CnfgAgeListItem m_root;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// The base handler runs first, then this state change is treated as the click.
			if (preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null) {
				return;
			}
			m_root.OnClick_Age();
		}
	}
}
