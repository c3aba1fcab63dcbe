/*
 * Fetches one page of the player's event history by sending reqPage, which is 1 by default, and
 * reading back a list of records followed by paging values. Each record row maps by position to
 * eventID, point, rank and highScore. The page count is derived from the total and per-page
 * values.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Net
{
	//==========================================================
	// イベント履歴の取得
	//==========================================================
	public class NetEventGetEventRecord : NetBase
	{
		//==========================================
		// コンストラクタ
		//==========================================
		public NetEventGetEventRecord() : this(1)
		{}

		public NetEventGetEventRecord(int _page) : base("event/getEventRecord")
		{
			reqPage = _page;
		}

		//==========================================
		// 引数格納
		//==========================================
		public int reqPage { get; set; }
		
		//==========================================
		// 解析格納
		//==========================================
		public int retMaxPage { get; private set; }
		public List<NetEventRecordData> retHistoryList { get; private set; }
		public int retPage { get; private set; }
		public int retHistoryNumPerPage { get; private set; }
		public int retHistoryTotalNum { get; private set; }
		
		//==========================================
		protected override void DoRequest()
		{
			// The page number is the only request parameter, and it must be added before the base
			// request runs.
			AddParam(reqPage);
			base.DoRequest();
		}

		//==========================================
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse == true) return true;

			Dictionary<object, object> histories = NextResultArray();
			retHistoryList = new List<NetEventRecordData>(histories.Count);

			for (int i = 0; i < histories.Count; ++i)
			{
				Dictionary<object, object> record = GetArrayElement(histories, i);
				NetEventRecordData data = new NetEventRecordData();

				data.eventID   = (int)GetElementValue<long>(record, 0);
				data.point     = (int)GetElementValue<long>(record, 1);
				data.rank      = (int)GetElementValue<long>(record, 2);
				data.highScore = (int)GetElementValue<long>(record, 3);

				retHistoryList.Add(data);
			}

			// These scalars come after the history array in the response, so they must be read in
			// this order.
			retPage               = (int)NextResultValue<long>(1);
			retHistoryNumPerPage  = (int)NextResultValue<long>(0);
			retHistoryTotalNum    = (int)NextResultValue<long>(0);
			// This is ceiling division: 25 records at 10 per page gives (25 + 9) / 10 = 3 pages,
			// while exactly 20 records gives 2.
			retMaxPage            = (retHistoryTotalNum + retHistoryNumPerPage - 1) / retHistoryNumPerPage;

			return true;
		}
	}
}
