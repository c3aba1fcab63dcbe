/*
 * Sends reqComment to user/registComment and copies it into UserData.Instance.comment only when
 * the return code is NONE. reqComment has no constructor argument and must be set before sending.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// コメント登録

	public class NetUserRegistComment : NetBase {

		public NetUserRegistComment() : base( "user/registComment" ) 
		{

		}

		public string	reqComment	{ get; set; }

		protected override void DoRequest()
		{
			AddParam( reqComment );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( returnCode == (long)NetConst.ReturnCode.NONE ){
				UserData.Instance.comment = reqComment;
			}

			return true;
		}
	}
}
