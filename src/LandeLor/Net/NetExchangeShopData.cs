/*
 * Describes one exchange shop; eventID and imageID start at -1 until the fields are set.
 */
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// 交換ショップdata。
	/// </summary>
	public class NetExchangeShopData
	{
		public int eventID = -1;
		public int imageID = -1;
		public string comment = string.Empty;
		public ExchangeShopType shopType;
		public int shopSubType;
		public long beginDate;
		public long endDate;
	}
}
