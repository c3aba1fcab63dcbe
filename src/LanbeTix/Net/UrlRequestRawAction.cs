using System.Collections.Generic;

namespace LanbeTix.Net
{
	/// <summary>
	/// A MessagePack request to an action: DoRequest of a subclass adds its params in order with AddParam, then
	/// calls this DoRequest, which encodes them.
	/// </summary>
	public abstract class UrlRequestRawAction : UrlRequestRaw
	{
		/** 送信パラメータ */
		private readonly List<object> mParams = new List<object>();

		/** コンストラクタ */
		protected UrlRequestRawAction(string action) : base(action)
		{
		}

		/// <summary>
		/// When true the request is not sent: its reply is made here, a success with only the common part
		/// (return code 0 in slot 0), for actions the server does not serve.
		/// </summary>
		public bool emulation { get; set; }

		/// <summary>Resets the request, its params and its reply.</summary>
		public override void Initialize(object userData)
		{
			base.Initialize(userData);
			mParams.Clear();
		}

		/// <summary>Adds the next param (int, long, string, or a List&lt;object&gt; of them).</summary>
		protected void AddParam(object value)
		{
			mParams.Add(value);
		}

		/// <summary>Encodes the params added so far into the body.</summary>
		protected override void DoRequest()
		{
			SetPostParams(mParams);
		}

		internal override bool Emulate()
		{
			if (!emulation)
			{
				return false;
			}
			Dictionary<object, object> reply = new Dictionary<object, object>();
			reply[0L] = 0L;
			resultData = reply;
			return true;
		}
	}
}
