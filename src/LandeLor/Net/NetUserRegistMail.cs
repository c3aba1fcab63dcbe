/*
 * Registers a mail address through user/registMail and stores it on Database.Instance.user only
 * when the return code is NONE. MAIL_NO_GOOD is reported as an exception failure, and every other
 * code defers to the base.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// メールアドレス登録

	public class NetUserRegistMail : NetBase {

		public NetUserRegistMail() : this( string.Empty )
		{
		}

		public NetUserRegistMail( string _mailAddress ) : base( "user/registMail" )
		{
			reqMailAddress = _mailAddress;
		}

		public string reqMailAddress { get; set; }

		protected override void DoRequest()
		{
			AddParam( reqMailAddress );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			// AnalyzeResult returns true either way, and the local copy changes only on success.
			if( returnCode == (long)NetConst.ReturnCode.NONE ){
				UserData database	= Database.Instance.user;

				database.mailAddress	= reqMailAddress;
			}

			return true;
		}


		protected override bool IsExceptionFail() 
		{
			switch ( NetState.returnCode ) {
				case NetConst.ReturnCode.MAIL_NO_GOOD:	// そのメールアドレスは使えない
					return true;
			}
			return ( base.IsExceptionFail() );
		}
	}

}
