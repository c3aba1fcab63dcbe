/*
 * Forwards the pointer down, exit and click calls a button receives to the inspector-configured
 * event trigger entries whose event type matches. When the layer or touch is disabled, it makes a
 * linked animated button run its exit. Changing the touch layer asks the menu touch manager, if
 * one exists, to reapply its touch settings to this button.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections.Generic;
	using UnityEngine.EventSystems;
	using UnityEngine;

	public class NotifyButton : ButtonBaseEx
	{
		public override int touchLayer
		{
			get { return m_touchLayer; }
			set
			{
				int old = m_touchLayer;
				m_touchLayer = value;

				// Only a real change of layer triggers the reapply, so assigning the current value
				// again does nothing.
				if (old != m_touchLayer )
				{
					if (LanbeTix.SingletonBehaviour<MenuTouchManager>.HasInstance)
					{
						LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.ApplyToTouchObj(this);
					}
				}
			}
		}

		protected override void UpdateEnable()
		{
			base.UpdateEnable();

			if (!enableLayer || !enableTouch)
			{
				if(m_notifyTouchObj != null)
				{
					AnimButtonBaseEx touchObj = m_notifyTouchObj.GetComponent<AnimButtonBaseEx>();
					if (touchObj != null)
					{
						touchObj.Exit();
					}
				}
			}
		}

		public override void OnDown()
		{
			Call(EventTriggerType.PointerDown);
		}

		public override void OnExit()
		{
			Call(EventTriggerType.PointerExit);
		}

		public override void OnClick()
		{
			Call(EventTriggerType.PointerClick);
		}

		private void Call(EventTriggerType eventID)
		{
			for (int i = 0; i < m_callbackTrigger.Count; i++)
			{
				EventTrigger.Entry entry = m_callbackTrigger[i];
				if (entry.eventID == eventID)
				{
					// Callbacks receive null as their event data, and every matching entry fires
					// in list order.
					entry.callback.Invoke(null);
				}
			}
		}

		[SerializeField]
		private GameObject m_notifyTouchObj;
		[SerializeField]
		private List<EventTrigger.Entry> m_callbackTrigger = new List<EventTrigger.Entry>();
	}
}
