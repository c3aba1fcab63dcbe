using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショートイベントの動作確認用ページ
	/// </summary>
	public class TestShortEventScene : TransitionRoot
	{

	}
}
