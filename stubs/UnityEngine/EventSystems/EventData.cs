// Stand-in for UnityEngine.EventSystems.AbstractEventData, BaseEventData and PointerEventData (Unity engine UI):
// what an event carries to its handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Event data that a handler can mark as used.</summary>
	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual void Reset()
		{
			m_Used = false;
		}

		public virtual void Use()
		{
			m_Used = true;
		}

		public virtual bool used
		{
			get { return m_Used; }
		}
	}

	/// <summary>Event data that knows its event system.</summary>
	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		/// <summary>The input module of the event system that sent the event.</summary>
		public BaseInputModule currentInputModule
		{
			get { return m_EventSystem != null ? m_EventSystem.currentInputModule : null; }
		}

		/// <summary>The selected object of the event system.</summary>
		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set
			{
				if (m_EventSystem != null)
				{
					m_EventSystem.SetSelectedGameObject(value, this);
				}
			}
		}
	}

	/// <summary>A touch or a mouse pointer: where it is, how it moved, what it pressed and drags.</summary>
	public class PointerEventData : BaseEventData
	{
		/// <summary>The mouse button of the event (a touch counts as Left).</summary>
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		GameObject m_PointerPress;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			clickTime = 0f;
			clickCount = 0;
			useDragThreshold = true;
			dragging = false;
			button = InputButton.Left;
		}

		/// <summary>The object the pointer is over.</summary>
		public GameObject pointerEnter { get; set; }

		/// <summary>The object that received the last press.</summary>
		public GameObject lastPress { get; private set; }

		/// <summary>The object under the pointer when it was pressed, whether it handles the press or not.</summary>
		public GameObject rawPointerPress { get; set; }

		/// <summary>The object being dragged.</summary>
		public GameObject pointerDrag { get; set; }

		/// <summary>The raycast hit of the current position.</summary>
		public RaycastResult pointerCurrentRaycast { get; set; }

		/// <summary>The raycast hit of the press.</summary>
		public RaycastResult pointerPressRaycast { get; set; }

		/// <summary>The objects the pointer has entered (from the outermost).</summary>
		public List<GameObject> hovered = new List<GameObject>();

		/// <summary>Whether releasing now counts as a click.</summary>
		public bool eligibleForClick { get; set; }

		public int pointerId { get; set; }

		/// <summary>Current position in screen pixels.</summary>
		public Vector2 position { get; set; }

		/// <summary>Movement since the last update.</summary>
		public Vector2 delta { get; set; }

		/// <summary>Where the press happened.</summary>
		public Vector2 pressPosition { get; set; }

		/// <summary>Time of the last click.</summary>
		public float clickTime { get; set; }

		/// <summary>Number of clicks in a row.</summary>
		public int clickCount { get; set; }

		/// <summary>Whether a drag must pass the event system's threshold before it begins.</summary>
		public bool useDragThreshold { get; set; }

		/// <summary>Whether a drag is in progress.</summary>
		public bool dragging { get; set; }

		public InputButton button { get; set; }

		/// <summary>The camera of the raycaster that hit the current position (null for an overlay canvas).</summary>
		public Camera enterEventCamera
		{
			get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; }
		}

		/// <summary>The camera of the raycaster that hit the press (null for an overlay canvas).</summary>
		public Camera pressEventCamera
		{
			get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; }
		}

		/// <summary>The object that received the press; setting it keeps the previous one as lastPress.</summary>
		public GameObject pointerPress
		{
			get { return m_PointerPress; }
			set
			{
				if (m_PointerPress == value)
				{
					return;
				}
				lastPress = m_PointerPress;
				m_PointerPress = value;
			}
		}

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}

		public override string ToString()
		{
			return "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>eligibleForClick</b>: " + eligibleForClick
				+ "\n<b>pointerEnter</b>: " + pointerEnter + "\n<b>pointerPress</b>: " + pointerPress
				+ "\n<b>pointerDrag</b>: " + pointerDrag + "\n<b>Use Drag Threshold</b>: " + useDragThreshold;
		}
	}
}
