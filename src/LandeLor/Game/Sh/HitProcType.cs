/*
 * Hit processing kinds: Bullet at zero, then Time_Near and Time_Area as 1 and 2.
 */
namespace LandeLor.Game.Sh
{
	public enum HitProcType
	{
		Bullet = 0,
		Time_Near,
		Time_Area,
	}
}
