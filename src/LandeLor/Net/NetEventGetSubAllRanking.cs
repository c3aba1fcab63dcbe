/*
 * Requests every sub-event ranking for one event and turns each response row into a
 * NetEventGetSubRanking.subRankData. Rows are read by index from 0 to 9, the list is created only
 * on a full response, and the out-of-period return code makes IsExceptionFail return true.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	//==================================================
	// 前提サブイベント一覧取得
	//==================================================
	public class NetEventGetSubAllRanking : NetBase
	{
		private int m_req_event_id;
		public List<NetEventGetSubRanking.subRankData> retData;
		public NetEventGetSubAllRanking(int _event_id) : base("event/getSubAllRanking")
		{
			m_req_event_id = _event_id;
		}
		
		protected override void DoRequest()
		{
			AddParam(m_req_event_id);
			
			base.DoRequest();
		}
		
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if(onlyCommonResponse == true) return true;
			retData = new List<NetEventGetSubRanking.subRankData>();
			var param = NextResultArray();
			for(int i = 0; i < param.Count; ++i)
			{
				var subdata = GetArrayElement(param, i);
				var data = new NetEventGetSubRanking.subRankData();

				// The row layout is fixed: ID, rank number, top percent, score, undecided EP, open
				// flag, start time, end time, apply flag, then name.
				data.retSubEventID         = (int)GetElementValue<long>(subdata, 0);
				data.retRankNo             = (int)GetElementValue<long>(subdata, 1);
				data.retTopPercent         = (int)GetElementValue<long>(subdata, 2);
				data.retScore              = (int)GetElementValue<long>(subdata, 3);
				data.retUndecidedEP        = (int)GetElementValue<long>(subdata, 4);
				data.retOpenFlag           = (int)GetElementValue<long>(subdata, 5);
				data.retStartTime          = (int)GetElementValue<long>(subdata, 6);
				data.retEndTime            = (int)GetElementValue<long>(subdata, 7);
				data.retApply              = (int)GetElementValue<long>(subdata, 8);
				// When index 9 is missing, the name is formatted from the last decimal digit of
				// the sub-event ID, so ID 123 gives a name built from 3.
				data.retRankingName        = GetElementValue<string>( subdata , 9 , string.Format( "第{0}回" , data.retSubEventID % 10 ) );

				retData.Add(data);
			}
			return true;
		}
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
