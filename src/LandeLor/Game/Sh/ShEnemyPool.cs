/*
 * Serializable pool of ShEnemyObject instances, built on the core Pool type.
 */
namespace LandeLor.Game.Sh
{
	[System.Serializable]
	public class ShEnemyPool : LandeLor.Core.Pool<ShEnemyObject>
	{
	}
}
