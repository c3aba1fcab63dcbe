// Stand-in for UnityEngine.UI.Image and UnityEngine.UI.RawImage (Unity engine UI): elements showing a sprite or
// a texture. They keep what they show; nothing is drawn.
namespace UnityEngine.UI
{
	/// <summary>Shows a sprite; fillAmount is how much of it a filled image shows (0..1).</summary>
	public class Image : MaskableGraphic
	{
		[SerializeField]
		Sprite m_Sprite;

		[SerializeField]
		float m_FillAmount = 1f;

		protected Image()
		{
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	/// <summary>Shows a texture, or the part of it given by uvRect (0..1 texture coordinates).</summary>
	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		Texture m_Texture;

		[SerializeField]
		Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage()
		{
		}

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; }
		}
	}
}
