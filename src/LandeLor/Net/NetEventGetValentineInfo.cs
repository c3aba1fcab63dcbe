/*
 * Fetches the state of a Valentine event by sending the event ID and a 1/0 boss-update flag.
 * AnalyzeResult reads boss, patrol, campaign character, obtained character and friend-gift values
 * from the reply in a fixed order into read-only properties. Nothing is written to Database here,
 * so the parsed values live only on this object. Only EVENT_OUT_PERIOD gets its own handling in
 * IsExceptionFail.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetEventGetValentineInfo : NetBase
	{
		int m_req_event_id;

		/// 依頼されたかどうか.
		bool reqUpdateBossFlag {
			get;
			set;
		}

		/// ボス情報/現在出現しているかどうか.
		public int retFlagExistRareBoss {
			get;
			protected set;
		}

		/// ボス情報/ボスモードでの開催１回目かどうか.
		public int retFlagRareBossFirst {
			get;
			protected set;
		}

		/// ボス情報/ボスに挑んだ場合消費するAP.
		public int retAP {
			get;
			protected set;
		}

		/// ボス情報/ボスの出現しているエリア.
		public string retBossArea {
			get;
			protected set;
		}

		/// ボス情報/ボス討伐後交換できるイベントP.
		public int retEP {
			get;
			protected set;
		}

		/// 巡回情報/現在出来る巡回回数.
		public int retPatrolNowCnt {
			get;
			protected set;
		}

		/// 巡回情報/巡回できる最大回数.
		public int retPatrolMaxCnt {
			get;
			protected set;
		}

		/// 開催されているイベントキャラID(０が返ってきたらコンプキャンペーンでないとき)
		public int retActiveEventCharaID {
			get;
			protected set;
		}

		/// 獲得済みキャラIDリスト(キャラID)
		public int[] retGetChocoCharaIDList {
			get;
			protected set;
		}

		/// フレンド獲得残り(0なら0が返却される)
		public int retFriendChocoMine {
			get;
			protected set;
		}

		/// フレンドに譲渡できる残り(0なら0が返却される)
		public int retFriendChocoFriend {
			get;
			protected set;
		}

		/// <summary>
		/// Read last from the reply, after retHaveFriendChocoQuantity, even though it is declared
		/// before it.
		/// </summary>
		public int retFriendChocoFriendMax {
			get;
			protected set;
		}

		/// 期間限定クエストが開放されるShop開封イベントの終了日
		public long retLimitedQuestEndDate {
			get;
			protected set;
		}

		/// フレンドに譲渡できるイベント景品の数
		public int retHaveFriendChocoQuantity {
			get;
			protected set;
		}

		/// コンストラクタ
		public NetEventGetValentineInfo ( int _event_id )
        : this(_event_id, false )
        {
        }

        /// コンストラクタ
        public NetEventGetValentineInfo ( int _event_id, bool _updateBoss )
		: base( "event/getValentineInfo" )
		{
			m_req_event_id = _event_id;
			// The flag is stored as given and only turned into 1 or 0 when DoRequest adds it.
			reqUpdateBossFlag = _updateBoss;
		}

		/// リクエスト
		override protected void DoRequest()
		{
			AddParam( m_req_event_id );
			// Parameter order is event ID, then the boss flag.
			AddParam( reqUpdateBossFlag ? 1 : 0 );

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

			// The order of these reads must match the reply layout, since each call takes the next
			// value.
			retFlagExistRareBoss     = ( int )NextResultValue( (long)0 );
			retFlagRareBossFirst     = ( int )NextResultValue( (long)0 );
			retAP                    = ( int )NextResultValue( (long)0 );
			retBossArea              = ( string )NextResultValue( string.Empty );
			retEP                    = ( int )NextResultValue( (long)0 );
			retPatrolNowCnt          = ( int )NextResultValue( (long)0 );
			retPatrolMaxCnt          = ( int )NextResultValue( (long)0 );
			retActiveEventCharaID    = ( int )NextResultValue( (long)0 );

			// Each array element is itself the character ID, read by index; an empty array gives a
			// zero-length list rather than null.
			Dictionary<object,object> getCharaID = NextResultArray();
			retGetChocoCharaIDList = new int[getCharaID.Count];
			for (int i = 0; i < getCharaID.Count; ++i) {
				int id = ( int )GetElementValue<long>( getCharaID, i );
				retGetChocoCharaIDList[i] = id;
			}

			retFriendChocoMine = ( int )NextResultValue( (long)0 );
			retFriendChocoFriend = ( int )NextResultValue( (long)0 );
			// Kept as long without narrowing, unlike the int fields around it.
			retLimitedQuestEndDate = ( long )( NextResultValue( (long)0 ) );
			retHaveFriendChocoQuantity = ( int )NextResultValue( (long)0 );
			retFriendChocoFriendMax = ( int )NextResultValue( (long)0 );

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
	}
}
