/*
 * PvP class tiers declared in order from Beginner at 0 to Palace at 3.
 */
namespace LandeLor.Net
{
	// 階級
	public enum PvpClassType
	{
		Beginner = 0,
		Normal = 1,
		Top = 2,
		Palace = 3,
	}
}
