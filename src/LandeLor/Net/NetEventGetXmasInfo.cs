/*
 * Fetches the state of a Christmas event for one event ID. It parses boss values, tree progress,
 * per-character sock and present flags, and patrol counts from the reply in a fixed order. The
 * per-character flags go into a dictionary keyed by character ID. Nothing is written to Database,
 * and only EVENT_OUT_PERIOD gets its own handling in IsExceptionFail.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// SNSイベント・情報取得【クリスマス】API
	/// </summary>
	public class NetEventGetXmasInfo : NetBase
	{
		/// <summary>
		/// Holds the two flags for one character as raw numbers from the reply, without turning
		/// them into bool.
		/// </summary>
		public class datXmasChara
		{
			public int FlagGetSocks; // クリスマスソックス.
			public int FlagGetPresent; // プレゼントが出現しているか.
		}

		// リクエスト情報.
		int m_req_event_id;

		// レスポンス情報.
		/// ボス情報/現在出現しているかどうか.
		public int retFlagExistRareBoss { get; protected set; }
		/// ボス情報/ボスモードでの開催１回目かどうか.
		public int retFlagRareBossFirst { get; protected set; }
		/// ボス情報/ボスに挑んだ場合消費するAP.
		public int retAP { get; protected set; }
		/// ボス情報/ボスの出現しているエリア.
		public string retBossArea { get; protected set; }
		/// ボス情報/ボス討伐後交換できるイベントP.
		public int retEP { get; protected set; }
		/// ツリーレベル.
		public int retTreeProgress { get; protected set; }
		/// 各キャラの情報（ソックス回収済みか、プレゼント発生中か）.
		public Dictionary<int, datXmasChara> retXmasCharaInfoList { get; protected set; }
		/// 残りのイベントＰ交換できるようになるイベントＰ.
		public int retRemOpenActiveEventEP { get; protected set; }
		/// 現在の巡回回数.
		public int retPatrolNowCnt { get; protected set; }
		/// 巡回上限回数.
		public int retPatrolMaxCnt { get; protected set; }

		/// コンストラクタ
		public NetEventGetXmasInfo ( int _event_id )
		: base( "event/getXmasInfo" )
		{
			m_req_event_id = _event_id;
		}

		/// リクエスト.
		override protected void DoRequest()
		{
			AddParam( m_req_event_id );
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


			retFlagExistRareBoss      = ( int )NextResultValue( (long)0 );
			retFlagRareBossFirst      = ( int )NextResultValue( (long)0 );
			retAP                     = ( int )NextResultValue( (long)0 );
			retBossArea               = ( string )NextResultValue( string.Empty );
			retEP                     = ( int )NextResultValue( (long)0 );
			retTreeProgress           = ( int )NextResultValue( (long)0 );
			// A new dictionary is made on each analysis, so no entries from an earlier reply
			// remain.
			retXmasCharaInfoList      = new Dictionary<int, datXmasChara>();

			Dictionary<object, object> Result = NextResultArray();
			for ( int idx = 0; idx < Result.Count; ++idx )
			{
				Dictionary<object, object> element = GetArrayElement( Result, idx );
				datXmasChara chara = new datXmasChara();
				// Each element holds character ID, sock flag and present flag at indexes 0 to 2.
				int charaID              = ( int )GetElementValue( element, 0, (long)0 );
				chara.FlagGetSocks       = ( int )GetElementValue( element, 1, (long)0 );
				chara.FlagGetPresent     = ( int )GetElementValue( element, 2, (long)0 );
				// Character IDs must be distinct within the reply, since Dictionary.Add throws on
				// a repeated key.
				retXmasCharaInfoList.Add( charaID, chara );
			}

			// Read after the character array, so the array must be consumed in full first.
			retRemOpenActiveEventEP = ( int )NextResultValue( (long)0 );
			retPatrolNowCnt           = ( int )NextResultValue( (long)0 );
			retPatrolMaxCnt           = ( int )NextResultValue( (long)0 );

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
