/*
 * Drives a background gimmick in which blocks appear in step with a looping camera animation while
 * a wall mask fades away. Gimmick 0 hides the first two blocks and puts the mask threshold back to
 * 1. Gimmick 1, or a change to it, raises a request that OnCameraLoop honours: at once on start,
 * otherwise when the camera animation wraps. Each update first derives the camera time and frame
 * from the animator. It then hides the wall01 meshes and the first block from frame 105 onward,
 * and finally runs the current threshold step, a delegate that is either idle or a one-second fade
 * of _Threshold from 1 toward 0.
 */
namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0004 : ShBgGimmick
	{
		public UnityEngine.Animator cameraAnimator;
		public UnityEngine.GameObject[] blockObjects;
		public UnityEngine.Animator[] blockAnimators;
		public UnityEngine.GameObject[] wallObjects;
		public UnityEngine.Material wallMaskMaterial;
        public System.Collections.Generic.List<UnityEngine.MeshRenderer> wallMaskMeshList;
        public System.Collections.Generic.List<UnityEngine.MeshRenderer> wall01MeshList;

        /// <summary>
        /// Camera frame, counted at 30 per second, from which the wall01 meshes and the first block
        /// are hidden; 105 frames is 3.5 seconds into the loop.
        /// </summary>
        private const int NODISP_FRAME = 105;
		private const float THRESHOLD_CHANGE_TIME = 1f;

		private int mShaderProperty_Threshold;
		private bool mGimmickOn;
		private bool mRequestGimmick;
		private float mPrevCameraTime;
		private float mCameraTime;
		private int mCameraFrame;

		/// <summary>
		/// Per-frame threshold step, switched between UpdateThreshold_Idle and UpdateThreshold_Run.
		/// </summary>
		private System.Action mUpdateThreshold;
		private ShDemoTimer mThresholdTimer;

		protected override void InitializeInner()
		{
			mShaderProperty_Threshold = UnityEngine.Shader.PropertyToID("_Threshold");
			mGimmickOn = false;
			mRequestGimmick = false;
			mPrevCameraTime = 0f;
			mCameraTime = 0f;
			mUpdateThreshold = UpdateThreshold_Idle;
			mThresholdTimer = new ShDemoTimer();
			// Points every wall mask renderer at wallMaskMaterial, the material whose _Threshold
			// the fade writes.
			for ( int i = 0 ; i < wallMaskMeshList.Count ; i++ )
			{
				wallMaskMeshList[i].material = wallMaskMaterial;
			}
		}

		protected override void ResetGimmickInner()
		{
		}

		protected override void StartGimmickInner()
		{
			switch(gimmickID) {			
			case 0:
				mGimmickOn = false;
				blockObjects[0].SetActive(false);
				blockObjects[1].SetActive(false);
				ResetThreshold();
				break;
			case 1:
				// Camera time and frame start from zero, and OnCameraLoop is called straight away,
				// so this request is consumed at once rather than at the next wrap.
				mRequestGimmick = true;
				mCameraTime = 0f;
				mCameraFrame = 0;
				mPrevCameraTime = 0;
				ShBgController.Instance.PlayCamera(0);
				OnCameraLoop();
				break;
			}			
		}

		protected override void ChangeGimmickInner()
		{
			switch(gimmickID) {			
			case 1:
				// Only raises the request; the blocks restart and the fade begins when
				// UpdateCameraFrame next sees the camera time wrap.
				mRequestGimmick = true;
				break;
			}
		}

		protected override void UpdateInner()
		{
			UpdateCameraFrame();
			UpdateWall();
			UpdateBlock();
			mUpdateThreshold();
		}

		protected override void UpdateCutSceneInner()
		{
		}

		private void ResetThreshold()
		{
			mUpdateThreshold = UpdateThreshold_Idle;
			wallMaskMaterial.SetFloat(mShaderProperty_Threshold, 1f);
		}
		private void UpdateThreshold_Idle()
		{
		}
		private void UpdateThreshold_Run()
		{
			// The threshold falls from 1 toward 0 as the timer's elapsed rate rises, and the timer
			// was begun with THRESHOLD_CHANGE_TIME.
			float threshold = 1f - mThresholdTimer.ElapsedRate01();
			wallMaskMaterial.SetFloat(mShaderProperty_Threshold, threshold);

			if ( mThresholdTimer.IsElapsed())
			{
				mUpdateThreshold = UpdateThreshold_Idle;
			}
		}

		private void OnCameraLoop()
		{
			// Without a pending request, a camera wrap leaves the blocks and the mask alone.
			if ( ! mRequestGimmick)
			{
				return;
			}

			mRequestGimmick = false;

			mGimmickOn = true;
			mThresholdTimer.Begin(THRESHOLD_CHANGE_TIME);
			mUpdateThreshold = UpdateThreshold_Run;

			for ( int i = 0 ; i < blockObjects.Length ; i++ )
			{
				blockObjects[i].SetActive(true);
				// Each block animation starts at the current camera time, so block i relies on
				// blockAnimators having at least as many entries as blockObjects.
				blockAnimators[i].PlayInFixedTime(ShConst.AnimHashId_Take001, 0, mCameraTime);
			}
		}

		private void UpdateCameraFrame()
		{
			UnityEngine.AnimatorStateInfo info = cameraAnimator.GetCurrentAnimatorStateInfo(0);

			// A state with infinite length gives no usable time, so the frame keeps its previous
			// camera time and frame.
			if ( float.IsPositiveInfinity(info.length) || float.IsNegativeInfinity(info.length))
			{
				return;
			}

			// normalizedTime counts whole loops in its integer part, so stateTime grows across
			// loops, and only its change since the last update is added. For example, with length
			// 4 and normalizedTime 1.25, stateTime is 5; if the previous value was 4.9, the delta
			// is 0.1, and a camera time of 3.95 becomes 4.05, which wraps to 0.05.
			float stateTime = info.length * info.normalizedTime;
			float deltaTime = stateTime - mPrevCameraTime;
			mCameraTime += deltaTime;
			if ( mCameraTime >= info.length)
			{
				OnCameraLoop();
				mCameraTime -= info.length;
			}
			// Truncates to a 30-per-second frame index; 0.05 seconds gives frame 1.
			mCameraFrame = (int)(mCameraTime * 30);
			mPrevCameraTime = stateTime;

		}

		private void UpdateWall()
		{
			bool bDisplay;
			// The wall is toggled on every update, whether or not the gimmick is on.
			if ( NODISP_FRAME <= mCameraFrame)
			{
				bDisplay = false;
			}
			else
			{
				bDisplay = true;
			}
			
			for ( int i = 0 ; i < wall01MeshList.Count ; i++ )
			{
				wall01MeshList[i].enabled = bDisplay;
			}
		}
		private void UpdateBlock()
		{
			// Until OnCameraLoop has switched the gimmick on, the blocks keep whatever state
			// gimmick 0 or the scene gave them.
			if ( ! mGimmickOn)
			{
				return;
			}

			bool bDisplay = true;
			if ( NODISP_FRAME <= mCameraFrame)
			{
				bDisplay = false;
			}

			// Only the first block follows the frame; the others stay active once shown.
			blockObjects[0].SetActive(bDisplay);
		}
	}
}
