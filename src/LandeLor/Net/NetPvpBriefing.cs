using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>
	/// pvp/pvpBriefing: the team last sent into the PvP event. Params the event id; reply the leader's character id,
	/// then the member character ids.
	/// </summary>
	public class NetPvpBriefing : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：リーダーキャラID.
		/// </summary>
		public int retLeaderCharaID { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：メンバーのキャラIDリスト.
		/// </summary>
		public List<int> retMemberList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpBriefing(int _eventID) : base("pvp/pvpBriefing")
		{
			reqEventID = _eventID;
			retLeaderCharaID = -1;
			retMemberList = new List<int>();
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

			retLeaderCharaID = (int)NextResultValue<long>(-1L);

			retMemberList.Clear();
			Dictionary<object, object> memberArray = NextResultArray();
			for (int i = 0; i < memberArray.Count; ++i)
			{
				retMemberList.Add((int)GetElementValue<long>(memberArray, i));
			}
			return true;
		}
	}
}
