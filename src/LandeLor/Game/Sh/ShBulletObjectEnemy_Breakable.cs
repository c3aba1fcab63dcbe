/*
 * Enemy bullet that emits the enemy-bullet destroy effect at its position whenever Kill runs, then
 * queues its release.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectEnemy_Breakable : ShBulletObjectEnemy {

		///////////////////////////////////////////////// METHOD.

		public override void Kill() {
			ShFxController.Instance.Emit(FxID.EnemyBullet_Destroy, position, false);
			base.Kill();
		}
	}
}
