/*
 * Holds the item and login-bonus data classes shared by the bonus requests, plus the
 * loginBonusExist request. That request reads four scalars, a base bonus array and an additional
 * bonus array. The additional entries are merged into base entries that share the same login
 * count.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;


namespace LandeLor.Net{
	/*==========================================================================*/
	/** 所持ボーナスアイテムデータ(ログインボーナス) */
	public class NetItemData{
		/// <summary>
		/// -1 until a parser assigns an ID.
		/// </summary>
		public int itemID = -1;
		public int quantity;
	}

	/*==========================================================================*/
	/** 獲得ボーナスアイテムデータ(ログインボーナス) */
	public class NetGetItemData : NetItemData{
		public bool isGetFirst;
	}

	/*==========================================================================*/
	/** ボーナスアイテムデータ(ログインボーナス) */
	public class NetLoginBonusData{
		public int loginCount;
		/// <summary>
		/// Both lists start empty so parsers can Add to them directly.
		/// </summary>
		public List<NetGetItemData> baseBonusList = new List<NetGetItemData>();
		public List<NetGetItemData> addBonusList = new List<NetGetItemData>();
	}

	public class NetCampaignLoginBonusData
	{
		public int loginCount;
		public long beginDate;
		public long endDate;
		public string getMessage = string.Empty;
		public List<NetGetItemData> getItemList = new List<NetGetItemData>();
		public List<NetLoginBonusData> itemList = new List<NetLoginBonusData>();
	}

	public class NetLoginBonusExist : NetBase
	{
		/** コンストラクタ */
		public NetLoginBonusExist() : base("bonus/loginBonusExist") {
		}

		public bool retIsExist { get; set; }
		public int retContinuedWinCount{ get; set; }
		public int retContinuedLoseCount{ get; set; }
		public int retLoginCount{ get; set; }
		public List<NetLoginBonusData> retLoginBonusList { get; private set; }

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// Only the common header was received: retLoginBonusList stays null and the scalars
			// keep their previous values.
			if(onlyCommonResponse){return true;}

			// 新ログインボーナス有無
			retIsExist = 0 < NextResultValue(0L);
			retContinuedWinCount = (int)NextResultValue(0L);
			retContinuedLoseCount = (int)NextResultValue(0L);
			retLoginCount = (int)NextResultValue(0L);

			// リストアップ
			retLoginBonusList = new List<NetLoginBonusData>();
			{
				Dictionary<object, object> loginBonusArray = NextResultArray();
				for(int i = 0; i < loginBonusArray.Count; ++i){
					Dictionary<object, object> loginBonus = GetArrayElement(loginBonusArray, i);

					// 基礎ボーナスリストアップ
					NetLoginBonusData loginBonusData = new NetLoginBonusData();
					loginBonusData.loginCount = (int)GetElementValue<long>(loginBonus, 0);

					Dictionary<object, object> arrayArray = GetArrayElement(loginBonus, 1);
					for(int j = 0; j < arrayArray.Count; ++j){
						Dictionary<object, object> arrayElement = GetArrayElement(arrayArray, j);

						NetGetItemData getItem = new NetGetItemData();
						{
							getItem.itemID = (int)GetElementValue<long>(arrayElement, 0);
							getItem.quantity = (int)GetElementValue<long>(arrayElement, 1);
						}
						loginBonusData.baseBonusList.Add(getItem);
					}

					retLoginBonusList.Add(loginBonusData);
				}
			}

			// 追加ボーナスリストアップ
			Dictionary<object, object> loginBonusAddArray = NextResultArray();
			for(int i = 0; i < loginBonusAddArray.Count; ++i){
				Dictionary<object, object> loginBonusAdd = GetArrayElement(loginBonusAddArray, i);

				// 強引にログインボーナスと同じログインカウントで登録
				int loginCount = (int)GetElementValue<long>(loginBonusAdd, 0);
				NetLoginBonusData loginBonusDataTemp = null;
				// The loop does not break, so if login counts are duplicated, the last matching
				// entry wins.
				for(int j = 0; j < retLoginBonusList.Count; ++j){
					if(retLoginBonusList[j].loginCount == loginCount){
						loginBonusDataTemp = retLoginBonusList[j];
					}
				}
				// Additional entries with no matching base count are dropped. For example, with
				// base counts 1, 2 and 3, an entry for count 5 is ignored.
				if(loginBonusDataTemp != null){
					Dictionary<object, object> arrayArray = GetArrayElement(loginBonusAdd, 1);
					for(int j = 0; j < arrayArray.Count; ++j){
						Dictionary<object, object> arrayElement = GetArrayElement(arrayArray, j);

						NetGetItemData getItem = new NetGetItemData();
						{
							getItem.itemID = (int)GetElementValue<long>(arrayElement, 0);
							getItem.quantity = (int)GetElementValue<long>(arrayElement, 1);
						}
						loginBonusDataTemp.addBonusList.Add(getItem);
					}
				}
			}

			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
			case NetConst.ReturnCode.LOGIN_BONUS_NOT_FOUND:   /*! ログインボーナスマスタ無し */
				return true;
			}
			return base.IsExceptionFail();
		}
	}
}
