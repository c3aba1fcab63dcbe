// Stand-in for UnityEngine.Camera and CameraClearFlags (Unity engine): a camera that draws nothing but keeps
// its settings and does Unity's projection math (world <-> screen / viewport, screen rays) from its transform,
// field of view or orthographic size and target size (targetTexture, else Screen).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What a camera clears before drawing.</summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}

	/// <summary>
	/// A camera. It looks along its transform's forward (+z); the screen has its origin at the bottom left.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		float m_fieldOfView = 60f;
		float m_orthographicSize = 5f;

		/// <summary>Vertical field of view in degrees (perspective).</summary>
		public float fieldOfView
		{
			get { return m_fieldOfView; }
			set { m_fieldOfView = Mathf.Clamp(value, 0.00001f, 179f); }
		}

		/// <summary>Half the view height in world units (orthographic).</summary>
		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		/// <summary>Where the camera draws instead of the screen (null: the screen).</summary>
		public RenderTexture targetTexture { get; set; }

		/// <summary>The viewport in pixels: the whole target.</summary>
		Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(0f, 0f, w, h);
			}
		}

		/// <summary>Width / height of the viewport.</summary>
		float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		/// <summary>
		/// The first enabled camera of an active game object, preferring one named "Main Camera"
		/// (the object Unity tags MainCamera; this stand-in has no tags).
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (!cam.enabled)
					{
						continue;
					}
					if (cam.gameObject.name == "Main Camera")
					{
						return cam;
					}
					if (first == null)
					{
						first = cam;
					}
				}
				return first;
			}
		}

		/// <summary>Every enabled camera of an active game object, by depth.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (cam.enabled)
					{
						list.Add(cam);
					}
				}
				list.Sort((a, b) => a.depth.CompareTo(b.depth));
				return list.ToArray();
			}
		}

		// ---- projection ----

		/// <summary>Half extents of the view at one unit of depth (perspective) or of the whole view (orthographic).</summary>
		Vector2 HalfExtents()
		{
			float halfH = orthographic ? m_orthographicSize : Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfH * aspect, halfH);
		}

		/// <summary>A world point in the camera's own space (x right, y up, z forward).</summary>
		Vector3 WorldToCamera(Vector3 position)
		{
			return Quaternion.Inverse(transform.rotation) * (position - transform.position);
		}

		Vector3 CameraToWorld(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		/// <summary>World point to viewport (0..1 over the viewport; z = depth in world units in front of the camera).</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = WorldToCamera(position);
			Vector2 half = HalfExtents();
			float x;
			float y;
			if (orthographic)
			{
				x = local.x / half.x;
				y = local.y / half.y;
			}
			else
			{
				float z = Mathf.Abs(local.z) < 1e-7f ? 1e-7f : local.z;
				x = local.x / (z * half.x);
				y = local.y / (z * half.y);
			}
			return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
		}

		/// <summary>World point to screen pixels (z = depth in world units in front of the camera).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		/// <summary>Viewport point (z = depth in world units) to world.</summary>
		Vector3 ViewportToWorld(Vector3 position)
		{
			Vector2 half = HalfExtents();
			float x = position.x * 2f - 1f;
			float y = position.y * 2f - 1f;
			Vector3 local = orthographic
				? new Vector3(x * half.x, y * half.y, position.z)
				: new Vector3(x * half.x * position.z, y * half.y * position.z, position.z);
			return CameraToWorld(local);
		}

		/// <summary>Screen point (z = depth in world units) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorld(ScreenToViewport(position));
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			Rect p = pixelRect;
			float w = p.width != 0f ? p.width : 1f;
			float h = p.height != 0f ? p.height : 1f;
			return new Vector3((position.x - p.x) / w, (position.y - p.y) / h, position.z);
		}

		/// <summary>The ray from the near plane through a screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			Vector3 origin = ViewportToWorld(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 direction;
			if (orthographic)
			{
				direction = transform.forward;
			}
			else
			{
				Vector2 half = HalfExtents();
				direction = transform.rotation * new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, 1f);
			}
			return new Ray(origin, direction);
		}
	}
}
