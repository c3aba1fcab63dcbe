namespace LandeLor.Net {
	public enum PresentType {
		/// <summary>
		/// Illegal is zero; the real present kinds run from 1 to 6.
		/// </summary>
		Illegal = 0,
		Distribution = 1,//運営プレゼント
		Apology = 2,//お詫びプレゼント
		Login = 3,//N日連続ログインプレゼント
		CampainLogin = 4,//キャンペーン中連続ログインプレゼント
		NewLogin = 5,//初回ログインプレゼント
		BattleReward = 6,//報酬
	}
}
