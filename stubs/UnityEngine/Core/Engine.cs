// Stand-in for the Unity player loop (Unity engine): the entry a host (a program or a test) calls to run the
// engine — register scene builders by name, load a scene, tick frames — and Time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop. A host registers a builder for each scene name, loads a scene and ticks frames;
	/// each tick runs Start, Update, the coroutines, LateUpdate, OnGUI, the end-of-frame coroutines and the destroys.
	/// </summary>
	public static class Engine
	{
		internal enum Phase
		{
			Immediate,
			Update,
			EndOfFrame,
		}

		internal sealed class Invocation
		{
			internal readonly string m_methodName;
			internal float m_time;
			internal readonly float m_repeat;

			internal Invocation(string methodName, float time, float repeat)
			{
				m_methodName = methodName;
				m_time = time;
				m_repeat = repeat;
			}
		}

		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> s_messageCache = new Dictionary<string, MethodInfo>();
		static readonly List<KeyValuePair<string, bool>> s_pendingScenes = new List<KeyValuePair<string, bool>>();
		static string s_activeScene = "";

		/// <summary>Called once a frame after Update, for engine parts that advance by themselves (animators, audio).</summary>
		public static event Action<float> onFrame;

		/// <summary>The seconds each Tick() advances by default.</summary>
		public static float frameTime = 1f / 30f;

		/// <summary>
		/// A prefab asset: an object outside the scene (no Awake, Start or Update, not found by Find) that
		/// Instantiate copies into the scene, as a prefab the host builds in code.
		/// </summary>
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_isPrefabAsset = true;
			return go;
		}

		/// <summary>Registers what builds a scene: SceneManager.LoadScene(name) calls it after clearing the old scene.</summary>
		public static void RegisterScene(string name, Action build)
		{
			s_sceneBuilders[name] = build;
		}

		public static bool HasScene(string name)
		{
			return s_sceneBuilders.ContainsKey(name);
		}

		/// <summary>
		/// Loads a scene at once: unless additive, destroys every object not kept by DontDestroyOnLoad and makes it the
		/// active scene; then builds it.
		/// </summary>
		public static void LoadScene(string name, bool additive = false)
		{
			Action build;
			if (!s_sceneBuilders.TryGetValue(name, out build))
			{
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered.");
			}
			if (!additive)
			{
				foreach (GameObject go in s_gameObjects.ToArray())
				{
					if (go.transform.m_parent == null && !go.m_dontDestroyOnLoad && !go.m_isPrefabAsset)
					{
						go.DestroyNow();
					}
				}
				s_activeScene = name;
			}
			build();
		}

		/// <summary>Queues a scene load for the start of the next frame, as Unity does.</summary>
		internal static void RequestScene(string name, bool additive)
		{
			if (!s_sceneBuilders.ContainsKey(name))
			{
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered.");
			}
			s_pendingScenes.Add(new KeyValuePair<string, bool>(name, additive));
		}

		internal static bool IsScenePending(string name)
		{
			return s_pendingScenes.Exists(p => p.Key == name);
		}

		public static string activeScene
		{
			get { return s_activeScene; }
		}

		/// <summary>Runs one frame of the given length in seconds (frameTime by default).</summary>
		public static void Tick(float deltaTime = -1f)
		{
			foreach (KeyValuePair<string, bool> scene in s_pendingScenes.ToArray())
			{
				s_pendingScenes.Remove(scene);
				LoadScene(scene.Key, scene.Value);
			}
			Time.Advance(deltaTime < 0f ? frameTime : deltaTime);

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_isEnabled && !mb.m_started && !mb.m_destroyed)
				{
					mb.m_started = true;
					object r = CallMessage(mb, "Start");
					System.Collections.IEnumerator routine = r as System.Collections.IEnumerator;
					if (routine != null && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_isEnabled && mb.m_started && !mb.m_destroyed)
				{
					CallMessage(mb, "Update");
				}
			}
			RunInvocations();
			StepCoroutines(Phase.Update);
			if (onFrame != null)
			{
				onFrame(Time.deltaTime);
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_isEnabled && mb.m_started && !mb.m_destroyed)
				{
					CallMessage(mb, "LateUpdate");
				}
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_isEnabled && !mb.m_destroyed)
				{
					CallMessage(mb, "OnGUI");
				}
			}
			StepCoroutines(Phase.EndOfFrame);
			ProcessDestroys();
		}

		/// <summary>Ticks frames until the condition holds; false if it still fails after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = -1f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Tick(deltaTime);
			}
			return condition();
		}

		/// <summary>Ticks the given number of frames.</summary>
		public static void Run(int frames, float deltaTime = -1f)
		{
			for (int i = 0; i < frames; i++)
			{
				Tick(deltaTime);
			}
		}

		/// <summary>Destroys everything, forgets the scenes and resets the clock (for a fresh start, e.g. between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (go.transform.m_parent == null)
				{
					go.DestroyNow();
				}
			}
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			s_sceneBuilders.Clear();
			s_pendingScenes.Clear();
			s_activeScene = "";
			onFrame = null;
			Time.Reset();
		}

		static void StepCoroutines(Phase phase)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || mb.m_coroutines.Count == 0)
				{
					continue;
				}
				foreach (Coroutine co in mb.m_coroutines.ToArray())
				{
					if (co.IsReady(phase))
					{
						co.Step(phase);
					}
					if (co.m_finished)
					{
						mb.m_coroutines.Remove(co);
					}
				}
			}
		}

		static void RunInvocations()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || mb.m_invocations.Count == 0 || !mb.isActiveAndEnabled)
				{
					continue;
				}
				foreach (Invocation inv in mb.m_invocations.ToArray())
				{
					if (Time.time < inv.m_time)
					{
						continue;
					}
					if (inv.m_repeat > 0f)
					{
						inv.m_time += inv.m_repeat;
					}
					else
					{
						mb.m_invocations.Remove(inv);
					}
					MethodInfo method = FindMethod(mb.GetType(), inv.m_methodName, 0);
					if (method != null)
					{
						method.Invoke(mb, null);
					}
				}
			}
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> pair in s_destroyQueue.ToArray())
			{
				if (pair.Value <= Time.time)
				{
					s_destroyQueue.Remove(pair);
					pair.Key.DestroyNow();
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void Register(GameObject go)
		{
			s_gameObjects.Add(go);
			foreach (Transform child in go.transform.m_children)
			{
				Register(child.gameObject);
			}
		}

		internal static void Unregister(GameObject go)
		{
			s_gameObjects.Remove(go);
		}

		/// <summary>The game objects in the scene (not those of prefab assets).</summary>
		internal static IEnumerable<GameObject> AllGameObjects()
		{
			return s_gameObjects.FindAll(go => !go.IsInPrefabAsset);
		}

		internal static void Track(MonoBehaviour mb)
		{
			if (!s_behaviours.Contains(mb))
			{
				s_behaviours.Add(mb);
			}
		}

		internal static void Untrack(MonoBehaviour mb)
		{
			s_behaviours.Remove(mb);
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (s_messageCache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_messageCache[key] = found;
			return found;
		}

		/// <summary>Calls a message method (Awake, Start, Update …) if the script declares it; exceptions are logged.</summary>
		internal static object CallMessage(MonoBehaviour mb, string message)
		{
			MethodInfo method = FindMethod(mb.GetType(), message, 0);
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}

	/// <summary>The engine's clock, advanced by Engine.Tick.</summary>
	public static class Time
	{
		static float s_time;
		static float s_unscaledTime;
		static float s_deltaTime;
		static float s_unscaledDeltaTime;
		static int s_frameCount;
		static float s_realtimeOffset;

		public static float timeScale = 1f;

		public static float time
		{
			get { return s_time; }
		}

		public static float deltaTime
		{
			get { return s_deltaTime; }
		}

		public static float unscaledTime
		{
			get { return s_unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_unscaledDeltaTime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		/// <summary>Seconds since start: the engine clock, which a host's ticks also advance.</summary>
		public static float realtimeSinceStartup
		{
			get { return s_realtimeOffset + s_unscaledTime; }
		}

		internal static void Advance(float dt)
		{
			s_unscaledDeltaTime = dt;
			s_deltaTime = dt * timeScale;
			s_unscaledTime += dt;
			s_time += s_deltaTime;
			s_frameCount++;
		}

		internal static void Reset()
		{
			s_realtimeOffset = realtimeSinceStartup;
			s_time = 0f;
			s_unscaledTime = 0f;
			s_deltaTime = 0f;
			s_unscaledDeltaTime = 0f;
			timeScale = 1f;
		}
	}
}
