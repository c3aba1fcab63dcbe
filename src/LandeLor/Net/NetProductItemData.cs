/*
 * Product item data plus its bonus item entries; a limitCount of -1 means no purchase limit, and
 * only exactly 0 marks the item sold out.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetProductAdditionData
	{
		public int itemID;
		public int quantity;

		/// <summary>
		/// The parameterless constructor chains here with 0 and 0.
		/// </summary>
		public NetProductAdditionData(int id, int qu)
		{
			this.itemID = id;
			this.quantity = qu;
		}

		public NetProductAdditionData()
			: this(0, 0)
		{
		}
	}

	public class NetProductItemData
	{
		public long endSaleDate = -1;
		public string productID = string.Empty;
		public bool isOnSale;
		public bool isSale;
		public int limitCount = -1;
		public ProductPack packType;
		public List<NetProductAdditionData> additionItemList;

		public NetProductItemData()
		{
			this.limitCount = -1;
		}

		public bool IsSoldout
		{
			get
			{
				// A negative limit such as the default -1 is not sold out.
				return (this.limitCount == 0);
			}
		}
	}
}
