// Stand-in for UnityEngine.Resources and UnityEngine.AssetBundle (Unity engine): assets read from folders and
// zip archives. A file of a bundle becomes the asset its extension says (AssetFile), a file under Resources a
// TextAsset named after it (without extension); a host may also register objects (e.g. prefabs it builds in code)
// under a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Loads assets by path from the Resources folder (Resources.root, "Resources" by default) or from what a host
	/// registered.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();

		/// <summary>The folder that stands for the project's Resources folders.</summary>
		public static string root = "Resources";

		/// <summary>Makes an object loadable under the path (as if it were an asset under Resources).</summary>
		public static void Register(string path, Object asset)
		{
			s_registered[path] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object registered;
			if (s_registered.TryGetValue(path, out registered))
			{
				return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
			}
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			string file = FindFile(Path.Combine(root, path));
			return file != null ? new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)) : null;
		}

		/// <summary>The file at the path with any extension (Unity's paths leave the extension out).</summary>
		static string FindFile(string pathWithoutExtension)
		{
			if (File.Exists(pathWithoutExtension))
			{
				return pathWithoutExtension;
			}
			string dir = Path.GetDirectoryName(pathWithoutExtension);
			if (string.IsNullOrEmpty(dir))
			{
				dir = ".";
			}
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] found = Directory.GetFiles(dir, Path.GetFileName(pathWithoutExtension) + ".*");
			return found.Length > 0 ? found[0] : null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			GC.Collect();
			return new AsyncOperation();
		}
	}

	/// <summary>
	/// A bundle of assets: the files of a zip archive (or of a folder), each read as its extension says (AssetFile).
	/// </summary>
	public class AssetBundle : Object
	{
		readonly List<Object> m_assets = new List<Object>();

		AssetBundle()
		{
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
			using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					if (entry.Name.Length == 0)
					{
						continue;
					}
					using (Stream s = entry.Open())
					{
						MemoryStream ms = new MemoryStream();
						s.CopyTo(ms);
						files.Add(new KeyValuePair<string, byte[]>(entry.Name, ms.ToArray()));
					}
				}
			}
			bundle.m_assets.AddRange(AssetFile.Read(files));
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.assetBundle = LoadFromMemory(binary);
			return request;
		}

		/// <summary>Loads a bundle from a zip file or from a folder of files.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			if (Directory.Exists(path))
			{
				AssetBundle bundle = new AssetBundle();
				bundle.name = Path.GetFileName(path);
				List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
				foreach (string file in Directory.GetFiles(path))
				{
					files.Add(new KeyValuePair<string, byte[]>(file, File.ReadAllBytes(file)));
				}
				bundle.m_assets.AddRange(AssetFile.Read(files));
				return bundle;
			}
			if (!File.Exists(path))
			{
				return null;
			}
			AssetBundle loaded = LoadFromMemory(File.ReadAllBytes(path));
			loaded.name = Path.GetFileName(path);
			return loaded;
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			string shortName = Path.GetFileNameWithoutExtension(name);
			foreach (Object asset in m_assets)
			{
				if (type.IsInstanceOfType(asset) && string.Equals(asset.name, shortName, StringComparison.OrdinalIgnoreCase))
				{
					return asset;
				}
			}
			return null;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			Object asset = LoadAsset(name, typeof(T));
			return new AssetBundleRequest(asset == null ? new Object[0] : new Object[] { asset });
		}

		public Object[] LoadAllAssets()
		{
			return m_assets.ToArray();
		}

		public AssetBundleRequest LoadAllAssetsAsync()
		{
			return new AssetBundleRequest(m_assets.ToArray());
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in m_assets)
				{
					asset.m_destroyed = true;
				}
			}
			m_assets.Clear();
			m_destroyed = true;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object[] m_assets;

		internal AssetBundleRequest(Object[] assets)
		{
			m_assets = assets;
		}

		public Object asset
		{
			get { return m_assets.Length > 0 ? m_assets[0] : null; }
		}

		public Object[] allAssets
		{
			get { return m_assets; }
		}
	}
}
