/*
 * Minimal single scene whose only setup is finding, by id, the layout view it exposes as absMain.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveCookingScene : CommuSingleScene
	{
		private AbsoluteLayout m_abs;

		protected override AbsoluteLayout absMain
		{
			get { return m_abs; }
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_touch_heart_bar") as AbsoluteLayout;

			return true;
		}
	}
}
