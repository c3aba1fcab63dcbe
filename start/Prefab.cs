using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LandeLor.Game.Dy;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Start
{
	/// <summary>
	/// Builds what a prefab would hold, in code: a game object with a component whose empty serialized references
	/// are filled as the editor would have them (a child object with the component for a component field, a new
	/// asset for a ScriptableObject, a blank placeholder for art). It is built as a prefab asset (outside the
	/// scene), so nothing runs until it is instantiated, as with a prefab.
	/// A field named "...Prefab" refers to another prefab asset (built the same way, not a child); a script's own
	/// LayoutUGUIRuntime sits on its object and gets a blank layout holding the views its scripts ask for (BlankLayout).
	/// </summary>
	public static class Prefab
	{
		/// <summary>
		/// Per field (by "Type.field", the type that declares it): the object a prefab holds there instead of the default
		/// (GameWorld gives the parts of the game's prefabs; a test may give its own).
		/// </summary>
		public static readonly Dictionary<string, Func<Transform, object>> overrides = new Dictionary<string, Func<Transform, object>>();

		/// <summary>A prefab asset holding a wired T (Instantiate it to run it).</summary>
		public static T Build<T>(string name = null, int depth = 3) where T : Component
		{
			return (T)Build(typeof(T), name, depth);
		}

		/// <summary>A prefab asset holding a wired component of the type.</summary>
		public static Component Build(Type type, string name = null, int depth = 3)
		{
			GameObject go = Engine.NewPrefab(name ?? type.Name);
			if (IsUI(type) || OnCanvas(type))
			{
				go.AddComponent<RectTransform>();
			}
			Component c = go.AddComponent(type);
			Wire(c, depth);
			FillLayouts(go);
			return c;
		}

		/// <summary>Gives each layout runtime of the object that has no layout data a blank layout (BlankLayout).</summary>
		public static void FillLayouts(GameObject go)
		{
			foreach (LanbeTix.Gfx.LayoutUGUIRuntime runtime in go.GetComponentsInChildren<LanbeTix.Gfx.LayoutUGUIRuntime>(true))
			{
				FieldInfo data = typeof(LanbeTix.Gfx.LayoutUGUIRuntime).GetField("m_layoutData", BindingFlags.Instance | BindingFlags.NonPublic);
				TextAsset asset = (TextAsset)data.GetValue(runtime);
				if (asset == null || asset.bytes.Length == 0)
				{
					BlankLayout.Fill(runtime);
				}
			}
		}

		/// <summary>Builds T and instantiates it into the scene (Awake, OnEnable run).</summary>
		public static T Create<T>(string name = null, int depth = 3) where T : Component
		{
			T c = UnityEngine.Object.Instantiate(Build<T>(name, depth));
			c.name = name ?? typeof(T).Name;
			return c;
		}

		/// <summary>A list of count children of the owner, each with a wired T (for a list field of parts).</summary>
		public static List<T> List<T>(Transform owner, string name, int count) where T : Component
		{
			List<T> list = new List<T>();
			for (int i = 0; i < count; i++)
			{
				T c = Part(owner, name + "_" + i, typeof(T)).gameObject.AddComponent<T>();
				Wire(c, 1);
				list.Add(c);
			}
			return list;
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
					object current = f.GetValue(target);
					if (current != null && !(current is UnityEngine.Object && !(UnityEngine.Object)current) && !(current is IList && ((IList)current).Count == 0))
					{
						// Set already (an empty list the field starts with is what the prefab's list replaces).
						continue;
					}
					Func<Transform, object> make;
					if (overrides.TryGetValue(t.Name + "." + f.Name, out make))
					{
						f.SetValue(target, make(owner));
						continue;
					}
					object value = Make(f.FieldType, f.Name, owner, depth, target);
					if (value != null)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static object Make(Type type, string name, Transform owner, int depth, object target)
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
			bool isPrefab = name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
			if (type == typeof(GameObject))
			{
				if (isPrefab)
				{
					return Engine.NewPrefab(name);
				}
				return owner != null ? Child(owner, name).gameObject : null;
			}
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				if (owner == null)
				{
					return null;
				}
				if (name.TrimStart('m', '_').Equals("rectTransform", StringComparison.OrdinalIgnoreCase))
				{
					// The script's own RectTransform.
					return owner as RectTransform;
				}
				Transform child = Child(owner, name);
				return type == typeof(RectTransform) ? (object)(child as RectTransform ?? child.gameObject.AddComponent<RectTransform>()) : child;
			}
			if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
			{
				return null;
			}
			if (owner != null && (type == typeof(UnlimitedScroll) || type == typeof(UnuniformUnlimitedScroll) || type == typeof(LanbeTix.Gfx.LayoutUGUIScrollSupport) || type == typeof(ScrollFocus)))
			{
				return List(owner, name, type, target);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (owner == null || depth <= 0)
				{
					return null;
				}
				if (isPrefab)
				{
					return Build(type, name, depth - 1);
				}
				if (type == typeof(LanbeTix.Gfx.LayoutUGUIRuntime) && owner.GetComponent<LanbeTix.Gfx.ILayoutUGUIPaste>() != null)
				{
					return owner.GetComponent(type) ?? owner.gameObject.AddComponent(type);
				}
				for (Transform t = owner.parent; t != null; t = t.parent)
				{
					// A reference back to a script above (a part's owner): the one the prefab holds there.
					Component above = t.GetComponent(type);
					if (above != null)
					{
						return above;
					}
				}
				Component c = Part(owner, name, type).gameObject.AddComponent(type);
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

		/// <summary>
		/// A list of a view: a ScrollRect with its content, the scroll (UnlimitedScroll, UnuniformUnlimitedScroll) on the
		/// content, holding the item data of its rows and reporting its rows to the view's OnUpdate... method (the
		/// persistent call the prefab sets; see ListRows), or a LayoutUGUIScrollSupport on the ScrollRect; a ScrollFocus
		/// (which scrolls the ScrollRect above it) sits on the content too.
		/// </summary>
		public static Component List(Transform owner, string name, Type type, object view)
		{
			GameObject frame = new GameObject(name, typeof(RectTransform));
			frame.transform.SetParent(owner, false);
			ScrollRect rect = frame.AddComponent<ScrollRect>();
			GameObject content = new GameObject("content", typeof(RectTransform));
			content.transform.SetParent(frame.transform, false);
			rect.content = (RectTransform)content.transform;
			if (type == typeof(LanbeTix.Gfx.LayoutUGUIScrollSupport))
			{
				return frame.AddComponent(type);
			}
			content.AddComponent<LayoutElement>();
			Component scroll = content.AddComponent(type);
			FieldInfo onUpdate = type.GetField("onUpdateItem");
			MethodInfo listener = view is UnityEngine.Object ? ListRows.Listener(view.GetType(), type, name) : null;
			if (onUpdate != null && listener != null)
			{
				PersistentCall(onUpdate.GetValue(scroll), (UnityEngine.Object)view, listener.Name);
			}
			FieldInfo items = type.GetField("m_itemBaseList", BindingFlags.Instance | BindingFlags.NonPublic);
			if (items != null && view is UnityEngine.Object)
			{
				((List<ScrollItemData>)items.GetValue(scroll)).AddRange(ListRows.Items(view.GetType(), name, type));
			}
			return scroll;
		}

		/// <summary>Adds to the event a persistent call of the target's method, as a prefab or scene file sets it.</summary>
		public static void PersistentCall(object unityEvent, UnityEngine.Object target, string method)
		{
			typeof(UnityEngine.Events.UnityEventBase).GetMethod("AddPersistentCall", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(unityEvent, new object[] { target, method });
		}

		/// <summary>Where a part of the type sits: a child of the owner (a uGUI part inside its own holder view, as a layout's art places it).</summary>
		static Transform Part(Transform owner, string name, Type type)
		{
			Transform at = Child(owner, name);
			if (owner is RectTransform && IsUI(type))
			{
				at = Child(at, name + "_part");
			}
			return at;
		}

		/// <summary>A script that lives in a uGUI hierarchy (its object has a RectTransform).</summary>
		static bool IsUI(Type type)
		{
			return typeof(LanbeTix.Gfx.ILayoutUGUIPaste).IsAssignableFrom(type) || typeof(LanbeTix.Gfx.LayoutUGUIRuntime).IsAssignableFrom(type)
				|| typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type);
		}

		/// <summary>A script that requires a CanvasRenderer: a uGUI canvas draws its object, so the object has a RectTransform.</summary>
		static bool OnCanvas(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
			{
				if (required.m_Type0 == typeof(CanvasRenderer) || required.m_Type1 == typeof(CanvasRenderer) || required.m_Type2 == typeof(CanvasRenderer))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>A child object (with a RectTransform under a uGUI object).</summary>
		static Transform Child(Transform owner, string name)
		{
			GameObject go = owner is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.transform.SetParent(owner, false);
			return go.transform;
		}
	}
}
