/*
 * Holds a product's sale window, sale flag and its item entries.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetProductData
	{
		public long beginSaleDate;
		public long endSaleDate;
		public List<NetProductItemData> itemDataList;
		public bool isSale;
	}
}
