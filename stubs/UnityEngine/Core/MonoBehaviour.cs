// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the script lifecycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A script component. The engine calls Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy
	/// as Unity does, and steps its coroutines once a frame.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_isEnabled;
		internal bool m_started;
		internal List<Coroutine> m_coroutines = new List<Coroutine>();
		internal List<Engine.Invocation> m_invocations = new List<Engine.Invocation>();

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_awoken = false;
			m_isEnabled = false;
			m_started = false;
			m_coroutines = new List<Coroutine>();
			m_invocations = new List<Engine.Invocation>();
		}

		/// <summary>Brings the lifecycle in line with the game object's activity and the enabled flag.</summary>
		internal void RefreshActiveState()
		{
			if (m_destroyed || gameObject == null)
			{
				return;
			}
			bool active = gameObject.activeInHierarchy;
			if (active && !m_awoken)
			{
				m_awoken = true;
				Engine.Track(this);
				Engine.CallMessage(this, "Awake");
				if (m_destroyed || !gameObject.activeInHierarchy)
				{
					return;
				}
			}
			bool shouldEnable = active && m_enabled;
			if (shouldEnable && !m_isEnabled)
			{
				m_isEnabled = true;
				Engine.CallMessage(this, "OnEnable");
			}
			else if (!shouldEnable && m_isEnabled)
			{
				m_isEnabled = false;
				Engine.CallMessage(this, "OnDisable");
			}
			if (!active)
			{
				StopAllCoroutines();
			}
		}

		internal void OnDestroying(bool wasActive)
		{
			if (m_destroyed)
			{
				return;
			}
			if (m_isEnabled)
			{
				m_isEnabled = false;
				Engine.CallMessage(this, "OnDisable");
			}
			StopAllCoroutines();
			m_invocations.Clear();
			if (m_awoken)
			{
				Engine.CallMessage(this, "OnDestroy");
			}
			Engine.Untrack(this);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineNamed(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)method.Invoke(this, value == null ? null : new object[] { value });
			return StartCoroutineNamed(routine, methodName);
		}

		Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (m_destroyed || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			m_coroutines.Add(co);
			co.Step(Engine.Phase.Immediate);
			if (co.m_finished)
			{
				m_coroutines.Remove(co);
			}
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
				m_coroutines.Remove(routine);
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_coroutines.ToArray())
			{
				if (co.m_root == routine)
				{
					StopCoroutine(co);
				}
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_coroutines.ToArray())
			{
				if (co.m_methodName == methodName)
				{
					StopCoroutine(co);
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines.ToArray())
			{
				co.Stop();
			}
			m_coroutines.Clear();
		}

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			// A method name this class does not declare is dropped without a message when it comes
			// due in this stub, whereas Unity logs an error that the method couldn't be called.
			m_invocations.Add(new Engine.Invocation(methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// A repeatRate of zero or less makes this a one-time Invoke in this stub, since
			// Engine.RunInvocations removes an invocation whose repeat is not above zero, whereas
			// Unity throws an exception for such a rate.
			m_invocations.Add(new Engine.Invocation(methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke()
		{
			m_invocations.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			m_invocations.RemoveAll(i => i.m_methodName == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return m_invocations.Exists(i => i.m_methodName == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
