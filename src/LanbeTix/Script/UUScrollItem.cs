using UnityEngine;

namespace LanbeTix.Script
{
	/// <summary>
	/// One pooled item of an ununiform unlimited scroll: its RectTransform and which data it shows (index, and
	/// index within its item type). Setting index puts it in use; Unuse gives it back to the pool.
	/// </summary>
	public class UUScrollItem
	{
		int m_index = -1;

		/// <summary>The item's object.</summary>
		public RectTransform item { get; private set; }

		/// <summary>Index of the data the item shows (setting it puts the item in use).</summary>
		public int index
		{
			get { return m_index; }
			set
			{
				m_index = value;
				isUsed = true;
			}
		}

		/// <summary>Index of the data among the data of the same item type.</summary>
		public int groupIndex { get; set; } = -1;

		/// <summary>Whether the item shows data now.</summary>
		public bool isUsed { get; private set; }

		public UUScrollItem(RectTransform item)
		{
			this.item = item;
		}

		/// <summary>Gives the item back to the pool.</summary>
		public void Unuse()
		{
			isUsed = false;
			m_index = -1;
			groupIndex = -1;
		}
	}
}
