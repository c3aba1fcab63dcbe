/*
 * Fetches salary statements and parses them into retBalanceList, one NetSalaryBalanceData per
 * array element, with the six numeric fields at positions 0 to 5 and an item list at position 6.
 * Each item entry contributes only its first value, an item ID. IsExceptionFail returns true for
 * SALARY_NOT_ACHIEVED and otherwise defers to the base.
 */
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetSalaryGetBalanceOfPayments : NetBase
	{
		/// <summary>
		/// Stays null until AnalyzeResult parses a full response; an onlyCommonResponse result
		/// leaves it unset.
		/// </summary>
		public List<NetSalaryBalanceData> retBalanceList { get; private set; }

		public NetSalaryGetBalanceOfPayments()
			: base("salary/getBalanceOfPayments")
		{
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (this.onlyCommonResponse) { return true; }

			Dictionary<object, object> balanceListArray_ = NextResultArray();
			// Sized from the element count and read by index 0 to Count-1, so an empty array
			// yields an empty list rather than null.
			this.retBalanceList = new List<NetSalaryBalanceData>(balanceListArray_.Count);
			for (int i = 0; i < balanceListArray_.Count; ++i)
			{
				Dictionary<object, object> balanceArray_ = this.GetArrayElement(balanceListArray_, i);

				NetSalaryBalanceData balanceData = new NetSalaryBalanceData();
				balanceData.characterID = (int)this.GetElementValue<long>(balanceArray_, 0); // キャラクターID
				balanceData.activityPoint = (int)this.GetElementValue<long>(balanceArray_, 1); // Activity Point
				balanceData.salaryMoney = (int)this.GetElementValue<long>(balanceArray_, 2); // 給料
				balanceData.costMoney = (int)this.GetElementValue<long>(balanceArray_, 3); // 養育費
				balanceData.remainMoney = (int)this.GetElementValue<long>(balanceArray_, 4); // 前回の残高
				balanceData.resultMoney = (int)this.GetElementValue<long>(balanceArray_, 5); // 残高
				Dictionary<object, object> itemListArray_ = this.GetArrayElement(balanceArray_, 6); // アイテムリスト
				balanceData.itemList = new List<int>(itemListArray_.Count);
				for (int j = 0; j < itemListArray_.Count; ++j)
				{
					Dictionary<object, object> itemArray_ = this.GetArrayElement(itemListArray_, j);
					balanceData.itemList.Add((int)this.GetElementValue<long>(itemArray_, 0));
				}
				this.retBalanceList.Add(balanceData);
			}

			return true;
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode resultCode_ = NetState.returnCode;
			switch (resultCode_)
			{
				case NetConst.ReturnCode.SALARY_NOT_ACHIEVED:		// 給料がない
					return true;

				default:
					break;
			}

			return base.IsExceptionFail();
		}
	}
}
