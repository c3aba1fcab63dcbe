/*
 * Reports the tutorial phase the player reached: the constructor stores it in reqPhase, and
 * DoRequest sends it as the request's only parameter.
 */
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// チュートリアルフェイズ更新

	/// <summary>user/updTutorialPhase: params the phase reached; common reply only.</summary>
	public class NetUserUpdTutorialPhase : NetBase
	{
		public NetUserUpdTutorialPhase( UserData.TutorialPhase phase ) : base( "user/updTutorialPhase" )
		{
			reqPhase = phase;
		}

		public UserData.TutorialPhase reqPhase { get; set; }

		protected override void DoRequest()
		{
			// The phase is sent as the enum's integer value.
			AddParam( (int)reqPhase );

			base.DoRequest(	);
		}
	}
}
