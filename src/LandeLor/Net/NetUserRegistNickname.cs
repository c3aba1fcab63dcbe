/*
 * Registers a nickname through user/registNickname, sending reqNickname as the only parameter.
 * When the return code is NONE it is copied to UserData.Instance.nickname. On any other code the
 * local nickname is left unchanged.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// ニックネーム登録

	public class NetUserRegistNickname : NetBase {

		public NetUserRegistNickname() : this( string.Empty )
		{
		}

		public NetUserRegistNickname( string _nickname ) : base( "user/registNickname" )
		{
			reqNickname = _nickname;
		}

		public string reqNickname { get; set; }

		protected override void DoRequest()
		{
			AddParam( reqNickname );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( returnCode == (long)NetConst.ReturnCode.NONE ){
				UserData.Instance.nickname	= reqNickname;
			}

			return true;
		}

	}

}
