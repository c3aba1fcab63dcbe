using LanbeTix.Gfx;

namespace LandeLor.Game.Menu.EpisodeDetail
{
	/// <summary>
	/// キャンバスに貼るレイアウト(ルートのAbsoluteLayoutをキャンバスとして扱うレイアウトランタイム).
	/// </summary>
	public class CanvasAbsoluteLayout : LayoutUGUIRuntime
	{
	}
}
