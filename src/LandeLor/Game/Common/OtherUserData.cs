/*
 * Holds another player's profile as a serializable record: ID, nickname and comments, level, last
 * login time, character status and friend-list flags. The strings start empty and the title and
 * class IDs start at -1 rather than 0.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Common
{
	//============================================================
	// ユーザーデータ
	//============================================================

	/// <summary>
	/// 他のユーザーのデータ.
	/// </summary>
	[System.Serializable]
	public class OtherUserData
	{
		public int userID;                  // ユーザーID.
		public string nickname = string.Empty;             // ニックネーム.
		public string comment = string.Empty;              // コメント.
		public string cheerComment = string.Empty;         // 応援コメント.
		public int titleID = -1;			// タイトル.
		public int classID = -1;			// クラス.
		public int userLv;                  // ユーザーレベル.
		public long latestLoginDate;        // 最終ログイン日時.
		public CharacterStatusData characterStatus = new CharacterStatusData();       // キャラクターステータス.
		public bool isFriend;               // フレンド申請.
		public int rank;                    // 順位（デバッグ用）.
		public bool isComfirmed;			// 確認済で灰色にするかの判定.
		public bool isAcquireTP;			// テクニカルポイントを受け取ったか.
	}
}
