using UnityEngine;

namespace LanbeTix.uGUI
{
	/// <summary>
	/// フレームレートの計測 (毎フレーム Update を呼ぶ)
	/// average は直近 SAMPLE_COUNT フレームの平均。
	/// </summary>
	public class FpsCounter
	{
		/// <summary>平均を取るフレーム数</summary>
		public const int SAMPLE_COUNT = 30;

		private readonly float[] mSamples = new float[SAMPLE_COUNT];
		private int mIndex;
		private int mCount;
		private float mTotal;

		/// <summary>平均フレームレート (まだ計測していないときは 0)</summary>
		public float average
		{
			get { return mTotal > 0f ? mCount / mTotal : 0f; }
		}

		/// <summary>
		/// 1 フレーム分の計測
		/// </summary>
		public void Update()
		{
			float dt = Time.unscaledDeltaTime;
			if (mCount == SAMPLE_COUNT) {
				mTotal -= mSamples[mIndex];
			} else {
				mCount++;
			}
			mSamples[mIndex] = dt;
			mTotal += dt;
			mIndex = (mIndex + 1) % SAMPLE_COUNT;
		}
	}
}
