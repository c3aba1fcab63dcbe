/*
 * Base enemy body that drives the Animator found under its object. Create caches that Animator,
 * and DoBegin sets an empty begin callback and plays the "Take 001" state. Every animation hook
 * does nothing when no Animator was found. Pausing sets the Animator speed to zero after saving
 * it, and unpausing puts the saved speed back.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShEnemy_Child_Default : ShEnemyObject
    {
		/// <summary>
		/// Speed saved on pause and restored on unpause. Create sets it to zero, so unpausing
		/// before any positive speed was saved gives speed 0.
		/// </summary>
		private float mPrevAnimSpeed;
		
		//--------------------------------------------------------------------
        public UnityEngine.Animator bodyAnimator { get; private set; }

        public override void Create()
        {
            base.Create();

			this.bodyAnimator = this.GetComponentInChildren<UnityEngine.Animator>();
			this.mPrevAnimSpeed = 0.0f;
        }

		protected override void DoBegin() 
		{
            this.beginMainCallback = this.BeginMainCallback;

			this.PlayAnim( "Take 001" );
		}
		
		protected override void DoUpdateMain() 
		{
		}

		private void BeginMainCallback()
		{
		}

		//---
		protected override void PlayAnimInner( string stateName ) {
			if ( null == this.bodyAnimator ) {
				return;
			}
			// State names missing from layer 0 are skipped rather than passed to Play.
			if ( !this.bodyAnimator.HasState( 0, Animator.StringToHash( stateName ) ) ) {
				return;
			}
			this.bodyAnimator.Play( stateName );
		}
		
		protected override void StopAnimInner() {
			if ( null == this.bodyAnimator ) {
				return;
			}
			this.bodyAnimator.Stop();
		}
		
		protected override void PauseAnimInner( bool paused ) {
			if ( null == this.bodyAnimator ) {
				return;
			}
			if ( paused ) {
				// Only a positive speed is saved, so a second pause does not overwrite the saved
				// speed with the zero set by the first.
				if ( 0 < this.bodyAnimator.speed ) {
					this.mPrevAnimSpeed = this.bodyAnimator.speed;
				}
				this.bodyAnimator.speed = 0.0f;
			}
			else {
				this.bodyAnimator.speed = this.mPrevAnimSpeed;
			}
		}
		
		protected override void ActionPathAnimLoopInner() {
		}
		//---
    }
}
