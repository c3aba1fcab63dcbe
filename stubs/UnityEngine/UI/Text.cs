// Stand-in for UnityEngine.UI.Text (Unity engine UI): a text label. It keeps its text, font and size, and
// measures its preferred size from them; nothing is drawn.
using System.Text;

namespace UnityEngine.UI
{
	/// <summary>
	/// A text label. preferredWidth/preferredHeight are measured without a font's glyph table: a full-width
	/// character (CJK, kana, full-width forms) advances fontSize, any other half of it; a line is 1.15 fontSize
	/// high times lineSpacing. Rich-text tags are not counted.
	/// </summary>
	public class Text : MaskableGraphic
	{
		const float kLineHeight = 1.15f;

		[SerializeField]
		protected string m_Text = string.Empty;

		[SerializeField]
		Font m_Font;

		[SerializeField]
		int m_FontSize = 14;

		[SerializeField]
		TextAnchor m_Alignment = TextAnchor.UpperLeft;

		[SerializeField]
		float m_LineSpacing = 1f;

		[SerializeField]
		bool m_RichText = true;

		protected Text()
		{
		}

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; }
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set { m_RichText = value; }
		}

		/// <summary>Width of the longest line, unwrapped.</summary>
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (string line in VisibleText().Split('\n'))
				{
					widest = Mathf.Max(widest, LineWidth(line));
				}
				return widest;
			}
		}

		/// <summary>Height of the text wrapped to the width of its rectangle.</summary>
		public virtual float preferredHeight
		{
			get
			{
				float maxWidth = rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = 0;
				foreach (string line in VisibleText().Split('\n'))
				{
					lines += WrappedLineCount(line, maxWidth);
				}
				return lines * m_FontSize * kLineHeight * m_LineSpacing;
			}
		}

		/// <summary>The text without rich-text tags (when rich text is on).</summary>
		string VisibleText()
		{
			string s = m_Text.Replace("\r\n", "\n");
			if (!m_RichText)
			{
				return s;
			}
			StringBuilder sb = new StringBuilder(s.Length);
			int i = 0;
			while (i < s.Length)
			{
				if (s[i] == '<')
				{
					int close = s.IndexOf('>', i);
					if (close > i && IsRichTag(s.Substring(i + 1, close - i - 1)))
					{
						i = close + 1;
						continue;
					}
				}
				sb.Append(s[i]);
				i++;
			}
			return sb.ToString();
		}

		static bool IsRichTag(string tag)
		{
			string t = tag.TrimStart('/');
			int eq = t.IndexOf('=');
			if (eq >= 0)
			{
				t = t.Substring(0, eq);
			}
			return t == "b" || t == "i" || t == "size" || t == "color" || t == "material" || t == "quad";
		}

		float CharWidth(char c)
		{
			bool wide = (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
				|| (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
			return wide ? m_FontSize : m_FontSize * 0.5f;
		}

		float LineWidth(string line)
		{
			float w = 0f;
			foreach (char c in line)
			{
				w += CharWidth(c);
			}
			return w;
		}

		int WrappedLineCount(string line, float maxWidth)
		{
			if (maxWidth <= 0f)
			{
				return 1;
			}
			int count = 1;
			float w = 0f;
			foreach (char c in line)
			{
				float cw = CharWidth(c);
				if (w + cw > maxWidth && w > 0f)
				{
					count++;
					w = 0f;
				}
				w += cw;
			}
			return count;
		}

		public override string ToString()
		{
			return m_Text;
		}
	}
}
