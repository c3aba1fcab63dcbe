namespace LandeLor.Net {
	public enum JankenResultType {
		/// <summary>
		/// Ilegal is zero, so a default result is neither a win nor a loss.
		/// </summary>
		Ilegal = 0,

		Win = 1,		// 勝利
		Lose = 2,		// 敗北
		Draw = 3,		// 引き分け
	}
}
