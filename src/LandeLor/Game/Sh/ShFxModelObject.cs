/*
 * Drives a model-based effect's transform from animation curves: an optional Y rotation, per-axis
 * position offsets and X/Z scale as multiples of the start scale. It can also face the camera as a
 * billboard. A ShDemoTimer set to life seconds supplies the curve time. When the timer expires,
 * the effect restarts if loop is set or ends and requests Kill. The particle-specific hooks are
 * left empty.
 */
using System;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShFxModelObject : ShFxObject
	{
		public bool isBillboard;
		public bool loop;
		public bool enableScaleX;
		public AnimationCurve scaleX;
		public bool enableScaleZ;
		public AnimationCurve scaleZ;
		public bool enableRotationY;
		public AnimationCurve rotationY;
		public bool enableRandomRotationRange;
		public float randomRotationRange = 15f;
		public bool enablePositionX;
		public AnimationCurve positionX;
		public bool enablePositionY;
		public AnimationCurve positionY;
		public bool enablePositionZ;
		public AnimationCurve positionZ;
		/// <summary>
		/// A life of zero or less never expires, so the effect runs until killed from outside.
		/// </summary>
		public float life = 5f;

		private ShDemoTimer mTimer;
		private Quaternion mStartRotation;
		private Vector3 mStartScale;
		private Vector3 mScale;
		private Vector3 mOffsetPosition;


		protected override void Awake()
		{
			base.Awake();
			mTimer = new ShDemoTimer(life);
			// Calls to MultiplyStartScale made between Awake and Start are included in the scale
			// that Start applies.
			mStartScale = new Vector3(startScale, startScale, startScale);
		}


		protected override void Start()
		{
			base.Start();

			this.transform.localScale = mStartScale;
			mScale = mStartScale;
			if( enableRandomRotationRange )
			{
				float r = UnityEngine.Random.Range(-randomRotationRange, randomRotationRange);
				Quaternion rot = Quaternion.AngleAxis(r, Vector3.up);
				this.transform.localRotation = rot;
			}
			// Captures the optional random yaw as the base that curve rotation is added to.
			mStartRotation = this.transform.localRotation;
			mOffsetPosition = Vector3.zero;
			// Applies the time-zero curve values at once, so the first frame does not show the raw
			// prefab pose.
			UpdateTransform(0f);
		}

		protected override void UpdateInner()
		{
			var elapsed = mTimer.GetElapsedTime();
			UpdateTransform(elapsed);
			if(life > 0f && mTimer.IsElapsed() )
			{
				if(loop)
				{
					mTimer.Begin(life);
				}
				else
				{
					isEnd = true;
					Kill();
				}
			}
		}

		private void UpdateTransform(float t)
		{
			if(enableRotationY)
			{
				float y = rotationY.Evaluate(t);
				Quaternion rot = Quaternion.AngleAxis(y, Vector3.up);
				// The curve angle composes onto the start rotation instead of replacing it.
				Quaternion total = mStartRotation * rot;
				if( isBillboard )
				{
					// Faces the camera first, then composes the curve rotation on top of that
					// facing.
					ShCameraManager.Instance.LookCharacter(this.transform);
					this.transform.localRotation = this.transform.localRotation * total;
				}
				else
				{
					this.transform.localRotation = total;
				}
			}
			else
			{
				if (isBillboard)
				{
					ShCameraManager.Instance.LookCharacterYPlusForward(this.transform);
				}
			}			
			
			// Removing last frame's offset before adding the new one keeps any movement applied
			// from outside. Axes without an enabled curve keep their previous offset.
			this.transform.localPosition -= mOffsetPosition;
			if(enablePositionX)
			{
				mOffsetPosition.x = positionX.Evaluate(t);
			}			
			if(enablePositionY)
			{
				mOffsetPosition.y = positionY.Evaluate(t);
			}			
			if(enablePositionZ)
			{
				mOffsetPosition.z = positionZ.Evaluate(t);
			}
			this.transform.localPosition += mOffsetPosition;

			if(enableScaleX)
			{
				// Curves act as multipliers: a value of 0.5 on a start scale of 2 gives 1. Y scale
				// stays at its start value.
				mScale.x = scaleX.Evaluate(t) * mStartScale.x;
			}
			if(enableScaleZ)
			{
				mScale.z = scaleZ.Evaluate(t) * mStartScale.z;
			}
			this.transform.localScale = mScale;

			if (isPersScaling)
			{
				// Depth-based scaling is applied after the curve scale, on top of it.
				float rate = ShUtil.GetPersScale(transform.localPosition.z);
				transform.localScale *= rate;
			}
		}

		protected override void DoSetPlaybackSpeed(float speed)
		{
		}

		protected override void DoKill()
		{
		}

		protected override void DoStopEmission()
		{
		}


		/**
         * 角度を設定
         */
		protected override void DoSetStartRotation(float degree)
		{
			// A negative angle about down equals a positive angle about up. This replaces any
			// random start yaw.
			var rot = Quaternion.AngleAxis(- degree, Vector3.down );
			mStartRotation = rot;
			this.transform.localRotation = rot;
		}

		/**
		 * 開始スケールを掛けたものにする
		 */
		protected override void DoMultiplyStartScale(Vector3 scale)
		{
			mStartScale.Scale(scale);
		}

		protected override void PauseStartInner()
		{
		}

		protected override void PauseEndInner()
		{
		}

		protected override void SetColorInner(Color color)
		{
		}

		public override void SetDisplay(bool display)
		{
			this.gameObject.SetActive(display);
		}

		public override void Play()
		{
		}

	}
}
