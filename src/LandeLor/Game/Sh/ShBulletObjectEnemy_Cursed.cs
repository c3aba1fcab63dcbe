/*
 * Enemy bullet that travels along moveDirection from where it began while swaying sideways on x.
 * The sway grows with the share of life spent and is suspended while IsStopping reports true. Its
 * Kill emits the cursed destroy effect before queuing release.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectEnemy_Cursed : ShBulletObjectEnemy_Stop {
		///////////////////////////////////////////////// CONSTANT & STATIC.

		private const float AMPLITUDE = 0.8f;
		private const float SPEED = 200f;

		///////////////////////////////////////////////// VARIABLE.

		private Vector3 mStart;
		private Vector3 mOffset;
		private float mValue;

		///////////////////////////////////////////////// METHOD.
		///////////////////////////////////////////////// Unity

		public override void Create() {
			base.Create();
		}

		protected override bool DoUpdateBegin() {
			mStart = position;
			mOffset = Vector3.zero;
			// mValue is the sway phase in degrees. It starts at 0.5, advances 200 per pause-scaled
			// second, and wraps back below 360.
			mValue = 0.5f;
			return base.DoUpdateBegin();
		}

		protected override bool DoUpdateMain() {
			UpdateMoveAction();

			Vector3 off = Vector3.zero;
			if(!IsStopping()) {
				mValue += ShTimeBehaviour.deltaTime_PauseScale * SPEED;
				if(360f < mValue) {
					mValue -= 360f;
				}
				float progress = GetLifeProgress();
				float val = Tween.EasingOutQuad(0f, 1f, progress);
				// The amplitude is 0.8 times an eased life progress, so the sway starts at zero
				// and widens over the bullet's life.
				float amp = AMPLITUDE * val;
				off.x = Mathf.Sin(mValue * Mathf.Deg2Rad) * amp;
			}

			moveDistance = currentSpeed * ShTimeBehaviour.deltaTime_PauseScale;
			Vector3 moveVector = moveDirection * moveDistance;
			mOffset += moveVector;
			// Position is rebuilt from the start point plus accumulated travel plus this frame's
			// sway. The sway therefore never accumulates, and it drops to zero while stopped.
			position = mStart + mOffset + off;
			transform.localRotation = Quaternion.LookRotation(moveDirection);
			return false;
		}

		///////////////////////////////////////////////// Process

		public override void Kill() {
			ShFxController.Instance.Emit(FxID.EnemyBullet_CursedDestroy, position, false);
			SingletonBehaviour<ShBulletManager>.Instance.FreeForEnemy(this);
		}

	}
}
