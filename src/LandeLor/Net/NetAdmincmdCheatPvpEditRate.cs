/*
 * Builds the "pvp-edit-rate" admin command, with an option string of login ID, event ID and rate
 * separated by spaces. The two-argument overload takes the login ID from the current UserData
 * instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// PVPレート編集 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpEditRate : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditRate( string loginID, int bigEventID, int rate )
		{
			reqCommand = "pvp-edit-rate";
			// For example, ("u1", 2, 1500) gives "u1 2 1500".
			reqOption = string.Format( "{0} {1} {2}", loginID, bigEventID, rate );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpEditRate( int bigEventID, int rate ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID, rate )
		{
		}
	}
}
