/*
 * Enemy that hides each time its health falls past another quarter of its starting health, at most
 * three times. On each hide it fires one forward bullet, switches to m_hidingPathSpeed, and runs a
 * dissolve-out, hidden and dissolve-in sequence. The mUpdate delegate steps through these phases
 * using one shared timer. While any phase other than Update_None runs, Damage only passes on hits
 * whose attribute efficiency is Good or VeryGood.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh {
	public class ShEnemy_Child_Hide : ShEnemy_Child_Default {
	
		//－消えて出てくる時間
		[SerializeField]
		private float m_hideActionTime;
		
		//－消えている時間
		[SerializeField]
		private float m_hidingTime;

		//－消えている時間だけパスを進める速さ
		[SerializeField]
		private float m_hidingPathSpeed;

		/// <summary>
		/// Current phase; Update_None means the enemy is fully visible and no hide is running.
		/// </summary>
		System.Action mUpdate;

		ShDemoTimer mTimer;

		/// <summary>
		/// Path speed saved at the start of a hide and restored when Update_Apear finishes.
		/// </summary>
		float mPrevActionSpeed;
		
		float mNextHideLife;
		
		float mHideLifeSpan;
		
		int mHideRemain;
		
		private const float HIDE_LIFE_RATE = 0.25f;
		
		private const int HIDE_COUNT = 3;
		
		public override void Create() {
			base.Create();
			this.mTimer = new ShDemoTimer();
		}

        public override void Alloc() {
            base.Alloc();
            // A dissolve value of 1 is the one Update_Apear ends on, so the body starts fully
            // shown and no phase is running.
            this.bodyMaterial.SetFloat( "_Dissolve", 1.0f );
			this.mUpdate = this.Update_None;
        }
		
        protected override void DoBegin() {
			base.DoBegin();
			// For example, an initial health of 100 gives a span of 25. The first threshold is 75,
			// and the later ones are 50 and 25.
			this.mHideLifeSpan = this.initialHealth * HIDE_LIFE_RATE;
			this.mNextHideLife = this.initialHealth - this.mHideLifeSpan;
			this.mHideRemain = HIDE_COUNT;
		}
		
		protected override void DoUpdateMain() {
			this.mUpdate();
		}

		void Update_None() {
		}

		void Update_Hide() {
			float rate = 1.0f - this.mTimer.ElapsedRate01();
			this.bodyMaterial.SetFloat( "_Dissolve", rate );
			if ( !this.mTimer.IsElapsed() ) {
				return;
			}
			this.bodyMaterial.SetFloat( "_Dissolve", 0.0f );
			this.mTimer.Begin( this.m_hidingTime );
			this.mUpdate = this.Update_Hiding;
		}

		void Update_Hiding() {
			if ( !this.mTimer.IsElapsed() ) {
				return;
			}
			this.mTimer.Begin( this.m_hideActionTime );
			this.mUpdate = this.Update_Apear;
		}

		void Update_Apear() {
			float rate = this.mTimer.ElapsedRate01();
			this.bodyMaterial.SetFloat( "_Dissolve", rate );
			if ( !this.mTimer.IsElapsed() ) {
				return;
			}
			this.actionPathSpeed = this.mPrevActionSpeed;
			this.bodyMaterial.SetFloat( "_Dissolve", 1.0f );
			this.mUpdate = this.Update_None;
		}

        public override bool Damage( ShBulletObjectPlayer playerBullet, Vector3 hitPosition, Collider collider_ ) {
			if ( !this.CanDealDamage() ) {
				return false;
			}
            if ( !this.CheckInViewport() ) {
                return false;
            }
			
			// Delegate equality compares method and target, so this is true whenever a hide phase
			// is running.
			if ( this.mUpdate != new System.Action(  Update_None  ) ) {
				int wa = playerBullet.player.GetWeaponAttr();
				DamageEfficiency dmgEff = ( DamageEfficiency )(  3 + this.enemyDB.GetAttrEff( wa )  );
				switch ( dmgEff ) {
					case DamageEfficiency.Good:
					case DamageEfficiency.VeryGood:
						break;

					default:
						return false;
				}
			}
			else if ( ( 0 < this.mHideRemain ) && ( this.mNextHideLife >= this.currentHealth ) ) {
				// Reached when no phase runs and the health, read before base.Damage applies this
				// hit, is at or below the threshold. The hide therefore starts on the first hit
				// taken at or under that threshold.
				--this.mHideRemain;
				this.mNextHideLife -= this.mHideLifeSpan;
				ShEnemyFireObject fireObj = ShEnemyController.Instance.fireController.GetFire( EnemyFireType.Forward );
				fireObj.FireToForward( null , this , null , Vector3.zero , EnemyBulletType.Normal , 1 );
				this.mPrevActionSpeed = this.actionPathSpeed;
				this.actionPathSpeed = m_hidingPathSpeed;
				this.mTimer.Begin( m_hideActionTime );
				this.mUpdate = this.Update_Hide;
			}
			return base.Damage( playerBullet, hitPosition, collider_  );
		}
    }
}
