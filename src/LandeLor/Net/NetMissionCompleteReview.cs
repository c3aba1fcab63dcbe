/*
 * Sends a request with no parameters of its own and parses nothing past the common header. Callers
 * act only through NetBase's callbacks and NetState.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net{
	public class NetMissionCompleteReview : NetBase
	{
		/** コンストラクタ */
		public NetMissionCompleteReview() : base("mission/completeReview") {
		}

		/**＜Ｈ＞ｔｔｐリクエストパラメータセット */
		protected override void DoRequest()
		{
			base.DoRequest();
		}

		/** 戻り値解析 */
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if(onlyCommonResponse){return true;}

			return true;
		}
	}
}
