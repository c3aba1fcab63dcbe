using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショートカットシーンの動作確認用ページ
	/// </summary>
	public class TestShCutSceneEmuScene : TransitionRoot
	{

	}
}
