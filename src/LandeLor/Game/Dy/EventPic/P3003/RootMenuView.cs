/*
 * Runs the base layout setup, then binds the in/out animation layout to "root_1_event_pic_list"
 * and the base condition-text root to "root_1_event_pic_text_base".
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventPic.P3003
{
	public class RootMenuView : BaseRootMenuView
	{
        public override bool InitializeFromLayout(Layout layout,TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout,uvMan);
            base.m_animInOutAbs = layout.FindViewByExId("root_1_event_pic_list") as AbsoluteLayout;

            base.m_vbRootTextCond = layout.FindViewByExId("root_1_event_pic_text_base");
            return true;
        }
    }
}
