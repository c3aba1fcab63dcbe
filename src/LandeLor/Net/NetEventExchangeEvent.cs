/*
 * Binds the shared exchange request and parsing to the event exchange action, passing its four
 * parameters straight through.
 */
namespace LandeLor.Net
{
	public class NetEventExchange : NetExchange
	{
		public NetEventExchange() : this( 0, 0, 0, 0 ) {}
		public NetEventExchange( int _eventID, int _subType, int _exchangeID, int _exchangeQuantity )
			: base( "event/exchange", _eventID, _subType, _exchangeID, _exchangeQuantity ) {}
	}
}
