/*
 * A result view that, once laid out, keeps one absolute layout and restarts that layout's default
 * sibling animation on each restart. Clearing only raises and lowers the refresh count, so callers
 * that poll it return straight away.
 */
namespace LandeLor.Game.Dy
{
	public class AlbmOpEdView : LandeLor.Game.Dy.UIObject
	{
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_2_result_ev_end") as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();
			m_animInOutAbs.StartSiblingAnimDefault();
			SubRefreshCount();
			yield break;
		}
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();
			SubRefreshCount();
			yield break;
		}
	}
}
