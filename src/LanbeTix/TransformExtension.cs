using UnityEngine;

namespace LanbeTix
{
	/// <summary>Helpers for transforms.</summary>
	public static class TransformExtension
	{
		/// <summary>Puts the transform back at its parent's origin: no offset, no rotation, scale one.</summary>
		public static void ResetLocal(this Transform t)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
	}
}
