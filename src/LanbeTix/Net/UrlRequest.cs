using System.Collections.Generic;

namespace LanbeTix.Net
{
	/// <summary>
	/// One request that UrlRequestManager sends as an HTTP POST to its buffer's root path + actionName.
	/// DoRequest builds the body, AnalyzeResult reads the reply, DoFailure handles a failed or timed-out one.
	/// </summary>
	public abstract class UrlRequest
	{
		/** 通信タイムアウト */
		private bool mIsTimeOut;

		/** コンストラクタ */
		protected UrlRequest(string action)
		{
			actionName = action;
		}

		/// <summary>The action (path after the root) the request is posted to, e.g. "user/status".</summary>
		public string actionName { get; protected set; }

		/// <summary>What the owner passed to Initialize.</summary>
		public object userData { get; private set; }

		/// <summary>True once the request has failed (network error, undecodable reply, or a failure the reply reports).</summary>
		public bool isFailed { get; private set; }

		/// <summary>True once the request has finished, successfully or not.</summary>
		public bool isDone { get; private set; }

		/// <summary>The body to post (built by DoRequest).</summary>
		internal byte[] postData { get; set; }

		/// <summary>The request's HTTP headers.</summary>
		internal Dictionary<string, string> headers { get; set; }

		/// <summary>Resets the request so that it can be sent (again).</summary>
		public virtual void Initialize(object userData)
		{
			this.userData = userData;
			isFailed = false;
			isDone = false;
			mIsTimeOut = false;
			postData = null;
			headers = new Dictionary<string, string>();
		}

		/// <summary>Marks the request as failed.</summary>
		public void Failed()
		{
			isFailed = true;
		}

		/// <summary>Whether the request timed out before its reply arrived.</summary>
		public bool IsTimeOut()
		{
			return mIsTimeOut;
		}

		/// <summary>Builds postData and headers; called by the manager just before sending.</summary>
		protected abstract void DoRequest();

		/// <summary>Takes the reply's bytes; false when they cannot be read.</summary>
		protected abstract bool ReadResult(byte[] bytes);

		/// <summary>Reads the reply; false when it is not usable.</summary>
		protected abstract bool AnalyzeResult();

		/// <summary>
		/// Handles a failure (a timed-out request is not marked failed here, so that IsTimeOut tells it apart).
		/// Returns true when the request has dealt with it itself, false to let the manager retry or call its callbacks.
		/// </summary>
		protected virtual bool DoFailure()
		{
			if (!mIsTimeOut)
			{
				Failed();
			}
			return false;
		}

		/// <summary>Makes the reply locally instead of sending the request, where the request asks for it (see
		/// UrlRequestRawAction.emulation); returns whether it did.</summary>
		internal virtual bool Emulate()
		{
			return false;
		}

		internal void Prepare()
		{
			Initialize(userData);
		}

		internal void CallDoRequest()
		{
			DoRequest();
		}

		internal bool CallReadResult(byte[] bytes)
		{
			return ReadResult(bytes);
		}

		internal bool CallAnalyzeResult()
		{
			return AnalyzeResult();
		}

		internal bool CallDoFailure()
		{
			return DoFailure();
		}

		internal void SetTimeOut()
		{
			mIsTimeOut = true;
		}

		internal void Finish()
		{
			isDone = true;
		}
	}
}
