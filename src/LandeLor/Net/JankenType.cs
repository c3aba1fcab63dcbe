namespace LandeLor.Net {
	public enum JankenType {
		/// <summary>
		/// Ilegal is zero, so an unset hand matches no throw.
		/// </summary>
		Ilegal = 0,

		Rock = 1,		// グー
		Scissors = 2,	// チョキ
		Paper = 3		// パー
	}
}
