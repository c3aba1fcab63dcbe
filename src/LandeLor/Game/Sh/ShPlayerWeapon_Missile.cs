/*
 * Fires one missile per startOffset entry, aimed horizontally at the target, with each offset
 * rotated into that aim. An empty array fires nothing. Returns true if any missile was allocated.
 */
using UnityEngine;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeapon_Missile : ShPlayerWeapon {

		/// <summary>
		/// 1発で同時に何発出るか
		/// </summary>
		public Vector3[] startOffset;

		protected override bool DoFire() {
			var result = false;

			if( startOffset.Length == 0 ) {
				return false;
			}

			//ミサイルが出る本数分ループ
			var count = startOffset.Length;
			for( var i = 0; i < count; i++ ) {
				var playerBullet = Alloc();
				if( null != playerBullet ) {
					var dir = targetPosition - player.GetMuzzlePosition();
					dir.y = 0;
					dir.Normalize();

					var rotation = Quaternion.FromToRotation( Vector3.back, dir );
					var offset = rotation * startOffset[i];

					var muzzle = player.GetMuzzlePosition() + offset;
					playerBullet.Standby( player, muzzle, dir, bulletDB );
					result = true;
				}
			}
			
			return result;
		}

		protected override void DoStop() {
		}
	}
}
