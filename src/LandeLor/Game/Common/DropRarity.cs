namespace LandeLor.Game.Common
{
	/// <summary>
	/// バトルのドロップアイテムのレア度(LandeLor.Net.BattleDropItemRarity の値と並ぶ).
	/// </summary>
	public enum DropRarity
	{
		Normal = 0,	// ノーマル(ドロップ無し)
		Common = 1,	// 青
		High = 2,	// 銀
		Ultra = 3,	// 金
		Max,		// 数
	}
}
