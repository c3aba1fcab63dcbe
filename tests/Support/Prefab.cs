using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace LandeLor.Tests
{
	/// <summary>
	/// Builds what a prefab would hold, in code: a game object with a component whose empty serialized references
	/// are filled as the editor would have them (a child object with the component for a component field, a new
	/// asset for a ScriptableObject, a blank placeholder for art). It is built as a prefab asset (outside the
	/// scene), so nothing runs until it is instantiated, as with a prefab.
	/// </summary>
	public static class Prefab
	{
		/// <summary>Per field: a test may give the object for a field (by "Type.field") instead of the default.</summary>
		public static readonly Dictionary<string, Func<Transform, object>> overrides = new Dictionary<string, Func<Transform, object>>();

		/// <summary>A prefab asset holding a wired T (Instantiate it to run it).</summary>
		public static T Build<T>(string name = null, int depth = 3) where T : Component
		{
			GameObject go = Engine.NewPrefab(name ?? typeof(T).Name);
			T c = go.AddComponent<T>();
			Wire(c, depth);
			return c;
		}

		/// <summary>Builds T and instantiates it into the scene (Awake, OnEnable run).</summary>
		public static T Create<T>(string name = null, int depth = 3) where T : Component
		{
			T c = UnityEngine.Object.Instantiate(Build<T>(name, depth));
			c.name = name ?? typeof(T).Name;
			return c;
		}

		/// <summary>Fills the empty serialized references of an object (and of what it creates, depth levels down).</summary>
		public static void Wire(object target, int depth)
		{
			Transform owner = target is Component ? ((Component)target).transform : null;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
					{
						continue;
					}
					if (f.GetValue(target) != null && !(f.GetValue(target) is UnityEngine.Object && !(UnityEngine.Object)f.GetValue(target)))
					{
						continue;
					}
					Func<Transform, object> make;
					if (overrides.TryGetValue(t.Name + "." + f.Name, out make))
					{
						f.SetValue(target, make(owner));
						continue;
					}
					object value = Make(f.FieldType, f.Name, owner, depth);
					if (value != null)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static object Make(Type type, string name, Transform owner, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject))
			{
				return owner != null ? Child(owner, name).gameObject : null;
			}
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				if (owner == null)
				{
					return null;
				}
				Transform child = Child(owner, name);
				return type == typeof(RectTransform) ? (object)child.gameObject.AddComponent<RectTransform>() : child;
			}
			if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
			{
				return null;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (owner == null || depth <= 0)
				{
					return null;
				}
				Component c = Child(owner, name).gameObject.AddComponent(type);
				Wire(c, depth - 1);
				return c;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				if (depth > 0)
				{
					Wire(so, depth - 1);
				}
				return so;
			}
			if (type == typeof(TextAsset))
			{
				return new TextAsset("");
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				return ctor != null ? ctor.Invoke(null) : null;
			}
			if (!type.IsValueType && type.GetCustomAttribute<SerializableAttribute>() != null && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type))
			{
				object plain = Activator.CreateInstance(type);
				if (depth > 0)
				{
					Wire(plain, depth - 1);
				}
				return plain;
			}
			return null;
		}

		static Transform Child(Transform owner, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(owner, false);
			return go.transform;
		}
	}
}
