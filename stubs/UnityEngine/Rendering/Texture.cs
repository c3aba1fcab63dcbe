// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and Font (Unity engine): images that hold
// their size (and a sprite its rect in its texture); no pixels are kept or drawn.
using System;

namespace UnityEngine
{
	/// <summary>Base of the textures: a size in pixels.</summary>
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		internal Texture()
		{
		}

		public virtual int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public virtual int height
		{
			get { return m_height; }
			set { m_height = value; }
		}
	}

	/// <summary>A texture loaded from an image or made by a script.</summary>
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}
	}

	/// <summary>A texture a camera draws into.</summary>
	public class RenderTexture : Texture
	{
		/// <summary>A target of the given size with a depth buffer of depth bits (0, 16, 24 or 32).</summary>
		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		public bool enableRandomWrite { get; set; }
	}

	/// <summary>A part of a texture shown as a 2D image.</summary>
	public sealed class Sprite : Object
	{
		Texture2D m_texture;
		Rect m_rect;
		Vector2 m_pivot;

		Sprite()
		{
		}

		/// <summary>A sprite showing rect of texture (pixels), with its pivot in 0..1 of the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_texture = texture;
			sprite.m_rect = rect;
			sprite.m_pivot = pivot;
			if (texture != null)
			{
				sprite.name = texture.name;
			}
			return sprite;
		}

		/// <summary>Where the sprite lies in its texture, in pixels.</summary>
		public Rect rect
		{
			get { return m_rect; }
		}

		public Texture2D texture
		{
			get { return m_texture; }
		}

		/// <summary>The pivot in pixels from the rect's bottom left.</summary>
		public Vector2 pivot
		{
			get { return new Vector2(m_pivot.x * m_rect.width, m_pivot.y * m_rect.height); }
		}
	}

	/// <summary>A font asset.</summary>
	public sealed class Font : Object
	{
	}
}
