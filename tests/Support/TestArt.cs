using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Start;
using UnityEngine;

namespace LandeLor.Tests
{
	/// <summary>
	/// Art and Resources that a test puts in place by hand: assets in GameAssetManager's cache as if their bundle had
	/// been downloaded (those that are not text, which the file server cannot carry), and message sheets in Resources.
	/// </summary>
	public static class TestArt
	{
		/// <summary>
		/// Puts assets that are not text (a ScriptableObject, a prefab...) where GameAssetManager finds a loaded bundle,
		/// as if the bundle of the file type and index had been downloaded: the engine stand-in's AssetBundle carries only
		/// text assets, so such a bundle cannot come from the file server.
		/// </summary>
		public static void PutLoadedBundle(GameAssetManager.FileType type, int index, params UnityEngine.Object[] assets)
		{
			PutLoadedBundle(type, index, 0, assets);
		}

		/// <summary>As PutLoadedBundle, for a file type with a sub index (e.g. a place's texture variant).</summary>
		public static void PutLoadedBundle(GameAssetManager.FileType type, int index, int subIndex, params UnityEngine.Object[] assets)
		{
			PutArt(type, index, subIndex, null, GameAssetManager.AssetQuality.High, assets);
		}

		/// <summary>As PutLoadedBundle, at the path that all of GameAssetManager's path arguments make (art of a quality).</summary>
		public static void PutArt(GameAssetManager.FileType type, int main, int sub, int[] args, GameAssetManager.AssetQuality quality, params UnityEngine.Object[] assets)
		{
			GameAssetManager manager = GameAssetManager.Instance;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			Type infoType = typeof(GameAssetManager).GetNestedType("AssetCacheInfo", BindingFlags.NonPublic);
			object info = Activator.CreateInstance(infoType);
			string path = manager.GetPath(type, main, sub, args, quality);
			infoType.GetField("assetObjects", flags).SetValue(info, assets);
			System.IO.MemoryStream zip = new System.IO.MemoryStream();
			new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true).Dispose();
			infoType.GetField("assetBundle", flags).SetValue(info, AssetBundle.LoadFromMemory(zip.ToArray()));
			infoType.GetField("assetName", flags).SetValue(info, path);
			System.Collections.IDictionary cache = (System.Collections.IDictionary)typeof(GameAssetManager).GetField("mAssetCacheDic", flags).GetValue(manager);
			cache[path.GetHashCode()] = info;
		}

		/// <summary>Text assets (name, bytes) as a bundle holds them.</summary>
		static UnityEngine.Object[] TextAssets(params (string name, byte[] bytes)[] files)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
			{
				foreach ((string name, byte[] bytes) in files)
				{
					using (System.IO.Stream entry = zip.CreateEntry(name + ".bytes").Open())
					{
						entry.Write(bytes, 0, bytes.Length);
					}
				}
			}
			return AssetBundle.LoadFromMemory(ms.ToArray()).LoadAllAssets();
		}

		/// <summary>The school's place in the 3D scene: an empty placeholder model and no textures (bundles bg_school_mesh / tex).</summary>
		public static void PutPlace(DyConst.ePlace place, DyConst.ePlaceTexture texture = DyConst.ePlaceTexture.NORMAL)
		{
			PutLoadedBundle(GameAssetManager.FileType.BG_School_Mesh, (int)place, Engine.NewPrefab("place_" + place));
			PutLoadedBundle(GameAssetManager.FileType.BG_School_Tex, (int)place, (int)texture);
		}

		/// <summary>
		/// A normal talk's event bundle (event/normaltalk/ID_ch0000) as if downloaded: a script that waits an hour (as a
		/// talk waits for the player; an empty one would end at once and move the school's time on), no messages, and
		/// the event's positions at the place (a "pos" model with a Camera set and a Point root).
		/// </summary>
		public static void PutNormalTalk(int eventID, DyConst.ePlace place)
		{
			PutEvent(GameAssetManager.FileType.EventNormalTalk, eventID, place, "WaitSecond", "3600");
		}

		/// <summary>An event bundle of the file type (event/folder/ID_ch0000) with the script's actions, as PutNormalTalk.</summary>
		public static void PutEvent(GameAssetManager.FileType type, int eventID, DyConst.ePlace place, params string[] script)
		{
			UnityEngine.Object[] texts = TextAssets(("script", Script(script)), ("message", new byte[0]));
			GameObject pos = Engine.NewPrefab("pos" + place);
			Transform camera = GameWorld.Part<Transform>(pos.transform, "Camera");
			GameWorld.Part<DyCameraSetting>(camera, "camera_00");
			GameWorld.Part<Transform>(pos.transform, "Point");
			PutLoadedBundle(type, eventID, 0, texts[0], texts[1], pos);
		}

		/// <summary>An event script: each action name and parameter as an int16 byte length and UTF-16 text.</summary>
		public static byte[] Script(params string[] actionParameter)
		{
			List<byte> bytes = new List<byte>();
			foreach (string s in actionParameter)
			{
				byte[] b = Encoding.Unicode.GetBytes(s);
				bytes.Add((byte)b.Length);
				bytes.Add((byte)(b.Length >> 8));
				bytes.AddRange(b);
			}
			return bytes.ToArray();
		}

		/// <summary>Writes a message sheet (label TAB text per line) where MessageLoader reads it from Resources.</summary>
		public static void WriteMessageSheet(GameTest test, string sheet, params string[] lines)
		{
			test.WriteResourceText("Message/message_" + sheet + "_jp_00000000", ".txt", string.Join("\n", lines));
		}
	}
}
