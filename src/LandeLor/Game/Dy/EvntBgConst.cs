namespace LandeLor.Game.Dy
{
	// イベント大型定数
	public class EvntBgConst
	{
		// 詳細メニュー
		public enum DetailMenu
		{
			/// <summary>
			/// Values count up from 0 in declaration order. Inserting an entry shifts every later
			/// value, including saved ones.
			/// </summary>
			Top = 0,                // 全体画面
			Ranking,                // ランキング
			FriendRanking,          // フレンドランキング
			History,                // 履歴
			Prev,                   // 戻る
		}
	}
}
