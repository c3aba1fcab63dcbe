namespace LandeLor.Net
{
	// コマンド種別定義
	public enum PvpCommandType {
		Assault = 0,			// 突撃
		RightTurn = 1,			// 右旋回
		LeftTurn = 2,			// 左旋回
		Intercept = 3,			// 迎撃
		/// <summary>
		/// These aliases share the values of Assault and RightTurn, so they compare equal to them
		/// and cannot be told apart after a cast.
		/// </summary>
		BattleTotsugeki = Assault,	// 突撃（演出）
		BattleSenkai = RightTurn,	// 旋回（演出）
	}
}
