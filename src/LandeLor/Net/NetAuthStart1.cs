/*
 * Sends the same four request fields as the start request, but to "auth/start1". On a full reply
 * it reads only the encrypted login ID and the customer ID. It sets no session or sequence ID and
 * does not call Save, so this class leaves UserData unpersisted.
 */
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 引継ぎOFF
	/// </summary>
	public class NetAuthStart1 : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthStart1() : base( "auth/start1" )
		{
			enableSequence = false;
		}

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定
			AddParam( GetOS() );
			AddParam( GetLanguage() );
			AddParam( Platform.GetDeviceNameAndOsVersion() );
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
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			UserData.Instance.encryptedLoginID = NextResultValue<string>( string.Empty );
			// Decrypting right after the read keeps the plain login ID matched to the encrypted
			// one.
			UserData.Instance.loginID = rsa.DecryptFromBase64( UserData.Instance.encryptedLoginID );
			UserData.Instance.customerID = NextResultValue<long>( 0L );
			return true;
		}
	}
}
