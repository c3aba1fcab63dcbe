namespace LandeLor.Net
{
	/// <summary>アリーナイベント情報</summary>
	public class NetPvpEventInfo
	{
		/** イベントID */
		public int eventID;
	}
}
