/*
 * Reads one friend mission array. Each element holds key 0 id, 1 target, 2 progress, 3 condition
 * [text, flag] pairs, 4 limit date, 5 character entries, and 6 reward [itemID, quantity] pairs.
 * The parser derives complete from target and progress. Unlike the normal mission list,
 * uncompleted missions come first and completed ones follow, with server order kept within each
 * group.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net{
	public class NetMissionGetMissionFriend : NetBase
	{
		/** コンストラクタ */
		public NetMissionGetMissionFriend() : base("mission/getMissionFriend") {
		}

		public List<NetFriendMissionData> retFriendMissionList { get; private set; }

		/** 戻り値解析 */
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// With only the common header, retFriendMissionList stays null.
			if(onlyCommonResponse){return true;}

			// ミッション情報のリストアップ
			{
				Dictionary<object, object> mission_arr = NextResultArray();
				var tempList = new List<NetFriendMissionData>(mission_arr.Count);
				retFriendMissionList = new List<NetFriendMissionData>(mission_arr.Count);
				for(int j = 0; j < mission_arr.Count; ++j){
					Dictionary<object, object> mission_elem = GetArrayElement(mission_arr, j);

					NetFriendMissionData mission_data = new NetFriendMissionData();
					{
						mission_data.id = (int)GetElementValue<long>(mission_elem, 0);
						mission_data.event_num = (int)GetElementValue<long>(mission_elem, 1);
						mission_data.progress = (int)GetElementValue<long>(mission_elem, 2);
						// With event_num 3, progress 3 gives 1 and progress 2 gives 0.
						mission_data.complete = (mission_data.event_num <= mission_data.progress) ? 1 : 0;
						{
							Dictionary<object, object> cond_arr = GetArrayElement(mission_elem, 3);
							for(int k = 0; k < cond_arr.Count; ++k){
								Dictionary<object, object> cond_elem = GetArrayElement(cond_arr, k);

								NetFriendMissionConditionData cond_data = new NetFriendMissionConditionData();
								{
									// Read without a default, so a missing text key throws.
									cond_data.condition_text = GetElementValue<string>(cond_elem, 0);
									cond_data.clear_flag = (int)GetElementValue<long>(cond_elem, 1);
								}
								mission_data.conditionList.Add(cond_data);
							}
							mission_data.limitDate = GetElementValue<long>(mission_elem, 4);
							{
								Dictionary<object, object> gif_arr = GetArrayElement(mission_elem, 5);
								for(int k = 0; k < gif_arr.Count; ++k){
									Dictionary<object, object> gif_elem = GetArrayElement(gif_arr, k);
									// Only the first field of each character entry is kept.
									int charactorID = (int)GetElementValue<long>(gif_elem, 0);
									mission_data.charactorList.Add(charactorID);
								}
							}
							{
								Dictionary<object, object> gifcon_arr = GetArrayElement(mission_elem, 6);
								for(int k = 0; k < gifcon_arr.Count; ++k){
									Dictionary<object, object> gifcon_elem = GetArrayElement(gifcon_arr, k);

									NetMissionItemData gifcon_data = new NetMissionItemData();
									{
										gifcon_data.itemID = (int)GetElementValue<long>(gifcon_elem, 0);
										gifcon_data.quantiry = (int)GetElementValue<long>(gifcon_elem, 1);
									}
									mission_data.itemList.Add(gifcon_data);
								}
							}
						}
					}
					tempList.Add(mission_data);
				}
				// ミッション未達成一覧
				for(int j = 0; j < tempList.Count; ++j){
					if(tempList[j].complete == 0){
						retFriendMissionList.Add(tempList[j]);
					}
				}
				// ミッション達成一覧
				for(int j = 0; j < tempList.Count; ++j){
					if(tempList[j].complete == 1){
						retFriendMissionList.Add(tempList[j]);
					}
				}
			}

			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
			case NetConst.ReturnCode.MISSION_NOT_FOUND:        /*!< ミッションマスタ無し */
				return true;
			}
			return base.IsExceptionFail();
		}
	}


}
