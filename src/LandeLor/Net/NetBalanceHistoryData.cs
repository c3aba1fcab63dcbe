/*
 * Groups one numbered history entry with its list of statement lines.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetBalanceHistoryData
	{
		public int historyNumber;
		public List<NetBalanceData> balanceList;
	}
}
