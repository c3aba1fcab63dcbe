/*
 * Animates a material's main texture offset across a sprite sheet of width x height cells. It
 * moves one cell every changeTime seconds and returns to the first cell after count patterns.
 * Start must be called before Update, because it stores the material and computes the cell step.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// UV 送りアニメーション
	/// </summary>
	[System.Serializable]
	public class TexOffsetAnimation
	{
		[SerializeField] private int width;
		[SerializeField] private int height;
		[SerializeField] private int count;
		[SerializeField] private float changeTime;

		private Material mMaterial;
		private float mTime;
		private int mPattern;
		private Vector2 mOffset;
		private Vector2 mStep;

		public int pattern {
			get {
				return mPattern;
			}
		}

		public void Start(Material mat)
		{
			mMaterial = mat;
			mOffset = Vector2.zero;
			mMaterial.mainTextureOffset = mOffset;

			// Gives the step per cell as a fraction of the texture; for example, width 4 gives
			// 0.25.
			mStep.x = 1.0f / width;
			mStep.y = 1.0f / height;

			mPattern = 0;
			mTime = 0.0f;
		}

		public void Update(float timeDelta)
		{
			mTime += timeDelta;
			// Subtracting changeTime keeps the leftover time, but each Update advances at most one
			// cell however large timeDelta is.
			if (changeTime <= mTime) {
				mTime -= changeTime;

				mOffset.x += mStep.x;
				// Wraps to the next row. With width 4, x goes 0, 0.25, 0.5, 0.75, then reaches
				// 1.0, resets to 0 and moves y up by one step.
				if (1.0f <= mOffset.x) {
					mOffset.x = 0.0f;
					mOffset.y += mStep.y;
				}

				++mPattern;
				// After count patterns, both the counter and the offset go back to the first cell.
				if (count <= mPattern) {
					mPattern = 0;
					mOffset = Vector2.zero;
				}

				mMaterial.mainTextureOffset = mOffset;
			}
		}
	} // class TexOffsetAnimation
} // namespace LanbeTix.Gfx
