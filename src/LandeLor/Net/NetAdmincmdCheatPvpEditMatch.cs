/*
 * Builds the "pvp-edit-match" admin command, with an option string of login ID, event ID, opponent
 * user ID and NPC flag separated by spaces. The three-argument overload takes the login ID from
 * the current UserData instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// PVPマッチ編集 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpEditMatch : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditMatch( string loginID, int bigEventID, int matchUserID, int npcFlag )
		{
			reqCommand = "pvp-edit-match";
			// For example, ("u1", 2, 77, 1) gives "u1 2 77 1".
			reqOption = string.Format( "{0} {1} {2} {3}", loginID, bigEventID, matchUserID, npcFlag );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditMatch( int bigEventID, int matchUserID, int npcFlag ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, matchUserID, npcFlag )
		{
		}
	}
}
