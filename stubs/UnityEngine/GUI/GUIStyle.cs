// Stand-in for UnityEngine.GUIStyle, GUIStyleState, GUISkin and GUIContent (Unity engine): the look of the
// immediate-mode GUI's controls, kept as set (nothing is drawn).
using System;

namespace UnityEngine
{
	/// <summary>What a control shows: text and/or an image.</summary>
	public class GUIContent
	{
		public string text { get; set; } = "";
		public Texture image { get; set; }

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text ?? "";
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}
	}

	/// <summary>The look of a style in one state (normal, hover ...).</summary>
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	/// <summary>The look of a kind of control.</summary>
	public class GUIStyle
	{
		/// <summary>Font size in points (0: the font's own).</summary>
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		/// <summary>Width the control always has (0: as laid out).</summary>
		public float fixedWidth { get; set; }
		public GUIStyleState normal { get; } = new GUIStyleState();
	}

	/// <summary>The styles of the GUI's controls.</summary>
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; } = Make(TextAnchor.UpperCenter, Color.white);
		public GUIStyle label { get; set; } = Make(TextAnchor.UpperLeft, Color.white);
		public GUIStyle textField { get; set; } = Make(TextAnchor.UpperLeft, Color.white);
		public GUIStyle textArea { get; set; } = Make(TextAnchor.UpperLeft, Color.white);
		public GUIStyle button { get; set; } = Make(TextAnchor.MiddleCenter, Color.white);
		public GUIStyle toggle { get; set; } = Make(TextAnchor.UpperLeft, Color.white);
		public GUIStyle window { get; set; } = Make(TextAnchor.UpperCenter, Color.white);
		public GUIStyle horizontalSlider { get; set; } = Make(TextAnchor.UpperLeft, Color.white);
		public GUIStyle verticalScrollbar { get; set; } = Make(TextAnchor.UpperLeft, Color.white, 15f);
		public GUIStyle verticalScrollbarThumb { get; set; } = Make(TextAnchor.UpperLeft, Color.white, 15f);

		static GUIStyle Make(TextAnchor alignment, Color textColor, float fixedWidth = 0f)
		{
			GUIStyle style = new GUIStyle();
			style.alignment = alignment;
			style.normal.textColor = textColor;
			style.fixedWidth = fixedWidth;
			return style;
		}
	}
}
