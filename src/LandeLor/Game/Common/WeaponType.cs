/*
 * Weapon kinds numbered 0 to 8, where NONE is an alias with the same value as Off.
 */
namespace LandeLor.Game.Common
{
	public enum WeaponType : int
	{
		Off				= 0,
		Revolver		= 1,
		Automatic		= 2,
		AssaultRifle	= 3,
		SniperRifle		= 4,
		Laser			= 5,
		HeavyGun		= 6,
		Funnel			= 7,
		Sword			= 8,
		NONE			= Off,
	}
}
