using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 引継ぎON
	/// </summary>
	public class NetAuthStart2 : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthStart2() : base( "auth/start2" )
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
