/*
 * Shakes an object sideways while easing it toward a target position: Begin records the start
 * point and switches the per-frame delegate to the running step, which switches itself back to
 * idle once the set time has passed.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	// 遊戯背景シェイカー.
	public class ShShaker : MonoBehaviour
	{
		public float amplitude = 1.0f;
		public float cycle = 1.0f;

		private float mCurrentTime;
		private float mTime;
		private float mCycle;
		private Vector3 mStartPosition;
		private Vector3 mTargetPosition;
		private Action mUpdate;

		public bool isShaking {
			get {
				if( mUpdate == (Action)Update_Run )
				{
					return true;
				}
				return false;
			}
		}

		private void Awake()
		{
			mUpdate = (Action)Update_Idle;
		}

		// 更新.
		private void Update()
		{
			mUpdate();
		}

		// インターバル.
		private void Update_Idle()
		{

		}

		// 経過.
		private void Update_Run()
		{
			mCurrentTime += ShTimeBehaviour.deltaTime_Pause;
			if( mCurrentTime >= mTime )
			{
				mUpdate = (Action)Update_Idle;
			}
			// Example: amplitude 2 and time 1 give a sway of 1 at half time; on the final frame
			// the rate reaches 1, so the sway is 0 and Lerp, which clamps, lands exactly on the
			// target.
			float time_Rate = mCurrentTime / mTime;
			mCycle += ShTimeBehaviour.deltaTime_Pause * cycle;
			mCycle = Mathf.Repeat( mCycle, 1 );
			float ampl = amplitude * ( 1 - Mathf.Clamp01( time_Rate ) );
			// x1周するサインカーブ
			float rate = Mathf.Sin( mCycle * Mathf.PI * 2 ) * ampl;
			Vector3 pos = Vector3.Lerp( mStartPosition, mTargetPosition, time_Rate );
			pos.x += rate;
			transform.localPosition = pos;
		}

		// シェイク開始.
		public void Begin( float ampl, float cycle, float time, Vector3 target )
		{
			// Re-enables the component so Update drives the delegate again.
			enabled = true;

			// 即終了.
			if( 0 >= time )
			{
				transform.localPosition = target;
				mUpdate = (Action)Update_Idle;
				return;
			}

			amplitude = ampl;
			this.cycle = cycle;
			mCycle = 0;
			mTime = time;
			mCurrentTime = 0;
			mTargetPosition = target;
			mStartPosition = transform.localPosition;

			mUpdate = (Action)Update_Run;
		}
	}
}
