// Stand-in for UnityEngine.GUIElement, GUIText and GUITexture (Unity engine's old screen-space elements): an element
// sits where its transform says in viewport space (position 0..1, scale as a fraction of the screen), grown by
// its pixel inset; HitTest checks a screen point against that rect. Nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>Base of the screen-space GUI elements.</summary>
	public class GUIElement : Behaviour
	{
		/// <summary>Pixels added to the element's rect (its size and offset from the transform's position).</summary>
		public Rect pixelInset { get; set; }

		/// <summary>The element's rect on the screen in pixels (from the bottom left).</summary>
		internal Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			float sw = Screen.width;
			float sh = Screen.height;
			Rect inset = pixelInset;
			float w = s.x * sw + inset.width;
			float h = s.y * sh + inset.height;
			float x = p.x * sw - s.x * sw * 0.5f + inset.x;
			float y = p.y * sh - s.y * sh * 0.5f + inset.y;
			return new Rect(x, y, w, h);
		}

		/// <summary>Whether a screen point (pixels from the bottom left) is on the element.</summary>
		public bool HitTest(Vector3 screenPosition)
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			return GetScreenRect().Contains(new Vector2(screenPosition.x, screenPosition.y));
		}
	}

	/// <summary>A text shown on the screen.</summary>
	public sealed class GUIText : GUIElement
	{
		Material m_material;

		public string text { get; set; } = "";

		/// <summary>The material the text is drawn with (its color is the text's color); made on first use.</summary>
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = new Material();
					m_material.name = "Font Material";
				}
				return m_material;
			}
			set { m_material = value; }
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_material = null;
		}
	}

	/// <summary>A texture shown on the screen.</summary>
	public sealed class GUITexture : GUIElement
	{
		public Texture texture { get; set; }
	}
}
