// Stand-in for UnityEngine.Screen, SleepTimeout and SystemInfo (Unity engine): the screen's size (the game sets it;
// 1280 x 720 until then), the sleep setting, and facts about the machine read from .NET.
using System;

namespace UnityEngine
{
	/// <summary>The screen the game draws to.</summary>
	public static class Screen
	{
		/// <summary>
		/// In this stub the size stays 1280 x 720 until SetResolution is called, while Unity
		/// reports the real size of the window.
		/// </summary>
		static int s_width = 1280;
		static int s_height = 720;

		/// <summary>Width in pixels.</summary>
		public static int width
		{
			get { return s_width; }
		}

		/// <summary>Height in pixels.</summary>
		public static int height
		{
			get { return s_height; }
		}

		/// <summary>Whether the game fills the whole screen.</summary>
		public static bool fullScreen { get; set; } = true;

		/// <summary>Sets the screen's size and mode (the refresh rate has no meaning here).</summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}

		/// <summary>Seconds without input before the device dims (SleepTimeout.NeverSleep: never).</summary>
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	/// <summary>The values of Screen.sleepTimeout with a meaning of their own.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>Facts about the machine the game runs on.</summary>
	public static class SystemInfo
	{
		/// <summary>The machine's name (there is no phone model here).</summary>
		public static string deviceModel
		{
			get { return Environment.MachineName; }
		}

		public static string operatingSystem
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
		}

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); }
		}
	}
}
