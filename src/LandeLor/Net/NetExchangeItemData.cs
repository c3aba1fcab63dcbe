/*
 * Data for one exchange shop item; isExistLimitCount reports a limit only when restCount differs
 * from -1.
 */
namespace LandeLor.Net
{
	public class NetExchangeItemData
	{
		public string storeItemID = string.Empty;
		public int quantity;
		public int baseQuantity;
		public int bonusQuantity;
		public int price;
		public bool isSale;
		public bool isNew;
		public bool isLimited;
		public long beginDate;
		public long endDate;
		/// <summary>
		/// -1 means no exchange limit; any other value, including 0, counts as a limit.
		/// </summary>
		public int restCount = -1;
		public int itemID = -1;

		public NetExchangeItemData()
		{
			this.restCount = -1;
			this.itemID = -1;
		}

		/// <summary>
		/// 交換回数制限があるか
		/// </summary>
		/// <value>true:制限あり、false:制限なし</value>
		public bool isExistLimitCount
		{
			get
			{
				return !(this.restCount == -1);
			}
		}
	}
}
