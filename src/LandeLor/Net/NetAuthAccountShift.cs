/*
 * Moves an account to this device using a shift code and password. DoRequest sends the code, the
 * password, the device name and OS version, and the OS. On a full reply, AnalyzeResult stores the
 * returned encrypted login ID in Database.Instance.user, decrypts it with rsa into the plain login
 * ID, and saves the user data. The parameterless constructor starts with an empty code and
 * password, which can be set through the properties before the request is sent.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 引継ぎシリアルコードを
	/// 確認して端末間のデータ振替を行う通信
	/// </summary>
	public class NetAuthAccountShift : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthAccountShift() : this( string.Empty, string.Empty ) { }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthAccountShift( string _shiftCode, string _shiftPassword ) : base( "auth/accountShift" )
		{
			reqShiftCode = _shiftCode;
			reqShiftPassword = _shiftPassword;
		}

		/// <summary>
		/// 引継ぎコードをセットします
		/// </summary>
		public string reqShiftCode { get; set; }

		/// <summary>
		/// 引継ぎパスワードをセットします
		/// </summary>
		public string reqShiftPassword { get; set; }

		//============================================================
		// 通信開始

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定
			AddParam( reqShiftCode );
			AddParam( reqShiftPassword );
			AddParam( Platform.GetDeviceNameAndOsVersion() );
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
			// When only the common response is present, user data is left unchanged and no save
			// happens.
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			UserData data = Database.Instance.user;
			data.encryptedLoginID = NextResultValue<string>( string.Empty );
			// The ID is decrypted right after the encrypted form is stored, so the two fields that
			// Save writes out describe the same account.
			data.loginID = rsa.DecryptFromBase64( data.encryptedLoginID );
			data.Save();

			return true;
		}

		/// <summary>
		/// returnCodeそれぞれで対応した処理を記述する.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			// ACCOUNT_SHIFT_DATA_NOT_FOUND returns true at once without the base check. Every
			// other code falls through to base.IsExceptionFail.
			switch ( NetState.returnCode )
			{
				// 引継ぎデータが見つからないエラー
				case NetConst.ReturnCode.ACCOUNT_SHIFT_DATA_NOT_FOUND:
					// 無視
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
