// Stand-in for UnityEngine.AnimationCurve (Unity engine): keyframed curve evaluated by Hermite interpolation.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Curve through keys sorted by time. Between two keys it is the cubic Hermite spline given by their
	/// values and tangents; before the first and after the last key it holds their values (Unity's
	/// default ClampForever); an infinite tangent makes a step.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		/// <summary>Curve through keys (sorted by time; OrderBy is stable, so equal times keep their order).</summary>
		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
		}

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		/// <summary>Copy of the keys, sorted by time.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		public int length
		{
			get { return m_Keys.Length; }
		}

		/// <summary>Value of the curve at time (0 for a curve without keys).</summary>
		public float Evaluate(float time)
		{
			int count = m_Keys.Length;
			if (count == 0)
			{
				return 0f;
			}
			if (time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			if (time >= m_Keys[count - 1].time)
			{
				return m_Keys[count - 1].value;
			}
			int right = 1;
			while (right < count - 1 && m_Keys[right].time < time)
			{
				right++;
			}
			Keyframe k0 = m_Keys[right - 1];
			Keyframe k1 = m_Keys[right];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
		}
	}
}
