/*
 * Enemy bullet with a child Animator that pauses with the game and a hit effect exposed through
 * damageFxPrefab. When a freeze effect is set, it also freezes the player it first hits.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	public class ShBulletObjectEnemy_Choco : ShBulletObjectEnemy {
		///////////////////////////////////////////////// SERIALIZE.

		[SerializeField]
		private ShFxObject m_hitFxPrefab;

		[SerializeField]
		private ShFxObject m_freezeFxPrefab;

		///////////////////////////////////////////////// VARIABLE.

		private Animator mAnimator;

		public override ShFxObject damageFxPrefab { get { return m_hitFxPrefab; } }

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

		///////////////////////////////////////////////// Process

		private void PauseAnimator(bool _flag) {
			if(null == mAnimator) {
				return;
			}
			if(_flag) {
				mAnimator.speed = 0.0f;
			} else {
				mAnimator.speed = 1.0f;
			}
		}

		///////////////////////////////////////////////// Listener
		protected override void OnPostTriggerEnter(ShBulletObjectEnemy bullet, ShPlayer player, bool isKill) {
			if(null != m_freezeFxPrefab) {
				// param[0] is in hundredths of a second: 150 gives 1.5 s for both the effect and
				// the freeze. This applies whether or not the hit killed the bullet.
				float seconds = bullet.bulletDb.param[0]/100.0f;
				player.EmitFxTask(m_freezeFxPrefab, seconds);
				player.BeginFreeze(seconds);
			}
		}

	}
}
