// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): the listener lists shared by every UnityEvent.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	/// <summary>
	/// Keeps the persistent calls (target and method name, as a scene or prefab sets them) and the runtime
	/// listeners added by script, and invokes both in that order.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>A call stored with the event: a method of a target object, found by name when invoked.</summary>
		internal sealed class PersistentCall
		{
			internal Object m_Target;
			internal string m_MethodName;

			internal PersistentCall(Object target, string methodName)
			{
				m_Target = target;
				m_MethodName = methodName;
			}
		}

		internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal List<Delegate> m_Calls = new List<Delegate>();

		/// <summary>Adds a persistent call: the method named methodName of target, run on Invoke.</summary>
		internal void AddPersistentCall(Object target, string methodName)
		{
			m_PersistentCalls.Add(new PersistentCall(target, methodName));
		}

		public string GetPersistentMethodName(int index)
		{
			if (index < 0 || index >= m_PersistentCalls.Count)
			{
				throw new ArgumentOutOfRangeException("index", "Index out of range: the event has " + m_PersistentCalls.Count + " persistent listeners.");
			}
			return m_PersistentCalls[index].m_MethodName;
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		internal void AddCall(Delegate call)
		{
			if (call != null)
			{
				m_Calls.Add(call);
			}
		}

		/// <summary>Removes every listener equal to call (same target and method).</summary>
		internal void RemoveCall(Delegate call)
		{
			m_Calls.RemoveAll(c => c.Equals(call));
		}

		/// <summary>The listeners added by script, copied so that a listener may change the list.</summary>
		internal Delegate[] GetCalls()
		{
			return m_Calls.ToArray();
		}

		/// <summary>Runs the persistent calls (before the listeners, as Unity).</summary>
		internal void InvokePersistentCalls(object[] args)
		{
			foreach (PersistentCall pc in m_PersistentCalls.ToArray())
			{
				InvokePersistent(pc, args);
			}
		}

		static void InvokePersistent(PersistentCall pc, object[] args)
		{
			if (pc.m_Target == null || string.IsNullOrEmpty(pc.m_MethodName))
			{
				return;
			}
			MethodInfo method = FindMethod(pc.m_Target.GetType(), pc.m_MethodName, args);
			if (method == null)
			{
				return;
			}
			object[] callArgs = method.GetParameters().Length == 0 ? null : args;
			try
			{
				method.Invoke(pc.m_Target, callArgs);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>The public method of that name taking the event's arguments, or else none.</summary>
		static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			MethodInfo noArgs = null;
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != name || m.IsGenericMethodDefinition)
				{
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					noArgs = m;
					continue;
				}
				if (ps.Length != args.Length)
				{
					continue;
				}
				bool fits = true;
				for (int i = 0; i < ps.Length; i++)
				{
					if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
					{
						fits = false;
						break;
					}
				}
				if (fits)
				{
					return m;
				}
			}
			return noArgs;
		}

		/// <summary>A copy for Instantiate: the persistent calls travel with the copy (targets remapped), the runtime listeners do not.</summary>
		internal UnityEventBase CloneForInstantiate(Func<Object, Object> remap)
		{
			UnityEventBase copy = (UnityEventBase)MemberwiseClone();
			copy.m_Calls = new List<Delegate>();
			copy.m_PersistentCalls = new List<PersistentCall>();
			foreach (PersistentCall pc in m_PersistentCalls)
			{
				copy.m_PersistentCalls.Add(new PersistentCall(remap != null ? remap(pc.m_Target) : pc.m_Target, pc.m_MethodName));
			}
			return copy;
		}

		public override string ToString()
		{
			return base.ToString() + " " + GetType().FullName;
		}
	}
}
