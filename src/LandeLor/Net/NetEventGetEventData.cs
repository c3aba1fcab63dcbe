/*
 * Fetches the total and currently held event points for one event ID. It sends only that ID and
 * reads the two values as integers, total first.
 */
namespace LandeLor.Net
{
	public class NetEventGetEventData : NetBase
	{
		/// <summary>
		/// The parameterless form sends event ID 0 unless reqEventID is set.
		/// </summary>
		public NetEventGetEventData() : this(0) {}
		public NetEventGetEventData( int _eventID ) : base( "event/getEventData" )
		{
			reqEventID = _eventID;
		}

		public int reqEventID { get; set; }
		public int retEventPointTotal { get; private set; }
		public int retEventPointHave { get; private set; }

		protected override void DoRequest()
		{
			AddParam(reqEventID);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if( onlyCommonResponse ) return true;
			retEventPointTotal = (int)NextResultValue<long>();
			retEventPointHave  = (int)NextResultValue<long>();
			return true;
		}
	}
}
