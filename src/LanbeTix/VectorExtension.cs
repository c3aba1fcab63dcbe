using UnityEngine;

namespace LanbeTix
{
	/// <summary>Helpers for vectors.</summary>
	public static class VectorExtension
	{
		/// <summary>Whether the vector is the zero vector.</summary>
		public static bool IsZero(this Vector3 v)
		{
			return v.x == 0f && v.y == 0f && v.z == 0f;
		}
	}
}
