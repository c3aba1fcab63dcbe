/*
 * Explosion left by a fireball. On its first update it emits the fireball explosion effect at its
 * position, then stays in place until that effect reports isEnd, which ends the bullet.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectEnemy_FireballExplosion : ShBulletObjectEnemy {
		///////////////////////////////////////////////// VARIABLE.
		private ShFxObject mFx;


		///////////////////////////////////////////////// METHOD.

		///////////////////////////////////////////////// Process

		protected override bool DoUpdateBegin() {
			mFx = ShFxController.Instance.Emit(FxID.EnemyBullet_FireballExp, position, false);
			return true;
		}

		protected override bool DoUpdateMain() {
			if(mFx.isEnd) {
				return true;
			}
			return false;
		}
	}
}
