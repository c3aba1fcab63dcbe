/*
 * Sends the birth type currently held in UserData.Instance to user/registBirth. The value is read
 * when the request is built, so it must be set before sending.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 誕生日登録

	public class NetUserRegistBirth : NetBase {

		public NetUserRegistBirth() : base( "user/registBirth" ) 
		{

		}

		protected override void DoRequest()
		{
			AddParam( UserData.Instance.birthType );

			base.DoRequest(	);
		}
	}

}
