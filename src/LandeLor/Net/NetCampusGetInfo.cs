/*
 * Requests campus info for one event ID and reads back two values in order, the card holding count
 * and a bonus time end date. When only the common response arrives, both values keep their default
 * of 0.
 */
namespace LandeLor.Net
{
	public class NetCampusGetInfo : NetBase
	{
		public int reqEventID { get; set; }

		public int retHaveCard { get; private set; }
		public long retBonusTimeEndDate { get; private set; }

		public NetCampusGetInfo() : this(-1) { }

		public NetCampusGetInfo(int _eventID) : base("campus/getInfo")
		{
			reqEventID = _eventID;
		}

		protected override void DoRequest()
		{
			// パラメータをつくる
			AddParam(reqEventID);

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			// カードのみの保持
			retHaveCard = (int)NextResultValue<long>(0);
			retBonusTimeEndDate = NextResultValue<long>(0);
			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:

					return true;
			}

			return base.IsExceptionFail();
		}
	}
}
