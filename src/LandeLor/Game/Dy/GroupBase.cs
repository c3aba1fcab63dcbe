namespace LandeLor.Game.Dy
{
	/// <summary>
	/// グループ (DyGroupSetting.GroupState) の共通定義。
	/// </summary>
	public static class GroupBase
	{
		/// <summary>
		/// メンバーリスト (GroupState.Member) の並び。先頭がリーダー。
		/// </summary>
		public enum Index
		{
			LEADER = 0,
		}
	}
}
