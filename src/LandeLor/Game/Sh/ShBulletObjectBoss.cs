/*
 * Enemy bullet that moves straight along moveDirection at currentSpeed each pause-scaled frame,
 * keeps its rotation, and never ends from its main step.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectBoss : ShBulletObjectEnemy {
		///////////////////////////////////////////////// METHOD.
		///////////////////////////////////////////////// Process
		
		protected override bool DoUpdateMain() {
			moveDistance = currentSpeed * ShTimeBehaviour.deltaTime_PauseScale;
			Vector3 moveVector = moveDirection * moveDistance;
			transform.position += moveVector;
			return false;
		}
	}
}
