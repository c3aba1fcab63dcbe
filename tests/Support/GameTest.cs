using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace LandeLor.Tests
{
	/// <summary>
	/// Base of the tests: a fresh engine world, and a scratch folder for the device's storage, preferences and
	/// Resources.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string m_dir;
		protected readonly System.Collections.Generic.List<string> m_log = new System.Collections.Generic.List<string>();
		readonly Action<string, string> m_logListener;

		protected GameTest()
		{
			// Shutdown comes first because Dispose only resets the engine, so the last test's
			// singletons are still alive here.
			Shutdown();
			// LogText and AssertNoErrors read m_log under this same lock.
			m_logListener = (message, level) => { lock (m_log) { m_log.Add(level + ": " + message); } };
			Debug.logMessageReceived += m_logListener;
			// Each test gets a fresh GUID folder, so files left by an earlier test whose delete
			// failed never mix in.
			m_dir = Path.Combine(Path.GetTempPath(), "landelor-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_dir);
			Application.persistentDataPath = Path.Combine(m_dir, "data");
			Directory.CreateDirectory(Application.persistentDataPath);
			PlayerPrefs.path = Path.Combine(m_dir, "playerprefs.txt");
			// Reloading reads the new, still missing file, so no preference carries over from the
			// previous test.
			PlayerPrefs.Reload();
			Resources.root = Path.Combine(m_dir, "Resources");
			Directory.CreateDirectory(Resources.root);
		}

		/// <summary>Ends the app: its objects, scenes and singletons are gone, as before a fresh start.</summary>
		protected static void Shutdown()
		{
			Engine.Reset();
			ReleaseSingletons();
			LandeLor.Net.NetState.Reset();
		}

		static List<FieldInfo> s_singletonFields;

		/// <summary>
		/// Lets go of the game's plain singletons (LanbeTix.Singleton&lt;T&gt;: message banks, DB loader, popups...) that a
		/// test before left, as a fresh start of the app has none.
		/// </summary>
		static void ReleaseSingletons()
		{
			// The assembly scan runs once per process, and its fields are reused by every test
			// after that.
			if (s_singletonFields == null)
			{
				List<FieldInfo> fields = new List<FieldInfo>();
				foreach (Type t in typeof(LanbeTix.Singleton<>).Assembly.GetTypes())
				{
					// Only closed, non-abstract classes with a parameterless constructor can be T.
					// MakeGenericType throws ArgumentException for any type that breaks
					// Singleton's constraints, and the catch skips that type.
					if (t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
					{
						try
						{
							fields.Add(typeof(LanbeTix.Singleton<>).MakeGenericType(t).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic));
						}
						catch (ArgumentException)
						{
						}
					}
				}
				s_singletonFields = fields;
			}
			foreach (FieldInfo f in s_singletonFields)
			{
				if (f.GetValue(null) != null)
				{
					// Release is only called on singletons that hold an instance.
					f.DeclaringType.GetMethod("Release").Invoke(null, null);
				}
			}
		}

		/// <summary>Writes a UTF-8 text file under the Resources folder.</summary>
		public void WriteResourceText(string path, string extension, string text)
		{
			WriteResource(path, extension, System.Text.Encoding.UTF8.GetBytes(text));
		}

		/// <summary>Writes a file under the Resources folder (path without extension, as Resources.Load takes it).</summary>
		public void WriteResource(string path, string extension, byte[] bytes)
		{
			string file = Path.Combine(Resources.root, path + extension);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
		}

		/// <summary>A value the object keeps (a field or a property, its own or a base class's).</summary>
		protected static T Value<T>(object o, string name)
		{
			// DeclaredOnly together with the walk up the base types finds private members of base
			// classes, which GetField on the derived type would miss. At each level a field wins
			// over a property.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, flags);
				if (f != null)
				{
					return (T)f.GetValue(o);
				}
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null)
				{
					return (T)p.GetValue(o);
				}
			}
			throw new ArgumentException(name);
		}

		/// <summary>What the game logged so far (for failure messages).</summary>
		protected virtual string LogText()
		{
			lock (m_log)
			{
				System.Collections.Generic.List<string> distinct = new System.Collections.Generic.List<string>();
				foreach (string line in m_log)
				{
					// Repeated lines are dropped, and only the first 30 distinct lines are kept,
					// in the order they first appeared.
					if (!distinct.Contains(line) && distinct.Count < 30)
					{
						distinct.Add(line);
					}
				}
				return string.Join("\n", distinct);
			}
		}

		/// <summary>Fails if the game logged an exception or an error (they are logged, not thrown, in coroutines and Update).</summary>
		protected void AssertNoErrors()
		{
			lock (m_log)
			{
				// Lines begin with the level ("Exception: ..." or "Error: ..."), so only those
				// levels fail the test.
				string error = m_log.Find(line => line.StartsWith("Exception") || line.StartsWith("Error"));
				if (error != null)
				{
					throw new Xunit.Sdk.XunitException("The game logged: " + error);
				}
			}
		}

		/// <summary>
		/// Ticks frames until the condition holds; fails the test if it doesn't within the seconds of the game's time (its
		/// frames), and not before as much real time has passed, which the server's answers take.
		/// </summary>
		protected void RunUntil(Func<bool> condition, float seconds = 60f, string what = "condition")
		{
			// Both limits must pass before the wait fails. For example, with a frame time of 1/30
			// s, 30 s means 900 frames and also 30 s of real time.
			int frames = (int)(seconds / Engine.frameTime);
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			for (int frame = 0; !condition(); frame++)
			{
				if (frame >= frames && DateTime.UtcNow > end)
				{
					throw new TimeoutException("Timed out waiting for " + what + "\n" + LogText());
				}
				Engine.Tick();
				// The sleep lets real time pass between frames instead of spinning.
				System.Threading.Thread.Sleep(1);
			}
		}

		public virtual void Dispose()
		{
			Debug.logMessageReceived -= m_logListener;
			Engine.Reset();
			try
			{
				// An IOException is ignored, which leaves the folder in the temp directory.
				Directory.Delete(m_dir, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
