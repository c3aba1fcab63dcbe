/*
 * Root view that looks up its list animation layout and condition-text base view by fixed layout
 * IDs after the base initialisation.
 */
using LandeLor.Game.Dy.EventPic.Base;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventPic.P3005
{
	public class RootMenuView : global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenuView
	{
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = (layout.FindViewByExId("root_1_event_pic_list") as AbsoluteLayout);
			m_vbRootTextCond = layout.FindViewByExId("root_1_event_pic_text_base");
			return true;
		}
	}
}
