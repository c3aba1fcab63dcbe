using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 解析ログ送信
	/// </summary>
	public class NetAnalyticsLog : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAnalyticsLog( string cmd ) : base( "analytics/log" )
		{
			// command is the only value supplied by the caller, and it is sent as the first
			// parameter.
			command = cmd;
		}

		/// <summary>
		/// コマンド
		/// </summary>
		public string command { get; private set; }

		/// <summary>
		/// コマンドオプション
		/// </summary>
		public string option { get; private set; }

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// パラメータを追加していくのだ
			AddParam( command );
			AddParam( option );

			// 送信するんだぜ
			base.DoRequest();
		}
	}
}
