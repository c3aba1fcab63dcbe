using System.Collections;
using System.Text;

namespace LanbeTix.CSV
{
	/// <summary>
	/// Reads CSV data: rows of comma-separated cells (a cell in double quotes may hold commas, line breaks and
	/// doubled quotes). Each row is an ArrayList of strings.
	/// </summary>
	public static class CsvReader
	{
		/// <summary>The text encodings the reader knows.</summary>
		public enum EncodeType
		{
			UTF8,
			ShiftJIS,
		}

		/// <summary>The encoding of the bytes given to LoadCsvFromBytes.</summary>
		public static EncodeType encodeType = EncodeType.UTF8;

		/// <summary>The rows of the CSV data (an ArrayList of ArrayLists of strings); empty lines are skipped.</summary>
		public static ArrayList LoadCsvFromBytes(byte[] bytes)
		{
			string text = GetEncoding().GetString(bytes);
			if (text.Length > 0 && text[0] == '\uFEFF')
			{
				text = text.Substring(1);
			}
			ArrayList rows = new ArrayList();
			ArrayList row = new ArrayList();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			bool rowHasContent = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"')
						{
							cell.Append('"');
							i++;
						}
						else
						{
							quoted = false;
						}
					}
					else
					{
						cell.Append(c);
					}
					continue;
				}
				if (c == '"')
				{
					quoted = true;
					rowHasContent = true;
				}
				else if (c == ',')
				{
					row.Add(cell.ToString());
					cell.Length = 0;
					rowHasContent = true;
				}
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					if (rowHasContent || cell.Length > 0)
					{
						row.Add(cell.ToString());
						rows.Add(row);
					}
					row = new ArrayList();
					cell.Length = 0;
					rowHasContent = false;
				}
				else
				{
					cell.Append(c);
				}
			}
			if (rowHasContent || cell.Length > 0)
			{
				row.Add(cell.ToString());
				rows.Add(row);
			}
			return rows;
		}

		static Encoding GetEncoding()
		{
			if (encodeType == EncodeType.ShiftJIS)
			{
				Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
				return Encoding.GetEncoding("shift_jis");
			}
			return Encoding.UTF8;
		}
	}
}
