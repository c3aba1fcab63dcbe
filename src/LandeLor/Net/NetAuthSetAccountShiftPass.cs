/*
 * Asks the server to create a new account shift password and stores the returned password in
 * Database.Instance.user, without calling Save. IsExceptionFail returns true for
 * ACCOUNT_SHIFT_MAIL_ERROR before the base check runs.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 引継ぎパスワードを再作成する通信
	/// </summary>
	public class NetAuthSetAccountShiftPass : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthSetAccountShiftPass() : base( "auth/setAccountShiftPass" ) { }

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			UserData data = Database.Instance.user;
			data.shiftPassword = NextResultValue<string>( string.Empty );

			return true;
		}

		/// <summary>
		/// returnCodeそれぞれで対応した処理を記述する.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			// Only ACCOUNT_SHIFT_MAIL_ERROR is handled here. All other codes use
			// base.IsExceptionFail.
			switch ( NetState.returnCode )
			{
				// 引継ぎ用メールエラー
				case NetConst.ReturnCode.ACCOUNT_SHIFT_MAIL_ERROR:
					// 無視
					return true;

			}
			return base.IsExceptionFail();
		}
	}
}
