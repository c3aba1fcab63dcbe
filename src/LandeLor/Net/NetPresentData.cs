namespace LandeLor.Net
{
	/// <summary>プレゼントボックスの１件</summary>
	public class NetPresentData
	{
		/** プレゼントID */
		public int presentID;

		/** アイテムID */
		public int itemID;

		/** 個数 */
		public int itemNum;

		/** 受け取った日時（UNIX時間） */
		public long presentDate;

		/** 受取期限（UNIX時間） */
		public long limitDate;

		/** 内容 */
		public string presentContent = string.Empty;
	}
}
