/*
 * Shows an enhancement state badge. The view for this transform plays a go-stop animation named
 * after the state's integer value, the parent view is hidden for None, and VersionUp also starts a
 * loop animation found under the parent. InitializeFromLayout finds these views and applies None,
 * so the badge starts hidden.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class EnhanceStateIcon : LayoutUGUIScriptBase
    {
        AbsoluteLayout m_animSwitchAbs;
        AbsoluteLayout m_animLoopAbs;
        AbsoluteLayout m_parentView;

        /// <summary>
        /// The integer values double as animation names, for example LvMax plays "2", so the order
        /// must match the layout.
        /// </summary>
        public enum State
        {
            None,
            Shortage,
            LvMax,
            VersionUp,
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            RectTransform rect = this.transform as RectTransform;
            LayoutUGUIRuntime runtime = LayoutUGUIUtility.GetParentRuntime(rect);
            this.m_animSwitchAbs = runtime.FindViewBase(rect) as AbsoluteLayout;

            this.m_parentView = runtime.FindViewBase(this.transform.parent as RectTransform) as AbsoluteLayout;

            if (this.m_parentView != null)
            {
                this.m_animLoopAbs = this.m_parentView.FindViewByExId("item_sel_list_enhance3_enhance") as AbsoluteLayout;
            }

            this.SetState(State.None);

            return true;
        }

        public void SetState(State state)
        {
            // Without either view nothing changes, and the parent stays in whatever state it had.
            if (this.m_animSwitchAbs == null || this.m_parentView == null) { return; }

            this.m_parentView.enabled = (state != State.None);

            if (this.m_parentView.enabled == true)
            {
                // For example, Shortage plays the go-stop animation "1".
                this.m_animSwitchAbs.StartSiblingAnimGoStop(((int)state).ToString());
                if (state == State.VersionUp && this.m_animLoopAbs != null)
                {
                    this.m_animLoopAbs.StartSiblingAnimLoop("lo_");
                }
            }
        }
    }
}   // namespace LandeLor.Game.Dy
