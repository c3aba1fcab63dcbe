/*
 * Sends a list of event IDs and parses the reply into resultList, one eventID and isClear pair per
 * element. GetEventIDList then returns the IDs of cleared events in response order.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetSchoolGetEventInfo : NetBase
	{
		public List<ResultData> resultList;

		public NetSchoolGetEventInfo(int[] eventIDList)
			: base("school/getEventInfo")
		{
			this.reqEventIDList = eventIDList;
		}

		public int[] reqEventIDList
		{
			private get;
			set;
		}

		protected override void DoRequest()
		{
			this.AddParam(this.reqEventIDList);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse) { return true; }

			var root_ = NextResultArray();
			this.resultList = new List<ResultData>(root_.Count);
			for (int i = 0; i < root_.Count; ++i)
			{
				var curr_ = this.GetArrayElement(root_, i);
				var result_ = new ResultData();
				result_.eventID = (int)this.GetElementValue<long>(curr_, 0);
				// Only the exact value 1 counts as cleared; 0, 2 or any other value gives false.
				result_.isClear = (this.GetElementValue<long>(curr_, 1) == 1);
				this.resultList.Add(result_);
			}

			return true;
		}

		public List<int> GetEventIDList()
		{
			// Needs AnalyzeResult to have filled resultList; before that it is null and this
			// throws.
			var list_ = new List<int>(this.resultList.Count);
			for (int i = 0; i < this.resultList.Count; i++)
			{
				var data = this.resultList[i];
				if (data.isClear)
				{
					list_.Add(data.eventID);
				}
			}
			return list_;
		}

		/// <summary>
		/// 結果データ
		/// </summary>
		public class ResultData
		{
			public int eventID;
			public bool isClear;
		}
	}
}
