/*
 * Bullet effect ids with Off at -1, the named kinds at 0 to 7, and User at 8.
 */
namespace LandeLor.Game.Sh
{
	public enum EnemyBulletEffect
	{
		Off         = -1,
		Default     = 0,
		Breakable   = 1,
		Paralyze    = 2,
		Stop        = 3,
		Laser       = 4,
		Fire        = 5,
		Sticky      = 6,
		Snow        = 7,

		User        = 8,
	}
}
