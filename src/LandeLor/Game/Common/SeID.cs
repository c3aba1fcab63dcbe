/*
 * IDs with Off at -1, OK and Cancel at 0 and 1, Undef_02 to Undef_09 filling 2 to 9, and weapon
 * and enemy entries from 10 to 14.
 */
namespace LandeLor.Game.Common
{
	public enum SeID : int
	{
		Off = -1,

		OK = 0,
		Cancel = 1,
		Undef_02 = 2,
		Undef_03 = 3,
		Undef_04 = 4,
		Undef_05 = 5,
		Undef_06 = 6,
		Undef_07 = 7,
		Undef_08 = 8,
		Undef_09 = 9,

		Missile = 10,
		EnemyDead = 11,
		Reload = 12,
		Machinegun = 13,
		Laser = 14
	}
}
