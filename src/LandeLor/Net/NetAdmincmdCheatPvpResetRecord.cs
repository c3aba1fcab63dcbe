namespace LandeLor.Net
{
	/// <summary>
	/// PVP記録リセット 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatPvpResetRecord : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpResetRecord( string loginID, int bigEventID )
		{
			reqCommand = "pvp-reset-record";
			// Only the login ID and big event ID are sent, because this command carries no value
			// to set.
			reqOption = string.Format( "{0} {1}", loginID, bigEventID );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatPvpResetRecord( int bigEventID ) : this( LandeLor.Game.Common.UserData.Instance.loginID, bigEventID )
		{
		}
	}
}
