/*
 * Requests an event's boss, points, patrol, chance and win-card state for one event ID, optionally
 * with a boss update flag. DoRequest sends the event ID and then the flag as 1 or 0. AnalyzeResult
 * reads thirteen scalars and then one array, in a fixed order that differs from the property
 * declaration order; for example, the quest end date is read before the active-event character ID.
 */
namespace LandeLor.Net
{
	public class NetEventGetAliceInfo : NetBase
	{
		public enum BossFirstType
		{
			None = 0,
			Normal = 1,
			Rare = 2
		}

		/// <summary>
		/// The one-argument form sends the update flag as 0.
		/// </summary>
		public NetEventGetAliceInfo(int _event_id) : this(_event_id, false) {}

		public NetEventGetAliceInfo(int _event_id, bool _updateBoss) : base("event/getAliceInfo")
		{
			m_req_event_id = _event_id;
			reqUpdateBossFlag = _updateBoss;
		}

		private int m_req_event_id;

		private bool reqUpdateBossFlag { get; set; }

		public int retFlagExistBoss { get; protected set; }

		public BossFirstType retFlagBossFirst { get; protected set; }

		public int retAP { get; protected set; }

		public string retBossArea { get; protected set; }

		public int retTotalEP { get; protected set; }

		public int retHaveEP { get; protected set; }

		public int retPatrolNowCnt { get; protected set; }

		public int retPatrolMaxCnt { get; protected set; }

		public int retActiveEventCharaID { get; protected set; }

		public int[] retWinCardsCharaIDList { get; protected set; }

		public long retLimitedQuestEndDate { get; protected set; }

		public int retWonderChanceMine { get; protected set; }

		public int retWonderChanceFriend { get; protected set; }

		public int retWonderChanceFriendMax { get; protected set; }

		protected override void DoRequest()
		{
			AddParam(m_req_event_id);
			AddParam(reqUpdateBossFlag ? 1 : 0);
			base.DoRequest();
		}

		//解析
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			retFlagExistBoss = (int)NextResultValue<long>();
			// The value is cast without a range check, so a number outside 0 to 2 yields an
			// unnamed BossFirstType value.
			retFlagBossFirst = (BossFirstType)(int)NextResultValue<long>();
			retAP = (int)NextResultValue<long>();
			retBossArea = NextResultValue<string>(string.Empty);
			retTotalEP = (int)NextResultValue<long>();
			retHaveEP = (int)NextResultValue<long>();
			retPatrolNowCnt = (int)NextResultValue<long>();
			retPatrolMaxCnt = (int)NextResultValue<long>();
			retLimitedQuestEndDate = NextResultValue<long>();
			retActiveEventCharaID = (int)NextResultValue<long>();
			retWonderChanceMine = (int)NextResultValue<long>();
			retWonderChanceFriend = (int)NextResultValue<long>();
			retWonderChanceFriendMax = (int)NextResultValue<long>();

			var _res = NextResultArray();

			// The array holds bare integers, one character ID per element, rather than nested
			// arrays. An empty array gives a zero-length result, not null.
			retWinCardsCharaIDList = new int[_res.Count];
			for (int i = 0; i < _res.Count; ++i )
			{
				var _listID = (int)GetElementValue<long>(_res, i);
				retWinCardsCharaIDList[i] = _listID;
			}

			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				case LandeLor.Net.NetConst.ReturnCode.EVENT_OUT_PERIOD: // event期間外	
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
