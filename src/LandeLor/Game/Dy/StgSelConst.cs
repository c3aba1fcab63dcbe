/*
 * Holds the enums shared by the stage select screens and maps each list kind to a numeric list ID.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>ステージ選択定数</summary>
	public class StgSelConst
	{
		/// <summary>リストのID</summary>
		public enum ListType
		{
			World = 1,
			Stage = 2,
			Area = 3,
		}

		/// <summary>モード</summary>
		public enum Mode
		{
			Illegal = 0,

			WorldSelect = 1,
			StageSelect = 2,
		}

		/// <summary>モードID</summary>
		public enum ShowMode
		{
			Basic = 0,
			/// <summary>
			/// Start and End alias the first and last show modes; Num evaluates to 2, one past End.
			/// </summary>
			Start = Basic,

			Score = 1,
			End = Score,

			Num
		}

		/// <summary>ワールド一覧ルートのリストIDを取得</summary>
		public static int GetWorldListRootID()
		{
			return (int)ListType.World;
		}

		/// <summary>ステージ一覧ルートのリストIDを取得</summary>
		public static int GetStageListRootID()
		{
			return (int)ListType.Stage;
		}

		/// <summary>エリア一覧ルートのリストIDを取得</summary>
		public static int GetAreaListRootID(int stageID)
		{
			// Area lists get one ID per stage: 3 * 100 + stageID, so stage 7 gives 307. A stage ID
			// of 100 or more reaches the next hundred.
			return (int)ListType.Area * 100 + stageID;
		}
	}
}
