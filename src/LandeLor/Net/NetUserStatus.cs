using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// ユーザー情報取得

	/// <summary>
	/// user/status: the player's status into Database.user, in the order UserData declares it: payMC, freeMC, payCoin,
	/// freeCoin, jewel, exchangeCrystal, exchangeStone, birthType, autoMix, tutorialPhase, level, trainingPoint,
	/// actionPoint, supportPoint, exp, friendNoticeCount, presentNoticeCount, chatNoticeCount, latestAreaId (area id
	/// string), userID, titleID, classID, className, nickname, comment, unidentifiedInfo (0/1), missionNoticeType,
	/// unidentifiedComment (0/1).
	/// </summary>
	public class NetUserStatus : NetBase
	{
		public NetUserStatus() : base( "user/status" )
		{
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			UserData user = Database.Instance.user;

			user.payMC				= NextResultValue<long>( 0L );
			user.freeMC				= NextResultValue<long>( 0L );
			user.payCoin			= NextResultValue<long>( 0L );
			user.freeCoin			= NextResultValue<long>( 0L );
			user.jewel				= NextResultValue<long>( 0L );
			user.exchangeCrystal	= NextResultValue<long>( 0L );
			user.exchangeStone		= NextResultValue<long>( 0L );
			user.birthType			= (int)NextResultValue<long>( 0L );
			user.autoMix			= NextResultValue<long>( 0L );
			user.tutorialPhase		= (UserData.TutorialPhase)NextResultValue<long>( (long)user.tutorialPhase );
			user.level				= NextResultValue<long>( 0L );
			user.trainingPoint		= NextResultValue<long>( 0L );
			user.actionPoint		= NextResultValue<long>( 0L );
			user.supportPoint		= NextResultValue<long>( 0L );
			user.exp				= NextResultValue<long>( 0L );
			user.friendNoticeCount	= NextResultValue<long>( 0L );
			user.presentNoticeCount	= NextResultValue<long>( 0L );
			user.chatNoticeCount	= NextResultValue<long>( 0L );
			user.latestAreaId.areaID	= NextResultValue<string>( string.Empty );
			user.userID				= (int)NextResultValue<long>( 0L );
			user.titleID			= (int)NextResultValue<long>( -1L );
			user.classID			= (int)NextResultValue<long>( -1L );
			user.className			= NextResultValue<string>( string.Empty );
			user.nickname			= NextResultValue<string>( string.Empty );
			user.comment			= NextResultValue<string>( string.Empty );
			user.unidentifiedInfo	= ( NextResultValue<long>( 0L ) != 0 );
			user.missionNoticeType	= NextResultValue<long>( 0L );
			user.unidentifiedComment	= ( NextResultValue<long>( 0L ) != 0 );

			return true;
		}
	}
}
