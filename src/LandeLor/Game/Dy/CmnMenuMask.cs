/*
 * After the base layout setup, finds the menu's black background view and sets its animation to
 * the "st_wait" state.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnMenuMask : UIObject
    {
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout( layout, uvMan );

            this.m_animInOutAbs = layout.FindViewByExId("root_bg_black_bg") as AbsoluteLayout;
            // The result of the cast is used without a null check, so the layout must contain this
            // view as an AbsoluteLayout.
            this.m_animInOutAbs.StartSiblingAnimGoStop( "st_wait", "st_wait" );

            return true;
        }
    }
}   // namespace LandeLor.Game.Dy
