// Stand-in for UnityEngine.UI.CanvasScaler (Unity engine UI): sets its root canvas's scale factor from the
// screen size each frame, as Unity does.
namespace UnityEngine.UI
{
	/// <summary>Scales a root canvas: a constant factor, or to fit a reference resolution on the current screen.</summary>
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : EventSystems.UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize,
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2,
		}

		const float kLogBase = 2f;
		const float kFallbackScreenDPI = 96f;
		const float kPointsPerInch = 72f;

		[SerializeField]
		ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;

		[SerializeField]
		float m_ReferencePixelsPerUnit = 100f;

		[SerializeField]
		float m_ScaleFactor = 1f;

		[SerializeField]
		Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		[SerializeField]
		ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

		[SerializeField]
		float m_MatchWidthOrHeight;

		protected CanvasScaler()
		{
		}

		public ScaleMode uiScaleMode
		{
			get { return m_UiScaleMode; }
			set { m_UiScaleMode = value; Handle(); }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; Handle(); }
		}

		/// <summary>The factor of ConstantPixelSize.</summary>
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); }
		}

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
			set { m_ReferenceResolution = value; Handle(); }
		}

		public ScreenMatchMode screenMatchMode
		{
			get { return m_ScreenMatchMode; }
			set { m_ScreenMatchMode = value; Handle(); }
		}

		/// <summary>With MatchWidthOrHeight: 0 matches the width, 1 the height.</summary>
		public float matchWidthOrHeight
		{
			get { return m_MatchWidthOrHeight; }
			set { m_MatchWidthOrHeight = value; Handle(); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		/// <summary>Computes the factor and gives it to the canvas (root screen-space canvases only).</summary>
		protected virtual void Handle()
		{
			Canvas canvas = gameObject != null ? GetComponent<Canvas>() : null;
			// World-space canvases are left alone here, unlike Unity, which sets their scale
			// factor to the dynamic pixels per unit and copies the reference pixels per unit.
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
			{
				return;
			}
			float factor;
			switch (m_UiScaleMode)
			{
				case ScaleMode.ScaleWithScreenSize:
					factor = ScaleWithScreenSize();
					break;
				case ScaleMode.ConstantPhysicalSize:
					// This stub always gives 96 / 72 ≈ 1.333, unlike Unity, which divides
					// Screen.dpi (the fallback DPI only when that is 0) by the chosen physical
					// unit's DPI.
					factor = kFallbackScreenDPI / kPointsPerInch;
					break;
				default:
					factor = m_ScaleFactor;
					break;
			}
			canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
			if (canvas.scaleFactor != factor)
			{
				canvas.scaleFactor = factor;
			}
			else
			{
				canvas.UpdateRootRect();
			}
		}

		float ScaleWithScreenSize()
		{
			float w = Screen.width;
			float h = Screen.height;
			if (w <= 0f || h <= 0f || m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f)
			{
				return 1f;
			}
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.Expand:
					return Mathf.Min(w / m_ReferenceResolution.x, h / m_ReferenceResolution.y);
				case ScreenMatchMode.Shrink:
					return Mathf.Max(w / m_ReferenceResolution.x, h / m_ReferenceResolution.y);
				default:
					float logWidth = Mathf.Log(w / m_ReferenceResolution.x, kLogBase);
					float logHeight = Mathf.Log(h / m_ReferenceResolution.y, kLogBase);
					return Mathf.Pow(kLogBase, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
			}
		}
	}
}
