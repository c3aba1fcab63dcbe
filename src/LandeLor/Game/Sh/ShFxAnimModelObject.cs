/*
 * Effect object that plays one Animator state. When a non-looping state reaches normalized time 1,
 * it marks itself stopped, kills itself if enableKill is set, and invokes onEnd. Each Play chooses
 * the start scale and a random position offset, and Start then applies a random Y rotation, that
 * offset and that scale. OnDisable records the normalized time, and OnEnable restarts the Take001
 * hash state from that time, so playback continues across SetDisplay toggles.
 */
using LandeLor.Core;
using LanbeTix;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShFxAnimModelObject : ShFxObject
	{
		public bool playOnAwake = true;

		public bool isPlaying { get; private set; }

		public bool enableKill = true;

		public bool isBillboard = false;

		private Animator mAnimator;

		private Vector3 mStartScale;

		private Quaternion mStartRotation;

		public bool enableRandomYRotation = false;

		public float randomYRotationRange = 15.0f;

		public bool enableRandomScale = false;

		public float randomScaleMin = 1.0f;

		public float randomScaleMax = 1.0f;

		public bool enableRandomPositionX = false;

		public bool enableRandomPositionY = false;

		public bool enableRandomPositionZ = false;
		
		public Vector3 randomPositionMin = Vector3.zero;

		public Vector3 randomPositionMax = Vector3.zero;

		private Vector3 mRandomOffset;

		/// <summary>
		/// Normalized time captured in OnDisable from the last UpdateInner reading.
		/// </summary>
		private float mDisableNormalizedTime;

		private float mCurrentNormalizedTime;
		
		private Vector3 mScale;
		
		private float mPrevAnimSpeed;

		protected override void Awake()
		{
			base.Awake();

			mAnimator = GetComponentInChildren<Animator>();

			if (playOnAwake)
			{
				Play("Take 001");
			}
		}

		protected override void Start()
		{
			base.Start();

			RandomYRotation();

			// Captured after the random Y rotation so that the billboard turn keeps it.
			mStartRotation = transform.localRotation;
			
			UpdatePosition();

			UpdateScale();
		}

		private void OnEnable()
		{
			if (isPlaying)
			{
				// Always resumes the Take001 hash state, whichever state was played.
				mAnimator.Play(ShConst.AnimHashId_Take001,0, mDisableNormalizedTime);
			}
		}

		private void OnDisable()
		{
			mDisableNormalizedTime = mCurrentNormalizedTime;
		}

		protected override void UpdateInner()
		{
			if ( this.isBillboard ) {
		    	SingletonBehaviour<ShCameraManager>.Instance.LookCharacterYPlusForward( this.transform , this.mStartRotation );
	    	}

			var state = mAnimator.GetCurrentAnimatorStateInfo(0);
			mCurrentNormalizedTime = state.normalizedTime;
			// A looping state never ends here, even once its normalized time goes past 1.
			if (state.normalizedTime >= 1.0f && state.loop == false)
			{
				isPlaying = false;

				if (enableKill)
				{
					Kill();
				}

				if (onEnd != null)
				{
					onEnd.Invoke(this);
				}
			}
		}

		protected override void DoSetPlaybackSpeed(float speed)
		{
			mAnimator.speed = speed;
		}

		protected override void DoKill()
		{
		}

		protected override void DoStopEmission()
		{
		}

		protected override void DoSetStartRotation(float degree)
		{
		}

		protected override void DoMultiplyStartScale(Vector3 scale)
		{
			mScale = scale;
			// Scales all axes by the x component only. The vector is also stored in mScale, which
			// UpdateScale multiplies in.
			transform.localScale = transform.localScale * mScale.x;
		}

		private void RandomYRotation()
		{
			if (enableRandomYRotation == false)
			{
				return;
			}

			float r = Random.Range(-randomYRotationRange, randomYRotationRange);
			Quaternion q = Quaternion.AngleAxis(r, Vector3.up);

			transform.localRotation = q;
		}

		private void UpdateScale()
		{
			Vector3 vScl = transform.localScale;
			vScl.Scale(mScale);
			transform.localScale = vScl;
		}

		private void UpdatePosition()
		{
			transform.localPosition += mRandomOffset;
		}

		public void Play( string playStateName = "Take 001" )
		{
			mAnimator.Play( playStateName );
			this.PlayInner();
		}
		
		public override void Play()
		{
			this.Play( ShConst.AnimHashId_Take001 );
		}
		
		public void Play( int playStateNameHash )
		{
			mAnimator.Play( playStateNameHash );
			this.PlayInner();
		}

		void PlayInner() {
			// Shared setup for every Play overload: speed, playing flag, start scale and random
			// offset.
			mAnimator.speed = ShCutSceneController.SPEED;
			isPlaying = true;
			// For example, a startScale of 2 and a random factor of 1.5 give a scale of 3 on each
			// axis.
			mStartScale = Vector3.one * startScale;
			if ( enableRandomScale )
			{
				float r = Random.Range( randomScaleMin, randomScaleMax );
				mStartScale *= r;
			}
			mScale = mStartScale;
			mRandomOffset = Vector3.zero;
			if ( enableRandomPositionX )
			{
				mRandomOffset.x = Random.Range( randomPositionMin.x, randomPositionMax.x );
			}
			if ( enableRandomPositionY )
			{
				mRandomOffset.y = Random.Range( randomPositionMin.y, randomPositionMax.y );
			}
			if ( enableRandomPositionZ )
			{
				mRandomOffset.z = Random.Range( randomPositionMin.z, randomPositionMax.z );
			}
		}

		protected override void PauseStartInner()
		{
			// Saved so that PauseEndInner can restore it.
			mPrevAnimSpeed = mAnimator.speed;
			mAnimator.speed = 0;
		}

		protected override void PauseEndInner()
		{
			mAnimator.speed = mPrevAnimSpeed;
		}

		protected override void SetColorInner(Color color)
		{
			// Includes inactive children. Reading .material gives each renderer its own material
			// instance.
			var rends = GetComponentsInChildren<MeshRenderer>(true);
			for (int i = 0; i < rends.Length; ++i)
			{
				rends[i].material.color = color;
			}
		}

		public override void SetDisplay( bool display ) {
			// Deactivating fires OnDisable, which records the animation time that OnEnable resumes
			// from.
			this.gameObject.SetActive( display );
		}
	}
}
