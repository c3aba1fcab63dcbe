// --------------------------------------------------
// イベントランキング情報取得  
// --------------------------------------------------



namespace LandeLor.Net
{
	/// <summary>
	/// Requests the sub ranking for one event, sending only the event ID from the constructor, and
	/// parses the reply into one subRankData.
	/// </summary>
	public class NetEventGetSubRanking : NetBase
	{
		/// <summary>
		/// Holds one parsed ranking reply; AnalyzeResult creates a new instance each time it gets
		/// past the common-only check.
		/// </summary>
		public class subRankData
		{
			public int retSubEventID{ get; set; }

			public int retRankNo{ get; set; }	// 順位（―１：該当なし）

			public int retTopPercent{ get; set; } // 上位何%以内に居るか。(-1...初期値、圏外の人、0以下ランキング開始前でランキング集計前、0..100%以下デフォルト値)

			public int retScore{ get; set; }


			public int retUndecidedEP{ get; set; }

			public int retOpenFlag{ get; set; }

			public long retStartTime{ get; set; }

			public long retEndTime{ get; set; }

			public long retApply{ get; set; }

			public string retRankingName{ get; set; }

		};

		int m_req_event_id;
		/// <summary>
		/// Stays null when AnalyzeResult returns early on a common-only response, so it must be
		/// checked before use.
		/// </summary>
		public subRankData retData = null;

		public NetEventGetSubRanking ( int _event_id )
		: base( "event/getSubRanking" )
		{
			m_req_event_id = _event_id;
		}

		override protected void DoRequest()
		{
			AddParam( m_req_event_id );
			base.DoRequest();
		}

		override protected bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) {
				return true;
			}

			retData = new subRankData ();
			// Fields are read one after another in the reply's order, so moving a line shifts
			// every value after it.
			retData.retSubEventID = ( int )NextResultValue ( (long)0 );
			retData.retRankNo = ( int )NextResultValue ( (long)0 );
			retData.retTopPercent = ( int )NextResultValue ( (long)0 );
			retData.retScore = ( int )NextResultValue ( (long)0 );
			retData.retUndecidedEP = ( int )NextResultValue ( (long)0 );
			retData.retOpenFlag = ( int )NextResultValue ( (long)0 );
			retData.retEndTime = ( long )NextResultValue ( (long)0 );
			// The value passed here is built from the last digit of retSubEventID; for example, ID
			// 23 gives 第3回.
			retData.retRankingName = ( string )NextResultValue ( string.Format ( "第{0}回", retData.retSubEventID % 10 ) );

			return true;
		}

		override protected bool IsExceptionFail()
		{
			// EVENT_OUT_PERIOD is answered true here; every other return code goes to the base
			// handling.
			switch ( NetState.returnCode ) {
			case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				return true;
			}

			return base.IsExceptionFail();
		}


	}
}
