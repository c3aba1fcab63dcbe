/*
 * Reuses NetBattleResult for event battles. It builds the base with an empty string and three
 * zeros, then replaces actionName with "battle/eventBattleResult". Sending and analysis are
 * inherited unchanged.
 */
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// イベント戦闘シーン結果 通信
	/// </summary>
	public class NetBattleEventBattleResult : NetBattleResult
	{
		//============================================================
		// コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetBattleEventBattleResult() : base( string.Empty, 0, 0, 0 )
		{
			// Set after the base constructor runs, so the inherited request goes to the event
			// endpoint.
			actionName = "battle/eventBattleResult";
		}

		//============================================================
		// 通信開始

		// ベースクラスを参照してください
	}
}
