/*
 * Starts a new account. DoRequest sends the OS, language, device name and OS version, and the
 * remote notification token. AnalyzeResult reads, in reply order, the encrypted login ID, session
 * ID, sequence ID and customer ID. It decrypts the login ID with rsa, puts the session and
 * sequence IDs on UrlRequestRaw, and saves UserData. enableSequence is off for this request.
 */
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	public class NetAuthStart : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthStart() : base( "auth/start" )
		{
			enableSequence = false;
		}

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定

			// OS
			AddParam( GetOS() );

			// 言語
			AddParam( GetLanguage() );

			// デバイス名とバージョン
			AddParam( Platform.GetDeviceNameAndOsVersion() );

			// リモート通知トークン
			AddParam( Platform.GetRemoteNotificationToken() );

			// 送信
			base.DoRequest();
		}

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if( onlyCommonResponse ) { return true; }

			// 解析
			{
				// ログインＩＤ
				UserData.Instance.encryptedLoginID = NextResultValue<string>( string.Empty );
				// The ID is decrypted from the value just stored, so the encrypted and plain login
				// IDs stay paired.
				UserData.Instance.loginID = rsa.DecryptFromBase64( UserData.Instance.encryptedLoginID );

				// SessionID
				UrlRequestRaw.sessionID = NextResultValue<string>( string.Empty );

				// SequenceID
				UrlRequestRaw.sequenceID = NextResultValue<long>( 0L );

				// カスタマー
				UserData.Instance.customerID = NextResultValue<long>( 0L );

				// データセーブ
				UserData.Instance.Save();
			}

			return true;
		}
	}
}
