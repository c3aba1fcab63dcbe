/*
 * Transition root wrapping one layout view found by id. OnEnable resets the view to its default
 * animation if it is already resolved. The entry and exit transitions play its in and out
 * animations, yielding each frame until playback ends. Layout setup must run before any
 * transition, since both use m_abs.
 */
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveMaidCafeSelect : TransitionRoot, ILayoutUGUIPaste
	{
		private AbsoluteLayout m_abs;

		public bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_2_event2_txt") as AbsoluteLayout;

			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_abs != null)
			{
				m_abs.StartSiblingAnimDefault();
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			m_abs.StartSiblingAnimIn();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			m_abs.StartSiblingAnimOut();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}
		}
	}
}
