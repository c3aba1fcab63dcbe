namespace LandeLor.Net
{
	/// <summary>アリーナメッセージ情報</summary>
	public class NetPvpMessageInfo
	{
		/** メッセージ */
		public string message = string.Empty;
	}
}
