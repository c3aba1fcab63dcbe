using System;
using System.Collections.Generic;
using System.Text;

namespace LanbeTix
{
	/// <summary>
	/// A bank of messages read from one message sheet: each message has a label and one text per column
	/// (e.g. a language, or a character for per-character sheets).
	/// </summary>
	/// <remarks>
	/// The sheet is UTF-8 text (a byte order mark is skipped), one message per line:
	/// <c>label TAB column0 TAB column1 ...</c>. Empty lines and lines starting with <c>#</c> are skipped.
	/// In a text, <c>\n</c> stands for a line break, <c>\t</c> for a tab and <c>\\</c> for a backslash.
	/// </remarks>
	public class MessageBank
	{
		readonly List<string> m_labels = new List<string>();
		readonly List<string[]> m_messages = new List<string[]>();
		readonly Dictionary<string, int> m_indexOfLabel = new Dictionary<string, int>();
		int m_columnCount;

		/// <summary>Reads a bank from the bytes of a message sheet.</summary>
		public MessageBank(byte[] bytes)
		{
			string text = Encoding.UTF8.GetString(bytes);
			if (text.Length > 0 && text[0] == '\uFEFF')
			{
				text = text.Substring(1);
			}
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				string[] cells = line.Split('\t');
				string label = cells[0];
				string[] columns = new string[cells.Length - 1];
				for (int c = 0; c < columns.Length; c++)
				{
					columns[c] = Unescape(cells[c + 1]);
				}
				if (m_indexOfLabel.ContainsKey(label))
				{
					m_messages[m_indexOfLabel[label]] = columns;
					continue;
				}
				m_indexOfLabel.Add(label, m_labels.Count);
				m_labels.Add(label);
				m_messages.Add(columns);
				m_columnCount = System.Math.Max(m_columnCount, columns.Length);
			}
		}

		/// <summary>Number of messages.</summary>
		public int count
		{
			get { return m_labels.Count; }
		}

		/// <summary>Number of columns (the most any message has).</summary>
		public int columnCount
		{
			get { return m_columnCount; }
		}

		/// <summary>Label of the message at the index (empty when out of range).</summary>
		public string GetLabel(int index)
		{
			if (index < 0 || index >= m_labels.Count)
			{
				return string.Empty;
			}
			return m_labels[index];
		}

		/// <summary>Whether a message with the label exists.</summary>
		public bool IsExist(string label)
		{
			return label != null && m_indexOfLabel.ContainsKey(label);
		}

		/// <summary>Whether the message with the label has a text in the column.</summary>
		public bool IsExist(string label, int column)
		{
			return !string.IsNullOrEmpty(GetCell(IndexOf(label), column));
		}

		/// <summary>Text of the message with the label in the column (empty when there is none).</summary>
		public string GetMessageByLabel(string label, int column = 0)
		{
			return GetCell(IndexOf(label), column) ?? string.Empty;
		}

		/// <summary>Text of the message at the index in the column (empty when there is none).</summary>
		public string GetMessageByIndex(int index, int column)
		{
			return GetCell(index, column) ?? string.Empty;
		}

		int IndexOf(string label)
		{
			int index;
			if (label != null && m_indexOfLabel.TryGetValue(label, out index))
			{
				return index;
			}
			return -1;
		}

		string GetCell(int index, int column)
		{
			if (index < 0 || index >= m_messages.Count)
			{
				return null;
			}
			string[] columns = m_messages[index];
			if (column < 0 || column >= columns.Length)
			{
				return null;
			}
			return columns[column];
		}

		static string Unescape(string cell)
		{
			if (cell.IndexOf('\\') < 0)
			{
				return cell;
			}
			StringBuilder sb = new StringBuilder(cell.Length);
			for (int i = 0; i < cell.Length; i++)
			{
				char ch = cell[i];
				if (ch == '\\' && i + 1 < cell.Length)
				{
					char next = cell[i + 1];
					if (next == 'n')
					{
						sb.Append('\n');
						i++;
						continue;
					}
					if (next == 't')
					{
						sb.Append('\t');
						i++;
						continue;
					}
					if (next == '\\')
					{
						sb.Append('\\');
						i++;
						continue;
					}
				}
				sb.Append(ch);
			}
			return sb.ToString();
		}
	}
}
