/*
 * Shows whether an item is equipped or worn, optionally with a mini character icon.
 * InitializeFromLayout finds the view for this transform and its parent view, and applies None to
 * hide the parent. SetState chooses a numbered go-stop animation from the state and from whether a
 * character id is given. It hides the parent for None, and loads the character's IconMini image
 * when the id is not -1.
 */
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class EquipStateIcon : LayoutUGUIScriptBase
    {
        [SerializeField]
        LoadImageIcon m_iconImage;

        AbsoluteLayout m_animAbs;
        ViewBase m_parentView;

        public enum State
        {
            None,
            Equip,
            Wear,
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            RectTransform rect = this.transform as RectTransform;
            LayoutUGUIRuntime runtime = LayoutUGUIUtility.GetParentRuntime(rect);
            this.m_animAbs = runtime.FindViewBase(rect) as AbsoluteLayout;

            this.m_parentView = runtime.FindViewBase(this.transform.parent as RectTransform) as AbsoluteLayout;

            SetState(State.None);

            return true;
        }

        public void SetState(State state)
        {
            // An id of -1 means no character.
            SetState(state, -1);
        }

        public void SetState(State state, int id)
        {
            if (this.m_animAbs == null) { return; }
            if (this.m_iconImage == null) { return; }

            // The parent is shown first and hidden only for None. It is used without a null check,
            // so this transform must have a parent AbsoluteLayout view.
            this.m_parentView.enabled = true;
            // The animations map as follows: Wear shows "1" without a character and "2" with one,
            // and Equip shows "3" without and "4" with.
            switch (state)
            {
                case State.Equip:
                    if (id != -1)
                    {
                        this.m_animAbs.StartSiblingAnimGoStop("4");
                    }
                    else
                    {
                        this.m_animAbs.StartSiblingAnimGoStop("3");
                    }
                    break;

                case State.Wear:
                    if (id != -1)
                    {
                        this.m_animAbs.StartSiblingAnimGoStop("2");
                    }
                    else
                    {
                        this.m_animAbs.StartSiblingAnimGoStop("1");
                    }
                    break;

                default:
                    this.m_parentView.enabled = false;
                    break;
            }

            // The icon is loaded whenever an id is given, even for None, while the parent is
            // hidden.
            if (id != -1)
            {
                this.m_iconImage.SetCharacterImage(TextureLoader.CharaPackType.IconMini, id);
            }
        }
    }
}   // namespace LandeLor.Game.Dy
