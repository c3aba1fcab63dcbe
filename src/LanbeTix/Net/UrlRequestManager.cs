using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace LanbeTix.Net
{
	/// <summary>
	/// Sends UrlRequests one after another per buffer: each by coroutine through WWW as an HTTP POST to the buffer's
	/// root path + the request's actionName, waiting up to timeOut seconds (real time) for the reply.
	/// </summary>
	public class UrlRequestManager : MonoBehaviour
	{
		/// <summary>The request queues.</summary>
		public enum BufferId
		{
			URL,
		}

		/// <summary>What a buffer is doing.</summary>
		public enum State
		{
			Idle,
			Request,
			Retry,
			Success,
			Failed,
			TimeOut,
		}

		/** 送信キュー */
		private class Buffer
		{
			public string rootPath = string.Empty;
			public Action<UrlRequest> failedCallback;
			public Action<UrlRequest> timeOutCallback;
			public Action<UrlRequest> retryCallback;
			public readonly List<UrlRequest> queue = new List<UrlRequest>();
			public State state = State.Idle;
			public bool isRunning;
		}

		private static UrlRequestManager mInstance;

		private readonly Buffer[] mBuffers = { new Buffer() };

		/// <summary>The manager (made on first use, kept across scenes).</summary>
		public static UrlRequestManager Instance
		{
			get
			{
				if (mInstance == null)
				{
					GameObject go = new GameObject("UrlRequestManager");
					UnityEngine.Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<UrlRequestManager>();
				}
				return mInstance;
			}
		}

		/// <summary>Seconds to wait for a reply before the request times out.</summary>
		public float timeOut = 30f;

		/// <summary>How often a failed request that does not handle its failure itself is sent again.</summary>
		public int retryCount = 3;

		/// <summary>Sets the URL the buffer's actions are posted under.</summary>
		public void SetRootPath(BufferId id, string rootPath)
		{
			mBuffers[(int)id].rootPath = rootPath ?? string.Empty;
		}

		/// <summary>Sets what is called when a request of the buffer finally fails, times out, or is sent again.</summary>
		public void SetCallback(BufferId id, Action<UrlRequest> failed, Action<UrlRequest> timeOut, Action<UrlRequest> retry)
		{
			Buffer buffer = mBuffers[(int)id];
			buffer.failedCallback = failed;
			buffer.timeOutCallback = timeOut;
			buffer.retryCallback = retry;
		}

		/// <summary>Queues a request (reset, so that it can be sent again); BeginRequest sends it.</summary>
		public void AddRequest(UrlRequest request, BufferId id = BufferId.URL)
		{
			request.Prepare();
			mBuffers[(int)id].queue.Add(request);
		}

		/// <summary>Starts sending what the buffers hold.</summary>
		public void BeginRequest()
		{
			foreach (Buffer buffer in mBuffers)
			{
				if (!buffer.isRunning && buffer.queue.Count > 0)
				{
					buffer.isRunning = true;
					StartCoroutine(Co_Execute(buffer));
				}
			}
		}

		/// <summary>Whether a request is queued or on its way.</summary>
		public bool IsExecuting()
		{
			foreach (Buffer buffer in mBuffers)
			{
				if (buffer.isRunning || buffer.queue.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>What the buffer is doing.</summary>
		public State GetState(BufferId id)
		{
			return mBuffers[(int)id].state;
		}

		/// <summary>The requests the buffer still holds (the one on its way included).</summary>
		public int GetRequestCount(BufferId id)
		{
			return mBuffers[(int)id].queue.Count;
		}

		/** 送信処理 */
		private IEnumerator Co_Execute(Buffer buffer)
		{
			while (buffer.queue.Count > 0)
			{
				UrlRequest request = buffer.queue[0];
				int retry = 0;
				while (true)
				{
					buffer.state = retry == 0 ? State.Request : State.Retry;
					request.Prepare();
					request.CallDoRequest();

					bool success;
					if (request.Emulate())
					{
						success = true;
					}
					else
					{
						WWW www = new WWW(buffer.rootPath + request.actionName, request.postData ?? new byte[0], request.headers);
						Stopwatch watch = Stopwatch.StartNew();
						while (!www.isDone && watch.Elapsed.TotalSeconds < timeOut)
						{
							yield return null;
						}
						if (!www.isDone)
						{
							request.SetTimeOut();
							success = false;
						}
						else
						{
							success = string.IsNullOrEmpty(www.error) && request.CallReadResult(www.bytes);
						}
					}
					if (success)
					{
						success = Analyze(request);
					}
					if (success)
					{
						buffer.state = State.Success;
						break;
					}
					if (request.CallDoFailure())
					{
						buffer.state = request.IsTimeOut() ? State.TimeOut : State.Failed;
						break;
					}
					if (retry < retryCount)
					{
						++retry;
						if (buffer.retryCallback != null)
						{
							buffer.retryCallback(request);
						}
						continue;
					}
					if (request.IsTimeOut())
					{
						buffer.state = State.TimeOut;
						if (buffer.timeOutCallback != null)
						{
							buffer.timeOutCallback(request);
						}
					}
					else
					{
						buffer.state = State.Failed;
						if (buffer.failedCallback != null)
						{
							buffer.failedCallback(request);
						}
					}
					break;
				}
				buffer.queue.RemoveAt(0);
				request.Finish();
			}
			buffer.isRunning = false;
			buffer.state = State.Idle;
		}

		/** 応答解析：解析中の例外は通信失敗として扱う */
		private static bool Analyze(UrlRequest request)
		{
			try
			{
				return request.CallAnalyzeResult();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
				request.Failed();
				return false;
			}
		}
	}
}
