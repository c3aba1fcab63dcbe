// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine). There is no JVM here: it stands for
// a device on which no other app is installed. A call or static field that gives a Java object gives an object that
// stands for it (keeping the name of the method or field it came from), except another app's launch intent
// (getLaunchIntentForPackage), which is null; values (numbers, texts) are the default of their type, and a void call
// reaches nothing.
using System;

namespace UnityEngine
{
	/// <summary>A Java object (stand-in: keeps its class name only).</summary>
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>The method whose result is another app's launch intent.</summary>
		const string LAUNCH_INTENT = "getLaunchIntentForPackage";

		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		/// <summary>The Java class name given at creation (for an object a call gave: the method or field it came from).</summary>
		internal string className
		{
			get { return m_className; }
		}

		/// <summary>Calls a void Java method: nothing to call without a JVM.</summary>
		public void Call(string methodName, params object[] args)
		{
		}

		/// <summary>Calls a Java method: see Result.</summary>
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Result<ReturnType>(methodName);
		}

		/// <summary>Calls a static Java method: see Result.</summary>
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Result<ReturnType>(methodName);
		}

		/// <summary>Reads a static Java field: see Result.</summary>
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Result<FieldType>(fieldName);
		}

		/// <summary>
		/// What the method or field gives: a Java object for an object (none for another app's launch intent, as no other
		/// app is installed), else the default of the type.
		/// </summary>
		static T Result<T>(string member)
		{
			if (typeof(T) != typeof(AndroidJavaObject) || member == LAUNCH_INTENT)
			{
				return default(T);
			}
			return (T)(object)new AndroidJavaObject(member);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>A Java class, for its static methods and fields (stand-in: keeps its name only).</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
