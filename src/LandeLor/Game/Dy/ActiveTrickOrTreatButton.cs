/*
 * Button that, on decide, passes its serialized ButtonType to the owning scene; that scene must be
 * an ActiveTrickOrTreatSelect or the cast yields null.
 */
namespace LandeLor.Game.Dy {
	public class ActiveTrickOrTreatButton : ActiveButtonBase {
		[UnityEngine.SerializeField]
		private ActiveTrickOrTreatSelect.ButtonType m_type;

		protected override void CallbackDecide()
		{
			ActiveTrickOrTreatSelect ui = m_scene as ActiveTrickOrTreatSelect;
			ui.OnClick(m_type);
		}
	}
}
