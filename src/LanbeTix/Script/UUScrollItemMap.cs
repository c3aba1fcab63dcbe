using System.Collections.Generic;

namespace LanbeTix.Script
{
	/// <summary>
	/// The layout table of an ununiform unlimited scroll: lines in order, each of one item type (id) holding the
	/// data elements shown on it.
	/// </summary>
	public class UUScrollItemMap
	{
		/// <summary>One data element on a line: its index in the data, and its index among the data of its type.</summary>
		public class Elem
		{
			public int index { get; private set; }
			public int groupIndex { get; private set; }

			public Elem(int index, int groupIndex)
			{
				this.index = index;
				this.groupIndex = groupIndex;
			}
		}

		/// <summary>One line: its item type, its position among the lines and its elements.</summary>
		public class LineElems
		{
			readonly List<Elem> m_elems = new List<Elem>();

			/// <summary>The item type of the line.</summary>
			public int id { get; private set; }

			/// <summary>The line's position in the map.</summary>
			public int index { get; private set; }

			public int count
			{
				get { return m_elems.Count; }
			}

			public Elem this[int i]
			{
				get { return m_elems[i]; }
			}

			internal LineElems(int id, int index)
			{
				this.id = id;
				this.index = index;
			}

			public void Add(Elem elem)
			{
				m_elems.Add(elem);
			}
		}

		readonly List<LineElems> m_lines = new List<LineElems>();

		/// <summary>Number of lines.</summary>
		public int lineCount
		{
			get { return m_lines.Count; }
		}

		/// <summary>Adds an empty line of the item type at the end and returns it.</summary>
		public LineElems AddLine(int id)
		{
			LineElems line = new LineElems(id, m_lines.Count);
			m_lines.Add(line);
			return line;
		}

		/// <summary>The line at the position (null when out of range).</summary>
		public LineElems GetLine(int index)
		{
			if (index < 0 || index >= m_lines.Count)
			{
				return null;
			}
			return m_lines[index];
		}

		/// <summary>The line of the item type that holds the element with the group index (null if none).</summary>
		public LineElems GetContainLine(int id, int groupIndex)
		{
			for (int i = 0; i < m_lines.Count; i++)
			{
				LineElems line = m_lines[i];
				if (line.id != id)
				{
					continue;
				}
				for (int j = 0; j < line.count; j++)
				{
					if (line[j].groupIndex == groupIndex)
					{
						return line;
					}
				}
			}
			return null;
		}

		/// <summary>The highest data index in the map (-1 when it is empty).</summary>
		public int GetMaxItemIndex()
		{
			int max = -1;
			for (int i = 0; i < m_lines.Count; i++)
			{
				LineElems line = m_lines[i];
				for (int j = 0; j < line.count; j++)
				{
					if (max < line[j].index)
					{
						max = line[j].index;
					}
				}
			}
			return max;
		}

		/// <summary>Removes every line.</summary>
		public void Clear()
		{
			m_lines.Clear();
		}
	}
}
