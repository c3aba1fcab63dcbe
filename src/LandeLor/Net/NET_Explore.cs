/*
 * Wraps four explore server calls: run an exploration, claim a clear reward, read progress, and
 * run away from a battle. Each class takes an event id and an area number, which its DoRequest
 * appends in that order before base.DoRequest sends the call. AnalyzeResult lets the base class
 * parse the response first. It then reads the payload values one by one in server order, stopping
 * early when the response holds only the common part. Every class handles the out-of-period return
 * code itself in IsExceptionFail and leaves all other codes to NetBase.
 */
using System;

namespace LandeLor.Net
{

	/// <summary>
	/// 探索実行.
	/// </summary>
	public class NetExploreExecute : NetBase
	{

		/// <summary>
		/// 探索結果.
		/// </summary>
		public enum eExploreResult
		{
			/// <summary>
			/// Treasure is pinned to 1, so the members after it run 2 through 7 (Cave) and Num is
			/// 8. None sits apart at -1 and is the fallback for any value the server sends that is
			/// not listed.
			/// </summary>
			Treasure = 1,	// お宝.
			RareTreasure,	// レアなお宝.
			BonusTime,		// ボーナスタイム
			EncountNormal,	// 通常戦闘.
			EncountBoss,	// ボス戦.
			EncountNamako,	// なまこ戦.
			Cave,			// 岩場.
			Num,

			None = -1,
		}

		/// <summary>
		/// 探索返却値.
		/// </summary>
		public class ResultData
		{
			public eExploreResult ResultType = eExploreResult.None;
			public int ResultItemID = -1;
			public int ResultItemNum = 0;
			public string BattleArea = string.Empty;

			public ResultData(){}

			/// <summary>
			/// Builds an independent copy. string.Copy gives the new instance its own BattleArea
			/// string, and a null BattleArea stays null rather than becoming empty.
			/// </summary>
			public ResultData(ResultData _src)
			{
				ResultType = _src.ResultType;
				ResultItemID = _src.ResultItemID;
				ResultItemNum = _src.ResultItemNum;
				BattleArea = ( _src.BattleArea != null ) ? string.Copy(_src.BattleArea) : null;
			}
		}

		public NetExploreExecute( int _event_id, int _area_no )
			: base( "explore/execute" )
		{
			m_event_id = _event_id;
			m_area_no = _area_no;
		}

		public ResultData resultData{
			get{ return m_result_data; }
		}

		/// <summary>
		/// Parameters are positional: event id first, area number second. Both must be added before
		/// base.DoRequest sends them.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam( m_event_id );
			AddParam( m_area_no );

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			// The result object is created only past the common-only check, so resultData stays
			// null when the response carries nothing else.
			m_result_data = new ResultData();

			// Each NextResultValue consumes the next field, so the reads must keep the server's
			// order: type, item id, item count, battle area.
			long ret_value = this.NextResultValue<long>(0);
			// The value is narrowed to int before the lookup. A value of 3 becomes BonusTime and 0
			// or 9 fall to None, while 8 is a defined member and is kept as Num.
			if( Enum.IsDefined( typeof(eExploreResult), ((int)ret_value) ) == true ){
				m_result_data.ResultType = (eExploreResult)((int)ret_value);
			}else{
				m_result_data.ResultType = eExploreResult.None;
			}
			m_result_data.ResultItemID = (int)this.NextResultValue<long>(0);			// 入手アイテムID.
			m_result_data.ResultItemNum = (int)this.NextResultValue<long>(0);			// 入手アイテム数(ボーナスタイムの場合はボーナスタイムの終了時刻)
			m_result_data.BattleArea = this.NextResultValue<string>(string.Empty);	// バトルエリア

			return	true;
		}

		/// <summary>
		/// The out-of-period code is answered here with true and every other code goes to the base
		/// class. The other three explore requests repeat this check.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:	//イベント期間外.
				return	true;
			}

			return	base.IsExceptionFail();
		}

		// メンバー.
		int m_event_id = -1;			// イベントID.
		int m_area_no = 0;				// 探索回数.
		ResultData m_result_data;		// 結果値.
	}

	/// <summary>
	/// 探索クリア報酬.
	/// </summary>
	public class NetExploreGetClearItem : NetBase
	{

		/// <summary>
		/// クリア報酬情報.
		/// </summary>
		public class ResultClearItem
		{
			public int ItemID = 0;
			public int ItemNum = 0;
		}

		public NetExploreGetClearItem( int _event_id, int _area_id )
			: base( "explore/getClearItem" )
		{
			m_event_id = _event_id;
			m_area_id = _area_id;
			m_result_item = null;
		}

		public ResultClearItem resultItem{
			get{ return m_result_item; }
		}


		protected override void DoRequest()
		{
			AddParam( m_event_id );
			AddParam( m_area_id );

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			m_result_item = new ResultClearItem();
			m_result_item.ItemID = (int)this.NextResultValue<long>(0);
			m_result_item.ItemNum = (int)this.NextResultValue<long>(0);
            // 2015/09/xx v170-170 発見報酬GET用
            retSchoolEventType = (int)this.NextResultValue<long>(0L);

			return	true;
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:	//イベント期間外.
				return	true;
			}

			return	base.IsExceptionFail();
		}

		// メンバー.
		int m_event_id = -1;							// イベントID.
		int m_area_id = -1;								// エリアNo
		public int retSchoolEventType = 0; // 2015/09/xx v170-170 発見報酬GET用

		protected ResultClearItem m_result_item = null;	// 結果取得
	}

	/// <summary>
	/// 探索進行状況.
	/// </summary>
	public class NetExploreGetProgress : NetBase
	{

		/// <summary>
		/// 進行状況返却値.
		/// </summary>
		public class ResultProgress
		{
			public int exploreNum = 0;
			public int exploreMax = 1;
			public long endBonusTime = 0L;
            public long eventPoint = 0L; // 2015/08/xx v170-050 added 探索可能回数が増える

			public ResultProgress(){}
			public ResultProgress( ResultProgress _src ){
				exploreNum = _src.exploreNum;
				exploreMax = _src.exploreMax;
				endBonusTime = _src.endBonusTime;
                eventPoint = _src.eventPoint; // 2015/08/xx v170-050 探索可能回数を増加させる処理を追加
			}
		}

		// コンストラクタ.
		public NetExploreGetProgress( int _event_id, int _area_no )
			: base( "explore/progress" )
		{
			m_event_id = _event_id;
			m_area_no = _area_no;
		}

		// リクエスト.
		protected override void DoRequest()
		{
			AddParam( m_event_id );
			AddParam( m_area_no );

			base.DoRequest();
		}

		// 結果返却.
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			resultProgress = new ResultProgress();
			resultProgress.exploreNum    = (int)this.NextResultValue<long>(0); // 残りの探索可能回数.
			// A missing maximum reads as 1, the same as the field initializer, so neither path
			// leaves the maximum at 0.
			resultProgress.exploreMax    = (int)this.NextResultValue<long>(1); // all設定されていなかったら初期値 ひとまず、最初から1を入れておく.
			resultProgress.endBonusTime = this.NextResultValue<long>(0);       // ボーナスタイムが発生している場合はその終了時刻.
			resultProgress.eventPoint   = this.NextResultValue<long>(0); // 2015/08/xx v170-050 探索可能回数が増える

			return	true;
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:	//イベント期間外.
				return	true;
			}

			return	base.IsExceptionFail();
		}

		// メンバー.
		int m_event_id = -1;						// イベントID
		int m_area_no = 0;							// エリアno;
		public ResultProgress resultProgress;		// 返却値.
	}

	/// <summary>
	/// 探索バトルを逃げる.
	/// </summary>
	public class NetExploreRunAway : NetBase
	{
		public NetExploreRunAway( int _event_id, int _area_no )
			: base( "explore/runAway" )
		{
			m_event_id = _event_id;
			m_area_no = _area_no;
		}

		protected override void DoRequest()
		{
			AddParam( m_event_id );
			AddParam( m_area_no );

			base.DoRequest();
		}

		/// <summary>
		/// This request reads no payload, so both branches return true and only the base parsing
		/// has any effect.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			return	true;
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:	//イベント期間外.
				return	true;
			}
			
			return	base.IsExceptionFail();
		}


		// メンバー.
		int m_event_id = -1;							// イベントID.
		int m_area_no = 0;								// 探索回数.
	}

}
