/*
 * Forwards pointer presses and releases on this UI object to UnityEvents that can be wired in the
 * inspector, ignoring the pointer data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace LandeLor.Test
{
    public class TestPlayerViewPanelTouch : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent onPointerDown = new UnityEvent();
        public UnityEvent onPointerUp = new UnityEvent();

        public void OnPointerDown( PointerEventData ped )
        {
            onPointerDown.Invoke();
        }

        /// <summary>
        /// Unity sends the release only to an object that took the press, which the down handler
        /// here guarantees.
        /// </summary>
        public void OnPointerUp( PointerEventData ped )
        {
            onPointerUp.Invoke();
        }
    }
}
