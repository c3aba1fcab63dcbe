using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>PvP マッチング候補の１件</summary>
	public class NetPvpMatchingData
	{
		/** ユーザーID */
		public int userID;

		/** NPCかどうか */
		public bool isNPC;

		/** ニックネーム */
		public string nickName = string.Empty;

		/** 称号ID */
		public int titleID;

		/** 陣形データID */
		public int formationDataID;

		/** 勝率 */
		public int rate;

		/** 総戦力値 */
		public int totalParam;

		/** リーダーキャラID */
		public int leaderCharaID;

		/** 使用キャラリスト */
		public List<int> memberCharaList = new List<int>();

		/** ランクID */
		public int pvpClass;
	}
}
