using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>
	/// pvp/pvpGetClassList: the classes the player reached in the PvP events, by page. Params the page; reply page,
	/// maxPage, then the classes [[eventName, classID, className]].
	/// </summary>
	public class NetPvpGetClassList : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：ページ.
		/// </summary>
		public int reqPage { get; set; }

		/// <summary>
		/// レスポンスパラメータ：ページ.
		/// </summary>
		public int retPage { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：最大ページ.
		/// </summary>
		public int retMaxPage { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：クラスリスト.
		/// </summary>
		public List<NetPvpClassData> retClassList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetClassList(int _page) : base("pvp/pvpGetClassList")
		{
			reqPage = _page;
			retClassList = new List<NetPvpClassData>();
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqPage);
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

			retPage = (int)NextResultValue<long>(0L);
			retMaxPage = (int)NextResultValue<long>(0L);

			retClassList.Clear();
			Dictionary<object, object> classArray = NextResultArray();
			for (int i = 0; i < classArray.Count; ++i)
			{
				Dictionary<object, object> classElem = GetArrayElement(classArray, i);
				NetPvpClassData data = new NetPvpClassData();
				data.eventName = GetElementValue<string>(classElem, 0);
				data.classID = (int)GetElementValue<long>(classElem, 1);
				data.className = GetElementValue<string>(classElem, 2);
				retClassList.Add(data);
			}
			return true;
		}
	}
}
