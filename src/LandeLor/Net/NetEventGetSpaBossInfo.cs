/*
 * Requests boss status for a Spa event by event ID and packs the reply into one bossInfoData
 * object. The twelve values are read strictly in order, each with its own default argument: 100000
 * for the four power rates, -1 for the three date fields, 3 for maximum AP, 1 and 3 for the two
 * battle costs, and 0 for the defeat count and AP.
 */
namespace LandeLor.Net
{
	//==================================================
	// キャラサマイベントボス情報取得
	//==================================================
	public class NetEventGetSpaBossInfo : NetBase
	{
		private int m_req_event_id;
		public class bossInfoData
		{
			public bossInfoData() { }
			public int retDefeatNum { get; set; }
			public int retBossPowerRate_HP { get; set; }
			public int retZakoPowerRate_HP { get; set; }
			public int retBossEscapeDate { get; set; }
			public int retAp { get; set; }
			public int retApRecoverDate { get; set; }
			public int retApMax { get; set; }
			public int retCostBattle { get; set; }
			public int retCostPowerBattle { get; set; }
			public int retBossPowerRate_Attack { get; set; }
			public int retZakoPowerRate_Attack { get; set; }
			public int retApRecoverMaxDate { get; set; }
		}
		/// <summary>
		/// Created only on a full response, so it remains null when only the common part came back.
		/// </summary>
		public bossInfoData retData;
		public NetEventGetSpaBossInfo(int _event_id) : base("event/getSpaBossInfo")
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
			
			retData = new bossInfoData();
			retData.retDefeatNum = (int)NextResultValue<long>(0);
			retData.retBossPowerRate_HP = (int)NextResultValue<long>(100000);
			retData.retZakoPowerRate_HP = (int)NextResultValue<long>(100000);
			retData.retBossEscapeDate = (int)NextResultValue<long>(-1);
			retData.retAp = (int)NextResultValue<long>(0);
			retData.retApRecoverDate = (int)NextResultValue<long>(-1);
			retData.retApMax = (int)NextResultValue<long>(3);
			retData.retCostBattle = (int)NextResultValue<long>(1);
			retData.retCostPowerBattle = (int)NextResultValue<long>(3);
			// The attack rates come after the AP and cost values rather than beside the HP rates,
			// so the read order must follow the response.
			retData.retBossPowerRate_Attack = (int)NextResultValue<long>(100000);
			retData.retZakoPowerRate_Attack = (int)NextResultValue<long>(100000);
			retData.retApRecoverMaxDate = (int)NextResultValue<long>(-1);
			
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
