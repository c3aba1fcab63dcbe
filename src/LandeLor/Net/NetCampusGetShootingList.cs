/*
 * Requests the shooting area list for one event and turns each area node of the reply into an
 * AreaData with its progress and five reward lists. Each node is read by position: index, area ID,
 * clear state, high score and three received flags, then the reward, drop, rank, perfect and score
 * arrays at elements 7 to 11.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetCampusGetShootingList : NetBase
	{
		public enum AreaType
		{
			Easy = 1,		// らくらく
			Normal,         // すこし冒険
			Hard,           // だいぼうけん
		}

		/// <summary>
		/// エリアデータ
		/// </summary>
		public class AreaData : NetBattleGetStage.AreaData
		{
			public string areaID = string.Empty;
		}

		public int reqEventID { get; set; }

		public List<AreaData> retAreaList { get; private set; }

		public NetCampusGetShootingList() : this(-1)
		{
		}

		public NetCampusGetShootingList(int _eventID) : base("campus/getShootingList")
		{
			reqEventID = _eventID;
		}

		protected override void DoRequest()
		{
			AddParam(reqEventID);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// retAreaList stays null when only the common response arrived.
			if (onlyCommonResponse) return true;

			var areaArray = NextResultArray();
			retAreaList = new List<AreaData>(areaArray.Count);

			for (int i = 0; i < areaArray.Count; i++)
			{
				var areaDicNode = GetArrayElement(areaArray, i);
				var areaData = new AreaData();
				areaData.index = (int)GetElementValue<long>(areaDicNode, 0);
				areaData.areaID = GetElementValue<string>(areaDicNode, 1);
				// Any positive value counts as cleared, so 2 is cleared while 0 is not.
				areaData.isCleared = 0 < (int)GetElementValue<long>(areaDicNode, 2);
				areaData.highScore = (int)GetElementValue<long>(areaDicNode, 3);
				// Only exactly 1 counts as received; every other value reads as false.
				areaData.isReceiveReward = 1 == GetElementValue<long>(areaDicNode, 4);
				areaData.isReceiveAchieveRank = 1 == GetElementValue<long>(areaDicNode, 5);
				areaData.isReceiveAchievePerfect = 1 == GetElementValue<long>(areaDicNode, 6);

				// 報酬
				var rewordArray = GetArrayElement(areaDicNode, 7);
				areaData.rewardList = new List<NetBattleGetStage.RewardData>(rewordArray.Count);
				for (int j = 0; j < rewordArray.Count; j++)
				{
					var rewardDicNode = GetArrayElement(rewordArray, j);
					var rewardData = new NetBattleGetStage.RewardData();
					rewardData.itemID = (int)GetElementValue<long>(rewardDicNode, 0);
					rewardData.numItem = (int)GetElementValue<long>(rewardDicNode, 1);
					// Every reward entry takes the area's single reward flag, so an area's rewards
					// are either all received or all not.
					rewardData.isRecieved = areaData.isReceiveReward;
					areaData.rewardList.Add(rewardData);
				}

				// ドロップ
				var dropArray = GetArrayElement(areaDicNode, 8);
				areaData.dropList = new List<NetBattleGetStage.RewardData>(dropArray.Count);
				for (int j = 0; j < dropArray.Count; j++)
				{
					var dropDicNode = GetArrayElement(dropArray, j);
					var dropData = new NetBattleGetStage.RewardData();
					dropData.itemID = (int)GetElementValue<long>(dropDicNode, 0);
					dropData.numItem = (int)GetElementValue<long>(dropDicNode, 1);
					// Drop entries set no received flag.
					areaData.dropList.Add(dropData);
				}

				{
					var array = GetArrayElement(areaDicNode, 9);
					areaData.achieveRankList = new List<NetBattleGetStage.RewardData>(array.Count);
					for (int j = 0; j < array.Count; j++)
					{
						var dicNode = GetArrayElement(array, j);
						var data = new NetBattleGetStage.RewardData();
						data.itemID = (int)GetElementValue<long>(dicNode, 0);
						data.numItem = (int)GetElementValue<long>(dicNode, 1);
						// Rank rewards share the area's rank flag, and perfect rewards below do
						// the same with the perfect flag.
						data.isRecieved = areaData.isReceiveAchieveRank;
						areaData.achieveRankList.Add(data);
					}
				}

				{
					var array = GetArrayElement(areaDicNode, 10);
					areaData.achievePerfectList = new List<NetBattleGetStage.RewardData>(array.Count);
					for (int j = 0; j < array.Count; j++)
					{
						var dicNode = GetArrayElement(array, j);
						var data = new NetBattleGetStage.RewardData();
						data.itemID = (int)GetElementValue<long>(dicNode, 0);
						data.numItem = (int)GetElementValue<long>(dicNode, 1);
						data.isRecieved = areaData.isReceiveAchievePerfect;
						areaData.achievePerfectList.Add(data);
					}
				}

				{
					var array = GetArrayElement(areaDicNode, 11);
					areaData.achieveScoreList = new List<NetBattleGetStage.RewardData>(array.Count);
					for (int j = 0; j < array.Count; j++)
					{
						var dicNode = GetArrayElement(array, j);
						var data = new NetBattleGetStage.RewardData();
						data.itemID = (int)GetElementValue<long>(dicNode, 0);
						data.numItem = (int)GetElementValue<long>(dicNode, 1);
						// Score rewards carry their own value at element 2 and a received flag per
						// entry at element 3, unlike the shared flags above.
						data.value = (int)GetElementValue<long>(dicNode, 2);
						data.isRecieved = (1 == GetElementValue<long>(dicNode, 3));
						areaData.achieveScoreList.Add(data);
					}
				}

				retAreaList.Add(areaData);
			}
			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:

					return true;
			}

			return base.IsExceptionFail();
		}
	}
}
