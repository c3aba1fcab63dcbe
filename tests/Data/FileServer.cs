using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LandeLor.Tests.Data
{
	/// <summary>
	/// A file server on this machine for the data tests: it serves the files put into it under /files/ (the game's
	/// AppEnv.GetFileServerPath, set through LANDELOR_FILE_SERVER) and pages answered by a handler (e.g. json_test.php).
	/// </summary>
	public sealed class FileServer : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Func<string, string>> m_pages = new Dictionary<string, Func<string, string>>();
		readonly List<string> m_requests = new List<string>();

		public FileServer()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			root = "http://127.0.0.1:" + port + "/";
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

		/// <summary>Answers a page (path from the root) with the handler's text for the posted body.</summary>
		public void OnPage(string path, Func<string, string> handler)
		{
			lock (m_pages)
			{
				m_pages[path] = handler;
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
				string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
				lock (m_requests)
				{
					m_requests.Add(path);
				}
				byte[] bytes = null;
				Func<string, string> page;
				lock (m_pages)
				{
					m_pages.TryGetValue(path, out page);
				}
				if (page != null)
				{
					string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
					bytes = System.Text.Encoding.UTF8.GetBytes(page(body));
				}
				else if (path.StartsWith("files/"))
				{
					lock (m_files)
					{
						m_files.TryGetValue(path.Substring("files/".Length), out bytes);
					}
				}
				ctx.Response.StatusCode = bytes == null ? 404 : 200;
				if (bytes != null)
				{
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				ctx.Response.Close();
			}
		}

		/// <summary>An asset bundle as the file server holds it: a zip of the assets (name, bytes), obfuscated with
		/// the 4-byte key (DataObfuscation.EasyDecrypt undoes it).</summary>
		public static byte[] Bundle(params (string name, byte[] bytes)[] assets)
		{
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach ((string name, byte[] bytes) in assets)
				{
					using (Stream s = zip.CreateEntry(name + ".bytes").Open())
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
