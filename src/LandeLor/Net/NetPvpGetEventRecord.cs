using LandeLor.Game.Common;

namespace LandeLor.Net
{
    /// <summary>
    /// [1 ～ 最終ページ]までの対戦記録を取得する.
    /// </summary>
	public class NetPvpGetEventRecord : NetBase
    {
		/// <summary>
		/// コンストラクタ.
		/// </summary>
        public NetPvpGetEventRecord()
            : this(1)
        {
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetEventRecord(int _page) : base("pvp/pvpGetEventRecord")
        {
			// Page numbers start at 1, and the parameterless constructor requests page 1.
			reqPage = _page;
		}

        /// <summary>
        /// リクエストパラメータ：对战记录的页数
        /// </summary>
        public int reqPage { get; set; }

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
        {
            // The page number is the only request parameter and must be added before
            // base.DoRequest runs.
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

			return true;
		}
	}
}
