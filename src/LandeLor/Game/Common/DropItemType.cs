namespace LandeLor.Game.Common
{
	/**
	 * ドロップアイテム種別
	 */
	public enum DropItemType
	{
		//////////////////////////////
		// Invalidを使用しないでください,
		// その他のパラメータを使用してください,
		Invalid = -1,

		//電力
		Energy,

		//経験値(青)
		Item_Blue,

		//経験値(銀)
		Item_Silver,

		//経験値(金)
		Item_Gold
	}
}
