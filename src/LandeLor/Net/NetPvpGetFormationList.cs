/*
 * Requests the PvP formations for one event and turns the reply into a list of PvpFormationData
 * plus a map of condition types keyed by position. The first result array lists formations, each
 * one a list of [character ID, position] pairs that are fed to AddMember. The second array, read
 * only after the first, holds [position, condition] pairs.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using static LandeLor.Game.Dy.DyConst;
using LanbeTix.Gfx;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP 陣形情報を出す.
	/// </summary>
	public class NetPvpGetFormationList : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：陣形リスト.
		/// </summary>
		public List<PvpFormationData> retFormationList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：条件リスト.
		/// </summary>
		public Dictionary<int, Condition> retConditionList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetFormationList() : this(0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetFormationList(int _eventID) : base("pvp/pvpGetFormationList")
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
			// On a common-only reply, both result properties keep their previous values.
			if (onlyCommonResponse)
			{
				return true;
			}

			// 通常
			Dictionary<object, object> arrayFormation = NextResultArray();

			retFormationList = new List<PvpFormationData>(arrayFormation.Count);
			for (int formationIndex = 0; formationIndex < arrayFormation.Count; ++formationIndex)
			{
				Dictionary<object, object> arrayMember = GetArrayElement(arrayFormation, formationIndex);
				PvpFormationData formationData = new PvpFormationData();

				// Each member pair is [character ID, position], which is the reverse of the
				// (position, character ID) order that AddMember takes.
				for (int memberIndex = 0; memberIndex < arrayMember.Count; ++memberIndex)
				{
					Dictionary<object, object> memberData = GetArrayElement(arrayMember, memberIndex);
					int charaId = (int)GetElementValue<long>(memberData, 0);
					int position = (int)GetElementValue<long>(memberData, 1);
					formationData.AddMember(position, charaId);
				}

				retFormationList.Add(formationData);
			}

			// 条件リスト取得
			Dictionary<object, object> arrayCondition = NextResultArray();
			// The condition map is always created anew, so it is empty rather than null when the
			// reply has no condition array.
			retConditionList = new Dictionary<int, Condition>();
			if (arrayCondition != null)
			{
				for (int conditionIndex = 0; conditionIndex < arrayCondition.Count; ++conditionIndex)
				{
					Dictionary<object, object> conditionData = GetArrayElement(arrayCondition, conditionIndex);
					int position = (int)GetElementValue<long>(conditionData, 0);
					Condition type = (Condition)GetElementValue<long>(conditionData, 1);
					// Dictionary.Add throws an ArgumentException if the same position appears
					// twice in the condition array.
					retConditionList.Add(position, type);
				}
			}
			return true;
		}

        /// <summary>
        /// 正常な例外エラーかをチェック.
        /// </summary>
        protected override bool IsExceptionFail()
        {
            NetConst.ReturnCode code = (NetConst.ReturnCode)NetState.returnCode;
            switch (code)
            {
                // An out-of-period reply is treated as an expected failure; other codes fall back
                // to the base check.
                case NetConst.ReturnCode.EVENT_OUT_PERIOD:
                    // イベント期間外
                    return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }
}
