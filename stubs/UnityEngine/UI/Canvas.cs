// Stand-in for UnityEngine.Canvas, UnityEngine.RenderMode and UnityEngine.CanvasRenderer (Unity engine UI):
// the root of a UI tree. Nothing draws; a root canvas sizes and places its RectTransform over the screen as
// Unity does, so the UI's rectangles, raycasts and screen/local conversions come out as on a device.
namespace UnityEngine
{
	/// <summary>How a canvas is placed.</summary>
	public enum RenderMode
	{
		/// <summary>Over the screen, in pixels.</summary>
		ScreenSpaceOverlay = 0,

		/// <summary>In front of a camera, at planeDistance, filling its view.</summary>
		ScreenSpaceCamera = 1,

		/// <summary>In the world, placed by its own transform.</summary>
		WorldSpace = 2,
	}

	/// <summary>The part of a UI element that the canvas draws (here: a marker that the element is drawn).</summary>
	public sealed class CanvasRenderer : Component
	{
	}

	/// <summary>
	/// A canvas. A root canvas (one without a canvas above it) in a screen space mode drives its RectTransform:
	/// size = screen size / scaleFactor, scale = scaleFactor (overlay) or the camera's view at planeDistance.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		Camera m_Camera;
		float m_PlaneDistance = 100f;
		float m_ScaleFactor = 1f;
		float m_ReferencePixelsPerUnit = 100f;

		Canvas()
		{
		}

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; UpdateRootRect(); }
		}

		/// <summary>The camera of a ScreenSpaceCamera canvas (or the event camera of a WorldSpace one).</summary>
		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; UpdateRootRect(); }
		}

		/// <summary>Distance from the camera of a ScreenSpaceCamera canvas.</summary>
		public float planeDistance
		{
			get { return m_PlaneDistance; }
			set { m_PlaneDistance = value; UpdateRootRect(); }
		}

		/// <summary>Pixels per UI unit (set by CanvasScaler).</summary>
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value > 0f ? value : 0.0001f; UpdateRootRect(); }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		public bool pixelPerfect { get; set; }

		/// <summary>Order among canvases: a higher one is in front and gets the pointer first.</summary>
		public int sortingOrder { get; set; }

		/// <summary>The canvas's area in screen pixels.</summary>
		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		/// <summary>The topmost canvas above this one (itself if it is a root).</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.enabled)
					{
						root = c;
					}
				}
				return root;
			}
		}

		public bool isRootCanvas
		{
			get { return rootCanvas == this; }
		}

		/// <summary>
		/// Places a root screen-space canvas over the screen: its RectTransform gets the screen size in UI units
		/// and the scale and position that map them onto the screen (or onto the camera's view).
		/// </summary>
		internal void UpdateRootRect()
		{
			if (gameObject == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
			{
				return;
			}
			RectTransform rt = transform as RectTransform;
			if (rt == null)
			{
				return;
			}
			float w = Screen.width;
			float h = Screen.height;
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.zero;
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = new Vector2(w / m_ScaleFactor, h / m_ScaleFactor);
			Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
			if (cam == null)
			{
				rt.rotation = Quaternion.identity;
				rt.position = new Vector3(w * 0.5f, h * 0.5f, 0f);
				SetWorldScale(rt, m_ScaleFactor);
				return;
			}
			float viewHeight = cam.orthographic
				? cam.orthographicSize * 2f
				: 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			Transform ct = cam.transform;
			rt.rotation = ct.rotation;
			rt.position = ct.position + ct.forward * m_PlaneDistance;
			SetWorldScale(rt, h > 0f ? viewHeight / h * m_ScaleFactor : 1f);
		}

		static void SetWorldScale(Transform t, float scale)
		{
			Vector3 parentScale = t.parent != null ? t.parent.lossyScale : Vector3.one;
			t.localScale = new Vector3(
				parentScale.x != 0f ? scale / parentScale.x : scale,
				parentScale.y != 0f ? scale / parentScale.y : scale,
				parentScale.z != 0f ? scale / parentScale.z : scale);
		}
	}
}
