using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// Loads files as bytes, one request after another: a URL (http, https, file) through the engine's WWW, any
	/// other path from the disk (a relative path is under Application.persistentDataPath). Results stay until
	/// Unload(path).
	/// </summary>
	public class FileLoader : ILoader
	{
		/// <summary>Runs the loader's coroutines (the loader itself is no component).</summary>
		internal class Runner : MonoBehaviour
		{
		}

		/// <summary>
		/// Holds only requests not yet started; the one loading has already been dequeued, which is
		/// why isLoading also checks m_running.
		/// </summary>
		readonly Queue<LoaderRequest> m_queue = new Queue<LoaderRequest>();
		/// <summary>
		/// Keyed by path; a later successful load of the same path replaces the entry, and failed
		/// loads are never stored here.
		/// </summary>
		readonly Dictionary<string, FileResultObject> m_loaded = new Dictionary<string, FileResultObject>();
		Runner m_runner;
		bool m_running;
		/// <summary>
		/// m_total counts the requests queued since the loader was last idle, and m_done counts how
		/// many of them have finished.
		/// </summary>
		int m_total;
		int m_done;

		/// <summary>Whether requests are waiting or loading.</summary>
		public bool isLoading
		{
			get { return m_running || m_queue.Count > 0; }
		}

		/// <summary>Share of the requests done since the loader last went idle (0 when idle).</summary>
		public float progress
		{
			// For example, 4 requests queued in one batch with 1 finished gives 0.25.
			get { return m_total > 0 && isLoading ? (float)m_done / m_total : 0f; }
		}

		/// <summary>Adds a request to the queue; Load() starts the queue.</summary>
		public int Request(string path, FileLoadedPostProcess successCallback)
		{
			return Enqueue(new LoaderRequest(path, successCallback, null, null, 0));
		}

		/// <summary>Adds a request with a failure callback to the queue; Load() starts the queue.</summary>
		public int Request(string path, FileLoadedPostProcess successCallback, FileLoadedPostProcess failedCallback)
		{
			return Enqueue(new LoaderRequest(path, successCallback, failedCallback, null, 0));
		}

		/// <summary>Starts loading the queued requests.</summary>
		public void Load()
		{
			// A call made while the coroutine runs does nothing, because the running loop already
			// picks up requests queued in the meantime.
			if (m_running || m_queue.Count == 0)
			{
				return;
			}
			if (m_runner == null)
			{
				// The runner is made once and kept across scene loads, so a scene change does not
				// stop the coroutine.
				GameObject go = new GameObject("FileLoader");
				Object.DontDestroyOnLoad(go);
				m_runner = go.AddComponent<Runner>();
			}
			m_running = true;
			m_runner.StartCoroutine(CoroutineLoad());
		}

		public int Load(string path, FileLoadedPostProcess successCallback)
		{
			return Load(path, successCallback, null, null, 0);
		}

		public int Load(string path, FileLoadedPostProcess successCallback, Dictionary<string, string> args, int argValue)
		{
			return Load(path, successCallback, null, args, argValue);
		}

		public int Load(string path, FileLoadedPostProcess successCallback, FileLoadedPostProcess failedCallback)
		{
			return Load(path, successCallback, failedCallback, null, 0);
		}

		public int Load(string path, FileLoadedPostProcess successCallback, FileLoadedPostProcess failedCallback, Dictionary<string, string> args, int argValue)
		{
			int hash = Enqueue(new LoaderRequest(path, successCallback, failedCallback, args, argValue));
			Load();
			return hash;
		}

		/// <summary>Drops the result loaded for the path.</summary>
		public void Unload(string path)
		{
			if (path != null)
			{
				m_loaded.Remove(path);
			}
		}

		int Enqueue(LoaderRequest request)
		{
			// Counters start over only when the loader is idle, so a request queued during a run
			// joins the current batch and its progress.
			if (!m_running && m_queue.Count == 0)
			{
				m_total = 0;
				m_done = 0;
			}
			m_queue.Enqueue(request);
			m_total++;
			// The hash comes from the request's result, so the caller can match it with the result
			// in the callback.
			return request.result.hash;
		}

		IEnumerator CoroutineLoad()
		{
			while (m_queue.Count > 0)
			{
				LoaderRequest request = m_queue.Dequeue();
				FileResultObject result = request.result;
				string path = result.path;
				// Any path containing "://" goes through WWW, not only http, https or file.
				if (path.Contains("://"))
				{
					WWW www = new WWW(path);
					yield return www;
					if (string.IsNullOrEmpty(www.error))
					{
						result.bytes = www.bytes;
					}
					else
					{
						result.error = www.error;
					}
				}
				else
				{
					// A rooted path is used as it is; a relative one, such as "a/b.bin", is read
					// from under persistentDataPath.
					string full = Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
					if (File.Exists(full))
					{
						try
						{
							result.bytes = File.ReadAllBytes(full);
						}
						catch (IOException e)
						{
							result.error = e.Message;
						}
						catch (System.UnauthorizedAccessException e)
						{
							result.error = e.Message;
						}
					}
					else
					{
						result.error = "file not found: " + full;
					}
					// Waits one frame after each disk read, so n queued files take at least n
					// frames.
					yield return null;
				}
				// Success means no error was recorded; empty bytes with no error still count as
				// loaded.
				bool loaded = result.error == null;
				if (loaded)
				{
					m_loaded[path] = result;
				}
				// Counted before Finish, so progress read inside the callback already includes
				// this request.
				m_done++;
				request.Finish(loaded);
			}
			// Cleared only after the queue is empty. Load() called from a Finish callback
			// therefore returns early, and this same loop serves the new request.
			m_running = false;
		}
	}
}
