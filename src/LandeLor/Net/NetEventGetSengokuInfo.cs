/*
 * Requests the Sengoku event status for one event, sending the event ID and a boss-first update
 * flag that defaults to 0. The response is read in a fixed order: boss flags, AP, boss area, EP
 * and patrol counts, an active-event flag, an item list of [itemID, quantity] rows, held EP, a
 * character ID list, and a special quest end time. Both lists are created fresh on each full
 * analysis and are empty when their arrays are empty.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	//==========================================
	// 戦国イベント情報取得
	//==========================================
	public class NetEventGetSengokuInfo : NetBase
	{
		//==========================================
		// 引数格納
		//==========================================
		private int m_req_event_id;
		private int m_req_flag_update_boss_first;

		//==========================================
		// コンストラクタ
		//==========================================
		public NetEventGetSengokuInfo(int _event_id, int _flag_update_boss_first = 0)
			: base("event/getSengokuInfo")
		{
			m_req_event_id = _event_id;
			m_req_flag_update_boss_first = _flag_update_boss_first;
		}

		//==========================================
		// 解析格納
		//==========================================
		public int retFlagExistRareBoss { get; protected set; }
		public int retFlagRareBossFirst { get; protected set; }
		public int retAP { get; protected set; }
		public string retBossArea { get; protected set; }
		public int retEP { get; protected set; }
		public int retPatrolNowCnt { get; protected set; }
		public int retPatrolMaxCnt { get; protected set; }
		public int retActiveEventFlag { get; protected set; }
		public List<NetItemData> retNabeObjList { get; protected set; }
		public int retHaveEP { get; protected set; }
		public List<int> retCharaList { get; protected set; }
		public long retSpQuestEnd { get; protected set; }
		
		//==========================================
		protected override void DoRequest()
		{
			AddParam(m_req_event_id);
			// The flag is sent as the raw integer given to the constructor; it is not converted
			// from a bool.
			AddParam(m_req_flag_update_boss_first);
			base.DoRequest();
		}

		//==========================================
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse == true) return true;

			retFlagExistRareBoss = (int)NextResultValue<long>(0);
			retFlagRareBossFirst = (int)NextResultValue<long>(0);
			retAP = (int)NextResultValue<long>(0);
			retBossArea = NextResultValue<string>(string.Empty);
			retEP = (int)NextResultValue<long>(0);
			retPatrolNowCnt = (int)NextResultValue<long>(0);
			retPatrolMaxCnt = (int)NextResultValue<long>(0);
			retActiveEventFlag = (int)NextResultValue<long>(0);

			var nabeObjList = NextResultArray();
			retNabeObjList = new List<NetItemData>();
			for (int i = 0; i < nabeObjList.Count; ++i)
			{
				var objList = GetArrayElement(nabeObjList, i);
				var item = new NetItemData();
				item.itemID = (int)GetElementValue<long>(objList, 0);
				item.quantity = (int)GetElementValue<long>(objList, 1);
				retNabeObjList.Add(item);
			}

			retHaveEP = (int)NextResultValue<long>(0);

			var charaIDList = NextResultArray();
			retCharaList = new List<int>();
			for (int i = 0; i < charaIDList.Count; ++i)
			{
				// Passes 0 as the default argument, so an unreadable element is added as 0 rather
				// than skipped.
				int charaID = (int)GetElementValue<long>(charaIDList, i, 0);
				retCharaList.Add(charaID);
			}

			// Read with -1 as its default argument, which differs from the 0 used for the other
			// scalars.
			retSpQuestEnd = NextResultValue<long>(-1);

			return true;
		}
		/// <summary>
		/// Returns true for the out-of-period return code; every other code goes to the base
		/// class's rule.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
			case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				return true;
			}
			
			return base.IsExceptionFail();
		}
	}
}
