/*
 * Holds one line of a balance statement, filled by the balance history request parser.
 */
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetBalanceData
	{
		public BalanceType type;
		public int price;
		public int contentID = -1;
		public string content = string.Empty;
		public int grade;

		public NetBalanceData()
		{
			this.contentID = -1;
		}
	}
}
