using System.Text;

namespace LanbeTix.Net
{
	/// <summary>
	/// A request whose reply is text (e.g. JSON): posts to root path + action and keeps the reply in resultText.
	/// </summary>
	public abstract class UrlRequestAction : UrlRequest
	{
		/** コンストラクタ */
		protected UrlRequestAction(string action) : base(action)
		{
			Initialize(null);
		}

		/// <summary>The reply as UTF-8 text.</summary>
		public string resultText { get; private set; }

		/// <summary>Resets the request and its reply.</summary>
		public override void Initialize(object userData)
		{
			base.Initialize(userData);
			resultText = null;
		}

		/// <summary>Posts an empty form body.</summary>
		protected override void DoRequest()
		{
			postData = new byte[0];
			headers["Content-Type"] = "application/x-www-form-urlencoded";
		}

		/// <summary>Keeps the reply as text.</summary>
		protected override bool ReadResult(byte[] bytes)
		{
			resultText = Encoding.UTF8.GetString(bytes);
			return true;
		}
	}
}
