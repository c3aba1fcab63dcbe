using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// フェード
	/// </summary>
	public class CommonMenuFade : LayoutUGUIScriptBase {
	}
}
