/*
 * Enemy that reacts once its life rate falls below one half after a hit. It stops on its path and,
 * for two seconds, shakes sideways while turning red and speeding up its body animation. It then
 * releases one Namako bullet from the extra pool it registers in Create. After that it fades back
 * to white and slows its animation, and its path resumes at speed 1 when the bullet is freed. The
 * trigger is only checked in Update_Wait, so it fires once per Alloc.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Child_Namako : ShEnemy_Child_Default
	{
		[SerializeField]
		private BulletPool bulletPool;

		/// <summary>
		/// Current phase: Wait, Shake, Showered, then FinishWait.
		/// </summary>
		private System.Action mUpdate;

		private Material mMaterial;

		private ShDemoTimer mTimer;

		private Vector3 mShakeStartPosition;
		
		// 体アニメ ( ループ ) の速度
		private const float BODY_ANIM_SPEED = 0.4f;
		
		// 体アニメ ( ループ ) の速度 最速
		private const float BODY_MAX_ANIM_SPEED = 4.0f;
		
		// 体が色を変化させて震えだす体力割合
		private const float SHAKE_START_LIFERATE = 0.5f;
		
		// 体が色を変化させて震えだす時間
		private const float SHAKE_TIME = 2.0f;
		
		// 体が震えだす時のいっちっち幅 体力最低で最大
		private const float SHAKE_AMPL = 0.3f; 
		
		// 体が震えだす時のいっちっち周期 体力最低
		private const float SHAKE_CYCLE = 471.23892f; 

        public override void Create() {
            base.Create();
			ShBulletManager.Instance.RegisterEnemyExtraPool( ( int )EnemyBulletType.Namako, this.bulletPool );
			var r = GetComponentInChildren<MeshRenderer>();
			mMaterial = r.material;
			mTimer = new ShDemoTimer();
		}
        public override void Alloc() {
            base.Alloc();
			mUpdate = Update_Wait;
			bodyAnimator.speed = BODY_ANIM_SPEED;
		}
        protected override void DoBegin() {
			base.DoBegin();
        }
        protected override void DoUpdateMain() {
			mUpdate();
        }
		void Update_Wait() {
		}
		void Update_Shake() {
			// Animation speed rises by 2 per second, capped at 4.
			bodyAnimator.speed += 2.0f * ShTimeBehaviour.deltaTime_PauseScale;
			bodyAnimator.speed = Mathf.Min( BODY_MAX_ANIM_SPEED, bodyAnimator.speed );
			var t = mTimer.ElapsedRate01();
			var c = Color.Lerp( Color.white, Color.red, t );
			mMaterial.color = c;
			// The shake offset is an amplitude that grows with t, times a sine oscillation, times
			// sin(πt). The last factor is zero at both ends, so the body ends where it started.
			// For example, at t = 0.5 the amplitude is 0.15 and the envelope is 1.
			var r = SHAKE_AMPL * t;
			var w = SHAKE_CYCLE * t;
			r = Mathf.Sin( w ) * r;
			w = Mathf.PI * t;
			var pf = Mathf.Sin(w);
			r *= pf;
			var p = mShakeStartPosition;
			p.x += r;
			position = p;
			if( mTimer.IsElapsed() ) {
				// The cast yields null if the pool returns no object or an object of another type,
				// and in that case no bullet is set up.
				var b = ShBulletManager.Instance.AllocExtraForEnemy( ( int )EnemyBulletType.Namako ) as ShBulletObjectEnemy_Namako;
				if ( null != b ) {
					b.owner = this;
					b.position = position;
					b.startNode = null;
					b.startOffset = Vector3.zero;
					b.moveDirection = Vector3.forward;
					DbBulletEnemy db = Database.Instance.battle.GetDbBulletEnemy( ( int )EnemyBulletType.Namako );
					b.SetupParameter( db );
					b.Ready();
					// The path speed set to 0 on the trigger is restored to 1 only through this
					// callback.
					b.onFree = OnFreeBullet;
				}
				mTimer.Begin( 1.0f );
				mUpdate = Update_Showered;
			}
		}
		void Update_Showered() {
			// Animation speed falls by 2 per second down to 0.4. From the cap of 4 this takes 1.8
			// seconds, longer than the 1 second timer.
			bodyAnimator.speed -= 2.0f * ShTimeBehaviour.deltaTime_PauseScale;
			bodyAnimator.speed = Mathf.Max( BODY_ANIM_SPEED, bodyAnimator.speed );
			var c = Color.Lerp( Color.red, Color.white, mTimer.ElapsedRate01() );
			mMaterial.color = c;
			if( mTimer.IsElapsed() ) {
				// Settles only once both the timer has ended and the animation speed is back at
				// its base value.
				if( bodyAnimator.speed <= BODY_ANIM_SPEED ) {
					mUpdate = Update_FinishWait;
				}
			}
		}
		void Update_FinishWait() {
			bodyAnimator.speed = BODY_ANIM_SPEED;
		}
		void OnFreeBullet( ShBulletObject bullet ) {
			actionPathSpeed = 1.0f;
		}
        protected override void OnPostBulletDamage( ShBulletObjectPlayer bullet, Collider collider ) {
			if ( mUpdate != Update_Wait ) {
				return;
			}
			// Life rate is read after this hit's damage has been applied.
			var lr = GetLifeRate();
			if ( lr < SHAKE_START_LIFERATE ) {
				actionPathSpeed = 0;
				mTimer.Begin( SHAKE_TIME );
				mShakeStartPosition = position;
				mUpdate = Update_Shake;
			}
		}
	}
}
