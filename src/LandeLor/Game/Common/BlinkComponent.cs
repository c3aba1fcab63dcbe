/*
 * Alternates two callbacks at a fixed interval for a set total time, driven by Unity's per-frame
 * Update through a swappable delegate. Begin fires the bottom callback. After that, each span of
 * Sh.ShTimeBehaviour.deltaTime_Pause time flips between top and bottom. When the remaining time
 * runs out, End fires the top callback and parks the component in the idle state.
 */
namespace LandeLor.Game.Common
{
	public class BlinkComponent : UnityEngine.MonoBehaviour
	{
		private System.Action mOnTop;
		private System.Action mOnBottom;
		private System.Action mUpdate;
		private float mSpan;
		private float mTime;
		private float mRemain;

		private void Awake()
		{
			mUpdate = Update_Idle;
		}


		private void Update()
		{
			mUpdate();
		}

		private void Update_Idle()
		{
		}

		private void Update_Top()
		{
			mTime += GetDeltaTime();
			if ( mTime >= mSpan)
			{
				// Subtracting the span instead of zeroing keeps any overshoot: with span 0.5, a
				// frame that brings mTime to 0.6 carries 0.1 into the next phase.
				mTime -= mSpan;
				OnBottom();
				mUpdate = Update_Bottom;
			}
			UpdateRemain();
		}

		private void Update_Bottom()
		{
			mTime += GetDeltaTime();
			if ( mTime >= mSpan)
			{
				mTime -= mSpan;
				OnTop();
			}
			UpdateRemain();
		}

		private void UpdateRemain()
		{
			mRemain -= GetDeltaTime();
			if ( 0f < mRemain)
			{
				return;
			}

			mRemain = 0f;
			End();
		}


		private float GetDeltaTime()
		{
			return Sh.ShTimeBehaviour.deltaTime_Pause;
		}

		private void OnTop()
		{
			if (null != mOnTop)
			{
				mOnTop();
			}
			mUpdate = Update_Top;
		}
		private void OnBottom()
		{
			if (null != mOnBottom)
			{
				mOnBottom();
			}
			mUpdate = Update_Bottom;
		}

		public void Begin(float span, float time, System.Action onTop, System.Action onBottom)
		{
			mOnTop = onTop;
			mOnBottom = onBottom;
			mTime = 0f;
			mSpan = span;
			mRemain = time;
			OnBottom();
		}

		public bool isBlinking
		{
			get
			{
				if (mUpdate == Update_Idle)
				{
					return false;
				}
				return true;
			}
		}

		public void End()
		{
			OnTop();
			mUpdate = Update_Idle;
		}

		public void Clear()
		{
			OnTop();
		}

	}
}
