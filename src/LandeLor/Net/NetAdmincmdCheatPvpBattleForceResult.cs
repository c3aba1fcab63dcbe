/*
 * Builds the "pvp-battle-force-result" admin command, with an option string of login ID, event ID
 * and result value separated by spaces. The shorter overload supplies the login ID from the
 * current UserData instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// PVP戦闘結果強制 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpBattleForceResult : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpBattleForceResult( string loginID, int bigEventID, int result )
		{
			reqCommand = "pvp-battle-force-result";
			// For example, ("u1", 2, 1) gives "u1 2 1".
			reqOption = string.Format( "{0} {1} {2}", loginID, bigEventID, result );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpBattleForceResult( int bigEventID, int result ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, result )
		{
		}
	}
}
