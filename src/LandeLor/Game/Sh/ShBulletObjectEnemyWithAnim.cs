/*
 * Enemy bullet with a child Animator, found when created even if inactive. The Animator's speed is
 * set to 0 when a pause begins and back to 1 when it ends.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectEnemyWithAnim : ShBulletObjectEnemy {
		///////////////////////////////////////////////// VARIABLE.

		private Animator mAnimator;

		///////////////////////////////////////////////// METHOD.
		///////////////////////////////////////////////// Unity
		public override void Create() {
			base.Create();
			mAnimator = GetComponentInChildren<Animator>(true);
		}

		protected override void PausableBegin() {
			base.PausableBegin();
			PauseAnimator(true);
		}

		protected override void PausableEnd() {
			base.PausableEnd();
			PauseAnimator(false);
		}

		///////////////////////////////////////////////// SELF

		private void PauseAnimator(bool _flag) {
			// With no Animator child, the pause hooks do nothing.
			if(null == mAnimator) {
				return;
			}
			if(_flag) {
				mAnimator.speed = 0.0f;
			} else {
				mAnimator.speed = 1.0f;
			}
		}

	}
}
