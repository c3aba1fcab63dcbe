/*
 * Turns a player into a snowman after an enemy snowball hits them. Begin hides the player's low
 * model, sets isFreezing and spawns a snowman effect, which UpdateFx keeps 1.3 units above the
 * player. Update counts down a duration read from the snowball's data. When it runs out, the model
 * is restored, the effect is removed and the snowball's hit effect plays at the same spot. The
 * player's own special ends the state early: UseSpSkill only sets a flag, and BeginSpSkill
 * performs the release. Clear and Dead also end the state.
 */
namespace LandeLor.Game.Sh {
	public class ShPlayerTask_SnowMan : ShPlayerTask {
		private ShBulletObjectEnemy_SnowBall mSnowBall;
		private float mTime;
		private ShFxObject mSnowManFx;

		private bool mIsPlaying;

		//雪だるまはスペシャル使って即終了
		//雪ダルマの解除フラグだけ立てておく
		private bool mReservedEnd;

		public ShPlayerTask_SnowMan( ShPlayer player_ ) : base( player_ ) {
		}

		public void Begin( ShBulletObjectEnemy_SnowBall snowBall ) {
			if( player.IsDead() ) {
				return;
			}

			mSnowBall = snowBall;
			// param[0] is divided by 100, so a value of 250 gives 2.5 in the same units as the
			// per-frame delta that Update subtracts.
			mTime = snowBall.bulletDb.param[0] / 100.0f;

			if( node == null ) {
				EmitSnowManFx();
			}

			player.modelController.low.SetDisplayObject( false );
			player.isFreezing = true;
		}

		public override void Clear() {
			EndSnowMan();
		}

		public override bool UpdateIdle() {
			UpdateFx();
			return false;
		}

		public override bool Update() {
			// Update returns true once the player is dead, no longer frozen, or out of time, and
			// false while the snowman lasts.
			if( player.IsDead() ) {
				return true;
			}

			//雪ダルマを解除していたら
			//例えば別のキャラが変形している最中はスペシャルを叩けないので
			//雪ダルマは解除されない
			if( !player.isFreezing ) {
				return true;
			}

			UpdateFx();

			mTime -= ShTimeBehaviour.deltaTime_PauseScale;
			//雪ダルマの制限時間終了
			if( mTime <= 0 ) {
				EndSnowMan();
				if( null != mSnowBall ) {
					// This is emitted after EndSnowMan, at the same point the snowman effect
					// occupied.
					LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( mSnowBall.hitFxPrefab, GetPosition(), 0f, false, false );
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Because KillSnowManFx skips a missing effect, this can run more than once, for example
		/// from both Update and Dead.
		/// </summary>
		private void EndSnowMan( bool displayLow = true ) {
			player.isFreezing = false;
			if( displayLow ) {
				player.modelController.low.SetDisplayObject( true );
			}
			KillSnowManFx();
		}

		private void UpdateFx() {
			if( null == mSnowManFx ) {
				return;
			}
			mSnowManFx.transform.position = GetPosition();
		}

		public override void Dead() {
			EndSnowMan();
		}

		public override void UpdateFormChange() {
			UpdateFx();
		}

		/// <summary>
		/// Specials used by other players leave the flag unset.
		/// </summary>
		public override void UseSpSkill( ShPlayer usePlayer ) {
			if( !player.isFreezing ) {
				return;
			}

			if( this.player == usePlayer ) {
				mReservedEnd = true;
			}
		}

		/// <summary>
		/// Without a reserved end, the snowman effect is re-emitted and the model hidden again.
		/// </summary>
		public override void BeginSpSkill() {
			if( mReservedEnd ) {
				mReservedEnd = false;
				EndSnowMan( true );
			} else {
				EmitSnowManFx();
				player.modelController.low.SetDisplayObject( false );
			}
		}

		public override void EndSpSkill() {
		}

		private UnityEngine.Vector3 GetPosition() {
			return player.currentPosition + new UnityEngine.Vector3( 0, 1.3f, 0 );
		}

		/// <summary>
		/// This reads mSnowBall, so Begin must have stored it first. The previous effect is killed
		/// so only one exists at a time.
		/// </summary>
		private void EmitSnowManFx() {
			if( null != mSnowManFx ) {
				mSnowManFx.Kill();
			}
			mSnowManFx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( mSnowBall.snowmanPrefab, GetPosition(), 0f, false, false );
			mSnowManFx.disableSetDisplay = true;
			mSnowManFx.disableAllKill = true;
		}

		private void KillSnowManFx() {
			if( null != mSnowManFx ) {
				mSnowManFx.Kill();
				mSnowManFx = null;
			}
		}
	}
}
