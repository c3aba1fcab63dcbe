// Stand-in for UnityEngine.Debug (Unity engine): the console log, written to standard error.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Writes log lines to standard error; a host may listen to them through logMessageReceived.
	/// </summary>
	public static class Debug
	{
		/// <summary>Raised for every line logged: (message, level) with level Log, Warning, Error or Exception.</summary>
		public static event Action<string, string> logMessageReceived;

		static void Write(string level, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (logMessageReceived != null)
			{
				logMessageReceived(text, level);
			}
			Console.Error.WriteLine("[" + level + "] " + text);
		}

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception", exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write("Error", "Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write("Error", message);
			}
		}
	}
}
