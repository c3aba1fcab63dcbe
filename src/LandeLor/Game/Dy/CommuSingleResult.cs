/*
 * Result panel whose layout id comes from the inspector. The entry transition plays the go_in to
 * st_in animation, waits for it to finish, then switches to the st_wait pose.
 */
namespace LandeLor.Game.Dy {
	public class CommuSingleResult : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste {
		private LanbeTix.Gfx.AbsoluteLayout m_abs;
		[UnityEngine.SerializeField]
		private string m_absName;

		public virtual bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId(m_absName) as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			m_abs.StartSiblingAnimGoStop("go_in", "st_in");
			while (m_abs.IsPlaying()) {
				yield return null;
			}
			// Runs only after the in animation stops, so the wait pose follows on without
			// overlapping it.
			m_abs.StartSiblingAnimGoStop("st_wait");
		}
	}
}
