/*
 * Reads one mission array. Each element holds key 0 id, 1 target, 2 progress, 3 reward [itemID,
 * quantity] pairs, 4 limit date, 5 type, 6 tab, and 7 optional condition text. The parser derives
 * complete from target and progress, then lists completed missions first and uncompleted ones
 * after. Server order is kept within each group.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net{
	public class NetMissionGetMission : NetBase
	{
		/** コンストラクタ */
		public NetMissionGetMission() : base("mission/getMission") {
		}

		public List<NetMissionData> retNormalMissionList { get; private set; }

		/** 戻り値解析 */
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// With only the common header, retNormalMissionList stays null.
			if(onlyCommonResponse){return true;}

			//	ミッション情報のリストアップ
			{
				Dictionary<object, object> mission_arr = NextResultArray();
				var tempList = new List<NetMissionData>(mission_arr.Count);
				// Filled only by the two ordering passes below, not while parsing.
				retNormalMissionList = new List<NetMissionData>(mission_arr.Count);
				for(int j = 0; j < mission_arr.Count; ++j){
					Dictionary<object, object> mission_elem = GetArrayElement(mission_arr, j);

					NetMissionData mission_data = new NetMissionData();
					{
						mission_data.id = (int)GetElementValue<long>(mission_elem, 0);
						mission_data.conditions = (int)GetElementValue<long>(mission_elem, 1);
						mission_data.progress = (int)GetElementValue<long>(mission_elem, 2);
						mission_data.limitDate = -1;
						// With a target of 5, progress 5 gives 1 and progress 4 gives 0.
						mission_data.complete = (mission_data.conditions <= mission_data.progress) ? 1 : 0;
						{
							Dictionary<object, object> gifcon_arr = GetArrayElement(mission_elem, 3);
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
						mission_data.limitDate = GetElementValue<long>(mission_elem, 4);
						mission_data.missionType = (int)GetElementValue<long>(mission_elem, 5);
						mission_data.dispTab = (int)GetElementValue<long>(mission_elem, 6);
						// Text is optional: an index past Count or a null value gives an empty
						// string.
						mission_data.condition_text = GetElementValue<string>(mission_elem, 7, string.Empty);
					}
					tempList.Add(mission_data);
				}
				// ミッション達成一覧
				for(int j = 0; j < tempList.Count; ++j){
					if(tempList[j].complete == 1){
						retNormalMissionList.Add(tempList[j]);
					}
				}
				// ミッション未達成一覧
				for(int j = 0; j < tempList.Count; ++j){
					if(tempList[j].complete == 0){
						retNormalMissionList.Add(tempList[j]);
					}
				}
			}

			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
			// A missing mission master is reported through exceptionFailCallback.
			case NetConst.ReturnCode.MISSION_NOT_FOUND:        /*!< ミッションマスタ無し */
				return true;
			}
			return base.IsExceptionFail();
		}
	}
}
