namespace LandeLor.Net {
	// フィニッシャー
	public enum PvpFinisher
	{
		/// <summary>
		/// None is zero, so a default value means no finisher.
		/// </summary>
		None = 0,
		Run = 1,	// 疾走
		Ready = 2,	// 迎撃
	}
}
