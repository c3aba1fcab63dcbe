// Stand-in for UnityEngine.Object (Unity engine): names, Unity's null rules, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object. Once destroyed it compares equal to null, as in Unity.
	/// </summary>
	public class Object
	{
		static int s_nextInstanceID = 1;

		int m_instanceID = s_nextInstanceID++;
		internal bool m_destroyed;
		string m_name = "";

		/// <summary>The object's name; a component's name is its game object's.</summary>
		public string name
		{
			get { return NameOwner.m_name; }
			set { NameOwner.m_name = value ?? ""; }
		}

		internal virtual Object NameOwner
		{
			get { return this; }
		}

		public int GetInstanceID()
		{
			return m_instanceID;
		}

		public override string ToString()
		{
			// Reads the object's own field, so a component prints with an empty name here, where
			// Unity prints its game object's name.
			return m_name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x);
			bool yn = IsNull(y);
			if (xn || yn)
			{
				return xn && yn;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		/// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (IsNull(obj))
			{
				return;
			}
			// allowDestroyingAssets is ignored and any object is destroyed at once; Unity refuses
			// to destroy an asset unless it is true.
			obj.DestroyNow();
		}

		public static void DestroyObject(Object obj, float t = 0f)
		{
			Destroy(obj, t);
		}

		/// <summary>Marks the object destroyed; GameObject and Component take their parts with them.</summary>
		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}

		/// <summary>Every live object of the type among the active game objects and their components.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						result.Add(c);
					}
				}
			}
			return result.ToArray();
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return CloneObject(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return CloneObject(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return CloneObject(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return CloneObject(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return CloneObject(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)CloneObject(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)CloneObject(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)CloneObject(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)CloneObject(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)CloneObject(original, parent, true, position, rotation);
		}

		static Object CloneObject(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
			{
				sourceGo = sourceComponent.gameObject;
			}
			if (sourceGo == null)
			{
				// An asset (material, scriptable object ...): a shallow copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_instanceID = s_nextInstanceID++;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneHierarchy(sourceGo, map);
			clone.name = sourceGo.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				RemapFields(pair.Value, map);
			}

			Transform t = clone.transform;
			if (parent != null)
			{
				t.SetParent(parent, worldPositionStays);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			Engine.Register(clone);
			clone.ActivateHierarchyChanged();
			if (sourceComponent != null)
			{
				return map[sourceComponent];
			}
			return clone;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.m_activeSelf = source.m_activeSelf;
			go.layer = source.layer;
			map[source] = go;
			foreach (Component c in source.m_components)
			{
				if (c.m_destroyed)
				{
					continue;
				}
				Component copy;
				if (c is Transform)
				{
					go.transform.CopyLocalFrom((Transform)c);
					copy = go.transform;
				}
				else
				{
					copy = (Component)c.MemberwiseClone();
					copy.m_instanceID = s_nextInstanceID++;
					copy.ResetRuntimeState(go);
					FreshUnserialized(copy);
					go.m_components.Add(copy);
				}
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.transform.m_parent = go.transform;
				go.transform.m_children.Add(childCopy.transform);
			}
			return go;
		}

		/// <summary>
		/// A script's fields that Unity doesn't serialize (neither public nor [SerializeField], or [NonSerialized]) and that
		/// hold an object of their own (a queue, a dictionary, a delegate...) start on the copy as on a new instance, as
		/// Instantiate constructs the script and copies only what is serialized: the copy shares none with its original.
		/// </summary>
		static void FreshUnserialized(Component copy)
		{
			Component fresh = null;
			for (Type type = copy.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Unserialized fields of a value type, string or engine-object type are
					// skipped, so the copy keeps the original's values, where Unity gives them the
					// values a new instance starts with.
					if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)
						|| ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized))
					{
						continue;
					}
					if (fresh == null)
					{
						fresh = (Component)Activator.CreateInstance(copy.GetType(), true);
					}
					f.SetValue(copy, f.GetValue(fresh));
				}
			}
		}

		static void RemapFields(Object target, Dictionary<Object, Object> map)
		{
			if (target is GameObject || target is Transform)
			{
				return;
			}
			for (Type type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(target);
					object mapped = RemapValue(value, map, f.FieldType);
					if (!ReferenceEquals(mapped, value))
					{
						f.SetValue(target, mapped);
					}
				}
			}
		}

		static object RemapValue(object value, Dictionary<Object, Object> map, Type fieldType)
		{
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			Events.UnityEventBase unityEvent = value as Events.UnityEventBase;
			if (unityEvent != null)
			{
				return unityEvent.CloneForInstantiate(target =>
				{
					Object mapped;
					return target != null && map.TryGetValue(target, out mapped) ? mapped : target;
				});
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Type element = array.GetType().GetElementType();
				if (!typeof(Object).IsAssignableFrom(element))
				{
					// An array, or below a List, whose elements are not engine objects stays the
					// same instance on original and copy here; Unity's serialized copy gives the
					// copy its own.
					return value;
				}
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(RemapValue(array.GetValue(i), map, element), i);
				}
				return copy;
			}
			Type vt = value.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(vt.GetGenericArguments()[0]))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in list)
				{
					copy.Add(RemapValue(item, map, vt.GetGenericArguments()[0]));
				}
				return copy;
			}
			// A serialized field of a plain class is likewise shared with the original here, where
			// Unity copies its contents.
			return value;
		}
	}
}
