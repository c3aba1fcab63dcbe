using UnityEngine;

namespace LanbeTix
{
	/// <summary>Math helpers of the framework: wrapping a value into a range, curves and easing (Tween).</summary>
	public static partial class Math
	{
		/// <summary>A curve that gives a value for a parameter.</summary>
		public interface ICurveEvaluator
		{
		}

		/// <summary>The value wrapped into [min, max) (e.g. an angle into 0..360).</summary>
		public static float Repeat(float value, float min, float max)
		{
			float length = max - min;
			if (length <= 0f)
			{
				return min;
			}
			return min + Mathf.Repeat(value - min, length);
		}

		/// <summary>The value wrapped into [min, max] (both ends included, e.g. an index into 0..Length-1).</summary>
		public static int Repeat(int value, int min, int max)
		{
			int length = max - min + 1;
			if (length <= 0)
			{
				return min;
			}
			int r = (value - min) % length;
			if (r < 0)
			{
				r += length;
			}
			return min + r;
		}

		/// <summary>Each component wrapped into [min, max).</summary>
		public static Vector2 Repeat(Vector2 value, Vector2 min, Vector2 max)
		{
			return new Vector2(Repeat(value.x, min.x, max.x), Repeat(value.y, min.y, max.y));
		}
	}
}
