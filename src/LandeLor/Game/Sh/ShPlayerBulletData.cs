/*
 * Holds prefab references for player bullet pools and the special shot.
 */
namespace LandeLor.Game.Sh
{
	using UnityEngine;
	
	public class ShPlayerBulletData : MonoBehaviour
	{
		public Common.BulletPool[]		bulletPrefabs;
		public ShPlayerSpShot	spShotPrefab;
		
		
		public void Create()
		{
		}
	}
}
