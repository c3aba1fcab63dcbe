namespace LandeLor.Net {
	public enum ExchangeShopType
    {
        /// <summary>
        /// Event is zero and Pvp is one, by listed order.
        /// </summary>
        Event,//イベント交換所
        Pvp,//PVP交換所
	}
}
