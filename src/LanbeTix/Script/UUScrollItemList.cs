using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix.Script
{
	/// <summary>
	/// The pool of items of one item type of an ununiform unlimited scroll. Items in use are ordered by the index
	/// of the data they show: the front one shows the lowest index, the back one the highest.
	/// </summary>
	public class UUScrollItemList
	{
		readonly List<UUScrollItem> m_items = new List<UUScrollItem>();

		/// <summary>Number of items in the pool.</summary>
		public int count
		{
			get { return m_items.Count; }
		}

		/// <summary>The pool's item at the position.</summary>
		public UUScrollItem this[int i]
		{
			get { return m_items[i]; }
		}

		/// <summary>Adds an item object to the pool (not in use).</summary>
		public void AddItemRectTransform(RectTransform rt)
		{
			m_items.Add(new UUScrollItem(rt));
		}

		/// <summary>An item not in use (null when all are in use); setting its index puts it in use.</summary>
		public UUScrollItem GetUnusedItem()
		{
			for (int i = 0; i < m_items.Count; i++)
			{
				if (!m_items[i].isUsed)
				{
					return m_items[i];
				}
			}
			return null;
		}

		/// <summary>The item in use that shows the highest index (null when none is in use).</summary>
		public UUScrollItem GetUsedItemBack()
		{
			UUScrollItem back = null;
			for (int i = 0; i < m_items.Count; i++)
			{
				UUScrollItem it = m_items[i];
				if (it.isUsed && (back == null || back.index <= it.index))
				{
					back = it;
				}
			}
			return back;
		}

		/// <summary>The item in use that shows the lowest index (null when none is in use).</summary>
		public UUScrollItem GetUsedItemFront()
		{
			UUScrollItem front = null;
			for (int i = 0; i < m_items.Count; i++)
			{
				UUScrollItem it = m_items[i];
				if (it.isUsed && (front == null || it.index < front.index))
				{
					front = it;
				}
			}
			return front;
		}

		/// <summary>Gives back to the pool the item in use that shows the group index.</summary>
		public void Unused(int groupIndex)
		{
			for (int i = 0; i < m_items.Count; i++)
			{
				if (m_items[i].isUsed && m_items[i].groupIndex == groupIndex)
				{
					m_items[i].Unuse();
					return;
				}
			}
		}

		/// <summary>Gives every item back to the pool.</summary>
		public void UnusedAll()
		{
			for (int i = 0; i < m_items.Count; i++)
			{
				m_items[i].Unuse();
			}
		}
	}
}
