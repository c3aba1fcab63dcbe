/*
 * Sends the current UserData.Instance.autoMix setting to user/setAutomix, and nothing beyond the
 * base response is parsed.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net {
	// ---------------------------------------------
	// オートミックス設定

	public class NetUserSetAutomix : NetBase {

		public NetUserSetAutomix() : base( "user/setAutomix" ) 
		{
		}

		protected override void DoRequest()
		{
			AddParam( UserData.Instance.autoMix );

			base.DoRequest(	);
		}
	}
}
