// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity engine UI): one hit of a UI raycast.
namespace UnityEngine.EventSystems
{
	/// <summary>What a raycaster hit, with what sorts it against the other hits.</summary>
	public struct RaycastResult
	{
		GameObject m_GameObject;

		/// <summary>The object hit.</summary>
		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}

		/// <summary>The raycaster that found the hit.</summary>
		public BaseRaycaster module;

		/// <summary>Distance from the camera (0 for an overlay canvas).</summary>
		public float distance;

		/// <summary>Order of the hit within its raycaster's results.</summary>
		public float index;

		/// <summary>Draw depth of the hit within its canvas (higher is in front).</summary>
		public int depth;

		/// <summary>Sorting order of the hit's canvas.</summary>
		public int sortingOrder;

		/// <summary>World position of the hit.</summary>
		public Vector3 worldPosition;

		/// <summary>Screen position of the hit.</summary>
		public Vector2 screenPosition;

		/// <summary>True when the result holds a hit.</summary>
		public bool isValid
		{
			get { return module != null && gameObject != null; }
		}

		public void Clear()
		{
			gameObject = null;
			module = null;
			distance = 0f;
			index = 0f;
			depth = 0;
			sortingOrder = 0;
			worldPosition = Vector3.zero;
			screenPosition = Vector2.zero;
		}

		public override string ToString()
		{
			if (!isValid)
			{
				return "";
			}
			return "Name: " + gameObject + "\nmodule: " + module + "\ndistance: " + distance + "\nindex: " + index
				+ "\ndepth: " + depth + "\nsortingOrder: " + sortingOrder + "\nscreenPosition: " + screenPosition;
		}
	}
}
