/*
 * Menu names for the cooking gimmick items, whose values equal the matching
 * DyEventItemManager.eType values so that either enum casts to the other.
 */
using LandeLor.Game.Dy;

namespace LandeLor.Game.Menu
{
	/// <summary>
	/// アクティブイベントのギミックアイテムの種類(DyEventItemManager.eType の番号).
	/// </summary>
	public enum eItemGimmickKind
	{
		ITEM_COOKING_BOARD = (int)DyEventItemManager.eType.cooking_cuttingboard,	// まな板
		ITEM_COOKING_SHRIMP = (int)DyEventItemManager.eType.cooking_shrimp,		// 海老
	}
}
