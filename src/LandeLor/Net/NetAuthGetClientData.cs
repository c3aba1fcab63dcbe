using LandeLor.Game;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// Sends only the OS and keeps no response values.
	/// </summary>
	public class NetAuthGetClientData : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthGetClientData() : base( "auth/getClientData" )
		{
			enableSequence = false;
		}

		//============================================================
		// 通信開始

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定
			AddParam( GetOS() );

			// 送信
			base.DoRequest();
		}

		//============================================================
		// 解析

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// This runs before the onlyCommonResponse check, so app mode is cleared even on a
			// common-only response.
			if ( !GameManager.isAppConnect ) { GameManager.ClearAppMode(); }
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			return true;
		}
	}
}
