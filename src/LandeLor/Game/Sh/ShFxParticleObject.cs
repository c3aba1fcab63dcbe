/*
 * Treats every ParticleSystem under this object as one effect. Start scales the start size by
 * depth and calls Play. While playing, mUpdate stays on Update_Play until no system is playing;
 * then End raises onEnd, switches to idle and kills the object if enableKill is set. StopEmission
 * and DoKill set a stop request that stops every system, while already-emitted particles finish.
 * Pausing sets playback speed to zero and pauses the root system.
 */
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	[Serializable]
	public class ShFxParticleObject : ShFxObject
	{
		/// <summary>
		/// The first ParticleSystem found on this object or its children.
		/// </summary>
		private ParticleSystem mRoot;
		private ParticleSystem[] mPSs;
		private float mPrevPlaybackSpeed;
		
		/** 殺すのが個別のものならこれ */
		public bool enableKill = true;
		private Action	mUpdate;
		
		
		private Boolean mStopRequest;





		protected override void Awake()
		{
			base.Awake();
			mRoot = GetComponentInChildren<ParticleSystem>();
			mPSs = GetComponentsInChildren<ParticleSystem>();
		}


		protected override void Start()
		{
			base.Start();
			float persScale = ShUtil.GetPersScale(transform.position.z);
			// For example, startScale 2 at a depth scale of 0.5 multiplies each start size by 1.
			MultiplyStartScale(this.startScale * persScale );
			Play();
		}


		protected override void UpdateInner()
		{
			mUpdate();
		}

#region Update
        /**
		 * 待機更新
		 */
		private void Update_Idle()
		{
		}
		/**
		 * 再生更新
		 */
		private void Update_Play()
		{
			// While any system is paused, the end check is skipped, so a paused effect never ends.
			if ( IsPaused() )
			{
				return;
			}

			if ( mStopRequest )
			{
				ForEach(delegate (ParticleSystem ps)
				{
					ps.Stop();
				});
			}

			if ( IsRunning() )
			{
				return;
			}

			End();
		}
#endregion
	   


        // end
		private void End()
		{
			isEnd = true;
			// Switching to idle makes End run only once.
			mUpdate = Update_Idle;
			if(null != onEnd)
			{
				onEnd(this);
			}

			// When enableKill is false, the object stays alive and idle until it is killed from
			// outside.
			if( enableKill )
			{
				Kill();
			}
		}





        /**
		 * 一時停止中のパーティクルがあるか？
		 */
		private bool IsPaused()
		{
			if (null == mPSs)
			{
				return false;
			}
			foreach (var ps in mPSs)
			{
				if (null == ps)
				{
					continue;
				}
				if (ps.isPaused)
				{
					return true;
				}
			}
			return false;
		}

		/**
		 * 再生中のパーティクルがあるか？
		 */
		private bool IsRunning()
		{
			if( null == mPSs )
			{
				return false;
			}
			foreach( var ps in mPSs )
			{
				if( null == ps )
				{
					continue;
				}
				if( ps.isPlaying )
				{
					return true;
				}
			}
			return false;
		}

		/**
		 * 完全に終了するのを待たず
		 */
		protected override void DoStopEmission()
		{
			mStopRequest = true;
		}

		protected override void DoKill()
		{
			if( null != mRoot )
			{
				mRoot.Stop();
			}
			mStopRequest = true;			
		}

		protected override void DoSetPlaybackSpeed(float speed)
		{
			ForEach(delegate (ParticleSystem ps)
			{
				ps.playbackSpeed = speed;
			});
		}

		protected override void DoSetStartRotation(float degree)
		{
			float radian = degree * Mathf.Deg2Rad;
			ForEach(delegate (ParticleSystem ps)
			{
				ps.startRotation = radian;
			});
		}

		protected override void DoMultiplyStartScale(Vector3 scale)
		{
			ForEach(delegate (ParticleSystem ps)
			{
				// Only the x component is used.
				ps.startSize *= scale.x;
			});
		}

		public void SetStartSpeed(float startSpeed)
		{
			ForEach(delegate (ParticleSystem ps)
			{
				ps.startSpeed = startSpeed;
			});
		}

		public void SetStartColor(Color startColor)
		{
			ForEach(delegate (ParticleSystem ps)
			{
				ps.startColor = startColor;
			});
		}

		private void ForEach(Action<ParticleSystem> action)
		{
			if (null == mPSs)
			{
				return;
			}

			foreach (var ps in mPSs)
			{
				if (null == ps)
				{
					continue;
				}
				action(ps);
			}

		}

		protected override void PauseStartInner()
		{
			SetPlaybackSpeed(0f);
			// ポーズ状態でパーティクルを消すとひどい状態になるので、PlayBackSpeedを0にすることで代替する
			if (null != mRoot)
			{
				mRoot.Pause(true);
			}
		}


		protected override void PauseEndInner()
		{
			// Resumes at the controller's global speed, not at the speed that was in use before
			// the pause.
			SetPlaybackSpeed(SingletonBehaviour<ShFxController>.Instance.playbackSpeed);
			if (null != mRoot)
			{
				mRoot.Play(true);
			}

		}

		protected override void SetColorInner(Color color)
		{
			ForEach(delegate (ParticleSystem ps)
			{
				ps.startColor = color;
			});
		}


		public override void Play()
		{
			isEnd = false;
			mStopRequest = false;
			// Resets the end and stop state so the effect can be played again.
			mUpdate = Update_Play;

			if (null != mRoot)
			{
				mRoot.Play();
			}
			ForEach(delegate (ParticleSystem ps)
			{
				ps.Play();
			});
			
			gameObject.SetActive(true);
		}

		public override void SetDisplay(bool display)
		{
			if(disableSetDisplay)
			{
				return;
			}

			ForEach(delegate (ParticleSystem ps)
			{
				 // Expects each ParticleSystem to carry a ParticleSystemRenderer.
				 var renderer = (ps.GetComponent<Renderer>() as ParticleSystemRenderer);
				renderer.enabled = display;
			});
		}
	}
}
