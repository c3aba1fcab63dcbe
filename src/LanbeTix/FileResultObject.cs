using System.Collections.Generic;

namespace LanbeTix
{
	/// <summary>What a loader read for one request: the path, the bytes or the engine object, and the caller's arguments.</summary>
	public class FileResultObject
	{
		/// <summary>The path that was asked for.</summary>
		public string path { get; internal set; }

		/// <summary>The bytes read (FileLoader), or null.</summary>
		public byte[] bytes { get; internal set; }

		/// <summary>The engine object loaded (ResourcesManager), or null.</summary>
		public UnityEngine.Object unityObject { get; internal set; }

		/// <summary>The hash code that identifies the request (Load's return value).</summary>
		public int hash { get; internal set; }

		/// <summary>The arguments the caller passed to Load.</summary>
		public Dictionary<string, string> args { get; internal set; }

		/// <summary>The number argument the caller passed to Load.</summary>
		public int argValue { get; internal set; }

		/// <summary>Why the load failed (null when it succeeded).</summary>
		public string error { get; internal set; }
	}
}
