/*
 * At Create, registers the bullet pool set in the inspector with the bullet manager as an extra
 * pool, keyed by the chosen enemy bullet type.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh {
	public class ShEnemy_Child_DefaultWithExBullet : ShEnemy_Child_Default {
		[SerializeField]
		private BulletPool m_bulletPool;
		
		[SerializeField]
		private EnemyBulletType m_bulletType;
	
		public override void Create() {
			base.Create();
			SingletonBehaviour<ShBulletManager>.Instance.RegisterEnemyExtraPool( ( int )this.m_bulletType, this.m_bulletPool );
		}
	}
}
