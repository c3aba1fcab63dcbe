using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// データKeepON
	/// </summary>
	public class NetAuthStart3 : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthStart3() : base( "auth/start3" )
		{
			// Unsequenced. The only parameter is the stored encrypted login ID.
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
	}
}
