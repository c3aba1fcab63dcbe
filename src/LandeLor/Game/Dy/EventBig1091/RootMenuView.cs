/*
 * After base initialization, looks up the list layout used for in and out animation and the base
 * view of the condition text.
 */
using LanbeTix.Gfx;
using UnityEngine.UI;

namespace LandeLor.Game.Dy.EventBig1091
{
	public class RootMenuView : Dy.EventPic.Base.BaseRootMenuView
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
