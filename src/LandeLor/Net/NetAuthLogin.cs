using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// ログイン通信
	/// </summary>
	public class NetAuthLogin : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthLogin() : base( "auth/login" )
		{
			enableSequence = false;
		}

		/// <summary>
		/// Set only from the login response, so it stays null after a common-only response.
		/// </summary>
		public string nickname { get; private set; }

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定

			// ログインＩＤ
			AddParam( UserData.Instance.encryptedLoginID );

			// OS
			AddParam( GetOS() );

			// 言語
			AddParam( GetLanguage() );

			// デバイス
			AddParam( Platform.GetDeviceInfo() );

			// リモート通知トークン
			AddParam( Platform.GetRemoteNotificationToken() );

			// 異常終了フラグ(true1, false0)
			AddParam( GameManager.forceQuit ? 1 : 0 );

			// Signature
			AddParam( Platform.GetSignature() );
			// Both signatures are sent, in this order, after the quit flag.
			AddParam( Platform.GetSignature2() );

			// 送信
			base.DoRequest();
		}

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// Runs before the early return, so app mode is cleared on every analyzed response.
			if ( !GameManager.isAppConnect ) { GameManager.ClearAppMode(); }
			// Results are read by position: session ID, nickname, sequence ID, user max level,
			// chara max level. Reordering puts values into the wrong fields.
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			// 解析
			{
				// sessionID
				UrlRequestRaw.sessionID = NextResultValue<string>( string.Empty );

				// nickname
				nickname = NextResultValue<string>( string.Empty );

				// sequenceID
				UrlRequestRaw.sequenceID = NextResultValue<long>( 0L );

				// maxLevel
				Database.Instance.user.maxLevel = (int)NextResultValue<long>( 0L );

				// maxLevel
				Database.Instance.chara.maxLevel = (int)NextResultValue<long>( 0L );
			}

			return true;
		}
	}
}
