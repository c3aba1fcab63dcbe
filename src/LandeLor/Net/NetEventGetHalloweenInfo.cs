/*
 * Asks the server for one event's Halloween state by event ID and reads back a single flag into
 * retFlagValidBonusArea, with 0 as its default argument. IsExceptionFail returns true for the
 * out-of-period return code instead of leaving that code to the base rule.
 */
namespace LandeLor.Net
{
	public class NetEventGetHalloweenInfo : NetBase
	{
		private int m_req_event_id;
		public int retFlagValidBonusArea { get; protected set; }
		public NetEventGetHalloweenInfo(int _event_id): base("event/getHalloweenInfo")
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
			
			retFlagValidBonusArea = (int)NextResultValue<long>(0);
			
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
