/*
 * Requests balance history for one character ID, -1 by default, and parses each history entry into
 * a numbered NetBalanceHistoryData holding its statement lines. Each line has type, amount,
 * content ID, content string and grade at positions 0 to 4. GetLatestHistoryData then picks one
 * entry from the parsed list.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetSalaryGetBalanceOfPaymentsHst : NetBase
	{
		public List<NetBalanceHistoryData> retBalanceHistoryList { get; private set; }

		public NetSalaryGetBalanceOfPaymentsHst()
			:this(-1)
		{
		}

		public NetSalaryGetBalanceOfPaymentsHst(int _characterID)
			: base("salary/getBalanceOfPaymentsHst")
		{
			this.reqCharacterID = _characterID;
		}

		/// <summary>
		/// キャラクターID
		/// </summary>
		public int reqCharacterID
		{
			get;
			set;
		}

		protected override void DoRequest()
		{
			AddParam(this.reqCharacterID);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (this.onlyCommonResponse) { return true; }

			Dictionary<object, object> balanceHistoryArray_ = NextResultArray();
			this.retBalanceHistoryList = new List<NetBalanceHistoryData>(balanceHistoryArray_.Count);
			for (int i = 0; i < balanceHistoryArray_.Count; ++i)
			{
				Dictionary<object, object> balanceHistory_ = this.GetArrayElement(balanceHistoryArray_, i);

				NetBalanceHistoryData resData = new NetBalanceHistoryData();
				resData.historyNumber = (int)this.GetElementValue<long>(balanceHistory_, 0);			// 履歴番号

				Dictionary<object, object> balanceListArray_ = this.GetArrayElement(balanceHistory_, 1);			// 明細リスト

				resData.balanceList = new List<NetBalanceData>(balanceListArray_.Count);
				for (int j = 0; j < balanceListArray_.Count; ++j)
				{
					Dictionary<object, object> balanceArray_ = this.GetArrayElement(balanceListArray_, j);
					NetBalanceData balanceData = new NetBalanceData();
					// The long is narrowed to int before the enum cast, so a value outside
					// BalanceType's defined members still converts without error.
					balanceData.type = (BalanceType)(int)this.GetElementValue<long>(balanceArray_, 0);	// 明細種別
					balanceData.price = (int)this.GetElementValue<long>(balanceArray_, 1);				// 金額
					balanceData.contentID = (int)this.GetElementValue<long>(balanceArray_, 2);			// 必要なIDのデータ
					balanceData.content = this.GetElementValue<string>(balanceArray_, 3);				// 必要な文字列データ
					balanceData.grade = (int)this.GetElementValue<long>(balanceArray_, 4);				// ランク

					resData.balanceList.Add(balanceData);
				}
				this.retBalanceHistoryList.Add(resData);
			}

			return true;
		}

		/// <summary>
		/// 履歴番号が一番小さいBalanceHistoryDataを取得する
		/// </summary>
		/// <returns></returns>
		public NetBalanceHistoryData GetLatestHistoryData()
		{
			// Returns the entry with the smallest historyNumber; only a strictly smaller number
			// replaces the current pick, so on ties the earliest in list order wins, e.g. numbers
			// 5, 2, 2 give the first 2. An empty list gives null, and calling before a parsed
			// response throws because retBalanceHistoryList is still null.
			NetBalanceHistoryData bestData = null;

			for (int i = 0; i < this.retBalanceHistoryList.Count; i++)
			{
				if (bestData == null)
				{
					bestData = this.retBalanceHistoryList[i];
				}
				else if (this.retBalanceHistoryList[i].historyNumber < bestData.historyNumber)
				{
					bestData = this.retBalanceHistoryList[i];
				}
			}
			return bestData;
		}
	}
}
