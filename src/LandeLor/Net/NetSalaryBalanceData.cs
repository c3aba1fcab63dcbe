/*
 * One character's salary settlement: earned, spent, previous and resulting money plus item IDs;
 * characterID stays -1 until parsed.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetSalaryBalanceData
	{
		public int characterID = -1;
		public int activityPoint;
		public int salaryMoney;
		public int costMoney;
		public int remainMoney;
		public int resultMoney;
		public List<int> itemList;
		public NetSalaryBalanceData()
		{
			this.characterID = -1;
		}
	}
}
