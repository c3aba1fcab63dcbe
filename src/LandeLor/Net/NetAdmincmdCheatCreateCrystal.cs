/*
 * Builds the "create-crystal" admin command. The constructor joins the login ID, character, skill
 * and four stat values into one space-separated option string. The shorter overload takes the
 * login ID from the current UserData instance.
 */
namespace LandeLor.Net
{
	/// <summary>
	/// クリスタル作成 管理コマンド 通信
	/// </summary>
	public class NetAdmincmdCheatCreateCrystal : NetAdmincmdCheat
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatCreateCrystal( string loginID, int charaID, int skillID, int atk, int def, int shoot, int avoid )
		{
			reqCommand = "create-crystal";
			// The argument order is the field order, so ("u1", 5, 7, 10, 20, 30, 40) gives "u1 5 7
			// 10 20 30 40".
			reqOption = string.Format( "{0} {1} {2} {3} {4} {5} {6}", loginID, charaID, skillID, atk, def, shoot, avoid );
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdCheatCreateCrystal( int charaID, int skillID, int atk, int def, int shoot, int avoid ) : this( LandeLor.Game.Common.UserData.Instance.loginID, charaID, skillID, atk, def, shoot, avoid )
		{
		}
	}
}
