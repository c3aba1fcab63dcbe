/*
 * Reads the login count at key 6, then an item array at key 7 into retGetItemList, then a
 * per-login-count bonus array at key 8 into retLoginBonusList. Each item entry is an [itemID,
 * quantity] pair. Only baseBonusList is filled.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;


namespace LandeLor.Net{
	public class NetLoginBonusNewLoginBonusExist : NetBase
	{
		/** コンストラクタ */
		public NetLoginBonusNewLoginBonusExist() : base("bonus/newLoginBonusExist") {
		}

		public int retLoginCount{ get; set; }
		public List<NetGetItemData> retGetItemList { get; private set; }
		public List<NetLoginBonusData> retLoginBonusList { get; private set; }

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// With only the common header, both lists stay null and retLoginCount keeps its
			// previous value.
			if(onlyCommonResponse){return true;}

			retLoginCount = (int)NextResultValue(0L);

			// リストアップ
			retGetItemList = new List<NetGetItemData>();
			{
				// A missing array returns null, and reading its Count then throws.
				Dictionary<object, object> wkn_arr = NextResultArray();
				for(int j = 0; j < wkn_arr.Count; ++j){
					Dictionary<object, object> wkn_elem = GetArrayElement(wkn_arr, j);

					NetGetItemData wkn_data = new NetGetItemData();
					{
						wkn_data.itemID = (int)GetElementValue<long>(wkn_elem, 0);
						wkn_data.quantity = (int)GetElementValue<long>(wkn_elem, 1);
					}
					retGetItemList.Add(wkn_data);
				}
			}

			retLoginBonusList = new List<NetLoginBonusData>();
			Dictionary<object, object> lvh_arr = NextResultArray();
			for(int j = 0; j < lvh_arr.Count; ++j){
				Dictionary<object, object> lvh_elem = GetArrayElement(lvh_arr, j);

				NetLoginBonusData lvh_data = new NetLoginBonusData();
				{
					lvh_data.loginCount = (int)GetElementValue<long>(lvh_elem, 0);
					Dictionary<object, object> wkn_arr = GetArrayElement(lvh_elem, 1);
					for(int k = 0; k < wkn_arr.Count; ++k){
						Dictionary<object, object> wkn_elem = GetArrayElement(wkn_arr, k);

						NetGetItemData wkn_data = new NetGetItemData();
						{
							wkn_data.itemID = (int)GetElementValue<long>(wkn_elem, 0);
							wkn_data.quantity = (int)GetElementValue<long>(wkn_elem, 1);
						}
						// Each login-count entry's key 1 holds its item pairs.
						lvh_data.baseBonusList.Add(wkn_data);
					}
				}
				retLoginBonusList.Add(lvh_data);
			}

			return true;
		}
	}
}
