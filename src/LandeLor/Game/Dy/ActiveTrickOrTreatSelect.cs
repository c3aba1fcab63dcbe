/*
 * Yes/No prompt scene that plays its layout's in and out animations as transitions and forwards
 * button presses to onClickYes or onClickNo. InitializeFromLayout finds the layout and then calls
 * OnEnable itself, so the default animation is applied once the layout exists.
 */
namespace LandeLor.Game.Dy {
	public class ActiveTrickOrTreatSelect : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste {
		private LanbeTix.Gfx.AbsoluteLayout m_abs;
		public System.Action onClickYes;
		public System.Action onClickNo;

		public enum ButtonType
		{
			Yes,
			No
		}

		public bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_event3_btn_01") as LanbeTix.Gfx.AbsoluteLayout;
			// OnEnable skips the reset while m_abs is null, hence the explicit call after the
			// lookup.
			OnEnable();
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_abs != null) {
				m_abs.StartSiblingAnimDefault();
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			m_abs.StartSiblingAnimIn();
			while (m_abs.IsPlaying()) {
				yield return null;
			}
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			m_abs.StartSiblingAnimOut();
			while (m_abs.IsPlaying()) {
				yield return null;
			}
		}

		/// <summary>
		/// Called by ActiveTrickOrTreatButton. The matching action is invoked with no null check,
		/// so both must be assigned before the prompt is shown.
		/// </summary>
		public void OnClick(ButtonType type)
		{
			if (type == ButtonType.Yes) {
				onClickYes();
			} else if (type == ButtonType.No) {
				onClickNo();
			}
		}
	}
}
