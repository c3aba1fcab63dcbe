// Stand-in for UnityEngine.EventSystems.EventTrigger (Unity engine UI): a component that passes the pointer
// events it receives to the callbacks listed for each event type.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	/// <summary>The events an EventTrigger entry can listen to (Unity's numbering).</summary>
	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		PointerDown = 2,
		PointerUp = 3,
		PointerClick = 4,
		Drag = 5,
		Drop = 6,
		Scroll = 7,
		UpdateSelected = 8,
		Select = 9,
		Deselect = 10,
		Move = 11,
		InitializePotentialDrag = 12,
		BeginDrag = 13,
		EndDrag = 14,
		Submit = 15,
		Cancel = 16,
	}

	/// <summary>Calls the callbacks of its entries when it receives their event.</summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
	{
		/// <summary>The callback of an entry: it receives the event data.</summary>
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		/// <summary>An event type and what it calls.</summary>
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		List<Entry> m_Delegates;

		protected EventTrigger()
		{
		}

		/// <summary>The entries, each an event type with its callback.</summary>
		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null)
				{
					m_Delegates = new List<Entry>();
				}
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}

		/// <summary>A copy made by Instantiate gets its own entries: the persistent calls travel, the runtime listeners do not.</summary>
		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			if (m_Delegates == null)
			{
				return;
			}
			List<Entry> copy = new List<Entry>(m_Delegates.Count);
			foreach (Entry entry in m_Delegates)
			{
				Entry e = new Entry();
				e.eventID = entry.eventID;
				e.callback = entry.callback != null ? (TriggerEvent)entry.callback.CloneForInstantiate(null) : new TriggerEvent();
				copy.Add(e);
			}
			m_Delegates = copy;
		}

		/// <summary>
		/// Entries for Scroll, UpdateSelected, Select, Deselect, Move, Submit and Cancel never fire
		/// in this stub. It implements only the pointer and drag handlers, while Unity's
		/// EventTrigger also receives those events and calls their entries.
		/// </summary>
		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry.eventID == id && entry.callback != null)
				{
					entry.callback.Invoke(eventData);
				}
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerEnter, eventData);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerExit, eventData);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerDown, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerUp, eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerClick, eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.InitializePotentialDrag, eventData);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.BeginDrag, eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.Drag, eventData);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			Execute(EventTriggerType.EndDrag, eventData);
		}

		public virtual void OnDrop(PointerEventData eventData)
		{
			Execute(EventTriggerType.Drop, eventData);
		}
	}
}
