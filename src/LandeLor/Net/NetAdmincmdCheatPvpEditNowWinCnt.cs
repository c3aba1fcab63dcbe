/*
 * Builds the "pvp-edit-now-win-cnt" admin command. The option string always holds the login ID,
 * event ID and win count, and holds a battle count only when one is given. The shorter overload
 * uses the current UserData login ID.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// PVP現在勝利数編集 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpEditNowWinCnt : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditNowWinCnt( string loginID, int bigEventID, int winCount, int battleCount = -1 )
		{
			reqCommand = "pvp-edit-now-win-cnt";
			// A negative battleCount, including the default -1, leaves out the fourth field. So
			// ("u1", 2, 5) gives "u1 2 5", while ("u1", 2, 5, 8) gives "u1 2 5 8".
			if ( battleCount < 0 )
			{
				reqOption = string.Format( "{0} {1} {2}", loginID, bigEventID, winCount );
			}
			else
			{
				reqOption = string.Format( "{0} {1} {2} {3}", loginID, bigEventID, winCount, battleCount );
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditNowWinCnt( int bigEventID, int winCount, int battleCount = -1 ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, winCount, battleCount )
		{
		}
	}
}
