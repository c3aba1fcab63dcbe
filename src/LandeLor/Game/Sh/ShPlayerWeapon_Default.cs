/*
 * Fires one bullet per multiData entry, each moved off the muzzle by its offset rotated into the
 * aim. An empty array fires a single bullet from the muzzle. The return value reflects only the
 * last shot.
 */
using System;
using UnityEngine;
using LandeLor.Core;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeapon_Default : ShPlayerWeapon {
		[SerializeField]
		protected MultiShotData[] multiData;

		[Serializable]
		public class MultiShotData {
			public Vector3 offset;
		}

		protected override bool DoFire() {
			var result = false;
			if( multiData.Length <= 0 ) {
				result = OneShot( Vector3.zero );
			} else {
				for( int i = 0; i < multiData.Length; i++ ) {
					var data = multiData[i];
					result = OneShot( data.offset );
				}
			}

			return result;
		}

		protected bool OneShot( Vector3 offset ) {
			var playerBullet = Alloc();
			if( null != playerBullet ) {
				var muzzle   = player.GetMuzzlePosition();
				var rotation = MakeFireRotation();

				// An offset of (0.2,0,0) is rotated with the aim, so the spread stays sideways
				// relative to the firing direction.
				offset = rotation * offset;
				muzzle += offset;

				var dir = rotation * Vector3.back;
				playerBullet.Standby( player, muzzle, dir, bulletDB );

				EmitMuzzleFx( playerBullet, muzzle );

				return true;
			}

			return false;
		}

		protected override void DoStop() {
		}
	}
}
