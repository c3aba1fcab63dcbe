/*
 * Player missile that spawns a trail effect when it starts and accelerates from zero up to
 * initialSpeed while the base class moves it. The trail is kept on the emitter transform each
 * frame until Kill stops its emission.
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
	public class ShBulletObjectPlayerMissile : ShBulletObjectPlayer
	{
		public float accel = 2f;

		public Transform fxEmitterTform;

		protected ShFxObject	mFxSmoke;

		protected override bool DoUpdateBegin ()
		{
			mFxSmoke = ShFxController.Instance.Emit(FxID.Missile_Trail, fxEmitterTform.position, false);
			currentSpeed = 0f;
			return true;
		}

		protected override bool DoUpdateMain ()
		{
			UpdateSpeed();
			base.DoUpdateMain();
			UpdateFxSmoke();
			return false;
		}

		protected override bool DoUpdateEnd()
		{
			return true;
		}

		public override void Kill()
		{
			KillSmokeFx();
			base.Kill();
		}

		/// <summary>
		/// Clearing the reference after stopping makes repeated kills and later UpdateFxSmoke calls
		/// do nothing.
		/// </summary>
		private void KillSmokeFx()
		{
			if(null != mFxSmoke) {
				mFxSmoke.StopEmission();
				mFxSmoke = null;
			}
		}

		protected void UpdateFxSmoke()
		{
			if(null == mFxSmoke) {
				return;
			}
			mFxSmoke.transform.position = fxEmitterTform.position;
		}

		/// <summary>
		/// Speed rises by accel per second and is capped at initialSpeed: with accel 2 and
		/// initialSpeed 1, full speed is reached after 0.5 seconds.
		/// </summary>
		protected void UpdateSpeed()
		{
			currentSpeed += accel * ShScene.deltaTime;
			if(currentSpeed > initialSpeed) {
				currentSpeed = initialSpeed;
			}
		}
	}
}
