/*
 * Sends a request with no parameters of its own. With no AnalyzeResult override, it relies on
 * NetBase's common parsing and callbacks.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net{
	public class NetMissionUpdateMission : NetBase
	{
		/** コンストラクタ */
		public NetMissionUpdateMission() : base("mission/updateMission") {
		}

		/**＜Ｈ＞ｔｔｐリクエストパラメータセット */
		protected override void DoRequest()
		{
			base.DoRequest();
		}
	}
}
