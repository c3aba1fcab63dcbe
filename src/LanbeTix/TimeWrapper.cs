using UnityEngine;

namespace LanbeTix
{
	/// <summary>The game's clock, read from the engine's Time.</summary>
	public static class TimeWrapper
	{
		/// <summary>Seconds since the last frame (scaled).</summary>
		public static float deltaTime
		{
			get { return Time.deltaTime; }
		}

		/// <summary>Seconds since the game started (scaled).</summary>
		public static float time
		{
			get { return Time.time; }
		}

		/// <summary>Real seconds since the game started.</summary>
		public static float realtimeSinceStartup
		{
			get { return Time.realtimeSinceStartup; }
		}
	}
}
