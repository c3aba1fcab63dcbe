/*
 * Pooled wrapper around a particle system hierarchy that restarts all its systems on Play and
 * kills itself once none is still playing. Kill runs killCallback, returns the object to the pool
 * only when isFreeInKill is set, and deactivates it. Start sizes are cached once, so scaling is
 * always relative to the authored values.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	[System.Serializable]
	public class DyFxParticleObject : PoolObject
	{
		public bool isEnd
		{
			get;
			protected set;
		}

		public bool isFreeInKill
		{
			get;
			set;
		}

		public float startScale = 1.0f;
		public bool isFollowRot = true;

		private ParticleSystem mRoot;
		private ParticleSystem[] mPSs;
		private float[] mSize;

		public string marker;

		public bool is3DEffect = false;
		public bool isInfinity = false;

		public System.Action<DyFxParticleObject> updateCallback = null;
		public System.Action<DyFxParticleObject> killCallback = null;




		protected override void PausableAwake()
		{
			// ルートの設定
			mRoot = GetComponent<ParticleSystem>();

			// 子要素
			// active false のものは含まれない
			mPSs = GetComponentsInChildren<ParticleSystem>();

			// size格納
			mSize = new float[mPSs.Length];
			for ( int ii = 0; ii < mPSs.Length; ++ii )
			{
				// Original sizes are kept so that MultiplyStartScale does not compound: size 2
				// with startScale 1.5 becomes 3 on every Play, never 4.5.
				mSize[ii] = mPSs[ii].startSize;
			}
		}




		protected override void PausableUpdate()
		{
			// 終端処理
			isEnd = true;
			// If mPSs is null, the loop is skipped and the effect counts as ended.
			if ( mPSs != null )
			{
				foreach ( var ps in mPSs )
				{
					if ( ps.isPlaying )
					{
						isEnd = false;
						break;
					}
				}
			}
			if ( isEnd ) { Kill(); }
			else if ( updateCallback != null ) { updateCallback(this); }
		}




		public void Play()
		{
			base.gameObject.SetActive(true);

			// 0.2.1 物理オブジェクトの大きさ補間. 独立実装依頼
			MultiplyStartScale(Vector3.one * startScale);

			// Stop and Clear before Play restart each system from empty instead of continuing a
			// running emission.
			ForEach( x => { x.Stop(); x.Clear(); x.Play(); } );
		}




		public void StopEmission()
		{
			ForEach( x => { x.Stop(); } );
		}




		public void Kill()
		{
			// Cleared first so that the callback from one use is never carried into the next.
			updateCallback = null;

			if ( null != mRoot ) { mRoot.Stop(); }
			if ( killCallback != null ) { killCallback( this ); }

			if ( isFreeInKill ) { Free(); }
			base.gameObject.SetActive( false );
		}




		public void SetPlaybackSpeed( float speed )
		{
			ForEach( x => { x.playbackSpeed = speed; } );
		}




		public void SetStartRotation( float degree )
		{
			// startRotation is in radians, so 90 degrees becomes about 1.571.
			float radian = degree * Mathf.Deg2Rad;
			ForEach( x => { x.startRotation = radian; } );
		}




		public void MultiplyStartScale( Vector3 scale )
		{
			for ( int ii = 0; ii < mPSs.Length; ++ii )
			{
				// ※とりあえずxの大きさを採用
				mPSs[ii].startSize = mSize[ii] * scale.x;
			}
		}




		public void SetStartSpeed(float startSpeed)
		{
			ForEach( x => { x.startSpeed = startSpeed;} );
		}




		public void SetStartColor(Color startColor)
		{
			ForEach(x => { x.startColor = startColor; });
		}




		public void ForEach( System.Action<ParticleSystem> action )
		{
			if ( null == mPSs ) { return; }
			foreach ( var ps in mPSs ) { action( ps ); }
		}




		public override void Dispose()
		{
			Utility.DestroyMaterial( gameObject );
			base.Dispose();
		}
	}
}
