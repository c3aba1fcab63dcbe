/*
 * Shared quest menu constants: -1 marks an unspecified stage or area, and AreaShowMode lists the
 * area display modes.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// クエスト関連のMenu共通で使用する定数やenum
	/// </summary>
	public class QuestMenuConst
	{
		// ステージを指定していないことを示す値
		public const int InvalidStageIndex = -1;
		// エリアを指定していないことを示す値
		public const int InvalidAreaIndex = -1;

		public enum AreaShowMode
		{
			BasicData,
			ScoreData,
			AcquireItem,
		}
	}
}
