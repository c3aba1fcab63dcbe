/*
 * Sends the chosen JankenType as one integer parameter and reads back a single JankenResultType
 * after the common header.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Net;


namespace LandeLor.Net{
	public class NetLoginBonusJanken : NetBase
	{
		/** コンストラクタ */
		public NetLoginBonusJanken() : this(JankenType.Rock){
		}

		/** コンストラクタ */
		public NetLoginBonusJanken(JankenType _jankenType) : base("bonus/janken") {
			reqJankenType = _jankenType;
		}
		public JankenType reqJankenType{ get; set; }

		public JankenResultType retResultType { get; set; }

		/** HTTPリクエストパラメータセット */
		protected override void DoRequest()
		{
			// The hand must be added before base.DoRequest sends the request.
			AddParam((int)reqJankenType);
			base.DoRequest();
		}

		/** 戻り値解析 */
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if(onlyCommonResponse){return true;}

			// じゃんけん結果
			retResultType = (JankenResultType)NextResultValue(3L);

			return true;
		}
	}
}
