/*
 * Builds the "edit-high-score" admin command, with an option string of login ID, area ID and score
 * separated by spaces. The two-argument overload takes the login ID from the current UserData
 * instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// ハイスコア編集 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatEditHighScore : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatEditHighScore( string loginID, string areaID, int score )
		{
			reqCommand = "edit-high-score";
			// The area ID is a string and is inserted as given, so ("u1", "a01", 500) gives "u1
			// a01 500".
			reqOption = string.Format( "{0} {1} {2}", loginID, areaID, score );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatEditHighScore( string areaID, int score ) : this( LandeLor.Game.Common.UserData.Instance.loginID, areaID, score )
		{
		}
	}
}
