/*
 * Launches one funnel bullet per DoFire at the oldest locked target, then removes that lock, so
 * each shot consumes one target; with no lock, nothing fires. A muzzle effect plays at most once
 * per second of ShTimeBehaviour.time. The attack animation index cycles through the funnel's
 * attackAnimPattern and resets on DoStop.
 */
using UnityEngine;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeapon_Funnel : ShPlayerWeapon {
		private int mAttackAnimIndex;

		private float mPrevMuzzleTime;
		
		protected override void PausableAwake() {
			base.PausableAwake();
		}

		protected override void PausableStart() {
			base.PausableStart();
			mAttackAnimIndex = 0;
		}

		protected override bool DoFire() {
			var obj = lockOn.GetFirstTargetObject();
			if( obj == null ) {
				return false;
			}

			var funnel = Alloc() as ShBulletObjectPlayer_Funnel;
			if( null != funnel ) {
				//マズル発生
				float currentTime = ShTimeBehaviour.time;
				float elapse      = currentTime - mPrevMuzzleTime;
				// With the last effect at 3.2 and now at 3.9, the elapsed 0.7 skips the effect.
				if( elapse >= 1 ) {
					mPrevMuzzleTime = currentTime;
					ShFxObject fxPrefab;
					if( player.isCenterFormLine ) {
						fxPrefab = funnel.prefabMuzzle;
					} else {
						fxPrefab = funnel.prefabMuzzleSub;
					}
					LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( fxPrefab, player.GetMuzzlePosition(), 0f, false, false );
				}

				var dir = Vector3.back;
				funnel.Standby( player, player.GetMuzzlePosition(), dir, bulletDB );
				funnel.lockOnEnemy  = obj.targetEnemy;
				funnel.lockOnBullet = obj.targetBullet;
				funnel.Setup( mAttackAnimIndex );
				mAttackAnimIndex++;
				// With a pattern count of 3, the indices go 0, 1, 2, 0.
				if( mAttackAnimIndex >= funnel.attackAnimPattern ) {
					mAttackAnimIndex = 0;
				}
				lockOn.RemoveTarget( obj );

				return true;
			}

			return false;
		}

		protected override void DoStop() {
			mAttackAnimIndex = 0;
		}
	}
}
