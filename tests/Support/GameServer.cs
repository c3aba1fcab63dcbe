using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MessagePack;

namespace LandeLor.Tests
{
	/// <summary>
	/// A game server on this machine for the tests: it takes the client's MessagePack POSTs to /mc/&lt;action&gt;
	/// ([sessionID, sequenceID, [params]]) and answers with the handler the test set for the action: the six
	/// common slots (return code, version, service mode, text, server time, client data version) and then the
	/// handler's fields.
	/// </summary>
	public sealed class GameServer : IDisposable
	{
		/// <summary>One request as the server read it.</summary>
		public sealed class Request
		{
			public string action;
			public string sessionID;
			public object sequenceID;
			public object[] parameters;
		}

		/// <summary>What a handler answers.</summary>
		public sealed class Reply
		{
			public long returnCode;
			public long serviceMode;
			/// <summary>The client data version (common slot 5); -1: the server's (GameServer.clientDataVersion).</summary>
			public long clientDataVersion = -1;
			public object[] fields = new object[0];
		}

		readonly HttpListener m_listener = new HttpListener();
		readonly Dictionary<string, Func<Request, Reply>> m_handlers = new Dictionary<string, Func<Request, Reply>>();
		readonly List<Request> m_requests = new List<Request>();
		readonly Thread m_thread;

		public long serverTime = 1700000000;

		/// <summary>The client data version the server serves (every reply carries it in common slot 5).</summary>
		public long clientDataVersion;

		static readonly System.Security.Cryptography.RSA s_keys = System.Security.Cryptography.RSA.Create(2048);

		/// <summary>
		/// The login id's key pair for the whole test run: written as PEM files that LANDELOR_RSA_PUBLIC_KEY and
		/// LANDELOR_RSA_PRIVATE_KEY name (the game reads them once, when the first request class is used).
		/// </summary>
		static GameServer()
		{
			string dir = Path.Combine(Path.GetTempPath(), "landelor-test-keys-" + Environment.ProcessId);
			Directory.CreateDirectory(dir);
			string publicKey = Path.Combine(dir, "public.pem");
			string privateKey = Path.Combine(dir, "private.pem");
			File.WriteAllText(publicKey, s_keys.ExportSubjectPublicKeyInfoPem());
			File.WriteAllText(privateKey, s_keys.ExportPkcs8PrivateKeyPem());
			Environment.SetEnvironmentVariable("LANDELOR_RSA_PUBLIC_KEY", publicKey);
			Environment.SetEnvironmentVariable("LANDELOR_RSA_PRIVATE_KEY", privateKey);
		}

		/// <summary>Sets up the key pair (see the static constructor); call before any request class is used.</summary>
		public static void UseTestKeys()
		{
		}

		/// <summary>A login id as the server sends it: encrypted with the client's public key (PKCS#1), base64.</summary>
		public static string EncryptLoginId(string loginId)
		{
			byte[] bytes = s_keys.Encrypt(System.Text.Encoding.UTF8.GetBytes(loginId), System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
			return Convert.ToBase64String(bytes);
		}

		public GameServer()
		{
			int port = FreePort();
			rootUrl = "http://127.0.0.1:" + port + "/mc/";
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			m_thread = new Thread(Serve) { IsBackground = true };
			m_thread.Start();
			Environment.SetEnvironmentVariable("LANDELOR_ACTION_SERVER", rootUrl);
		}

		/// <summary>The action root URL, e.g. http://127.0.0.1:port/mc/.</summary>
		public string rootUrl { get; private set; }

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Answers the action with the fields (return code 0).</summary>
		public void On(string action, Func<Request, object[]> fields)
		{
			On(action, r => new Reply { fields = fields(r) });
		}

		public void On(string action, Func<Request, Reply> handler)
		{
			lock (m_handlers)
			{
				m_handlers[action] = handler;
			}
		}

		/// <summary>The requests received so far.</summary>
		public List<Request> requests
		{
			get
			{
				lock (m_requests)
				{
					return new List<Request>(m_requests);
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
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					ctx.Response.StatusCode = 500;
					byte[] msg = System.Text.Encoding.UTF8.GetBytes(e.ToString());
					ctx.Response.OutputStream.Write(msg, 0, msg.Length);
					ctx.Response.Close();
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string action = ctx.Request.Url.AbsolutePath.Substring("/mc/".Length);
			MemoryStream body = new MemoryStream();
			ctx.Request.InputStream.CopyTo(body);
			object[] envelope = (object[])MessagePackSerializer.Deserialize<object>(body.ToArray());
			Request request = new Request
			{
				action = action,
				sessionID = envelope[0] as string,
				sequenceID = envelope[1],
				parameters = (object[])envelope[2],
			};
			lock (m_requests)
			{
				m_requests.Add(request);
			}
			Func<Request, Reply> handler;
			lock (m_handlers)
			{
				m_handlers.TryGetValue(action, out handler);
			}
			if (handler == null)
			{
				ctx.Response.StatusCode = 404;
				ctx.Response.Close();
				return;
			}
			Reply reply = handler(request);
			Dictionary<object, object> map = new Dictionary<object, object>();
			map[0L] = reply.returnCode;
			map[1L] = "1.0.0";
			map[2L] = reply.serviceMode;
			map[3L] = "";
			map[4L] = serverTime;
			map[5L] = reply.clientDataVersion >= 0 ? reply.clientDataVersion : clientDataVersion;
			for (int i = 0; i < reply.fields.Length; i++)
			{
				map[(long)(6 + i)] = reply.fields[i];
			}
			byte[] bytes = MessagePackSerializer.Serialize<object>(map);
			ctx.Response.ContentType = "application/x-msgpack";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LANDELOR_ACTION_SERVER", null);
			m_listener.Close();
		}
	}
}
