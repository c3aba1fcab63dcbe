using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// Loads assets from the engine's Resources, one request after another, and hands each to its callback as a
	/// FileResultObject (unityObject); keeps what it loaded until Unload, and unloads unused assets on request.
	/// </summary>
	public class ResourcesManager : SingletonMonoBehaviour<ResourcesManager>, ILoader
	{
		readonly Queue<LoaderRequest> m_queue = new Queue<LoaderRequest>();
		readonly List<Object> m_loaded = new List<Object>();
		bool m_running;
		bool m_unloading;
		int m_total;
		int m_done;

		/// <summary>Whether requests are waiting or loading.</summary>
		public bool isLoading
		{
			get { return m_running || m_queue.Count > 0; }
		}

		/// <summary>Share of the requests done since the manager last went idle (0 when idle).</summary>
		public float progress
		{
			get { return m_total > 0 && isLoading ? (float)m_done / m_total : 0f; }
		}

		/// <summary>Whether the last UnloadUnusedAssets has finished.</summary>
		public bool isUnloaded
		{
			get { return !m_unloading; }
		}

		/// <summary>Adds a request to the queue; Load() starts the queue.</summary>
		public int Request(string path, FileLoadedPostProcess successCallback)
		{
			return Enqueue(new LoaderRequest(path, successCallback, null, null, 0));
		}

		/// <summary>Starts loading the queued requests.</summary>
		public void Load()
		{
			if (m_running || m_queue.Count == 0)
			{
				return;
			}
			m_running = true;
			StartCoroutine(CoroutineLoad());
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

		/// <summary>Lets go of a loaded asset (UnloadUnusedAssets then frees it).</summary>
		public void Unload(Object asset)
		{
			m_loaded.Remove(asset);
		}

		/// <summary>Starts unloading the assets nothing uses any more; isUnloaded turns true when done.</summary>
		public void UnloadUnusedAssets()
		{
			m_unloading = true;
			StartCoroutine(CoroutineUnload());
		}

		int Enqueue(LoaderRequest request)
		{
			if (!m_running && m_queue.Count == 0)
			{
				m_total = 0;
				m_done = 0;
			}
			m_queue.Enqueue(request);
			m_total++;
			return request.result.hash;
		}

		IEnumerator CoroutineLoad()
		{
			while (m_queue.Count > 0)
			{
				LoaderRequest request = m_queue.Dequeue();
				FileResultObject result = request.result;
				yield return null;
				Object asset = Resources.Load(result.path);
				if (asset != null)
				{
					result.unityObject = asset;
					m_loaded.Add(asset);
				}
				else
				{
					result.error = "resource not found: " + result.path;
				}
				m_done++;
				request.Finish(asset != null);
			}
			m_running = false;
		}

		IEnumerator CoroutineUnload()
		{
			AsyncOperation op = Resources.UnloadUnusedAssets();
			while (!op.isDone)
			{
				yield return null;
			}
			m_unloading = false;
		}
	}
}
