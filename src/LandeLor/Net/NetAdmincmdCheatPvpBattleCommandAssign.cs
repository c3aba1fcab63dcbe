/*
 * Builds the "pvp-battle-command-assign" admin command. It starts from the login ID and event ID
 * and adds one space-separated field per action ID. The overload without a login ID uses the
 * current UserData instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// PVP戦闘コマンド指定 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpBattleCommandAssign : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpBattleCommandAssign( string loginID, int bigEventID, int[] actionID )
		{
			reqCommand = "pvp-battle-command-assign";
			reqOption = string.Format( "{0} {1}", loginID, bigEventID );
			// Each action ID is appended after a leading space, so {4, 9} gives "u1 2 4 9". An
			// empty array leaves only the two leading fields, and a null array throws when Length
			// is read.
			for ( int i = 0; i < actionID.Length; ++i )
			{
				reqOption += string.Format( " {0}", actionID[ i ] );
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpBattleCommandAssign( int bigEventID, int[] actionID ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, actionID )
		{
		}
	}
}
