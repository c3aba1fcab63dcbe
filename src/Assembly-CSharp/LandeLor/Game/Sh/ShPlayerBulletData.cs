namespace LandeLor.Game.Sh
{
	using UnityEngine;
	
	public class ShPlayerBulletData : MonoBehaviour
	{
		public BulletPool[]		bulletPrefabs;
		public ShPlayerSpShot	spShotPrefab;
		
		
		public void Create()
		{
		}
	}
}
