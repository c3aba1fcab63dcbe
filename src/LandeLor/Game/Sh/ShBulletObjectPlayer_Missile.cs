/*
 * Two-stage missile. For 0.4 seconds it eases out from its start position along injectDirection;
 * then it spawns its trail, resets its life and flies straight at the target on the horizontal
 * plane, accelerating and checking hits. It moves itself in DoUpdateMain rather than calling the
 * base movement.
 */
using UnityEngine;
using picoFSM;
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using ViewMeshParameter = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter;
using MeshType = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter.MeshType;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayer_Missile : ShBulletObjectPlayerMissile 
	{
		public Vector3	injectDirection { get; set; }

		private System.Action	mUpdater;
		private ShDemoTimer		mTimer;
		private Vector3 		mStartPostion;


		public override void Create ()
		{
			base.Create (); 
			mTimer = new ShDemoTimer();
		}

		protected override bool DoUpdateBegin()
		{
			mStartPostion = position;
			mUpdater = Update_Inject;
			mTimer.Begin(0.4f);

			currentSpeed = 0f;
			return true; 
		}

		protected override bool DoUpdateMain()
		{
			mUpdater();
			return false;
		}

		protected override bool DoUpdateEnd()
		{		
			return true;
		}

		/// <summary>
		/// At the end of the ease the missile sits at the start position plus the full
		/// injectDirection. Example: from (0, 2, 0) toward a target at (10, 5, 0), zeroing Y gives
		/// (10, 0, 0), normalized to (1, 0, 0).
		/// </summary>
		private void Update_Inject()
		{	
			float easedU = LanbeTix.Math.Tween.EasingOutSine (0f, 1f, mTimer.ElapsedRate01 ());
			Vector3 up = injectDirection * easedU;
			position = mStartPostion + up;

			if(!mTimer.IsElapsed()) {
				return;
			}

			mFxSmoke = ShFxController.Instance.Emit(FxID.Missile_Trail, fxEmitterTform.position, false);
			mUpdater = Update_GoStraight;
			ResetLife();

			Vector3 targetDirection = target - position;	
			targetDirection.y = 0;
			moveDirection = targetDirection.normalized;
		}

		private void Update_GoStraight()
		{
			UpdateHit();
			UpdateSpeed();
			moveDistance = GetFrameSpeed();

			Vector3 v = moveDirection * moveDistance;
			position = position + v;
			UpdateFxSmoke();
		}			
	}
}
