namespace LandeLor.Net
{
	/// <summary>PvP ポイント（メダル）の所持数</summary>
	public class NetPvpPointData
	{
		/** ポイントID */
		public int pointID;

		/** ポイント数 */
		public int quantity;
	}
}
