/*
 * Sends a mission ID and mission type to claim a reward. Each returned [itemID, count] pair is
 * added straight into the local user's owned quantities. Callbacks fired in base.AnalyzeResult run
 * before these quantities change.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Game.Common;

namespace LandeLor.Net{
	public class NetMissionRewardMission : NetBase
	{
		/** コンストラクタ */
		public NetMissionRewardMission(int _missionID, int _missionType) : base("mission/rewardMission") {
			reqMissionID = _missionID;
			reqMissionType = _missionType;
		}
		public int reqMissionID{ get; set; }
		public int reqMissionType{ get; set; }

		/**＜Ｈ＞ｔｔｐリクエストパラメータセット */
		protected override void DoRequest()
		{
			// Parameters are added in this order: ID first, then type.
			AddParam(reqMissionID);
			AddParam(reqMissionType);
			base.DoRequest();
		}

		/** 戻り値解析 */
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// With only the common header, no quantities change locally.
			if(onlyCommonResponse){return true;}

			UserData userData = Database.Instance.user;
			Dictionary<object, object> wkn_arr = NextResultArray();
			for(int j = 0; j < wkn_arr.Count; ++j){
				Dictionary<object, object> arrayElement = GetArrayElement(wkn_arr, j);

				int itemId		= (int)GetElementValue<long>(arrayElement, 0);
				int itemCount	= (int)GetElementValue<long>(arrayElement, 1);
				// Applied during parsing, once for each returned pair. The same itemId appearing
				// twice is added twice.
				userData.AddOwnDataQuantity(itemId, itemCount);
			}

			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
			// Rewards already claimed, expired missions and missing masters are all reported
			// through exceptionFailCallback.
			case NetConst.ReturnCode.MISSION_ALREADY_RECIEVED:	/*!< 報酬受取済みミッションの報酬受取リクエスト */
			case NetConst.ReturnCode.MISSION_EXPIRE:			/*!< 有効期限切れミッションの報酬受取リクエスト */
			case NetConst.ReturnCode.MISSION_NOT_FOUND:			/*!< ミッションマスタ無し */
				return true;
			}
			return base.IsExceptionFail();
		}
	}
}
