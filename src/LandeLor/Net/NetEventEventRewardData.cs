/*
 * Pairs a point value with its reward items; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetEventPointRewardData
	{
		public int point = 0;
		public List<NetGetItemData> rewardList = new List<NetGetItemData>();
	}
}
