namespace LandeLor.Net
{
	/// <summary>
	/// -1 for eventID, highScore and point marks values not yet received; rank defaults to 0.
	/// </summary>
	public class NetEventRecordData
	{
		/// <summary>
		/// イベントID
		/// </summary>
		public int eventID = -1;
		/// <summary>
		/// ランキング
		/// </summary>
		public int rank = 0;
		/// <summary>
		/// 過去高い数値
		/// </summary>
		public int highScore = -1;
		/// <summary>
		/// ポイント
		/// </summary>
		public int point = -1;
	}
}
