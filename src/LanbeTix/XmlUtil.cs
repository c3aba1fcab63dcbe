using System.Globalization;
using System.Xml;

namespace LanbeTix
{
	/// <summary>Attribute readers on an XmlReader: each answers the default when the attribute is missing or unreadable.</summary>
	public static class XmlUtil
	{
		public static string GetStringAttribute(XmlReader reader, string name, string defaultValue)
		{
			string value = reader.GetAttribute(name);
			return value ?? defaultValue;
		}

		public static int GetIntAttribute(XmlReader reader, string name, int defaultValue)
		{
			int value;
			string s = reader.GetAttribute(name);
			if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public static float GetFloatAttribute(XmlReader reader, string name, float defaultValue)
		{
			float value;
			string s = reader.GetAttribute(name);
			if (s != null && float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>"true"/"false" (any case) or a number (non-zero is true).</summary>
		public static bool GetBoolAttribute(XmlReader reader, string name, bool defaultValue)
		{
			string s = reader.GetAttribute(name);
			if (s == null)
			{
				return defaultValue;
			}
			s = s.Trim();
			bool b;
			if (bool.TryParse(s, out b))
			{
				return b;
			}
			int i;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				return i != 0;
			}
			return defaultValue;
		}

		/// <summary>Whether the reader stands on the end tag of the element.</summary>
		public static bool IsEndElement(XmlReader reader, string name)
		{
			return reader.NodeType == XmlNodeType.EndElement && reader.Name == name;
		}
	}
}
