/*
 * Fires count missiles from the player's position at muzzle height, all heading toward the target.
 * Successive missiles mirror injectDirection's x, so the default left gives left, right, left. One
 * muzzle effect is emitted, using the last allocation's prefab.
 */
using UnityEngine;

namespace LandeLor.Game.Sh {
	//複数本撃つ基本ミサイル
	public class ShPlayerWeapon_MultiMissile : ShPlayerWeapon {

		public int count = 2;
		public Vector3 injectDirection = Vector3.left;

		protected override bool DoFire() {
			var result = false;

			var rotation = MakeFireRotation();
			var dir      = rotation * Vector3.back;

			var muzzle = player.currentPosition;
			muzzle.y = player.GetMuzzlePosition().y;

			var inject = injectDirection.normalized;
			ShBulletObjectPlayer_Missile playerBullet = null;
			for( int i = 0; i < count; i++ ) {
				playerBullet = Alloc() as ShBulletObjectPlayer_Missile;
				if( null != playerBullet ) {
					result = true;
					playerBullet.injectDirection = inject;
					// For example, (-1,0,0) becomes (1,0,0) for the next missile.
					inject.x = -inject.x;

					playerBullet.Standby( player, muzzle, dir, bulletDB );
					playerBullet.SetTarget( targetPosition );
				}
			}

			if( result ) {
				EmitMuzzleFx( playerBullet, muzzle );
			}

			return result;
		}

		protected override void DoStop() {
		}
	}
}
