/*
 * Fetches the state of a wedding event by sending the event ID plus two 1/0 flags, one for boss
 * update and one for the bonus-area message. AnalyzeResult reads boss, patrol, campaign character,
 * chance and bonus-area values from the reply in a fixed order. GetBonusAreaEndDateCompareCurrent
 * then compares the parsed bonus-area end date with the current time. Only EVENT_OUT_PERIOD gets
 * its own handling in IsExceptionFail.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
    public class NetEventGetWeddingInfo : NetBase
    {
        /// <summary>
        /// Number to member mapping follows declaration order: 0 None, 1 Normal, 2 Rare.
        /// </summary>
        public enum BossFirstType
        {
            None,    // 変更なし.
            Normal,  // 通常ボスの場合.
            Rare,    // 覚醒ボスの場合.
        }

        // リクエスト情報.
        private int m_req_event_id { get; set; }
        /// 依頼されたかどうか.
        private bool reqUpdateBossFlag { get; set; }
		private bool reqUpdateBonusMessage { get; set; }

		// レスポンス情報.
		/// ボス情報/現在出現しているかどうか.
		public int retFlagExistBoss { get; protected set; }
        /// ボス情報/ボスモードでの開催１回目かどうか.
        public BossFirstType retFlagBossFirst { get; protected set; }
        /// ボス情報/ボスに挑んだ場合消費するAP.
        public int retAP { get; protected set; }
        /// ボス情報/ボスの出現しているエリア.
        public string retBossArea { get; protected set; }
        /// ボス情報/ボス討伐でランキング獲得時もらえるイベントP.
        public int retRankingEP { get; protected set; }
		/// ボス情報/ボス討伐交換で貰えるイベントP.
		public int retExchangeEP { get; protected set; }
        /// 巡回情報/巡回できる回数
        public int retPatrolNowCnt { get; protected set; }
        /// 巡回情報/巡回できる最大回数.
        public int retPatrolMaxCnt { get; protected set; }
        /// 期間限定クエストが開放されるShop開封イベントの終了日
        public long retLimitedQuestEndDate { get; protected set; }
        /// 開催されているイベントキャラID(０が返ってきたらコンプキャンペーンでないとき)
        public int retActiveEventCharaID { get; protected set; }
        /// 獲得済みキャラIDリスト(キャラID)
        public int[] retCompleteCharaIDList { get; protected set; }
        /// ワンダーチョコチャンス/現在のワンダーチョコチャンス.
        public int retWonderChanceMine { get; protected set; }
        /// ワンダーチョコチャンス/フレンドからもらえるワンダーチョコチャンス.
        public int retWonderChanceFriend { get; protected set; }
        /// ワンダーチョコチャンス/フレンドからもらえるワンダーチョコチャンス最大値.
        public int retWonderChanceFriendMax { get; protected set; }
        // ボーナスエリア開催開始告知するか？
        public bool retBonusAreaStartMessage { get; protected set; }
        // ボーナスエリア終了日時.
        public long retBonusAreaEndDate { get; protected set; }
		// 祭り報告のガンガンパニック発生確率を上昇させるための巡回回数.
		public int retPatrolCount { get; protected set; }

		/// コンストラクタ.
		public NetEventGetWeddingInfo ( int _event_id )
        :this(_event_id, false, false)
        {
        }

		/// コンストラクタ.
		public NetEventGetWeddingInfo ( int _event_id, bool _updateBoss, bool _updateBonusMessage = false )
		: base( "event/getWeddingInfo" )
		{
			m_req_event_id = _event_id;
			reqUpdateBossFlag = _updateBoss;
			// Both flags are false through the one-argument constructor, and the bonus flag also
			// defaults to false here.
			reqUpdateBonusMessage = _updateBonusMessage;
		}

		/// リクエスト
		override protected void DoRequest()
		{
			AddParam( m_req_event_id );
			AddParam( reqUpdateBossFlag ? 1 : 0 );
			// Parameter order is event ID, boss flag, bonus-message flag, each flag sent as 1 or
			// 0.
			AddParam( reqUpdateBonusMessage ? 1 : 0 );

			base.DoRequest();
		}

		/// 結果解析を行い、Databaseに反映する
		override protected bool AnalyzeResult()
		{
			// 結果解析
			base.AnalyzeResult();

			if (onlyCommonResponse) {
				return true;
			}


			retFlagExistBoss     	= ( int )NextResultValue( (long)0 );
			// The number is cast to BossFirstType without a range check, so an unlisted value is
			// stored as is.
			retFlagBossFirst     	= ( BossFirstType )NextResultValue( (long)0 );
			retAP                	= ( int )NextResultValue( (long)0 );
			retBossArea          	= ( string )NextResultValue( string.Empty );
			retRankingEP            = ( int )NextResultValue( (long)0 );
			retExchangeEP			= ( int )NextResultValue( (long)0 );
			retPatrolNowCnt 		= ( int )NextResultValue( (long)0 );
			retPatrolMaxCnt 		= ( int )NextResultValue( (long)0 );
			// Kept as long without narrowing, like the bonus-area end date below.
			retLimitedQuestEndDate	= ( long )( NextResultValue( (long)0 ) );
			retActiveEventCharaID 	= ( int )NextResultValue( (long)0 );
			retWonderChanceMine     = ( int )NextResultValue( (long)0 );
			retWonderChanceFriend   = ( int )NextResultValue( (long)0 );
			retWonderChanceFriendMax= ( int )NextResultValue( (long)0 );

			// Each element is a bare character ID read by index; this array sits between the
			// chance values and the bonus-area values.
			Dictionary<object,object> getCharaID = NextResultArray();
			retCompleteCharaIDList = new int[ getCharaID.Count ];
			for ( int i = 0; i < getCharaID.Count; ++i ) {
				int id = ( int )GetElementValue<long>( getCharaID, i );
				retCompleteCharaIDList[ i ] = id;
			}

			// Any positive number turns the flag true; 0 or below gives false.
			retBonusAreaStartMessage = ( int )NextResultValue( (long)0 ) > 0;
			retBonusAreaEndDate = ( long )( NextResultValue( (long)0 ) );
			// Unlike the other numbers, this one is read with 1 rather than 0 as the passed value.
			retPatrolCount = ( int )NextResultValue( (long)1 );

			return true;
		}

		/// 戻り値によって処理を分ける
		override protected bool IsExceptionFail()
		{
			switch ( NetState.returnCode ) {
			case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				return true;
			}

			return base.IsExceptionFail();
		}

		// ボーナスエリア終了日時（条件：ボーナスエリア開催中）.
		public long GetBonusAreaEndDateCompareCurrent()
		{
			// Returns the end date only while it still lies ahead. With an end of 1000 and a
			// current time of 900 it returns 1000; at 1000 or later it returns 0, as it also does
			// while the date is 0 and the current time is positive.
			long currentTime = TimeUtility.GetCurrentTime();
			if ( currentTime < retBonusAreaEndDate )
			{
				return retBonusAreaEndDate;
			}

			return 0;
		}
	}
}
