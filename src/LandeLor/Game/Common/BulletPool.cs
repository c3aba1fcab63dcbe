/*
 * Declares a serializable, concrete pool type for ShBulletObject instances, adding no members of
 * its own.
 */
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class BulletPool : LandeLor.Core.Pool<Sh.ShBulletObject>
	{
	}
}
