/*
 * A common menu button that carries the PvP event info it is given.
 */
using UnityEngine;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 共通メニューのユーザーバトルボタン
	/// </summary>
	public class CommonMenuPvpButton : CommonMenuButton
	{
		public CommonMenuPvpButton() { }

		public NetPvpEventInfo eventInfo { get; set; }
    }
}
