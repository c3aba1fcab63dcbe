// Stand-in for LitJson's JsonMapper (LitJson library): parses JSON text into JsonData.
using System;
using System.Globalization;
using System.Text;

namespace LitJson
{
	/// <summary>
	/// Reads JSON text. Integers that fit an int are Int, larger ones Long; numbers with a fraction or exponent are
	/// Double.
	/// </summary>
	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			int pos = 0;
			JsonData data = ReadValue(json, ref pos);
			SkipWhite(json, ref pos);
			if (pos != json.Length)
			{
				// Bad JSON text gives a FormatException everywhere in this stub, whereas LitJson
				// throws its own JsonException.
				throw new FormatException("Unexpected text after the JSON value at " + pos);
			}
			return data;
		}

		static void SkipWhite(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
			{
				pos++;
			}
		}

		static void Expect(string s, ref int pos, char c)
		{
			SkipWhite(s, ref pos);
			if (pos >= s.Length || s[pos] != c)
			{
				throw new FormatException("Expected '" + c + "' at " + pos);
			}
			pos++;
		}

		static JsonData ReadValue(string s, ref int pos)
		{
			SkipWhite(s, ref pos);
			if (pos >= s.Length)
			{
				throw new FormatException("Unexpected end of JSON text");
			}
			char c = s[pos];
			if (c == '{')
			{
				pos++;
				JsonData obj = JsonData.NewObject();
				SkipWhite(s, ref pos);
				if (pos < s.Length && s[pos] == '}')
				{
					pos++;
					return obj;
				}
				while (true)
				{
					SkipWhite(s, ref pos);
					string key = ReadString(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Add(key, ReadValue(s, ref pos));
					SkipWhite(s, ref pos);
					if (pos < s.Length && s[pos] == ',')
					{
						pos++;
						continue;
					}
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				pos++;
				JsonData array = JsonData.NewArray();
				SkipWhite(s, ref pos);
				if (pos < s.Length && s[pos] == ']')
				{
					pos++;
					return array;
				}
				while (true)
				{
					array.Add(ReadValue(s, ref pos));
					SkipWhite(s, ref pos);
					if (pos < s.Length && s[pos] == ',')
					{
						pos++;
						continue;
					}
					Expect(s, ref pos, ']');
					return array;
				}
			}
			if (c == '"')
			{
				return new JsonData(ReadString(s, ref pos));
			}
			if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0)
			{
				pos += 4;
				return new JsonData(true);
			}
			if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0)
			{
				pos += 5;
				return new JsonData(false);
			}
			if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0)
			{
				pos += 4;
				return new JsonData();
			}
			return ReadNumber(s, ref pos);
		}

		static JsonData ReadNumber(string s, ref int pos)
		{
			int start = pos;
			bool isDouble = false;
			while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
			{
				if (s[pos] == '.' || s[pos] == 'e' || s[pos] == 'E')
				{
					isDouble = true;
				}
				pos++;
			}
			string text = s.Substring(start, pos - start);
			if (text.Length == 0)
			{
				throw new FormatException("Invalid JSON value at " + start);
			}
			if (isDouble)
			{
				return new JsonData(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
			}
			int i;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				return new JsonData(i);
			}
			return new JsonData(long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture));
		}

		static string ReadString(string s, ref int pos)
		{
			if (pos >= s.Length || s[pos] != '"')
			{
				throw new FormatException("Expected a string at " + pos);
			}
			pos++;
			StringBuilder sb = new StringBuilder();
			while (pos < s.Length)
			{
				char c = s[pos++];
				if (c == '"')
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = s[pos++];
				switch (e)
				{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					pos += 4;
					break;
				// An unknown escape such as \q gives the bare letter here, while LitJson's lexer
				// rejects it with a JsonException.
				default: sb.Append(e); break;
				}
			}
			throw new FormatException("Unterminated string");
		}
	}
}
