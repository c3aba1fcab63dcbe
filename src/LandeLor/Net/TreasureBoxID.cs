/*
 * Box positions Left, Center and Right as 1 to 3, with None at zero.
 */
namespace LandeLor.Net
{
	// バトル報酬の宝箱のID
	public enum TreasureBoxID : int
	{
		None	= 0,
		Left	= 1,
		Center	= 2,
		Right	= 3
	}
}
