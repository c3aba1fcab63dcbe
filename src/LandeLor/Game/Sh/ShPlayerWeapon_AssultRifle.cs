/*
 * Fires one bullet per DoFire from the muzzle toward the target, keeping that bullet and its
 * muzzle effect. In timed firing, DoUpdate_Time re-aims the bullet and moves it to the muzzle
 * every frame. DoUpdateMuzzleEffect, run after each Fire call, turns the effect to the body
 * rotation plus 180 degrees and places it at the muzzle. KillMuzzleFx removes the effect on stop
 * or reload.
 */
using UnityEngine;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeapon_AssultRifle : ShPlayerWeapon {
		private ShFxObject mMuzzleFx;
		private ShBulletObjectPlayer_AssultRifle mBullet;

		protected override bool DoFire() {
			mBullet = Alloc() as ShBulletObjectPlayer_AssultRifle;
			if( null != mBullet ) {
				var rotation = MakeFireRotation();
				// Multiplying Vector3.back by the fire rotation gives the flattened direction from
				// muzzle to target.
				var dir = rotation * Vector3.back;
				var muzzle = player.GetMuzzlePosition();
				mBullet.Standby( player, muzzle, dir, bulletDB );
				//マズル
				mMuzzleFx = EmitMuzzleFx( mBullet, muzzle );

				return true;
			}

			return false;
		}

		protected override void DoUpdate_Time() {
			// Does nothing until a bullet has been allocated, or after allocation failed.
			if( mBullet == null ) {
				return;
			}

			var rotation = MakeFireRotation();
			var dir      = rotation * Vector3.back;

			mBullet.UpdateRotation( dir );
			mBullet.position = player.GetMuzzlePosition();
			mBullet.UpdateRotation( dir );
		}

		protected override void DoStop() {
		}

		protected override void DoUpdateMuzzleEffect() {
			if( null == mMuzzleFx ) {
				return;
			}

			var shootDestitation = targetPosition - player.currentPosition;
			shootDestitation.y = 0;
			var angle = Vector3.Angle( Vector3.back, shootDestitation );
			if( shootDestitation.x > 0f ) {
				angle *= -1;
			}
			var rot = Quaternion.AngleAxis( angle, Vector3.up );

			//モデルのY軸はズレているので補正が必要
			var bodyRot = player.fireBodyRotation;
			var bodyRad = Quaternion.AngleAxis( 180f, Vector3.up );
			mMuzzleFx.transform.localRotation = bodyRot * bodyRad;

			mMuzzleFx.transform.localPosition = player.GetMuzzlePosition();
		}

		protected override void KillMuzzleFx() {
			if( null == mMuzzleFx ) {
				return;
			}

			mMuzzleFx.Kill();
			mMuzzleFx = null;
		}
	}
}
