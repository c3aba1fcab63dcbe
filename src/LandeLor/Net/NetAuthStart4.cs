/*
 * Sends the stored encrypted login ID to "auth/start4" with enableSequence off. It saves UserData
 * only when the reply's return code is zero.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// データKeepOFF
	/// </summary>
	public class NetAuthStart4 : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthStart4() : base( "auth/start4" )
		{
			enableSequence = false;
		}

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定

			// encryptedLoginID
			AddParam( UserData.Instance.encryptedLoginID );

			// 送信
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// Any nonzero code skips the save, but the method still returns true.
			if ( 0 == (int)returnCode )
			{
				UserData.Instance.Save();
			}
			return true;
		}
	}
}
