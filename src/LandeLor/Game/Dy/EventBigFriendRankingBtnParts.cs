using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// イベントフレンドランキングボタンパーツ
	public class EventBigFriendRankingBtnParts : EventBigRankingBtnParts
	{
		// 特に追加なし
	}
}
