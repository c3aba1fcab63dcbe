/*
 * Builds the "edit-boss-num" admin command, with an option string of login ID, event ID and count
 * separated by spaces. The two-argument overload fills in the login ID from the current UserData
 * instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// ボス数編集 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatEditBossNum : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatEditBossNum( string loginID, int bigEventID, int count )
		{
			reqCommand = "edit-boss-num";
			// For example, ("u1", 3, 10) gives "u1 3 10".
			reqOption = string.Format( "{0} {1} {2}", loginID, bigEventID, count );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatEditBossNum( int bigEventID, int count ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, count )
		{
		}
	}
}
