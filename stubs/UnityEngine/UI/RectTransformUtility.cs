// Stand-in for UnityEngine.RectTransformUtility (Unity engine UI): conversions between screen points and the
// plane of a RectTransform, through a camera or (camera null) for an overlay canvas.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>The ray through a screen point: the camera's, or straight into the screen for an overlay.</summary>
		static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null)
			{
				return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
			}
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		/// <summary>Where the ray through screenPoint meets the plane of rect; false if it runs parallel or away.</summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(denom) < 1e-6f)
			{
				return false;
			}
			float dist = Vector3.Dot(rect.position - ray.origin, normal) / denom;
			if (dist < 0f)
			{
				return false;
			}
			worldPoint = ray.origin + ray.direction * dist;
			return true;
		}

		/// <summary>The screen point in rect's local space (on its plane).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
			{
				localPoint = rect.InverseTransformPoint(worldPoint);
				return true;
			}
			return false;
		}

		/// <summary>True if the screen point falls inside rect.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 localPoint;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint))
			{
				return false;
			}
			return rect.rect.Contains(localPoint);
		}

		/// <summary>A world point on the screen: through the camera, or as is for an overlay (camera null).</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
