using System;
using System.IO;
using System.Linq;
using LandeLor.Servers;
using UnityEngine;

namespace LandeLor.Start
{
	/// <summary>
	/// What the engine does before the first scene: the device's storage and preferences in the data folder (kept
	/// between runs), the shipped Resources, the server stand-ins (their accounts and key pair in the data folder too,
	/// each action they take written to the output), and the scenes registered.
	/// </summary>
	public sealed class Host : IDisposable
	{
		public readonly GameServer server;
		public readonly FileServer files;

		public Host(string dataFolder, TextWriter output)
		{
			string device = Path.Combine(dataFolder, "device");
			Directory.CreateDirectory(device);
			Application.persistentDataPath = device;
			PlayerPrefs.path = Path.Combine(device, "playerprefs.txt");
			PlayerPrefs.Reload();
			Resources.root = Path.Combine(AppContext.BaseDirectory, "Resources");
			server = new GameServer(Path.Combine(dataFolder, "server"));
			files = new FileServer();
			server.onRequest += r => output.WriteLine("server: " + r.action + " " + Text(r.parameters));
			output.WriteLine("action server " + server.rootUrl + ", file server " + files.root + "files/, data " + Path.GetFullPath(dataFolder));
			Scenes.Register();
		}

		/// <summary>Request parameters as text: [a, b, [c]].</summary>
		static string Text(object value)
		{
			object[] list = value as object[];
			return list != null ? "[" + string.Join(", ", list.Select(Text)) + "]" : value == null ? "null" : value.ToString();
		}

		public void Dispose()
		{
			server.Dispose();
			files.Dispose();
		}
	}
}
