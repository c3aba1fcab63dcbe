namespace LandeLor.Net
{
	/// <summary>プレゼント履歴の１件</summary>
	public class NetPresentHistoryData
	{
		/** 履歴の日時（UNIX時間） */
		public long historyDate;

		/** 受取状態 */
		public PresentHistoryType historyType;

		/** プレゼントの日時（UNIX時間） */
		public long presentDate;

		/** メッセージ */
		public string presentMessage = string.Empty;

		/** アイテムID */
		public int itemID;

		/** 個数 */
		public int itamQuantity;
	}
}
