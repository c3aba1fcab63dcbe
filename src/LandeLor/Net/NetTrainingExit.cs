/*
 * Sends a character ID and training ID to training/levelUp with emulation set on. Both IDs default
 * to -1, and no response payload is parsed beyond the base.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// 育成レベルアップ

	public class NetTrainingExit : NetBase
	{
		public NetTrainingExit() : this( -1, -1 )
		{
		}

		public NetTrainingExit( int characterID, int trainingID ) : base( "training/levelUp" )
		{
			reqCharacterID	= characterID;
			reqTrainingID	= trainingID;
            emulation = true;
		}

		public int reqCharacterID{ get; set; }
		public int reqTrainingID { get; set; }

		protected override void DoRequest()
		{
			AddParam( reqCharacterID );
			AddParam( reqTrainingID );

			base.DoRequest(	);
		}
	}
}
