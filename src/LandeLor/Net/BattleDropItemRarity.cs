/*
 * Blue, Silver and Gold are 1, 2 and 3, so a default value of 0 matches no member.
 */
namespace LandeLor.Net
{
	// 経験値ドロップアイテムのレア度
	public enum BattleDropItemRarity : int
	{
		Blue = 1,
		Silver = 2,
		Gold = 3
	}
}
