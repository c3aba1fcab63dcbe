/*
 * Requests Spa event status by event ID and reads, in order, two rare-boss flags, the active event
 * type, a list of active character IDs and an active item count. The active event type uses -1 as
 * its default argument, while the other scalars use 0.
 */
using System.Collections.Generic;
using LandeLor.Game;

namespace LandeLor.Net
{
	//==================================================
	// キャラサマイベント情報取得
	//==================================================
	public class NetEventGetSpaInfo : NetBase
	{
		private int m_req_event_id;
		public NetEventGetSpaInfo(int _event_id): base("event/getSpaInfo")
		{
			m_req_event_id = _event_id;
		}

		//==========================================
		// 解析格納
		//==========================================
		public int retFlagExistRareBoss { get; protected set; }
		public int retFlagRareBossFirst { get; protected set; }
		public int retActiveEventType { get; protected set; }
		public List<int> retActiveEventCharaIDs { get; protected set; }
		public int retActiveEventItemNum { get; protected set; }


		protected override void DoRequest()
		{
			AddParam(m_req_event_id);
			
			base.DoRequest();
		}
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if(onlyCommonResponse == true) return true;
			
			retFlagExistRareBoss = (int)NextResultValue<long>(0);
			retFlagRareBossFirst = (int)NextResultValue<long>(0);
			retActiveEventType   = (int)NextResultValue<long>(-1);
			var charaIDList = NextResultArray();
			// The list is rebuilt on each full analysis, so an empty array yields an empty list,
			// not null.
			retActiveEventCharaIDs = new List<int>();
			for (int i = 0; i < charaIDList.Count; ++i)
			{
				var id = (int)GetElementValue<long>(charaIDList, i);
				retActiveEventCharaIDs.Add(id);
			}
			retActiveEventItemNum = (int)NextResultValue<long>(0);
			return true;
		}
		/// <summary>
		/// Returns true for the out-of-period return code and defers to the base class otherwise.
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
