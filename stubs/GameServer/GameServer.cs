// Stand-in for the game's action server (LandeLor's servers are not here): a plain server on this machine that
// takes the client's MessagePack POSTs to /mc/<action> ([sessionID, sequenceID, [params]]) and answers the six
// common slots (return code, version, service mode, text, server time, client data version) and the action's
// fields: those of a handler that code set, else those of the replies file (replies.json beside this assembly, or the
// file LANDELOR_REPLIES names), else none. An action of the replies file answers {"returnCode": n, "serviceMode": n,
// "clientDataVersion": n, "fields": [...]} (each part may be left out), or a list of such answers, used in turn, the
// last one for every ask after it. A "clientDataVersion" is the one the server serves from that answer on (1, that of
// the shipped files/system/update_list_base_00000001, until one sets another; the shipped list of version 2 is
// update_list_base_00000002). Those file lists name the bundles with a row "folder/*" for each top folder of files/ and
// placeholders/ (a bundle no list names stays on the device once downloaded: a new top folder needs its row in each
// update_list_base_*). The one state it keeps is the accounts (auth/start1, auth/login, user/registNickname),
// in its data folder with the login id's key pair. It also answers plain pages (json_test.php).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using MessagePack;

namespace LandeLor.Servers
{
	/// <summary>The game's action server, on 127.0.0.1 at a free port.</summary>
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

		/// <summary>An account: the login id the client keeps, its customer id and nickname.</summary>
		sealed class Account
		{
			public string loginId;
			public long customerId;
			public string nickname = "";
		}

		/// <summary>Return code of auth/login for a login id the server doesn't know.</summary>
		const long NO_ACCOUNT = -10101;

		static readonly object s_keyLock = new object();
		static RSA s_keys;

		readonly HttpListener m_listener = new HttpListener();
		readonly Dictionary<string, Func<Request, Reply>> m_handlers = new Dictionary<string, Func<Request, Reply>>();
		readonly Dictionary<string, Func<string, string>> m_pages = new Dictionary<string, Func<string, string>>();
		readonly Dictionary<string, JsonElement> m_replies = new Dictionary<string, JsonElement>();
		readonly Dictionary<string, int> m_turns = new Dictionary<string, int>();
		readonly List<Request> m_requests = new List<Request>();
		readonly List<Account> m_accounts = new List<Account>();
		readonly Dictionary<string, Account> m_sessions = new Dictionary<string, Account>();
		readonly string m_dataFolder;

		/// <summary>The server time (common slot 4) in unix seconds; 0: the clock's.</summary>
		public long serverTime;

		/// <summary>The client data version the server serves (every reply carries it in common slot 5): the shipped file lists' until an answer of the replies file sets another.</summary>
		public long clientDataVersion = 1;

		/// <summary>Called with each action request the server takes (on its thread).</summary>
		public event Action<Request> onRequest;

		/// <summary>
		/// Starts the server. The accounts and the key pair are kept in the data folder (with none, the accounts are kept
		/// in memory and the key pair in a folder of the process); the replies are read from the file (with none,
		/// LANDELOR_REPLIES or the shipped replies.json).
		/// </summary>
		public GameServer(string dataFolder = null, string repliesFile = null)
		{
			m_dataFolder = dataFolder;
			if (dataFolder != null)
			{
				Directory.CreateDirectory(dataFolder);
			}
			UseKeys(dataFolder ?? Path.Combine(Path.GetTempPath(), "landelor-server-keys-" + Environment.ProcessId));
			LoadAccounts();
			LoadReplies(repliesFile ?? Environment.GetEnvironmentVariable("LANDELOR_REPLIES") ?? Path.Combine(shippedFolder, "replies.json"));
			int port = FreePort();
			root = "http://127.0.0.1:" + port + "/";
			rootUrl = root + "mc/";
			m_listener.Prefixes.Add(root);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			Environment.SetEnvironmentVariable("LANDELOR_ACTION_SERVER", rootUrl);
		}

		/// <summary>The folder of the files shipped with the servers (replies.json, files/, placeholders/).</summary>
		public static string shippedFolder
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "GameServer"); }
		}

		/// <summary>http://127.0.0.1:port/ (the pages are under it).</summary>
		public string root { get; private set; }

		/// <summary>The action root URL, e.g. http://127.0.0.1:port/mc/.</summary>
		public string rootUrl { get; private set; }

		internal static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// The login id's key pair, one for the process (the game reads it once): the first server reads it from the
		/// folder's PEM files, or makes it and writes them, and LANDELOR_RSA_PUBLIC_KEY / LANDELOR_RSA_PRIVATE_KEY name them.
		/// </summary>
		static void UseKeys(string folder)
		{
			lock (s_keyLock)
			{
				if (s_keys != null)
				{
					return;
				}
				Directory.CreateDirectory(folder);
				string publicKey = Path.Combine(folder, "rsa_public_key.pem");
				string privateKey = Path.Combine(folder, "rsa_private_key.pem");
				s_keys = RSA.Create(2048);
				if (File.Exists(privateKey))
				{
					s_keys.ImportFromPem(File.ReadAllText(privateKey));
				}
				File.WriteAllText(publicKey, s_keys.ExportSubjectPublicKeyInfoPem());
				File.WriteAllText(privateKey, s_keys.ExportPkcs8PrivateKeyPem());
				Environment.SetEnvironmentVariable("LANDELOR_RSA_PUBLIC_KEY", publicKey);
				Environment.SetEnvironmentVariable("LANDELOR_RSA_PRIVATE_KEY", privateKey);
			}
		}

		/// <summary>A login id as the server sends it: encrypted with the client's public key (PKCS#1), base64.</summary>
		public static string EncryptLoginId(string loginId)
		{
			byte[] bytes = s_keys.Encrypt(Encoding.UTF8.GetBytes(loginId), RSAEncryptionPadding.Pkcs1);
			return Convert.ToBase64String(bytes);
		}

		string accountsFile
		{
			get { return m_dataFolder != null ? Path.Combine(m_dataFolder, "accounts.txt") : null; }
		}

		/// <summary>The accounts file: a line an account, login id TAB customer id TAB nickname.</summary>
		void LoadAccounts()
		{
			if (accountsFile == null || !File.Exists(accountsFile))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(accountsFile))
			{
				string[] cols = line.Split('\t');
				if (cols.Length == 3)
				{
					m_accounts.Add(new Account { loginId = cols[0], customerId = long.Parse(cols[1]), nickname = cols[2] });
				}
			}
		}

		void SaveAccounts()
		{
			if (accountsFile == null)
			{
				return;
			}
			File.WriteAllLines(accountsFile, m_accounts.ConvertAll(a => a.loginId + "\t" + a.customerId + "\t" + a.nickname));
		}

		/// <summary>
		/// The replies file: a JSON object that maps an action to {"returnCode": n, "serviceMode": n, "clientDataVersion": n,
		/// "fields": [...]} or to a list of them (used in turn, the last one repeated), and a page path to {"body": "..."}.
		/// In the fields, "{session}" and "{nickname}" stand for the session and nickname of the account.
		/// </summary>
		void LoadReplies(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(file)))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					m_replies[p.Name] = p.Value.Clone();
				}
			}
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

		/// <summary>Answers a page (path from the root) with the handler's text for the posted body.</summary>
		public void OnPage(string path, Func<string, string> handler)
		{
			lock (m_pages)
			{
				m_pages[path] = handler;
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
					if (ctx.Request.Url.AbsolutePath.StartsWith("/mc/"))
					{
						Handle(ctx);
					}
					else
					{
						HandlePage(ctx);
					}
				}
				catch (Exception e)
				{
					try
					{
						ctx.Response.StatusCode = 500;
						byte[] msg = Encoding.UTF8.GetBytes(e.ToString());
						ctx.Response.OutputStream.Write(msg, 0, msg.Length);
						ctx.Response.Close();
					}
					catch (Exception)
					{
						// The client left or the server was disposed while answering: there is no one to answer.
					}
				}
			}
		}

		void HandlePage(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			Request request = new Request { action = path, parameters = new object[0] };
			lock (m_requests)
			{
				m_requests.Add(request);
			}
			if (onRequest != null)
			{
				onRequest(request);
			}
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			Func<string, string> page;
			lock (m_pages)
			{
				m_pages.TryGetValue(path, out page);
			}
			JsonElement reply;
			string text = page != null ? page(body) : m_replies.TryGetValue(path, out reply) ? reply.GetProperty("body").GetString() : null;
			ctx.Response.StatusCode = text == null ? 404 : 200;
			if (text != null)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			ctx.Response.Close();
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
			if (onRequest != null)
			{
				onRequest(request);
			}
			Func<Request, Reply> handler;
			lock (m_handlers)
			{
				m_handlers.TryGetValue(action, out handler);
			}
			Reply reply = handler != null ? handler(request) : AccountReply(request) ?? FileReply(request, null);
			Dictionary<object, object> map = new Dictionary<object, object>();
			map[0L] = reply.returnCode;
			map[1L] = "1.0.0";
			map[2L] = reply.serviceMode;
			map[3L] = "";
			map[4L] = serverTime != 0 ? serverTime : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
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

		/// <summary>The actions that make, log in or name an account; null for the others.</summary>
		Reply AccountReply(Request request)
		{
			lock (m_accounts)
			{
				Account account;
				switch (request.action)
				{
				case "auth/start1":
					account = new Account { loginId = "login-" + Guid.NewGuid().ToString("N"), customerId = m_accounts.Count + 1 };
					m_accounts.Add(account);
					SaveAccounts();
					return new Reply { fields = new object[] { EncryptLoginId(account.loginId), account.customerId } };
				case "auth/login":
					string loginId = Encoding.UTF8.GetString(s_keys.Decrypt(Convert.FromBase64String((string)request.parameters[0]), RSAEncryptionPadding.Pkcs1));
					account = m_accounts.Find(a => a.loginId == loginId);
					if (account == null)
					{
						return new Reply { returnCode = NO_ACCOUNT };
					}
					string session = Guid.NewGuid().ToString("N");
					m_sessions[session] = account;
					return FileReply(request, session);
				case "user/registNickname":
					if (m_sessions.TryGetValue(request.sessionID ?? "", out account))
					{
						account.nickname = (string)request.parameters[0];
						SaveAccounts();
					}
					return null;
				}
				return null;
			}
		}

		/// <summary>
		/// The replies file's answer to the action (return code 0 and no fields when it doesn't name it): of a list, the
		/// answer of this turn (the last one once the list is used up).
		/// </summary>
		Reply FileReply(Request request, string session)
		{
			JsonElement entry;
			if (!m_replies.TryGetValue(request.action, out entry))
			{
				return new Reply();
			}
			if (entry.ValueKind == JsonValueKind.Array)
			{
				int turn;
				lock (m_turns)
				{
					m_turns.TryGetValue(request.action, out turn);
					m_turns[request.action] = turn + 1;
				}
				entry = entry[Math.Min(turn, entry.GetArrayLength() - 1)];
			}
			session = session ?? request.sessionID ?? "";
			Account account;
			lock (m_accounts)
			{
				m_sessions.TryGetValue(session, out account);
			}
			Reply reply = new Reply();
			JsonElement value;
			if (entry.TryGetProperty("returnCode", out value))
			{
				reply.returnCode = value.GetInt64();
			}
			if (entry.TryGetProperty("serviceMode", out value))
			{
				reply.serviceMode = value.GetInt64();
			}
			if (entry.TryGetProperty("clientDataVersion", out value))
			{
				clientDataVersion = value.GetInt64();
			}
			if (entry.TryGetProperty("fields", out value))
			{
				reply.fields = (object[])Value(value, session, account != null ? account.nickname : "");
			}
			return reply;
		}

		/// <summary>A JSON value as the client reads it: integers as long, arrays as arrays, the account's names filled in.</summary>
		static object Value(JsonElement json, string session, string nickname)
		{
			switch (json.ValueKind)
			{
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in json.EnumerateArray())
				{
					list.Add(Value(item, session, nickname));
				}
				return list.ToArray();
			case JsonValueKind.String:
				return json.GetString().Replace("{session}", session).Replace("{nickname}", nickname);
			case JsonValueKind.Number:
				long l;
				return json.TryGetInt64(out l) ? (object)l : json.GetDouble();
			case JsonValueKind.True:
				return 1L;
			case JsonValueKind.False:
				return 0L;
			default:
				return null;
			}
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LANDELOR_ACTION_SERVER", null);
			m_listener.Close();
		}
	}
}
