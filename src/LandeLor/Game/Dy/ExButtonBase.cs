/*
 * Turns uGUI pointer events into OnDown, OnExit and OnClick hooks for subclasses, and can switch
 * touch on or off through the raycastTarget of the Inspector-assigned Graphic.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace LandeLor.Game.Dy
{
    public class ExButtonBase : LanbeTix.Gfx.LayoutUGUIScriptBase, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler
    {
        public Graphic uiComponent
        {
            get { return m_uiComponent; }
            private set { m_uiComponent = value; }
        }

        /// <summary>
        /// Does nothing when no Graphic was assigned.
        /// </summary>
        public void SetEnableTouch(bool isEnable)
        {
            if (uiComponent != null)
            {
                uiComponent.raycastTarget = isEnable;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_isPointerDown = true;
            OnDown();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
            m_isPointerDown = false;
        }

        /// <summary>
        /// OnExit fires only if the pointer leaves while still pressed; a click or an exit clears
        /// the pressed flag, so a later exit without a new press does nothing.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (m_isPointerDown)
            {
                OnExit();
            }

            m_isPointerDown = false;
        }

        protected virtual void OnDown()
        {
        }

        protected virtual void OnExit()
        {
        }

        protected virtual void OnClick()
        {
        }

        [SerializeField]
        Graphic m_uiComponent;

        bool m_isPointerDown;
    }
}
