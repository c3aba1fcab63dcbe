using UnityEngine;

namespace LanbeTix
{
	/// <summary>Helpers for game objects.</summary>
	public static class GameObjectExtension
	{
		/// <summary>Makes the object a child of parent (as Transform.SetParent does).</summary>
		public static void SetParent(this GameObject go, GameObject parent, bool worldPositionStays)
		{
			go.transform.SetParent(parent != null ? parent.transform : null, worldPositionStays);
		}
	}
}
