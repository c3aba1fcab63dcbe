/*
 * Slider that raises onTouchUp after the standard pointer-up handling, so listeners learn when the
 * slider is released.
 */
namespace LandeLor.Game.Dy
{

	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class SliderEx : Slider 
	{
		public UnityEvent onTouchUp = new UnityEvent();
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			onTouchUp.Invoke();
		}
	}


}
