/*
 * Fires one bullet from the muzzle along the player's fireDirection, ignoring the target position.
 * A skill shot aims along fireBodyRotation times Vector3.back instead.
 */
using UnityEngine;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeapon_Explosive : ShPlayerWeapon {
		protected override bool DoFire() {
			var result = false;

			var playerBullet = Alloc();
			if( null != playerBullet ) {
				var muzzle = player.GetMuzzlePosition();
				playerBullet.Standby( player, muzzle, player.fireDirection, bulletDB );
				result = true;
			}

			return result;
		}

		protected override void DoStop() {
		}

		protected override bool DoSkillFire() {
			var result = false;
			var playerBullet = Alloc();
			if( null != playerBullet ) {
				var muzzle   = player.GetMuzzlePosition();

				var fireBone = player.fireBodyRotation;
				var dir      = fireBone * Vector3.back;

				playerBullet.Standby( player, muzzle, dir, bulletDB );
				result = true;
			}

			return result;
		}
	}
}
