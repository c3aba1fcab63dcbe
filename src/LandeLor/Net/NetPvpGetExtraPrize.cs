/*
 * Sends an event ID and a box ID to claim a PvP extra prize, then parses the reply into the
 * treasure list, at most one received item, and the updated MC balances. The received item and
 * both MC balances are written straight into the shared user data from Database.Instance, so
 * parsing also changes game state.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP エントリー報酬を受け取る.
	/// </summary>
	public class NetPvpGetExtraPrize : NetGetTreasure
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetExtraPrize() : this(0,0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetExtraPrize(int _eventID,int _boxID) : base("pvp/pvpGetExtraPrize",_eventID, _boxID)
		{
		}

		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// The event ID goes first, then the box ID; both values come from the constructor
			// through the NetGetTreasure base.
			AddParam(reqEventID);
			AddParam(reqBoxID);
			base.DoRequest();
		}

		/// <summary>
		/// レスポンスを解析する.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
            // TreasureItemList
            retTreasureItemList = new List<NetTreasureItemData>();
            // Both result lists are created before the common-response check, so they are empty
            // rather than null even when the reply carries only the common part.
            retGetItemList = new List<NetGetItemData>();
			if (onlyCommonResponse)
			{
				return true;
			}
			UserData user = Database.Instance.user;
			// 報酬アイテムリスト取得
			Dictionary<object, object> TreasureList = NextResultArray();
			for (int i = 0; i < TreasureList.Count; ++i)
			{
				Dictionary<object, object> TreasureData = GetArrayElement(TreasureList, i);
				NetTreasureItemData data = new NetTreasureItemData();
				data.itemID = (int)GetElementValue<long>(TreasureData, 0);				// アイテムID
				data.quantity = (int)GetElementValue<long>(TreasureData, 1);            // アイテム数
				// Any positive value marks the item as obtained; 0 or a negative value means it is
				// not obtained.
				data.isGet = (0 < GetElementValue<long>(TreasureData, 2));               // 取得かどうか.
				retTreasureItemList.Add(data);
			}

            Dictionary<object, object> RewardData = NextResultArray();
            // Only the first item pair of this array is read. An empty array means nothing was
            // received, and the user's holdings are left alone.
            if(0 < RewardData.Count)
            {
                NetGetItemData data = new NetGetItemData();
                data.itemID = (int)GetElementValue<long>(RewardData, 0);            // アイテムID
                data.quantity = (int)GetElementValue<long>(RewardData, 1);          // アイテム数
                retGetItemList.Add(data);
                // The received quantity is added to the user's own item count right away.
                user.AddOwnDataQuantity(data.itemID, data.quantity);
            }

            // コスト取得
            retCostMC = (int)NextResultValue<long>(0);
            // 有料MC
            retPayMC = (int)NextResultValue<long>(0);
            // 無料MC
            retFreeMC = (int)NextResultValue<long>(0);
            // 宝箱の消費タイプ
            retBoxType = ( eBoxType )NextResultValue<long>(0);
			// The MC balances from the reply overwrite the user's stored values. For example, a
			// reply of pay 100 and free 20 sets exactly those numbers, whatever was held before.
			user.payMC = this.retPayMC;
			user.freeMC = this.retFreeMC;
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
                // No prize, event out of period, and short of MC are all treated as expected
                // failures; other codes go to the base check.
                case NetConst.ReturnCode.PVP_REWARD_NOT_PRIZE:
				// PvPの報酬なし
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				// イベント期間外
				case NetConst.ReturnCode.USER_SHORT_MC:
					// MC 不足
					return true;
				default:
					return base.IsExceptionFail();
			}
		}
	}
}
