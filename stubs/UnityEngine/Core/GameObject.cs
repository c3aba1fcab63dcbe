// Stand-in for UnityEngine.GameObject (Unity engine): a node of the scene with its components and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A game object: a Transform, a list of components and an active flag.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		internal bool m_isPrefabAsset;
		Transform m_transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.Attach(this);
			m_components.Add(m_transform);
			if (register)
			{
				Engine.Register(this);
			}
		}

		/// <summary>Replaces the plain Transform by a RectTransform (as Unity does when a RectTransform is added).</summary>
		internal void UseRectTransform()
		{
			if (m_transform is RectTransform)
			{
				return;
			}
			RectTransform rect = new RectTransform();
			rect.Attach(this);
			rect.TakeOver(m_transform);
			m_components[m_components.IndexOf(m_transform)] = rect;
			m_transform.m_destroyed = true;
			m_transform = rect;
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which accepts only layers 0 to 31 and
		/// logs an error for any other value.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		/// <summary>Active in the scene: itself and every parent active, and not part of a prefab asset.</summary>
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.gameObject.m_activeSelf || t.gameObject.m_isPrefabAsset)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		internal bool IsInPrefabAsset
		{
			get { return m_transform.root.gameObject.m_isPrefabAsset; }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (wasActive != activeInHierarchy)
			{
				ActivateHierarchyChanged();
			}
		}

		/// <summary>Runs Awake/OnEnable or OnDisable on every behaviour below whose activity changed.</summary>
		internal void ActivateHierarchyChanged()
		{
			List<Component> all = new List<Component>();
			CollectComponents(all, true);
			foreach (Component c in all)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed)
				{
					mb.RefreshActiveState();
				}
			}
		}

		void CollectComponents(List<Component> into, bool recursive)
		{
			into.AddRange(m_components);
			if (recursive)
			{
				foreach (Transform child in m_transform.m_children.ToArray())
				{
					child.gameObject.CollectComponents(into, true);
				}
			}
		}

		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.AllGameObjects())
				{
					if (go.transform.m_parent == null && go.name == rootName && go.activeInHierarchy)
					{
						if (slash < 0)
						{
							return go;
						}
						Transform found = go.transform.Find(path.Substring(slash + 1));
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			if (componentType == typeof(RectTransform))
			{
				UseRectTransform();
				return m_transform;
			}
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent req = (RequireComponent)attr;
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.RefreshActiveState();
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			m_components.Remove(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
				{
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return null;
			}
			Component own = GetComponent(type);
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in m_transform.m_children)
			{
				Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			result.AddRange(GetComponents<T>());
			foreach (Transform child in m_transform.m_children)
			{
				child.gameObject.GetComponentsInChildren(includeInactive, result);
			}
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					result.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return result.ToArray();
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			bool wasActive = activeInHierarchy;
			// OnDisable / OnDestroy run while the object and its components are still alive, as in Unity.
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.OnDestroying(wasActive);
				}
			}
			foreach (Component c in m_components.ToArray())
			{
				c.m_destroyed = true;
			}
			if (m_transform.m_parent != null)
			{
				m_transform.m_parent.m_children.Remove(m_transform);
				m_transform.m_parent = null;
			}
			base.DestroyNow();
			Engine.Unregister(this);
		}
	}
}
