// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine UI): the current event system, the UI raycast
// over every raycaster, the selected object, and the input module it runs each frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Each frame it runs its active input module, which turns pointers into events; RaycastAll finds what is
	/// under a pointer, front first.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		List<BaseInputModule> m_SystemInputModules = new List<BaseInputModule>();
		BaseInputModule m_CurrentInputModule;
		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		[SerializeField]
		int m_DragThreshold = 10;

		protected EventSystem()
		{
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_SystemInputModules = new List<BaseInputModule>();
			m_CurrentInputModule = null;
			m_CurrentSelected = null;
			m_SelectionGuard = false;
		}

		/// <summary>The event system in use: the first enabled one.</summary>
		public static EventSystem current
		{
			get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
			set
			{
				int index = s_EventSystems.IndexOf(value);
				if (index >= 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		/// <summary>How far in pixels a pointer moves before a drag begins.</summary>
		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public BaseInputModule currentInputModule
		{
			get { return m_CurrentInputModule; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		/// <summary>True while a selection change is in progress.</summary>
		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			m_CurrentSelected = selected;
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		/// <summary>Collects the input modules on this game object (called by a module when it is enabled or disabled).</summary>
		public void UpdateModules()
		{
			m_SystemInputModules.Clear();
			foreach (BaseInputModule module in GetComponents<BaseInputModule>())
			{
				if (module.IsActive())
				{
					m_SystemInputModules.Add(module);
				}
			}
		}

		/// <summary>Whether the mouse pointer is over a UI object (as the current input module last saw it).</summary>
		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(StandaloneInputModule.kMouseLeftId);
		}

		/// <summary>Whether the pointer (a touch's fingerId, or -1 for the mouse) is over a UI object.</summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);
		}

		/// <summary>Every UI object under the pointer, from all enabled raycasters, front first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster module in BaseRaycaster.s_Raycasters.ToArray())
			{
				if (module == null || !module.IsActive())
				{
					continue;
				}
				module.Raycast(eventData, raycastResults);
			}
			raycastResults.Sort(RaycastComparer);
		}

		static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
		{
			if (lhs.module != rhs.module)
			{
				Camera lhsCamera = lhs.module.eventCamera;
				Camera rhsCamera = rhs.module.eventCamera;
				if (lhsCamera != null && rhsCamera != null && lhsCamera.depth != rhsCamera.depth)
				{
					return rhsCamera.depth.CompareTo(lhsCamera.depth);
				}
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
				{
					return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				}
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
				{
					return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
				}
			}
			if (lhs.sortingOrder != rhs.sortingOrder)
			{
				return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			}
			if (lhs.depth != rhs.depth)
			{
				return rhs.depth.CompareTo(lhs.depth);
			}
			if (lhs.distance != rhs.distance)
			{
				return lhs.distance.CompareTo(rhs.distance);
			}
			return lhs.index.CompareTo(rhs.index);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = null;
			}
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		/// <summary>Runs the first module that wants to be active (switching modules as Unity does).</summary>
		protected virtual void Update()
		{
			if (current != this)
			{
				return;
			}
			foreach (BaseInputModule module in m_SystemInputModules.ToArray())
			{
				if (module != null)
				{
					module.UpdateModule();
				}
			}
			foreach (BaseInputModule module in m_SystemInputModules.ToArray())
			{
				if (module != null && module.IsModuleSupported() && module.ShouldActivateModule())
				{
					if (m_CurrentInputModule != module)
					{
						ChangeEventModule(module);
					}
					break;
				}
			}
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.Process();
			}
		}

		void ChangeEventModule(BaseInputModule module)
		{
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
			}
			if (module != null)
			{
				module.ActivateModule();
			}
			m_CurrentInputModule = module;
		}

		public override string ToString()
		{
			return "<b>Selected:</b>" + currentSelectedGameObject + "\n" + (m_CurrentInputModule != null ? m_CurrentInputModule.ToString() : "No module");
		}
	}
}
