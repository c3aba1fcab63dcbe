// Stand-in for Unity's coroutine types (Unity engine): Coroutine and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of what a coroutine may yield to wait.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators (nested ones run inside) and what it waits for.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		internal bool m_finished;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		readonly List<Coroutine> m_waiters = new List<Coroutine>();
		object m_waitFor;
		int m_waitFrame;
		float m_waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_root = routine;
			m_methodName = methodName;
			m_stack.Push(routine);
		}

		internal void Stop()
		{
			m_finished = true;
			m_stack.Clear();
		}

		/// <summary>Whether what the coroutine waits for is over, in the given phase of the frame.</summary>
		internal bool IsReady(Engine.Phase phase)
		{
			if (m_finished)
			{
				return false;
			}
			object w = m_waitFor;
			if (w is WaitForEndOfFrame)
			{
				return phase == Engine.Phase.EndOfFrame;
			}
			if (phase == Engine.Phase.EndOfFrame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= m_waitUntil;
			}
			if (w is WaitForSecondsRealtime)
			{
				return Time.realtimeSinceStartup >= m_waitUntil;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).m_finished;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return Time.frameCount > m_waitFrame;
		}

		/// <summary>Runs the coroutine until it yields again or ends.</summary>
		internal void Step(Engine.Phase phase)
		{
			while (!m_finished && m_stack.Count > 0)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_finished)
				{
					return;
				}
				if (!moved)
				{
					m_stack.Pop();
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					m_stack.Push(nested);
					continue;
				}
				m_waitFor = yielded;
				m_waitFrame = Time.frameCount;
				Coroutine awaited = yielded as Coroutine;
				if (awaited != null && !awaited.m_finished)
				{
					awaited.m_waiters.Add(this);
				}
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
				{
					m_waitUntil = Time.time + seconds.m_Seconds;
				}
				WaitForSecondsRealtime real = yielded as WaitForSecondsRealtime;
				if (real != null)
				{
					m_waitUntil = Time.realtimeSinceStartup + real.waitTime;
				}
				return;
			}
			m_finished = true;
			// Those that wait on this one go on at once, in the same pass, as in Unity.
			foreach (Coroutine waiter in m_waiters.ToArray())
			{
				if (waiter.m_waitFor == this && !waiter.m_finished && !waiter.m_owner.m_destroyed)
				{
					waiter.Step(phase);
				}
			}
			m_waiters.Clear();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public class WaitForSecondsRealtime : YieldInstruction
	{
		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A yield instruction that waits while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	/// <summary>An operation that ends some time later; coroutines wait on it until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> m_isDone;
		bool m_done;

		public bool isDone
		{
			get
			{
				if (!m_done && (m_isDone == null || m_isDone()))
				{
					m_done = true;
				}
				return m_done;
			}
		}

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public bool allowSceneActivation { get; set; } = true;
	}
}
