// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine). There is no JVM here: an object
// only remembers its Java class name, and Call / CallStatic / Get / GetStatic reach nothing and return the
// default value of the type asked for (null for objects), as no Java object stands behind them.
using System;

namespace UnityEngine
{
	/// <summary>A Java object (stand-in: keeps its class name only).</summary>
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		/// <summary>The Java class name given at creation.</summary>
		internal string className
		{
			get { return m_className; }
		}

		/// <summary>Calls a void Java method: nothing to call without a JVM.</summary>
		public void Call(string methodName, params object[] args)
		{
		}

		/// <summary>Calls a Java method: without a JVM, the default of ReturnType.</summary>
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		/// <summary>Calls a static Java method: without a JVM, the default of ReturnType.</summary>
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		/// <summary>Reads a static Java field: without a JVM, the default of FieldType.</summary>
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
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
