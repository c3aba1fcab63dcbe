/*
 * Provides a touchable UI button whose EventTrigger forwards pointer and drag events to the
 * methods below. While enabled it stays registered with MenuTouchManager. A press sets a flag, and
 * click or exit only reach the OnClick or OnExit hooks when a press came first. Drags are passed
 * to the nearest parent ScrollRect so lists can still scroll when the drag starts on a button.
 */
namespace LandeLor.Game.Dy
{
	public class ButtonBaseEx : LanbeTix.Gfx.LayoutUGUIScriptBase, IMenuTouchObject
	{
		[UnityEngine.SerializeField]
		private UnityEngine.EventSystems.EventTrigger m_eventTrigger;

		private bool m_isPointerDown;

		private UnityEngine.UI.ScrollRect m_parentScrollRect;

		[UnityEngine.SerializeField]
		protected int m_touchLayer = 1;

		private bool m_isEnableLayer = true;

		private bool m_isEnableTouch = true;

		/// <summary>
		/// Falls back to the EventTrigger on this object when none is assigned in the inspector.
		/// </summary>
		private UnityEngine.EventSystems.EventTrigger eventTrigger
		{
			get
			{
				if (m_eventTrigger == null)
				{
					m_eventTrigger = base.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>();
				}
				return m_eventTrigger;
			}
		}

		/// <summary>
		/// Registers only while the manager exists, and OnDisable unregisters the same way.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (LanbeTix.SingletonBehaviour<MenuTouchManager>.HasInstance)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.RegistTouchObject(this);
			}
		}

		protected virtual void OnDisable()
		{
			if (LanbeTix.SingletonBehaviour<MenuTouchManager>.HasInstance)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.UnregistTouchObject(this);
			}
		}

		public virtual int touchLayer
		{
			get
			{
				return m_touchLayer;
			}
			set
			{
				int touchLayer = m_touchLayer;
				m_touchLayer = value;
				// The manager is asked to reapply settings only when the value actually changed.
				if (touchLayer != m_touchLayer && LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance != null)
				{
					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.ApplyToTouchObj(this);
				}
			}
		}

		public virtual bool enableLayer
		{
			get
			{
				return m_isEnableLayer;
			}
			set
			{
				m_isEnableLayer = value;
				UpdateEnable();
			}
		}

		public virtual bool enableTouch
		{
			get
			{
				return m_isEnableTouch;
			}
			set
			{
				m_isEnableTouch = value;
				UpdateEnable();
			}
		}

		/// <summary>
		/// The trigger receives events only when both flags are true; for example enableLayer false
		/// with enableTouch true disables it.
		/// </summary>
		protected virtual void UpdateEnable()
		{
			if (eventTrigger != null)
			{
				eventTrigger.enabled = (enableLayer && enableTouch);
			}
		}

		/// <summary>
		/// The ScrollRect is looked up again on each press, and StopMovement halts any scrolling
		/// still in motion so the press lands on a still list.
		/// </summary>
		public void OnPointerDown(UnityEngine.EventSystems.BaseEventData eventData)
		{
			m_isPointerDown = true;
			OnDown();
			m_parentScrollRect = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<UnityEngine.UI.ScrollRect>(base.transform);
			if (m_parentScrollRect != null)
			{
				m_parentScrollRect.StopMovement();
			}
		}

		/// <summary>
		/// A click counts only after a press on this button, and the flag is reset either way so
		/// one press yields at most one OnClick or OnExit.
		/// </summary>
		public void OnPointerClick(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if (m_isPointerDown)
			{
				OnClick();
			}
			m_isPointerDown = false;
		}

		public void OnPointerExit(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if (m_isPointerDown)
			{
				OnExit();
			}
			m_isPointerDown = false;
		}

		/// <summary>
		/// Forwarding happens only when a press found a parent ScrollRect. Ending the press through
		/// OnPointerExit stops the drag from turning into a click.
		/// </summary>
		public void OnBeginDrag(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if (m_parentScrollRect != null)
			{
				m_parentScrollRect.OnBeginDrag(eventData as UnityEngine.EventSystems.PointerEventData);
				OnPointerExit(eventData);
			}
		}

		public void OnDrag(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if (m_parentScrollRect != null)
			{
				m_parentScrollRect.OnDrag(eventData as UnityEngine.EventSystems.PointerEventData);
			}
		}

		public void OnEndDrag(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if (m_parentScrollRect != null)
			{
				m_parentScrollRect.OnEndDrag(eventData as UnityEngine.EventSystems.PointerEventData);
			}
		}

		/// <summary>
		/// Empty hooks for subclasses, called from the pointer handlers above.
		/// </summary>
		public virtual void OnDown()
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void OnClick()
		{
		}
	}
}
