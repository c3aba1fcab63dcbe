namespace LandeLor.Game.Dy.EventCommon
{
	/// <summary>
	/// イベント共通処理の定義。
	/// </summary>
	public static class EventUtility
	{
		/// <summary>
		/// イベント共通の部品 (EventCommon) を土台にしているイベント。
		/// </summary>
		public enum EventBaseAppName
		{
			EventBig1061,
			EventBig1081,
			EventBig1091,
			EventBig1101,
			EventBig1121,
			EventBig1131,
			EventBig1141,
			EventBig1161,
		}
	}
}
