/*
 * Reports a PvP battle result for an event and parses the reply. The reply holds the rate change
 * and new rate, the class result and change type, a no-damage flag, reward items, win and loss
 * totals, promotion counters from before and after a class change, the result type and the class
 * ID. After parsing, ApplyDatabase copies the new rate, the class and one of the two counter sets
 * into the shared PvP status and user data, so a full parse also updates game state. The fields
 * are read in sequence, so their order here must match the reply.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP 戦闘結果.
	/// </summary>
	public class NetPvpResult : NetBase
	{
		/// <summary>
		/// 勝敗区分.
		/// </summary>
		public enum ClassChangeType
		{
			/// <summary>
			/// These values come from a direct cast of the reply's number, so any number other than
			/// 0, 1 or 2 becomes an unnamed enum value.
			/// </summary>
			None = 0,
			Up = 1,
			Down = 2
		}

		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：勝敗変化時レート.
		/// </summary>
		public int retChangeRate { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：勝敗後レート.
		/// </summary>
		public int retResultRate { get; private set; }

		/// <summary>
		/// 勝敗前レート.
		/// </summary>
		public int prevRate { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：勝敗結果ランク.
		/// </summary>
		public int retResultClass { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：勝敗区分.
		/// </summary>
		public ClassChangeType retClassChangeType { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：無ダメージ勝利かどうか.
		/// </summary>
		public bool retIsNoDamageWin {get; private set;}

		/// <summary>
		/// レスポンスパラメータ：報酬item.
		/// </summary>
		public List<NetGetItemData> retRewardList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：累積勝利数.
		/// </summary>
		public int retTotalWinCount { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：累積敗北数.
		/// </summary>
		public int retTotalDefeatCount { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：変化前候補ランク.
		/// </summary>
		public int retCandidateClass { get; private set; }
		
		/// <summary>
		/// レスポンスパラメータ：残戦闘回数.
		/// </summary>
		public int retRestBattleCount { get; private set; }
		
		/// <summary>
		/// レスポンスパラメータ：残勝利回数.
		/// </summary>
		public int retRestWinCount { get; private set; }
		
		/// <summary>
		/// レスポンスパラメータ：必要戦闘回数.
		/// </summary>
		public int retNeedBattleCount { get; private set; }
		
		/// <summary>
		/// レスポンスパラメータ：必要勝利回数.
		/// </summary>
		public int retNeedWinCount { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：変化後候補ランク.
        /// </summary>
        public int retChangedCandidateClass { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：変化後残戦闘回数.
        /// </summary>
        public int retChangedRestBattleCount { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：変化後残勝利回数.
        /// </summary>
        public int retChangedRestWinCount { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：変化後必要戦闘回数.
        /// </summary>
        public int retChangedNeedBattleCount { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：変化後必要勝利回数.
        /// </summary>
        public int retChangedNeedWinCount { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：ランク変動タイプ.
        /// </summary>
        public PvpResultType retResultType { get; private set; }

        /// <summary>
        /// レスポンスパラメータ：クラスID.
        /// </summary>
        public int retClassID { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpResult() : this(0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpResult(int _eventID) : base("pvp/pvpResult")
		{
			reqEventID = _eventID;
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			// The event ID is the only request parameter.
			AddParam(reqEventID);
			base.DoRequest();
		}

		/// <summary>
		/// レスポンスを解析する.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// On a common-only reply ApplyDatabase is not called, so the shared status is left
			// unchanged.
			if (onlyCommonResponse)
			{
				return true;
			}

            retChangeRate = (int)NextResultValue<long>(0);
            retResultRate = (int)NextResultValue<long>(0);
            // The rate before the battle is derived rather than sent. A change of +20 with a
            // result of 1520 gives 1500, and a change of -15 with a result of 1485 also gives
            // 1500.
            prevRate = retResultRate - retChangeRate;
			retResultClass = (int)NextResultValue<long>(0);
			retClassChangeType = (ClassChangeType)NextResultValue<long>(0);
			// Only the value 1 means a no-damage win.
			retIsNoDamageWin = NextResultValue<long>(0) == 1;

			Dictionary<object, object> rewardArray = NextResultArray();
			// Each reward row is [item ID, quantity, first-get flag], and the flag is true only
			// for 1.
			retRewardList = new List<NetGetItemData>(rewardArray.Count);
			for (int i = 0; i < rewardArray.Count; ++i)
			{
				Dictionary<object, object> rewardData = GetArrayElement(rewardArray, i);
				NetGetItemData data = new NetGetItemData();

				data.itemID = (int)GetElementValue<long>(rewardData, 0);
				data.quantity = (int)GetElementValue<long>(rewardData, 1);
				data.isGetFirst = GetElementValue<long>(rewardData, 2) == 1;
				retRewardList.Add(data);
			}

			retTotalWinCount = (int)NextResultValue<long>(0);
			retTotalDefeatCount = (int)NextResultValue<long>(0);
			// The candidate class and the four counters read after it describe the state before a
			// class change; the matching retChanged values below describe it after.
			retCandidateClass = (int)NextResultValue<long>(0);
			retRestBattleCount = (int)NextResultValue<long>(0);
			retRestWinCount = (int)NextResultValue<long>(0);
			retNeedBattleCount = (int)NextResultValue<long>(0);
			retNeedWinCount = (int)NextResultValue<long>(0);

			retChangedCandidateClass = (int)NextResultValue<long>(0);
			retChangedRestBattleCount = (int)NextResultValue<long>(0);
			retChangedRestWinCount = (int)NextResultValue<long>(0);
			retChangedNeedBattleCount = (int)NextResultValue<long>(0);
			retChangedNeedWinCount = (int)NextResultValue<long>(0);

            // The result type and the class ID come last, and this class ID is what ApplyDatabase
            // writes as the user's class.
            retResultType = (PvpResultType)NextResultValue<long>(0);
            retClassID = (int)NextResultValue<long>(0);

            // The database is updated only after every field has been read.
            ApplyDatabase();

			return true;
		}

        /// <summary>
        /// データベースへ適用.
        /// </summary>
        private void ApplyDatabase()
        {
            // Writes the parsed class into both the PvP status and UserData.Instance, so the two
            // agree after a battle.
            PvpDatabase db = Database.Instance.pvp;
            PvpOwnDetailedStatus userStatus = db.userStatus;
            userStatus.rate = retResultRate;
            userStatus.pvpClass = retClassID;
            UserData.Instance.classID = retClassID;

            // With no class change, the before-change counters are current. After Up, Down or any
            // other value, the changed counters are used instead.
            if (retClassChangeType == ClassChangeType.None)
            {
                userStatus.restBattleCount = retRestBattleCount;
                userStatus.restWinCount = retRestWinCount;
                userStatus.needBattleCount = retNeedBattleCount;
                userStatus.needWinCount = retNeedWinCount;
            }
            else
            {
                userStatus.restBattleCount = retChangedRestBattleCount;
                userStatus.restWinCount = retChangedRestWinCount;
                userStatus.needBattleCount = retChangedNeedBattleCount;
                userStatus.needWinCount = retChangedNeedWinCount;
            }
        }

        protected override bool IsExceptionFail()
        {
            NetConst.ReturnCode code = (NetConst.ReturnCode)NetState.returnCode;
            switch (code)
            {
                // Missing battle data and out-of-period replies are expected failures; other codes
                // go to the base check.
                case NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
                // 戦闘データがない
                case NetConst.ReturnCode.EVENT_OUT_PERIOD:
                    // イベント期間外
                    return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }
}
