namespace LandeLor.Net
{
	/// <summary>The quest types the server gives in an area id (DyConst.QuestType holds the same values).</summary>
	public static class Quest
	{
		/// <summary>クエスト種別</summary>
		public enum Type
		{
			EVENT = 8,	/*!< ビッグイベント */
		}
	}
}
