/*
 * Button part for the graphics row that carries a part type and a quality value set in the
 * inspector, and reports its quality to CnfgGraphicListItem when its state goes from Off to
 * OffIdle.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy {
	public class CnfgGraphicListItemBtnParts : AnimButtonBaseEx {
		public enum PartsType
		{
			Illegal,
			RenderingQuality
		}

		[UnityEngine.SerializeField]
		private PartsType m_partsType;
		[UnityEngine.SerializeField]
		private GameSettings.RenderingQuality m_renderingQuality;
		[UnityEngine.SerializeField]
		private CnfgGraphicListItem m_root;

		public PartsType partsType
		{
			get {
				return m_partsType;
			}
		}

		public GameSettings.RenderingQuality renderingQuality
		{
			get {
				return m_renderingQuality;
			}
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// The base handler runs first, then this transition is taken as the decide.
			if (preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null) {
				return;
			}
			// Only RenderingQuality parts report; Illegal parts and a missing root do nothing.
			switch (m_partsType) {
			case PartsType.RenderingQuality:
				m_root.OnClick_RenderingQuality(m_renderingQuality);
				break;
			}
		}
	}
}
