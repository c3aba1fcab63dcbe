// Stand-in for UnityEngine.Vector4 (Unity engine): 4D vector (shader parameters such as _MainTex_ST).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// 4D vector; == compares with Unity's tolerance (1e-5 on the distance).
	/// </summary>
	public struct Vector4 : IEquatable<Vector4>
	{
		public const float kEpsilon = 0.00001F;

		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>Vector with z = w = 0.</summary>
		public Vector4(float x, float y)
		{
			this.x = x;
			this.y = y;
			z = 0F;
			w = 0F;
		}

		/// <summary>
		/// Unlike Unity's Vector4, this stub has no indexer, no arithmetic operators and no
		/// implicit conversions to and from Vector2 and Vector3.
		/// </summary>
		public static Vector4 zero { get { return new Vector4(0F, 0F, 0F, 0F); } }

		public static bool operator ==(Vector4 lhs, Vector4 rhs)
		{
			float diffX = lhs.x - rhs.x;
			float diffY = lhs.y - rhs.y;
			float diffZ = lhs.z - rhs.z;
			float diffW = lhs.w - rhs.w;
			float sqrmag = diffX * diffX + diffY * diffY + diffZ * diffZ + diffW * diffW;
			return sqrmag < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector4 lhs, Vector4 rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			return other is Vector4 v && Equals(v);
		}

		public bool Equals(Vector4 other)
		{
			return x == other.x && y == other.y && z == other.z && w == other.w;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
