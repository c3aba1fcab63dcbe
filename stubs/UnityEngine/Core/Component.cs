// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): parts attached to a game object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A part of a game object.
	/// </summary>
	public class Component : Object
	{
		GameObject m_gameObject;

		internal void Attach(GameObject owner)
		{
			m_gameObject = owner;
		}

		/// <summary>Called on a copy made by Instantiate before it is attached to its new game object.</summary>
		internal virtual void ResetRuntimeState(GameObject owner)
		{
			m_gameObject = owner;
			m_destroyed = false;
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		internal override Object NameOwner
		{
			get { return m_gameObject != null ? (Object)m_gameObject : this; }
		}

		public Transform transform
		{
			get { return m_gameObject != null ? m_gameObject.transform : null; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			m_gameObject.GetComponentsInChildren(includeInactive, result);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInParent<T>(includeInactive);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			// Destroying a Transform does nothing here and nothing is logged, unlike Unity, which
			// logs an error telling you to destroy the game object instead.
			if (this is Transform)
			{
				// A Transform goes with its game object only.
				return;
			}
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null)
			{
				mb.OnDestroying(m_gameObject != null && m_gameObject.activeInHierarchy);
			}
			if (m_gameObject != null)
			{
				m_gameObject.RemoveComponent(this);
			}
			base.DestroyNow();
		}
	}

	/// <summary>
	/// A component that can be enabled and disabled.
	/// </summary>
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
				{
					mb.RefreshActiveState();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; }
		}
	}
}
