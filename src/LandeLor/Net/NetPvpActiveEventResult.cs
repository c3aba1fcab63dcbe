using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>
	/// pvp/activeEventResult: the reward of an active event won in the PvP room. Params the event id; reply the items
	/// got [[itemID, quantity]] (as event/activeEventResult does).
	/// </summary>
	public class NetPvpActiveEventResult : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：獲得アイテム.
		/// </summary>
		public List<NetGetItemData> retItemList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpActiveEventResult(int _eventID) : base("pvp/activeEventResult")
		{
			reqEventID = _eventID;
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqEventID);
			base.DoRequest();
		}

		/// <summary>
		/// レスポンスを解析する.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse)
			{
				return true;
			}

			Dictionary<object, object> itemArray = NextResultArray();
			retItemList = new List<NetGetItemData>(itemArray.Count);
			for (int i = 0; i < itemArray.Count; ++i)
			{
				Dictionary<object, object> itemElem = GetArrayElement(itemArray, i);
				NetGetItemData item = new NetGetItemData();
				item.itemID = (int)GetElementValue<long>(itemElem, 0);
				item.quantity = (int)GetElementValue<long>(itemElem, 1);
				retItemList.Add(item);
			}
			return true;
		}
	}
}
