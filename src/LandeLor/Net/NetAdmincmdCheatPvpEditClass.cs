/*
 * Builds the "pvp-edit-class" admin command, with an option string of login ID, event ID and class
 * ID separated by spaces. The two-argument overload reads the login ID from the current UserData
 * instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// PVPクラス編集 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpEditClass : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditClass( string loginID, int bigEventID, int classID )
		{
			reqCommand = "pvp-edit-class";
			// For example, ("u1", 2, 4) gives "u1 2 4".
			reqOption = string.Format( "{0} {1} {2}", loginID, bigEventID, classID );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditClass( int bigEventID, int classID ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, classID )
		{
		}
	}
}
