/*
 * Fireball enemy bullet whose child Animator pauses and resumes with the game. When a target is
 * set, its lifetime becomes the travel time to that target. On Kill, running out of life spawns an
 * explosion bullet in its place, while being killed with life left and no player contact emits a
 * destroy effect.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectEnemy_Fireball : ShBulletObjectEnemy {
		///////////////////////////////////////////////// VARIABLE.
		private Animator mFireballAnimator;

		///////////////////////////////////////////////// METHOD.

		///////////////////////////////////////////////// Unity

		public override void Create() {
			base.Create();

			mFireballAnimator = GetComponentInChildren<Animator>();
		}

		protected override bool DoUpdateBegin() {
			if(isTargeted) {
				// 任意で移動速度をいじれるようにしてる.
				Vector3 distance = target - position;
				float length = distance.magnitude;
				// At initialSpeed the fireball's life ends as it arrives: 10 units at 5 per second
				// gives 2 s.
				float seconds = length / initialSpeed;
				SetLife(seconds);	
			}

			return base.DoUpdateBegin();
		}

		///////////////////////////////////////////////// Process

		public override void Kill() {
			if(isLifeEmpty) {
				int bulletId = 9; // EnemyBulletFxIdTableではMinusと混合してるので注意.
				// The explosion uses enemy pool 9 and bullet record 9. owner is copied before
				// SetupParameter, which reads owner.attackRatio. If the pool returns null, nothing
				// is spawned.
				ShBulletObjectEnemy bullet = SingletonBehaviour<ShBulletManager>.Instance.AllocForEnemy(bulletId);
				if(null != bullet) {
					bullet.owner = owner;
					bullet.position = position;
					bullet.moveDirection = Vector3.forward;
					DbBulletEnemy db = SingletonBehaviour<Database>.Instance.battle.GetDbBulletEnemy(bulletId);
					bullet.SetupParameter(db);
					bullet.Ready();
				} else {
					// preしてあれば問題ない筈.
				}
			} else if(isEmptyTriggerCount) {
				ShFxController.Instance.Emit(FxID.EnemyBullet_FireballDestroy, position, false);
			}
			base.Kill();
		}

		///////////////////////////////////////////////// Listener

		protected override void PausableBegin() {
			SetFireballAnimSpeed(0.0f);
		}

		protected override void PausableEnd() {
			SetFireballAnimSpeed(1.0f);
		}

		private void SetFireballAnimSpeed(float speed) {
			if(null == mFireballAnimator) {
				return;
			}
			mFireballAnimator.speed = speed;
		}
	}
}
