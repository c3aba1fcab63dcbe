namespace LandeLor.Net
{
	/// <summary>The item ids of the recovery items (DataConst names the same ids).</summary>
	public static class Item
	{
		/// <summary>回復アイテムID</summary>
		public enum Type
		{
			QUARTZ = 1000001,	/*!< コンティニュー：コア通貨（ＭＣ） */
			PILCH = 5000003,	/*!< コンディションの素 */
			LIME = 5000004,		/*!< パーティーコンディションの素 */
			DRIVE = 5000011,	/*!< PvP会場用AP回復剤 */
		}
	}
}
