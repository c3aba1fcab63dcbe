namespace LandeLor.Net
{
	/// <summary>
	/// カットシーン再生フラグ取得.
	/// </summary>
	public class NetPvpResultPlayback : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// リクエストパラメータ：カットシーンID.
		/// </summary>
		public int reqCutSceneID { get; set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpResultPlayback() : this(0,0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpResultPlayback(int _eventID,int _cutSceneID) : base("pvp/pvpResultPlayback")
		{
			reqEventID = _eventID;
			reqCutSceneID = _cutSceneID;
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			// The event ID goes first, then the cut-scene ID. With no AnalyzeResult override, the
			// response gets only the base handling.
			AddParam(reqEventID);
			AddParam(reqCutSceneID);
			base.DoRequest();
		}
	}
}
