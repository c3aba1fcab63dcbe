// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity engine UI): finds the graphics of its canvas under a
// pointer, front first, for EventSystem.RaycastAll.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Hits every active graphic of its canvas (not of nested canvases) that is a raycast target and whose
	/// rectangle holds the pointer, seen through the canvas's camera (none for an overlay canvas).
	/// </summary>
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		/// <summary>Which physics objects in front of the canvas may block it (kept; nothing here blocks).</summary>
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3,
		}

		[SerializeField]
		bool m_IgnoreReversedGraphics = true;

		[SerializeField]
		BlockingObjects m_BlockingObjects = BlockingObjects.None;

		protected GraphicRaycaster()
		{
		}

		/// <summary>Whether graphics facing away from the viewer are skipped.</summary>
		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public BlockingObjects blockingObjects
		{
			get { return m_BlockingObjects; }
			set { m_BlockingObjects = value; }
		}

		Canvas canvas
		{
			get { return GetComponent<Canvas>(); }
		}

		public override int sortOrderPriority
		{
			get
			{
				Canvas c = canvas;
				return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
			}
		}

		/// <summary>Null for an overlay canvas (or a camera canvas without camera), else the canvas's camera.</summary>
		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
				{
					return null;
				}
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null || !c.isActiveAndEnabled)
			{
				return;
			}
			c.UpdateRootRect();
			Camera cam = eventCamera;
			Vector2 eventPosition = eventData.position;
			if (eventPosition.x < 0f || eventPosition.y < 0f || eventPosition.x > Screen.width || eventPosition.y > Screen.height)
			{
				return;
			}

			List<Graphic> drawn = new List<Graphic>();
			CollectGraphics(c.transform, c, drawn);
			List<KeyValuePair<Graphic, int>> hits = new List<KeyValuePair<Graphic, int>>();
			for (int depth = 0; depth < drawn.Count; depth++)
			{
				Graphic g = drawn[depth];
				if (!g.raycastTarget)
				{
					continue;
				}
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventPosition, cam))
				{
					continue;
				}
				if (cam != null && cam.WorldToScreenPoint(g.rectTransform.position).z > cam.farClipPlane)
				{
					continue;
				}
				if (g.Raycast(eventPosition, cam))
				{
					hits.Add(new KeyValuePair<Graphic, int>(g, depth));
				}
			}
			hits.Sort((a, b) => b.Value.CompareTo(a.Value));

			foreach (KeyValuePair<Graphic, int> hit in hits)
			{
				GameObject go = hit.Key.gameObject;
				Vector3 graphicForward = go.transform.rotation * Vector3.forward;
				if (m_IgnoreReversedGraphics)
				{
					Vector3 viewForward = cam == null ? Vector3.forward : cam.transform.rotation * Vector3.forward;
					if (Vector3.Dot(viewForward, graphicForward) <= 0f)
					{
						continue;
					}
				}
				float distance = 0f;
				if (cam != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
				{
					Ray ray = cam.ScreenPointToRay(new Vector3(eventPosition.x, eventPosition.y, 0f));
					float denom = Vector3.Dot(graphicForward, ray.direction);
					distance = denom != 0f ? Vector3.Dot(graphicForward, go.transform.position - ray.origin) / denom : 0f;
					if (distance < 0f)
					{
						continue;
					}
				}
				RaycastResult result = new RaycastResult();
				result.gameObject = go;
				result.module = this;
				result.distance = distance;
				result.screenPosition = eventPosition;
				result.index = resultAppendList.Count;
				result.depth = hit.Value;
				result.sortingOrder = c.sortingOrder;
				result.worldPosition = cam == null ? new Vector3(eventPosition.x, eventPosition.y, 0f) : RayPoint(cam, eventPosition, distance);
				resultAppendList.Add(result);
			}
		}

		static Vector3 RayPoint(Camera cam, Vector2 eventPosition, float distance)
		{
			Ray ray = cam.ScreenPointToRay(new Vector3(eventPosition.x, eventPosition.y, 0f));
			return ray.origin + ray.direction * distance;
		}

		/// <summary>The canvas's active graphics in drawing order (hierarchy order), leaving out nested canvases.</summary>
		static void CollectGraphics(Transform t, Canvas c, List<Graphic> into)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			if (t != c.transform)
			{
				Canvas nested = t.GetComponent<Canvas>();
				if (nested != null && nested.enabled)
				{
					return;
				}
			}
			foreach (Graphic g in t.GetComponents<Graphic>())
			{
				if (g.IsActive())
				{
					into.Add(g);
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				CollectGraphics(t.GetChild(i), c, into);
			}
		}
	}
}
