namespace LandeLor.Net
{
	/// <summary>PvP で到達したクラスの１件（イベントごと）</summary>
	public class NetPvpClassData
	{
		/** イベント名 */
		public string eventName = string.Empty;

		/** クラスID */
		public int classID;

		/** クラス名 */
		public string className = string.Empty;
	}
}
