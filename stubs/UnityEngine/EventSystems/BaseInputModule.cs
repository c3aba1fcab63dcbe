// Stand-in for UnityEngine.EventSystems.BaseInputModule (Unity engine UI): the base of an input module, which
// the event system runs each frame to turn the game's pointers into UI events (see ExecuteEvents).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>An input module sits beside the EventSystem and sends events from Process().</summary>
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

		EventSystem m_EventSystem;

		protected EventSystem eventSystem
		{
			get { return m_EventSystem; }
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_RaycastResultCache = new List<RaycastResult>();
			m_EventSystem = null;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystem = GetComponent<EventSystem>();
			if (m_EventSystem != null)
			{
				m_EventSystem.UpdateModules();
			}
		}

		protected override void OnDisable()
		{
			if (m_EventSystem != null)
			{
				m_EventSystem.UpdateModules();
			}
			base.OnDisable();
		}

		/// <summary>Reads the input and sends the events; called once a frame while the module is active.</summary>
		public abstract void Process();

		/// <summary>The first hit that has an object.</summary>
		protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
		{
			foreach (RaycastResult r in candidates)
			{
				if (r.gameObject != null)
				{
					return r;
				}
			}
			return new RaycastResult();
		}

		/// <summary>Sends exit to the objects the pointer left and enter to those it entered, up to their common parent.</summary>
		protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
		{
			if (newEnterTarget == null || currentPointerData.pointerEnter == null)
			{
				foreach (GameObject h in currentPointerData.hovered.ToArray())
				{
					ExecuteEvents.Execute(h, currentPointerData, ExecuteEvents.pointerExitHandler);
				}
				currentPointerData.hovered.Clear();
				if (newEnterTarget == null)
				{
					currentPointerData.pointerEnter = null;
					return;
				}
			}
			if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget != null)
			{
				return;
			}
			GameObject commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
			if (currentPointerData.pointerEnter != null)
			{
				for (Transform t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
				{
					if (commonRoot != null && commonRoot.transform == t)
					{
						break;
					}
					ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
					currentPointerData.hovered.Remove(t.gameObject);
				}
			}
			currentPointerData.pointerEnter = newEnterTarget;
			if (newEnterTarget != null)
			{
				for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
				{
					ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
					currentPointerData.hovered.Add(t.gameObject);
				}
			}
		}

		/// <summary>The nearest object that is a parent (or self) of both.</summary>
		protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
		{
			if (g1 == null || g2 == null)
			{
				return null;
			}
			for (Transform t1 = g1.transform; t1 != null; t1 = t1.parent)
			{
				for (Transform t2 = g2.transform; t2 != null; t2 = t2.parent)
				{
					if (t1 == t2)
					{
						return t1.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>Whether the pointer is over a UI object (as the module last saw it).</summary>
		public virtual bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		/// <summary>Whether the module wants to run this frame.</summary>
		public virtual bool ShouldActivateModule()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		public virtual void DeactivateModule()
		{
		}

		public virtual void ActivateModule()
		{
		}

		/// <summary>Called every frame on every module, active or not.</summary>
		public virtual void UpdateModule()
		{
		}

		public virtual bool IsModuleSupported()
		{
			return true;
		}
	}
}
