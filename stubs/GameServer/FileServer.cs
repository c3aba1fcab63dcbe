// Stand-in for the game's file server (LandeLor's servers are not here): a plain server on this machine that serves
// the game's files under /files/ (AppEnv.GetFileServerPath, set through LANDELOR_FILE_SERVER): those code put into it,
// else those of a folder (the shipped files/ beside this assembly), where a subfolder is an asset bundle, zipped and
// obfuscated as the game downloads it. Art the folder doesn't hold arrives as the blank placeholder of its path's
// folder (placeholders/: the folder of the longest path prefix, e.g. placeholders/texture for texture/...).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;

namespace LandeLor.Servers
{
	/// <summary>The game's file server, on 127.0.0.1 at a free port.</summary>
	public sealed class FileServer : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
		readonly List<string> m_requests = new List<string>();
		readonly string m_folder;
		readonly string m_placeholders;

		/// <summary>Starts the server on the folder (the shipped files/ when none is given).</summary>
		public FileServer(string folder = null)
		{
			m_folder = folder ?? Path.Combine(GameServer.shippedFolder, "files");
			m_placeholders = Path.Combine(GameServer.shippedFolder, "placeholders");
			root = "http://127.0.0.1:" + GameServer.FreePort() + "/";
			m_listener.Prefixes.Add(root);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			Environment.SetEnvironmentVariable("LANDELOR_FILE_SERVER", root + "files/");
		}

		/// <summary>http://127.0.0.1:port/</summary>
		public string root { get; private set; }

		/// <summary>Serves the bytes as files/path.</summary>
		public void Put(string path, byte[] bytes)
		{
			lock (m_files)
			{
				m_files[path] = bytes;
			}
		}

		/// <summary>The paths asked for so far.</summary>
		public List<string> requests
		{
			get
			{
				lock (m_requests)
				{
					return new List<string>(m_requests);
				}
			}
		}

		void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.TrimStart('/'));
				lock (m_requests)
				{
					m_requests.Add(path);
				}
				try
				{
					byte[] bytes = path.StartsWith("files/") ? File(path.Substring("files/".Length)) : null;
					ctx.Response.StatusCode = bytes == null ? 404 : 200;
					if (bytes != null)
					{
						ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					}
					ctx.Response.Close();
				}
				catch (Exception)
				{
					// The client left or the server was disposed while answering (or the file couldn't be read): drop the connection.
					ctx.Response.Abort();
				}
			}
		}

		/// <summary>What the path serves: a file put, a file or bundle of the folder, or the placeholder of its path.</summary>
		byte[] File(string path)
		{
			lock (m_files)
			{
				byte[] put;
				if (m_files.TryGetValue(path, out put))
				{
					return put;
				}
			}
			if (path.Contains(".."))
			{
				return null;
			}
			string local = Path.Combine(m_folder, path);
			if (System.IO.File.Exists(local))
			{
				return System.IO.File.ReadAllBytes(local);
			}
			if (Directory.Exists(local))
			{
				return Bundle(local);
			}
			for (string prefix = path; prefix.Length > 0; prefix = Path.GetDirectoryName(prefix))
			{
				if (Directory.Exists(Path.Combine(m_placeholders, prefix)))
				{
					return Bundle(Path.Combine(m_placeholders, prefix));
				}
			}
			return null;
		}

		/// <summary>The files of a folder as an asset bundle (see Bundle).</summary>
		static byte[] Bundle(string folder)
		{
			List<(string name, byte[] bytes)> assets = new List<(string name, byte[] bytes)>();
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				assets.Add((Path.GetFileName(file), System.IO.File.ReadAllBytes(file)));
			}
			return Bundle(assets.ToArray());
		}

		/// <summary>
		/// An asset bundle as the file server holds it: a zip of the assets (file name with its extension, bytes),
		/// obfuscated with the 4-byte key (DataObfuscation.EasyDecrypt undoes it).
		/// </summary>
		public static byte[] Bundle(params (string name, byte[] bytes)[] assets)
		{
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach ((string name, byte[] bytes) in assets)
				{
					using (Stream s = zip.CreateEntry(name).Open())
					{
						s.Write(bytes, 0, bytes.Length);
					}
				}
			}
			return Obfuscate(ms.ToArray(), new byte[] { 0x13, 0x57, 0x9b, 0xdf });
		}

		/// <summary>The 4-byte-key obfuscation: the key, then each byte plus the key's byte in turn.</summary>
		public static byte[] Obfuscate(byte[] data, byte[] key)
		{
			byte[] result = new byte[data.Length + 4];
			Buffer.BlockCopy(key, 0, result, 0, 4);
			for (int i = 0; i < data.Length; i++)
			{
				result[i + 4] = (byte)(data[i] + key[i % 4]);
			}
			return result;
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LANDELOR_FILE_SERVER", null);
			m_listener.Close();
		}
	}
}
