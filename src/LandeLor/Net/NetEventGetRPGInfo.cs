/*
 * Requests the RPG-style event status for one event, sending the event ID and two flags as 1 or 0.
 * The response is a fixed positional sequence of scalars, then a completed-character ID array,
 * then bonus-area values, all read in order into the ret properties.
 * GetBonusAreaEndDateCompareCurrent reads retBonusAreaEndDate, so its result only reflects a
 * response after AnalyzeResult has run.
 */
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	//==================================================
	// イベントスコアオリジナル型情報取得
	//==================================================
	public class NetEventGetRPGInfo : NetBase
	{
		//==========================================
		// コンストラクタ
		//==========================================
		public NetEventGetRPGInfo(int _event_id) : this(_event_id, false, false)
		{
		}
		public NetEventGetRPGInfo(int _event_id, bool _updateBoss, bool _updateBonusMessage = false) : base("event/getRpgInfo")
		{
			m_req_event_id = _event_id;
			reqUpdateBossFlag = _updateBoss;
			reqUpdateBonusMessage = _updateBonusMessage;
		}

		private int m_req_event_id { get; set; }
		//==========================================
		// 引数格納
		//==========================================
		private bool reqUpdateBossFlag { get; set; }
		private bool reqUpdateBonusMessage { get; set; }

		//==========================================
		// 解析格納
		//==========================================
		public int retFlagExistBoss { get; protected set; }
		public enum BossFirstType
		{
			None = 0,
			Normal,
			Rare,
		}
		public BossFirstType retFlagBossFirst { get; protected set; }
		public int retAP { get; protected set; }
		public string retBossArea { get; protected set; }
		public int retRankingEP { get; protected set; }
		public int retExchangeEP { get; protected set; }
		public int retPatrolNowCnt { get; protected set; }
		public int retPatrolMaxCnt { get; protected set; }
		public long retLimitedQuestEndDate { get; protected set; }
		public int retActiveEventCharaID { get; protected set; }
		public int[] retCompleteCharaIDList { get; protected set; }
		public int retWonderChanceMine { get; protected set; }
		public int retWonderChanceFriend { get; protected set; }
		public int retWonderChanceFriendMax { get; protected set; }
		public bool retBonusAreaStartMessage { get; protected set; }
		public long retBonusAreaEndDate { get; protected set; }
		public int retPatrolCount { get; protected set; }

		//==========================================
		protected override void DoRequest()
		{
			AddParam(m_req_event_id);
			// Booleans are sent as integers: true becomes 1 and false becomes 0.
			AddParam(reqUpdateBossFlag ? 1 : 0);
			AddParam(reqUpdateBonusMessage ? 1 : 0);
			base.DoRequest();
		}

		//==========================================
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if(onlyCommonResponse == true) return true;

			retFlagExistBoss = (int)NextResultValue<long>(0);
			// The raw integer is cast straight to BossFirstType, so 1 maps to Normal and 2 to
			// Rare; any value outside 0 to 2 becomes an unnamed enum value rather than an error.
			retFlagBossFirst = (BossFirstType)(int)NextResultValue<long>(0);
			retAP = (int)NextResultValue<long>(0);
			retBossArea = NextResultValue<string>(string.Empty);
			retRankingEP = (int)NextResultValue<long>(0);
			retExchangeEP = (int)NextResultValue<long>(0);
			retPatrolNowCnt = (int)NextResultValue<long>(0);
			retPatrolMaxCnt = (int)NextResultValue<long>(0);
			retLimitedQuestEndDate = NextResultValue<long>(0);
			retActiveEventCharaID = (int)NextResultValue<long>(0);

			retWonderChanceMine = (int)NextResultValue<long>(0);
			retWonderChanceFriend = (int)NextResultValue<long>(0);
			retWonderChanceFriendMax = (int)NextResultValue<long>(0);

			var completeIDList = NextResultArray();
			// The array is sized from the response count, so an empty list gives a zero-length
			// array rather than null.
			retCompleteCharaIDList = new int[completeIDList.Count];
			for (int i = 0; i < completeIDList.Count; ++i) {
				var charaID = (int)GetElementValue<long>(completeIDList, i);
				retCompleteCharaIDList[i] = charaID;
			}
			// Any positive integer counts as true, and 0 or a negative value is false.
			retBonusAreaStartMessage = ((int)NextResultValue<long>(0)) > 0;
			retBonusAreaEndDate = NextResultValue<long>(0);
			// Unlike the other scalars, the patrol count is read with 1 as its default argument
			// rather than 0.
			retPatrolCount = (int)NextResultValue<long>(1);
			return true;
		}
		/// <summary>
		/// Returns true for the out-of-period return code and otherwise defers to the base class's
		/// rule.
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

		/// <summary>
		/// ボーナスエリアの終了日が未来であればそのままを返す
		/// 過去であればダミーデータを返す
		/// </summary>
		public long GetBonusAreaEndDateCompareCurrent()
		{
			// For example, with an end date of 1000, a current time of 900 returns 1000, while a
			// time of 1000 or later returns 0, so an equal time counts as already ended.
			var currentTime = TimeUtility.GetCurrentTime();
			if (currentTime < this.retBonusAreaEndDate)
			{
				return this.retBonusAreaEndDate;
			}
			else
			{
				return 0;
			}
		}
	}
}
