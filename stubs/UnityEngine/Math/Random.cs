// Stand-in for UnityEngine.Random (Unity engine): random numbers backed by System.Random.
namespace UnityEngine
{
	/// <summary>
	/// Random values as Unity hands them out: value and float Range include both ends, int Range excludes max.
	/// </summary>
	public static class Random
	{
		/// <summary>
		/// There is no InitState here, so a sequence can't be seeded or replayed, and its values
		/// differ from Unity's generator.
		/// </summary>
		static readonly System.Random s_random = new System.Random();

		/// <summary>Random float in [0, 1], both ends included.</summary>
		public static float value
		{
			get
			{
				lock (s_random)
				{
					return (s_random.Next() & 0x7FFFFF) / 8388607F;
				}
			}
		}

		/// <summary>Random float in [minInclusive, maxInclusive].</summary>
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		/// <summary>
		/// Random int in [minInclusive, maxExclusive); min when both are equal; in (maxExclusive, minInclusive]
		/// when min is larger, as Unity does.
		/// </summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			lock (s_random)
			{
				if (minInclusive < maxExclusive)
				{
					return (int)s_random.NextInt64(minInclusive, maxExclusive);
				}
				if (minInclusive > maxExclusive)
				{
					return (int)(minInclusive - s_random.NextInt64(0, (long)minInclusive - maxExclusive));
				}
				return minInclusive;
			}
		}

		/// <summary>Random point inside the circle of radius 1, uniformly spread.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * Mathf.PI * 2F;
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
