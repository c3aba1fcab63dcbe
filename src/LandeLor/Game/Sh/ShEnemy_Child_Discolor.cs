/*
 * Enemy that reacts to events from its action-path animation. On each event it stops, blends its
 * body material colour from the start setting to the attack setting over a timer, and then either
 * charges, fires a short laser or explodes. The mUpdate delegate holds the current state and is
 * swapped on each change. mDiscoloredAction holds the state to switch to once the blend ends.
 * Begin and each path loop reset the colour, collider size and display, and killing the enemy also
 * kills every bullet in mFiredList.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Child_Discolor : ShEnemy_Child_Default
	{
		//－色が変化する時間 実験して調整
		[SerializeField]
		private float m_discolorTime = 1.0f;
		//－初期値 実験して調整
		[SerializeField, Range( -1.0f, 1.0f )]
		private float m_startR = 0.0f;
		[SerializeField, Range( -1.0f, 1.0f )]
		private float m_startG = 4.0f;
		[SerializeField, Range( -1.0f, 1.0f )]
		private float m_startB = 0.0f;
		//－攻撃色 実験して調整
		[SerializeField, Range( -1.0f, 1.0f )]
		private float m_attackR = 1.0f;
		[SerializeField, Range( -1.0f, 1.0f )]
		private float m_attackG = -0.5f;
		[SerializeField, Range( -1.0f, 1.0f )]
		private float m_attackB = 0.1f;
		//－自爆の大きさ
		[SerializeField]
		private float m_explosiveSize = 2.5f;

		//－スレーブ
		System.Action mUpdate;

		/// <summary>
		/// Next state, installed by Update_Discolor when the timer ends.
		/// </summary>
		System.Action mDiscoloredAction;

		ShDemoTimer mTimer;

		/// <summary>
		/// Bullets from the forward laser fire. The list is passed to FireToForward, and
		/// Update_Fire watches its first entry.
		/// </summary>
		List< ShBulletObjectEnemy > mFiredList;

		BoxCollider mBoxColli;
		
		Vector3 mInitialBoxSize;
		//－スレーブ

		//－初期化
		public override void Create() {
			base.Create();
			
			this.mFiredList = new List< ShBulletObjectEnemy >( 4 );
			this.mTimer = new ShDemoTimer();
			this.mBoxColli = this.collision.GetComponent< BoxCollider >();
			// Original collider size, kept so the enlargement from the explosion can be undone in
			// Begin and on each path loop.
			this.mInitialBoxSize = this.mBoxColli.size;
		}

		public override void Begin(  DbBattleEnemy db  ) {
			base.Begin(  db  );
			// Path animation events 0, 1 and 2 start the charge, explosion and fire sequences in
			// PathAnimEvent.
			this.actionPathAnimator.animEventCallback = this.PathAnimEvent;
			this.mUpdate = this.Update_Idle;
			this.mDiscoloredAction = this.Update_Idle;
			this.SetStartColor();
			this.mBoxColli.size = this.mInitialBoxSize;
			this.SetDisplay( true );
		}
		//－初期化

		//－アップデート
		protected override void DoUpdateMain() { 
			base.DoUpdateMain();
			this.mUpdate();
		}

		protected override void DoKill( ShPlayer killPlayer ) {
			base.DoKill( killPlayer );
			for ( int i = 0 ; i < mFiredList.Count ; i++ ) {
				mFiredList[ i ].Kill();
			}
		}

		void Update_Idle() {
		}

		void Update_Discolor() {
			// The timer's elapsed rate blends each channel. For example, at rate 0.5 with the
			// default settings, red is Lerp(0, 1, 0.5) = 0.5.
			float rate = mTimer.ElapsedRate01();
			float rr = Mathf.Lerp( this.m_startR, this.m_attackR, rate );
			float gr = Mathf.Lerp( this.m_startG, this.m_attackG, rate );
			float br = Mathf.Lerp( this.m_startB, this.m_attackB, rate );
			SetBlendColor( rr, gr, br );
			if ( this.mTimer.IsElapsed() ) {
				mUpdate = this.mDiscoloredAction;
			}
		}

		void Update_Charge() {
			// Only resumes the path at speed 1; the state stays in place until another event
			// arrives.
			this.actionPathSpeed = 1.0f;
		}

		void Update_Suicide() {
			if ( mTimer.IsElapsed() ) {
				Erase();
			}
		}

		void Update_Fire() {
			// Expects FireToForward to have put at least one bullet in the list. The enemy stays
			// stopped until that bullet is no longer in use or its life is empty, then resumes the
			// path at speed 1.
			ShBulletObjectEnemy obj = this.mFiredList[ 0 ];
			if ( !obj.use ) {
				mUpdate = this.Update_Idle;
				this.actionPathSpeed = 1.0f;
				return;
			}
			if ( !obj.isLifeEmpty ) {
				return;
			}
			this.actionPathSpeed = 1.0f;
			mUpdate = this.Update_Idle;
		}
		//－アップデート

		//－高レベル
		void SetBlendColor( float r , float g , float b ) {
			bodyMaterial.SetFloat( "_BlendR", r );
			bodyMaterial.SetFloat( "_BlendG", g );
			bodyMaterial.SetFloat( "_BlendB", b );
		}

		void SetStartColor() {
			SetBlendColor( m_startR , m_startG , m_startB );
		}

		void SetAttackColor() {
			SetBlendColor( m_attackR, m_attackG , m_attackB );
		}
		//－高レベル

		//－アニメコールバック
		void PathAnimEvent( int arg ) {
			// Path events that arrive after death are ignored.
			if ( isDead ) {
				return;
			}
			switch ( arg ) {
				case 0:
					this.actionPathSpeed = 0.0f;
					this.mTimer.Begin( this.m_discolorTime );
					this.mUpdate = this.Update_Discolor;
					this.mDiscoloredAction = this.Update_Charge;
					break;

				case 1:
				{
					ShFxObject fx = ShFxController.Instance.Emit( FxID.EnemyBullet_FireballExp , this.position , false );
					fx.MultiplyStartScale( m_explosiveSize * .8f );
					// The collider grows by m_explosiveSize (2.5 by default, so 2.5 times its
					// size) while the body is hidden. Update_Suicide erases the enemy once the 0.5
					// second timer ends.
					mBoxColli.size = mInitialBoxSize * m_explosiveSize;
					SetDisplay( false );
					this.mUpdate = this.Update_Suicide;
					this.mTimer.Begin( 0.5f );
					break;
				}

				case 2:
				{
					this.actionPathSpeed = 0.0f;
					mTimer.Begin( m_discolorTime );
					mUpdate = this.Update_Discolor;
					mDiscoloredAction = this.Update_Fire;
					ShEnemyFireObject fireObj = ShEnemyController.Instance.fireController.GetFire( EnemyFireType.Forward );
					fireObj.FireToForward( mFiredList , this , null , Vector3.zero , EnemyBulletType.Laser_Short , 1 );
					break;
				}
			}
		}
		//－アニメコールバック

		//－パスループ
		protected override void ActionPathAnimLoopInner() {
			this.SetStartColor();
			this.mBoxColli.size = this.mInitialBoxSize;
			this.SetDisplay( true );
		}
		//－パスループ
	}
}
