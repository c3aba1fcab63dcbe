/*
 * Ease maps each curve to a progress value for t that goes from 0 to 1. Evaluate scales that
 * progress onto the span from start to end. The EasingXxx helpers are fixed-curve shortcuts to the
 * float Evaluate. t is not clamped, so values outside 0..1 extrapolate along each curve's formula.
 */
using UnityEngine;

namespace LanbeTix
{
	public static partial class Math
	{
		/// <summary>
		/// Easing between two values: each EasingXxx(start, end, t) goes from start (t = 0) to end (t = 1) along
		/// its curve; Evaluate does the same for a curve chosen by EasingFunc.
		/// </summary>
		public static class Tween
		{
			/// <summary>The easing curves.</summary>
			public enum EasingFunc
			{
				/// <summary>
				/// Liner has no case in Ease and falls to the default, which returns t unchanged
				/// for straight-line motion.
				/// </summary>
				Liner,
				OutQuad,
				InOutQuad,
				InCubic,
				OutCubic,
				InOutCubic,
				InQuart,
				OutQuart,
				InOutQuart,
				OutQuint,
				InOutQuint,
				OutSine,
				InOutSine,
				OutExpo,
				InOutCirc,
				OutBack,
			}

			/// <summary>The value of the curve at t (0..1), from 0 to 1.</summary>
			static float Ease(EasingFunc func, float t)
			{
				switch (func)
				{
					case EasingFunc.OutQuad: return 1f - (1f - t) * (1f - t);
					// The two halves meet at t = 0.5, both giving 0.5; at t = 0.25, the first half
					// gives 2 * 0.0625 = 0.125.
					case EasingFunc.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) * 0.5f;
					case EasingFunc.InCubic: return t * t * t;
					case EasingFunc.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
					case EasingFunc.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) * 0.5f;
					case EasingFunc.InQuart: return t * t * t * t;
					case EasingFunc.OutQuart: return 1f - Mathf.Pow(1f - t, 4f);
					case EasingFunc.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) * 0.5f;
					case EasingFunc.OutQuint: return 1f - Mathf.Pow(1f - t, 5f);
					case EasingFunc.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 5f) * 0.5f;
					case EasingFunc.OutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
					case EasingFunc.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) * 0.5f;
					// The formula alone gives 1 - 2^-10, about 0.999, at t = 1, so t at or past 1
					// returns exactly 1.
					case EasingFunc.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
					case EasingFunc.InOutCirc:
						// For t below -0.5 or above 1.5, the square root's argument goes negative
						// and the result is NaN.
						return t < 0.5f
							? (1f - Mathf.Sqrt(1f - 4f * t * t)) * 0.5f
							: (Mathf.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2f)) + 1f) * 0.5f;
					// Starts at 0 (1 - 2.70158 + 1.70158) and ends at 1, but rises above 1 shortly
					// before the end: at t = 0.9 it gives about 1.014.
					case EasingFunc.OutBack: return 1f + BACK_C3 * Mathf.Pow(t - 1f, 3f) + BACK_C1 * Mathf.Pow(t - 1f, 2f);
					default: return t;
				}
			}

			/// <summary>
			/// BACK_C1 sets how far OutBack overshoots; BACK_C3 is one more, which makes the curve
			/// start at 0 at t = 0.
			/// </summary>
			const float BACK_C1 = 1.70158f;
			const float BACK_C3 = BACK_C1 + 1f;

			/// <summary>The value between start and end at t along the curve.</summary>
			public static float Evaluate(EasingFunc func, float start, float end, float t)
			{
				// For example, OutQuad from 10 to 20 at t = 0.5: Ease gives 0.75, so the result is
				// 17.5.
				return start + (end - start) * Ease(func, t);
			}

			/// <summary>The point between start and end at t along the curve.</summary>
			public static Vector3 Evaluate(EasingFunc func, Vector3 start, Vector3 end, float t)
			{
				// Each component uses the same progress, so the point moves along the line through
				// start and end, past end where the curve overshoots.
				return start + (end - start) * Ease(func, t);
			}

			public static float EasingOutQuad(float start, float end, float t) { return Evaluate(EasingFunc.OutQuad, start, end, t); }
			public static float EasingInCubic(float start, float end, float t) { return Evaluate(EasingFunc.InCubic, start, end, t); }
			public static float EasingOutCubic(float start, float end, float t) { return Evaluate(EasingFunc.OutCubic, start, end, t); }
			public static float EasingOutQuart(float start, float end, float t) { return Evaluate(EasingFunc.OutQuart, start, end, t); }
			public static float EasingOutQuint(float start, float end, float t) { return Evaluate(EasingFunc.OutQuint, start, end, t); }
			public static float EasingOutSine(float start, float end, float t) { return Evaluate(EasingFunc.OutSine, start, end, t); }
			public static float EasingInOutSine(float start, float end, float t) { return Evaluate(EasingFunc.InOutSine, start, end, t); }
			public static float EasingInOutCirc(float start, float end, float t) { return Evaluate(EasingFunc.InOutCirc, start, end, t); }
			public static float EasingOutBack(float start, float end, float t) { return Evaluate(EasingFunc.OutBack, start, end, t); }
		}
	}
}
