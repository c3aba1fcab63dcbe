/*
 * Fetches the active-event character ID and a second remaining value for one event ID. The request
 * sends only the event ID, and the two integers are read back in that order.
 */
namespace LandeLor.Net
{
	public class NetEventGetActiveEventInfo : NetBase
	{
		public NetEventGetActiveEventInfo() : this( 0 ) { }

		public NetEventGetActiveEventInfo( int _eventID ) : base( "event/getActiveEventInfo" )
		{
			reqEventID = _eventID;
		}

		public int reqEventID { get; set; }
		public int retActiveEventCharacterID { get; private set; }
		public int retActiveEventRemVal { get; private set; }

		protected override void DoRequest()
		{
			AddParam( reqEventID );
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if( onlyCommonResponse ) return true;
			retActiveEventCharacterID = (int)NextResultValue<long>();
			retActiveEventRemVal = (int)NextResultValue<long>();
			return true;
		}

		/// <summary>
		/// Only the out-of-period return code is handled here; any other code goes to the base
		/// check.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
				case LandeLor.Net.NetConst.ReturnCode.EVENT_OUT_PERIOD:			// event期間外	
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
