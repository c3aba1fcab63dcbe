/*
 * Weapon ids from Revolver through Laser, numbered 0 to 4 in declaration order.
 */
namespace LandeLor.Game.Sh
{
	public enum WeaponSEID
	{
		Revolver = 0	,
		SniperRifle 	,
		AssultRifle 	,
		Missile 		,
		Laser 			,
	}
}
