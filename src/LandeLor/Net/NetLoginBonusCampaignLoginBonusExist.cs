/*
 * Requests campaign login bonuses. After the common header, it reads one array of campaigns. Each
 * campaign holds key 0 login count, 1 begin date, 2 end date, 3 first-get items, 4 message, and 5
 * per-login-count bonuses. Every item entry is an [itemID, quantity] pair. LOGIN_BONUS_NOT_FOUND
 * is routed to exceptionFailCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;


namespace LandeLor.Net{
	public class NetLoginBonusCampaignLoginBonusExist : NetBase
	{
		/** コンストラクタ */
		public NetLoginBonusCampaignLoginBonusExist() : base("bonus/campaignLoginBonusExist") {
		}

		/// <summary>
		/// False when no payload was parsed, which leaves the list null, or when the campaign array
		/// is empty.
		/// </summary>
		public bool retIsExist{
			get{
				if (retBonusList != null){
					return 0 < retBonusList.Count;
				}
				return false;
			}
		}
		public List<NetCampaignLoginBonusData> retBonusList { get; private set; }

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// Leaves retBonusList null when the response has only the common header.
			if (this.onlyCommonResponse)
			{
				return true;
			}

			// Read at key 6, right after the common fields. A missing array returns null, and its
			// Count then throws.
			Dictionary<object, object> campaignLoginBonusList = NextResultArray();
			retBonusList = new List<NetCampaignLoginBonusData>(campaignLoginBonusList.Count);
			for (int j = 0; j < campaignLoginBonusList.Count; ++j)
			{
				Dictionary<object, object> campaignLoginBonus = GetArrayElement(campaignLoginBonusList, j);
				NetCampaignLoginBonusData campaignLoginBonusData = new NetCampaignLoginBonusData();
				// Values arrive as boxed long and must be unboxed as long before being narrowed to
				// int.
				campaignLoginBonusData.loginCount = (int)GetElementValue<long>(campaignLoginBonus, 0);
				campaignLoginBonusData.beginDate = GetElementValue<long>(campaignLoginBonus, 1);
				campaignLoginBonusData.endDate = GetElementValue<long>(campaignLoginBonus, 2);
				Dictionary<object, object> firstGetItemList = GetArrayElement(campaignLoginBonus, 3);
				campaignLoginBonusData.getItemList = new List<NetGetItemData>(firstGetItemList.Count);

				for (int i = 0; i < firstGetItemList.Count; ++i)
				{
					Dictionary<object, object> list = GetArrayElement(firstGetItemList, i);

					NetGetItemData netGetItemData = new NetGetItemData();
					netGetItemData.itemID = (int)GetElementValue<long>(list, 0);
					netGetItemData.quantity = (int)GetElementValue<long>(list, 1);
					campaignLoginBonusData.getItemList.Add(netGetItemData);
				}
				// Read without a default, so a missing message key throws.
				campaignLoginBonusData.getMessage = GetElementValue<string>(campaignLoginBonus, 4);
				Dictionary<object, object> loginBonusList = GetArrayElement(campaignLoginBonus, 5);
				campaignLoginBonusData.itemList = new List<NetLoginBonusData>(loginBonusList.Count);

				for (int k = 0; k < loginBonusList.Count; ++k)
				{
					Dictionary<object, object> bonusList = GetArrayElement(loginBonusList, k);

					NetLoginBonusData netLoginBonusData = new NetLoginBonusData();
					netLoginBonusData.loginCount = (int)GetElementValue<long>(bonusList, 0);

					Dictionary<object, object> list2 = GetArrayElement(bonusList, 1);
					for (int i = 0; i < list2.Count; ++i)
					{
						Dictionary<object, object> arrayElement = GetArrayElement(list2, i);

						NetGetItemData netGetItemData = new NetGetItemData();
						netGetItemData.itemID = (int)GetElementValue<long>(arrayElement, 0);
						netGetItemData.quantity = (int)GetElementValue<long>(arrayElement, 1);
						// Only baseBonusList is filled here. addBonusList stays empty for campaign
						// entries.
						netLoginBonusData.baseBonusList.Add(netGetItemData);
					}
					campaignLoginBonusData.itemList.Add(netLoginBonusData);
				}
				retBonusList.Add(campaignLoginBonusData);
			}
			return true;
		}
		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
			case NetConst.ReturnCode.LOGIN_BONUS_NOT_FOUND:   /*! ログインボーナスマスタ無し */
				return true;
			}
			return base.IsExceptionFail();
		}
	}
}
