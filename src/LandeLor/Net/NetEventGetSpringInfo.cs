/*
 * Requests spring event status for one event, sending the event ID and a boss-update flag encoded
 * as 1 or 0. The reply is a fixed positional sequence of scalars followed by an array of
 * winning-card character IDs, all read into the ret properties. Its layout matches the RPG variant
 * up to the wonder-chance values, but it ends at the character array and has no bonus-area fields.
 */
namespace LandeLor.Net
{
	//==================================================
	// イベントスコア情報取得
	//==================================================
	public class NetEventGetSpringInfo : NetBase
	{
		//==========================================
		// コンストラクタ
		//==========================================
		public NetEventGetSpringInfo(int _event_id) : this(_event_id, false)
		{
		}
		public NetEventGetSpringInfo(int _event_id, bool _updateBoss) : base("event/getSpringInfo")
		{
			m_req_event_id = _event_id;
			reqUpdateBossFlag = _updateBoss;
		}

		private int m_req_event_id { get; set; }

		//==========================================
		// 引数格納
		//==========================================
		private bool reqUpdateBossFlag { get; set; }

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
		public int[] retWinCardsCharaIDList { get; protected set; }
		public int retWonderChanceMine { get; protected set; }
		public int retWonderChanceFriend { get; protected set; }
		public int retWonderChanceFriendMax { get; protected set; }

		//==========================================
		protected override void DoRequest()
		{
			AddParam(m_req_event_id);
			// Parameters are positional: the event ID goes first, then the flag as 1 for true and
			// 0 for false.
			AddParam(reqUpdateBossFlag ? 1 : 0);
			base.DoRequest();
		}

		//==========================================
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if(onlyCommonResponse == true) return true;

			retFlagExistBoss = (int)NextResultValue<long>(0);
			// The integer is cast straight to BossFirstType: 0 is None, 1 is Normal and 2 is Rare,
			// and any other integer becomes an unnamed enum value.
			retFlagBossFirst = (BossFirstType)(int)NextResultValue<long>(0);
			retAP = (int)NextResultValue<long>(0);
			retBossArea = NextResultValue<string>(string.Empty);
			retRankingEP = (int)NextResultValue<long>(0);
			retExchangeEP = (int)NextResultValue<long>(0);
			retPatrolNowCnt = (int)NextResultValue<long>(0);
			retPatrolMaxCnt = (int)NextResultValue<long>(0);
			retLimitedQuestEndDate = NextResultValue<long>(0);
			retActiveEventCharaID = (int)NextResultValue<long>(0);

			// The three wonder-chance values sit between the character ID and the card array, so
			// they must be read here.
			retWonderChanceMine = (int)NextResultValue<long>(0);
			retWonderChanceFriend = (int)NextResultValue<long>(0);
			retWonderChanceFriendMax = (int)NextResultValue<long>(0);

			var winCardsCharaIDList = NextResultArray();
			// The array is sized from the response count, so an empty array gives a zero-length
			// array.
			retWinCardsCharaIDList = new int[winCardsCharaIDList.Count];
			for (int i = 0; i < winCardsCharaIDList.Count; ++i) {
				var charaID = (int)GetElementValue<long>(winCardsCharaIDList, i);
				retWinCardsCharaIDList[i] = charaID;
			}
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
