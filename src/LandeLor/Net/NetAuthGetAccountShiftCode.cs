/*
 * Requests an account shift code with no parameters. On a full reply, AnalyzeResult reads the code
 * and then the password, in that order, into Database.Instance.user. It does not call Save, unlike
 * the shift request itself.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 引継ぎシリアルコードを取得する通信
	/// </summary>
	public class NetAuthGetAccountShiftCode : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthGetAccountShiftCode() : base( "auth/getAccountShiftCode" ) { }

		//============================================================
		// 解析

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			UserData data = Database.Instance.user;
			data.shiftCode = NextResultValue<string>( string.Empty );
			data.shiftPassword = NextResultValue<string>( string.Empty );

			return true;
		}
	}
}
