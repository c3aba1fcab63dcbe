/*
 * Declares the campus location event types; WALK_SP (2) is the only one.
 */
namespace LandeLor.Net
{
	/// <summary>巡回（campus）の場所イベントの定義</summary>
	public static class NetCampusFormula
	{
		/// <summary>場所イベント種別</summary>
		public enum LocationEventType
		{
			WALK_SP = 2,	// 巡回（歩数）の専用イベント（散歩）
		}
	}
}
