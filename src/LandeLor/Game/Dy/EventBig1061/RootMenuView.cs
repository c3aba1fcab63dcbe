/*
 * After the base layout setup, binds the in/out animation layout and the condition text base by
 * their ids. The animation field is null if that view is not an AbsoluteLayout.
 */
namespace LandeLor.Game.Dy.EventBig1061
{
    public class RootMenuView : EventPic.Base.BaseRootMenuView
    {
        //-------------------------------------------------------------------
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_1_event_pic_list") as LanbeTix.Gfx.AbsoluteLayout;
            m_vbRootTextCond = layout.FindViewByExId("root_1_event_pic_text_base");

            return true;
        }

        //-------------------------------------------------------------------
    }
}
