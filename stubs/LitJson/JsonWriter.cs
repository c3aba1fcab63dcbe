// Stand-in for LitJson's JsonWriter (LitJson library): writes JSON text.
using System.Globalization;
using System.Text;

namespace LitJson
{
	/// <summary>
	/// Writes JSON values, objects and arrays into a string, placing the commas and colons.
	/// </summary>
	public class JsonWriter
	{
		readonly StringBuilder m_sb = new StringBuilder();
		bool m_needComma;

		void BeforeValue()
		{
			if (m_needComma)
			{
				m_sb.Append(',');
			}
			m_needComma = true;
		}

		public void WriteObjectStart()
		{
			BeforeValue();
			m_sb.Append('{');
			m_needComma = false;
		}

		public void WriteObjectEnd()
		{
			m_sb.Append('}');
			m_needComma = true;
		}

		public void WriteArrayStart()
		{
			BeforeValue();
			m_sb.Append('[');
			m_needComma = false;
		}

		public void WriteArrayEnd()
		{
			m_sb.Append(']');
			m_needComma = true;
		}

		/// <summary>
		/// Nothing checks that a name stands inside an object or that a value follows it; LitJson's
		/// writer validates this by default and throws JsonException.
		/// </summary>
		public void WritePropertyName(string name)
		{
			BeforeValue();
			WriteString(name);
			m_sb.Append(':');
			m_needComma = false;
		}

		public void Write(string value)
		{
			BeforeValue();
			if (value == null)
			{
				m_sb.Append("null");
				return;
			}
			WriteString(value);
		}

		public void Write(int value)
		{
			BeforeValue();
			m_sb.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(long value)
		{
			BeforeValue();
			m_sb.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(double value)
		{
			BeforeValue();
			string s = value.ToString("R", CultureInfo.InvariantCulture);
			m_sb.Append(s.IndexOfAny(new char[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s);
		}

		public void Write(bool value)
		{
			BeforeValue();
			m_sb.Append(value ? "true" : "false");
		}

		public void WriteNull()
		{
			BeforeValue();
			m_sb.Append("null");
		}

		void WriteString(string s)
		{
			m_sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': m_sb.Append("\\\""); break;
				case '\\': m_sb.Append("\\\\"); break;
				case '\n': m_sb.Append("\\n"); break;
				case '\r': m_sb.Append("\\r"); break;
				case '\t': m_sb.Append("\\t"); break;
				case '\b': m_sb.Append("\\b"); break;
				case '\f': m_sb.Append("\\f"); break;
				default:
					if (c < ' ')
					{
						m_sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						m_sb.Append(c);
					}
					break;
				}
			}
			m_sb.Append('"');
		}

		public override string ToString()
		{
			return m_sb.ToString();
		}
	}
}
