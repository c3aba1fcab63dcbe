namespace LandeLor.Game.Menu
{
	/// <summary>
	/// メニューの基本定義.
	/// </summary>
	public static class Kernel
	{
		/// <summary>
		/// イベントの開催状態(ランキング取得の終了フラグ).
		/// </summary>
		public enum eOpenEndFlag
		{
			OPENING = 0,	// 開催中
			ENDED = 1,		// 終了
			NOT_OPENED = 2,	// 未開催
		}
	}
}
