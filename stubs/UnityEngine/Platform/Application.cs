// Stand-in for UnityEngine.Application (Unity engine): the frame rate the game asks for (it sets the length of
// the engine's default tick), running in background, the data folder (a host may set it), OpenURL, which
// opens nothing but remembers the last URL for a host to read, and Quit, on which a host ends the program.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>The running application.</summary>
	public static class Application
	{
		static int s_targetFrameRate = -1;
		static string s_persistentDataPath;

		/// <summary>Frames per second the game asks for (-1: the platform's default); the engine's ticks follow it.</summary>
		public static int targetFrameRate
		{
			get { return s_targetFrameRate; }
			set
			{
				s_targetFrameRate = value;
				if (value > 0)
				{
					Engine.frameTime = 1f / value;
				}
			}
		}

		/// <summary>Whether the game keeps running when it is not in front.</summary>
		public static bool runInBackground { get; set; }

		/// <summary>Always true: the game is running.</summary>
		public static bool isPlaying
		{
			get { return true; }
		}

		/// <summary>The folder for saved data; a host may set it (default: a folder under the system's temp folder).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					s_persistentDataPath = Path.Combine(Path.GetTempPath(), "LandeLor", "persistent");
				}
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}

		/// <summary>The URL last given to OpenURL (null if none).</summary>
		public static string lastOpenedURL { get; private set; }

		/// <summary>Would open the URL in the browser; here it is remembered in lastOpenedURL.</summary>
		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
		}

		/// <summary>Raised by Quit: a host ends the program.</summary>
		public static event Action quitting;

		/// <summary>Ends the application: raises quitting, on which the host ends the program.</summary>
		public static void Quit()
		{
			if (quitting != null)
			{
				quitting();
			}
		}
	}
}
