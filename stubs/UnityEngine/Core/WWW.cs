// Stand-in for UnityEngine.WWW (Unity engine): real HTTP requests (and file:// reads) in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Fetches a URL: GET, or POST when post data is given. A coroutine that yields it waits until isDone.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string m_url;
		readonly Task<Response> m_task;

		sealed class Response
		{
			internal byte[] m_bytes;
			internal string m_error;
			internal Dictionary<string, string> m_headers = new Dictionary<string, string>();
		}

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
			{
				m_task = Fetch(uri, postData, headers);
			}
			else
			{
				m_task = Task.FromResult(ReadFile(uri != null && uri.IsFile ? uri.LocalPath : url));
			}
		}

		static Response ReadFile(string path)
		{
			Response r = new Response();
			try
			{
				r.m_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				r.m_bytes = new byte[0];
				r.m_error = "Couldn't open file " + path + ": " + e.Message;
			}
			return r;
		}

		static async Task<Response> Fetch(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			Response r = new Response();
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					r.m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					// Only response.Headers are copied, so content headers such as Content-Type
					// and Content-Length never appear, unlike Unity, which lists every response
					// header.
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						r.m_headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					}
					if (!response.IsSuccessStatusCode)
					{
						r.m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				r.m_bytes = new byte[0];
				r.m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			return r;
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return m_task.IsCompleted; }
		}

		public float progress
		{
			// Jumps from 0 to 1 only on completion in this stub, while Unity reports the fraction
			// downloaded so far.
			get { return isDone ? 1f : 0f; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		/// <summary>The error text, or null when the request succeeded (null too while it runs).</summary>
		public string error
		{
			get { return isDone ? m_task.Result.m_error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_task.Result.m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? m_task.Result.m_headers : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get { return isDone && m_task.Result.m_error == null ? AssetBundle.LoadFromMemory(bytes) : null; }
		}

		/// <summary>
		/// Does nothing in this stub; Unity's Dispose aborts a request still running and frees it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
