namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アイテム画像につけるバッジの定義。
	/// </summary>
	public static class ItemBadge
	{
		/// <summary>
		/// レアリティのバッジ (LoadImageIcon.SetItemImage の第2引数に渡す)。
		/// </summary>
		public static class RARITY
		{
			/// <summary>
			/// バッジなし
			/// </summary>
			public const int NONE = 0;
		}
	}
}
