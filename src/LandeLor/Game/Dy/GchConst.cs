/*
 * Holds one shared integer constant, GACHA_PROFILE_ID, for gacha code.
 */
namespace LandeLor.Game.Dy
{
	public class GchConst
	{
		public const int GACHA_PROFILE_ID = 99999;
	}
}
