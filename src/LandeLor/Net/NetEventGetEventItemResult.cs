/*
 * Sends a big event ID and an item count, and reads back a granted item ID followed by its count.
 */
namespace LandeLor.Net
{
	public class NetEventGetEventItemResult : NetBase
	{
		public NetEventGetEventItemResult() : base("event/getEventItemResult") { }
		/// <summary>
		/// The parameterless constructor leaves both request values at 0.
		/// </summary>
		public NetEventGetEventItemResult( int bigEventID, int itemCount ) : this()
		{
			reqBigEventID = bigEventID;
			reqItemCount = itemCount;
		}
		public int reqBigEventID { private get; set; }
		public int reqItemCount { private get; set; }
		public int retGetItemID { private get; set; }
		public int retGetItemCount { private get; set; }
		
		protected override void DoRequest()
		{
			AddParam( reqBigEventID );
			AddParam( reqItemCount );
			base.DoRequest();
		}
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ) return true;

			// Both values arrive as longs and are narrowed to int.
			retGetItemID	= (int)NextResultValue<long>();
			retGetItemCount	= (int)NextResultValue<long>();
			
			return true;
		}
	}
}
