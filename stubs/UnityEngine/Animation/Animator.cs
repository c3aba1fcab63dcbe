// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters and, per layer, the current state and the
// one a cross-fade leads to. Each frame (Engine.onFrame) an enabled Animator of an active object advances its
// states by Time.deltaTime * speed, ends cross-fades and calls its state machine behaviours (enter, update, exit),
// as Update(deltaTime) does at once. A state the controller lists takes its clip's length and looping; any other
// state name plays as a 1-second clip that does not loop. Nothing is posed.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>Runs an animation state machine (a RuntimeAnimatorController) on a game object.</summary>
	public class Animator : Behaviour
	{
		/// <summary>A state being played on a layer.</summary>
		sealed class StateRun
		{
			internal int m_hash;
			internal AnimationClip m_clip;
			internal float m_time;
			internal bool m_entered;

			internal float length
			{
				get { return m_clip != null && m_clip.length > 0f ? m_clip.length : 1f; }
			}

			internal bool loop
			{
				get { return m_clip != null && m_clip.isLooping; }
			}
		}

		/// <summary>A layer: its current state and, during a cross-fade, the next one.</summary>
		sealed class Layer
		{
			internal StateRun m_current;
			internal StateRun m_next;
			internal float m_fadeDuration;
			internal float m_fadeElapsed;
			internal readonly List<StateRun> m_exited = new List<StateRun>();
		}

		static readonly List<Animator> s_all = new List<Animator>();
		static uint[] s_crcTable;

		RuntimeAnimatorController m_controller;
		List<StateMachineBehaviour> m_behaviours = new List<StateMachineBehaviour>();
		Dictionary<int, Layer> m_layers = new Dictionary<int, Layer>();
		Dictionary<int, float> m_floats = new Dictionary<int, float>();
		Dictionary<int, int> m_ints = new Dictionary<int, int>();
		Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		bool m_stopped;

		public Animator()
		{
			Register();
		}

		/// <summary>How fast the states play (1: normal, 0: frozen).</summary>
		public float speed { get; set; } = 1f;

		public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

		/// <summary>The state machine; setting it starts over from no state, with fresh copies of its behaviours.</summary>
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set
			{
				if (ReferenceEquals(m_controller, value))
				{
					return;
				}
				m_controller = value;
				m_layers.Clear();
				m_behaviours.Clear();
				if (value != null)
				{
					foreach (StateMachineBehaviour prototype in value.m_behaviours)
					{
						if (prototype != null)
						{
							m_behaviours.Add(Object.Instantiate(prototype));
						}
					}
				}
			}
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			// A copy made by Instantiate gets its own parameters, behaviours and states.
			m_floats = new Dictionary<int, float>(m_floats);
			m_ints = new Dictionary<int, int>(m_ints);
			m_bools = new Dictionary<int, bool>(m_bools);
			m_layers = new Dictionary<int, Layer>();
			m_behaviours = new List<StateMachineBehaviour>();
			RuntimeAnimatorController controller = m_controller;
			m_controller = null;
			runtimeAnimatorController = controller;
			m_stopped = false;
			Register();
		}

		void Register()
		{
			lock (s_all)
			{
				s_all.Add(this);
			}
			Engine.onFrame -= Step;
			Engine.onFrame += Step;
		}

		/// <summary>Once a frame: every enabled Animator of an active object advances by deltaTime.</summary>
		static void Step(float deltaTime)
		{
			Animator[] all;
			lock (s_all)
			{
				s_all.RemoveAll(a => a == null);
				all = s_all.ToArray();
			}
			foreach (Animator animator in all)
			{
				if (animator != null && animator.isActiveAndEnabled && !animator.m_stopped)
				{
					animator.Update(deltaTime);
				}
			}
		}

		// ---- hashes ----

		/// <summary>The hash of a state or parameter name (CRC-32 of its UTF-8 bytes, as in Unity).</summary>
		public static int StringToHash(string name)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[i] = c;
				}
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return unchecked((int)(crc ^ 0xFFFFFFFFu));
		}

		// ---- parameters ----

		public void SetFloat(string name, float value)
		{
			m_floats[StringToHash(name)] = value;
		}

		public void SetFloat(int id, float value)
		{
			m_floats[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float v;
			return m_floats.TryGetValue(id, out v) ? v : 0f;
		}

		public void SetBool(string name, bool value)
		{
			m_bools[StringToHash(name)] = value;
		}

		public void SetBool(int id, bool value)
		{
			m_bools[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			bool v;
			return m_bools.TryGetValue(id, out v) && v;
		}

		public void SetInteger(string name, int value)
		{
			m_ints[StringToHash(name)] = value;
		}

		public void SetInteger(int id, int value)
		{
			m_ints[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			int v;
			return m_ints.TryGetValue(id, out v) ? v : 0;
		}

		/// <summary>Sets a trigger (a bool that stays set until ResetTrigger; no transitions consume it here).</summary>
		public void SetTrigger(string name)
		{
			m_bools[StringToHash(name)] = true;
		}

		public void SetTrigger(int id)
		{
			m_bools[id] = true;
		}

		public void ResetTrigger(string name)
		{
			m_bools[StringToHash(name)] = false;
		}

		public void ResetTrigger(int id)
		{
			m_bools[id] = false;
		}

		// ---- states ----

		/// <summary>Whether the controller has a state with this name hash.</summary>
		public bool HasState(int layerIndex, int stateID)
		{
			return m_controller != null && m_controller.FindClip(stateID) != null;
		}

		Layer GetLayer(int layer)
		{
			if (layer < 0)
			{
				layer = 0;
			}
			Layer l;
			if (!m_layers.TryGetValue(layer, out l))
			{
				l = new Layer();
				m_layers.Add(layer, l);
			}
			return l;
		}

		StateRun MakeRun(int hash)
		{
			StateRun run = new StateRun();
			run.m_hash = hash;
			run.m_clip = m_controller != null ? m_controller.FindClip(hash) : null;
			return run;
		}

		/// <summary>Switches the layer to the state at once (normalizedTime: where to start; default: go on if it is already playing).</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Layer l = GetLayer(layer);
			StateRun run = l.m_current;
			if (run == null || run.m_hash != stateNameHash || l.m_next != null || !float.IsNegativeInfinity(normalizedTime))
			{
				run = MakeRun(stateNameHash);
				run.m_time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * run.length;
				SwitchTo(l, run);
			}
			m_stopped = false;
		}

		/// <summary>Switches the layer to the state at once, starting fixedTime seconds in.</summary>
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			PlayInFixedTime(StringToHash(stateName), layer, fixedTime);
		}

		public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			float length = MakeRun(stateNameHash).length;
			Play(stateNameHash, layer, float.IsNegativeInfinity(fixedTime) ? float.NegativeInfinity : fixedTime / length);
		}

		void SwitchTo(Layer l, StateRun run)
		{
			if (l.m_current != null && l.m_current.m_entered)
			{
				l.m_exited.Add(l.m_current);
			}
			if (l.m_next != null && l.m_next.m_entered)
			{
				l.m_exited.Add(l.m_next);
			}
			l.m_current = run;
			l.m_next = null;
			l.m_fadeDuration = 0f;
			l.m_fadeElapsed = 0f;
		}

		/// <summary>Fades to the state over normalizedTransitionDuration of the current state's length.</summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
		{
			CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset, normalizedTransitionTime);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
		{
			Layer l = GetLayer(layer);
			float currentLength = l.m_current != null ? l.m_current.length : 0f;
			StateRun run = MakeRun(stateHashName);
			float offset = float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset * run.length;
			StartFade(l, run, offset, normalizedTransitionDuration * currentLength);
		}

		/// <summary>Fades to the state over fixedTransitionDuration seconds.</summary>
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
		{
			CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset, normalizedTransitionTime);
		}

		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
		{
			Layer l = GetLayer(layer);
			StartFade(l, MakeRun(stateHashName), fixedTimeOffset, fixedTransitionDuration);
		}

		void StartFade(Layer l, StateRun run, float startTime, float duration)
		{
			m_stopped = false;
			run.m_time = startTime;
			if (l.m_current == null || duration <= 0f)
			{
				SwitchTo(l, run);
				return;
			}
			if (l.m_next != null)
			{
				// A fade during a fade: the state faded to so far becomes the one faded from.
				if (l.m_current.m_entered)
				{
					l.m_exited.Add(l.m_current);
				}
				l.m_current = l.m_next;
			}
			l.m_next = run;
			l.m_fadeDuration = duration;
			l.m_fadeElapsed = 0f;
		}

		/// <summary>Sets where the current state of the first layer is (normalized time).</summary>
		public void ForceStateNormalizedTime(float normalizedTime)
		{
			Layer l = GetLayer(0);
			if (l.m_current != null)
			{
				l.m_current.m_time = normalizedTime * l.m_current.length;
			}
		}

		/// <summary>Stops the Animator: its states no longer advance until Play or CrossFade.</summary>
		public void Stop()
		{
			m_stopped = true;
		}

		/// <summary>What the layer plays now.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l;
			if (!m_layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out l) || l.m_current == null)
			{
				return new AnimatorStateInfo();
			}
			return Info(l.m_current);
		}

		/// <summary>The state a cross-fade of the layer leads to (an empty info when not fading).</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Layer l;
			if (!m_layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out l) || l.m_next == null)
			{
				return new AnimatorStateInfo();
			}
			return Info(l.m_next);
		}

		/// <summary>The clip of the current state with its weight (1 - fade progress while fading).</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			Layer l;
			if (!m_layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out l) || l.m_current == null || l.m_current.m_clip == null)
			{
				return new AnimatorClipInfo[0];
			}
			return new AnimatorClipInfo[] { new AnimatorClipInfo(l.m_current.m_clip, 1f - FadeWeight(l)) };
		}

		/// <summary>The clip of the state faded to with its weight (fade progress); empty when not fading.</summary>
		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
		{
			Layer l;
			if (!m_layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out l) || l.m_next == null || l.m_next.m_clip == null)
			{
				return new AnimatorClipInfo[0];
			}
			return new AnimatorClipInfo[] { new AnimatorClipInfo(l.m_next.m_clip, FadeWeight(l)) };
		}

		/// <summary>The first of this Animator's state machine behaviours of type T.</summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour b in m_behaviours)
			{
				T found = b as T;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static float FadeWeight(Layer l)
		{
			if (l.m_next == null || l.m_fadeDuration <= 0f)
			{
				return 0f;
			}
			return Mathf.Clamp01(l.m_fadeElapsed / l.m_fadeDuration);
		}

		AnimatorStateInfo Info(StateRun run)
		{
			float length = run.length;
			return new AnimatorStateInfo(run.m_hash, run.m_time / length, length, 1f, run.loop);
		}

		/// <summary>
		/// Advances every layer by deltaTime * speed: states play on, cross-fades end, and the behaviours hear of
		/// the states left, entered and played.
		/// </summary>
		public void Update(float deltaTime)
		{
			float dt = deltaTime * speed;
			foreach (KeyValuePair<int, Layer> pair in new List<KeyValuePair<int, Layer>>(m_layers))
			{
				int index = pair.Key;
				Layer l = pair.Value;
				foreach (StateRun left in l.m_exited.ToArray())
				{
					Tell(left, index, 2);
				}
				l.m_exited.Clear();
				if (l.m_current == null)
				{
					continue;
				}
				if (!l.m_current.m_entered)
				{
					l.m_current.m_entered = true;
					Tell(l.m_current, index, 0);
				}
				if (l.m_next != null && !l.m_next.m_entered)
				{
					l.m_next.m_entered = true;
					Tell(l.m_next, index, 0);
				}
				l.m_current.m_time += dt;
				if (l.m_next != null)
				{
					l.m_next.m_time += dt;
					l.m_fadeElapsed += dt;
				}
				Tell(l.m_current, index, 1);
				if (l.m_next != null)
				{
					Tell(l.m_next, index, 1);
					if (l.m_fadeElapsed >= l.m_fadeDuration)
					{
						StateRun old = l.m_current;
						l.m_current = l.m_next;
						l.m_next = null;
						l.m_fadeDuration = 0f;
						l.m_fadeElapsed = 0f;
						Tell(old, index, 2);
					}
				}
			}
		}

		/// <summary>Calls the behaviours: what 0 = enter, 1 = update, 2 = exit.</summary>
		void Tell(StateRun run, int layerIndex, int what)
		{
			if (m_behaviours.Count == 0)
			{
				return;
			}
			AnimatorStateInfo info = Info(run);
			foreach (StateMachineBehaviour b in m_behaviours.ToArray())
			{
				if (b == null)
				{
					continue;
				}
				try
				{
					if (what == 0)
					{
						b.OnStateEnter(this, info, layerIndex);
					}
					else if (what == 1)
					{
						b.OnStateUpdate(this, info, layerIndex);
					}
					else
					{
						b.OnStateExit(this, info, layerIndex);
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
