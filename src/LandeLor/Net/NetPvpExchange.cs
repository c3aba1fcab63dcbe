namespace LandeLor.Net
{
	/// <summary>pvp/exchange: the PvP exchange shop (PvP medals for items), as NetEventExchange does for the event shop.</summary>
	public class NetPvpExchange : NetExchange
	{
		public NetPvpExchange() : this( 0, 0, 0, 0 ) {}
		public NetPvpExchange( int _eventID, int _subType, int _exchangeID, int _exchangeQuantity )
			: base( "pvp/exchange", _eventID, _subType, _exchangeID, _exchangeQuantity ) {}
	}
}
