namespace LandeLor.Net
{
	/// <summary>PvP ランキングの１人</summary>
	public class NetPvpRankingUserData
	{
		/** 順位 */
		public int rank;

		/** ユーザーID */
		public int userID;

		/** ユーザー名 */
		public string userName = string.Empty;

		/** キャラID */
		public int charaID;

		/** 連勝ポイント */
		public int win;

		/** 所持称号ID */
		public int titleID;

		/** ランクID */
		public int classID;

		/** 勝率 */
		public int rate;
	}
}
