using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanbeTix
{
	/// <summary>
	/// Helpers shared by the whole game: byte readers for the binary data, enums, time, the device storage,
	/// searches in the transform hierarchy, rich text and small checks.
	/// </summary>
	public static class Utility
	{
		/// <summary>Debug output helpers of the framework.</summary>
		public class DebugEx
		{
		}

		// ---- byte readers (little-endian, as the data files are written) ----

		/// <summary>Reads one byte at the position and moves past it.</summary>
		public static byte GetValueByte(byte[] bytes, ref int current)
		{
			byte value = bytes[current];
			current += 1;
			return value;
		}

		/// <summary>Reads a little-endian 16-bit integer at the position and moves past it.</summary>
		public static short GetValueInt16(byte[] bytes, ref int current)
		{
			short value = (short)(bytes[current] | (bytes[current + 1] << 8));
			current += 2;
			return value;
		}

		/// <summary>Reads a little-endian 32-bit integer at the position and moves past it.</summary>
		public static int GetValueInt32(byte[] bytes, ref int current)
		{
			int value = bytes[current] | (bytes[current + 1] << 8) | (bytes[current + 2] << 16) | (bytes[current + 3] << 24);
			current += 4;
			return value;
		}

		// ---- enums ----

		/// <summary>Number of values the enum declares.</summary>
		public static int EnumCount<T>() where T : struct
		{
			return Enum.GetValues(typeof(T)).Length;
		}

		// ---- time ----

		/// <summary>The current time in seconds since 1970-01-01 UTC.</summary>
		public static long GetCurrentUnixTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>The unix time (seconds) as a local date and time.</summary>
		public static DateTime GetLocalDateTime(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
		}

		/// <summary>The unix time as a local date, "yyyy/MM/dd".</summary>
		public static string GetDayStringFromUNIXTime(long unixTime)
		{
			return GetLocalDateTime(unixTime).ToString("yyyy/MM/dd");
		}

		/// <summary>The unix time as a local time of day, "HH:mm".</summary>
		public static string GetTimeStringFromUNIXTime(long unixTime)
		{
			return GetLocalDateTime(unixTime).ToString("HH:mm");
		}

		/// <summary>Whether the time lies in the period from begin to end (both included).</summary>
		public static bool IsWithinPeriod(long time, long begin, long end)
		{
			return begin <= time && time <= end;
		}

		// ---- values ----

		/// <summary>Whether the value lies between min and max (both included).</summary>
		public static bool IsRanged(float value, float min, float max)
		{
			return min <= value && value <= max;
		}

		/// <summary>Fills the list with the decimal digits of the value, lowest digit first (0 gives one digit).</summary>
		public static void SepalateDigit(int value, System.Collections.Generic.List<int> digits)
		{
			digits.Clear();
			long v = System.Math.Abs((long)value);
			do
			{
				digits.Add((int)(v % 10));
				v /= 10;
			}
			while (v > 0);
		}

		// ---- rich text ----

		static readonly Regex s_richTextTag = new Regex("<[^<>]*>");

		/// <summary>The text without its rich text tags (&lt;color=...&gt;, &lt;b&gt; ...).</summary>
		public static string RemoveRichTextTag(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return s_richTextTag.Replace(text, string.Empty);
		}

		/// <summary>Makes text a player typed show as typed: its angle brackets become full-width ones, so no rich text tag works.</summary>
		public static void ReplaceRichTextTag(ref string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			text = text.Replace('<', '＜').Replace('>', '＞');
		}

		// ---- hierarchy ----

		/// <summary>The component T on the first object named name in the hierarchy under root (root included).</summary>
		public static T SearchComponentRecursively<T>(string name, Transform root) where T : Component
		{
			Transform found = SearchTransform(root, t => t.name == name);
			return found != null ? found.GetComponent<T>() : null;
		}

		/// <summary>The first game object named name in the hierarchy under root (root included).</summary>
		public static GameObject SearchGameObjectRecursively(string name, Transform root)
		{
			Transform found = SearchTransform(root, t => t.name == name);
			return found != null ? found.gameObject : null;
		}

		/// <summary>The first transform whose name contains the text in the hierarchy under root (root included).</summary>
		public static Transform SearchContainsTransformRecursively(string text, Transform root)
		{
			return SearchTransform(root, t => t.name.Contains(text));
		}

		static Transform SearchTransform(Transform t, Func<Transform, bool> match)
		{
			if (t == null)
			{
				return null;
			}
			if (match(t))
			{
				return t;
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Transform found = SearchTransform(t.GetChild(i), match);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>Puts the object and everything under it on the layer.</summary>
		public static void SetLayerRecursively(GameObject go, int layer)
		{
			if (go == null)
			{
				return;
			}
			go.layer = layer;
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				SetLayerRecursively(t.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>Destroys the material instances of the renderers on the object and under it.</summary>
		public static void DestroyMaterial(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				Material[] materials = renderers[i].materials;
				for (int j = 0; j < materials.Length; j++)
				{
					if (materials[j] != null)
					{
						UnityEngine.Object.Destroy(materials[j]);
					}
				}
			}
		}

		/// <summary>Whether the touch (or the mouse) is over a UI object of the current event system.</summary>
		public static bool IsPointerOverGameObject()
		{
			EventSystem es = EventSystem.current;
			if (es == null)
			{
				return false;
			}
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (es.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
				{
					return true;
				}
			}
			return es.IsPointerOverGameObject();
		}

		// ---- device storage (a file:// URL as AppEnv.GetStoragePath gives, or a path; a relative path is under Application.persistentDataPath) ----

		static string StoragePath(string path)
		{
			if (path.StartsWith("file://"))
			{
				path = path.Substring("file://".Length);
			}
			return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
		}

		/// <summary>Whether the file exists in the storage.</summary>
		public static bool ExistStorageFile(string path)
		{
			return File.Exists(StoragePath(path));
		}

		/// <summary>Writes the bytes to the file in the storage (making its folders when asked).</summary>
		public static void SaveToStorage(string path, byte[] bytes, bool createDirectory)
		{
			string full = StoragePath(path);
			string dir = Path.GetDirectoryName(full);
			if (createDirectory && !string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			File.WriteAllBytes(full, bytes);
		}

		/// <summary>The bytes of the file in the storage (null when it does not exist).</summary>
		public static byte[] LoadFromStorage(string path)
		{
			string full = StoragePath(path);
			return File.Exists(full) ? File.ReadAllBytes(full) : null;
		}

		/// <summary>Opens the file in the storage for reading and writing (making it if missing) and lets the action change it.</summary>
		public static void UpdateToStorage(string path, Action<FileStream> update)
		{
			string full = StoragePath(path);
			string dir = Path.GetDirectoryName(full);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			using (FileStream fs = new FileStream(full, FileMode.OpenOrCreate, FileAccess.ReadWrite))
			{
				update(fs);
			}
		}

		/// <summary>Deletes the file from the storage, if it exists.</summary>
		public static void DeleteFromStorage(string path)
		{
			string full = StoragePath(path);
			if (File.Exists(full))
			{
				File.Delete(full);
			}
		}
	}
}
