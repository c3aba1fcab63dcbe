namespace LandeLor.Game.UI
{
	/// <summary>
	/// ゲームのテキスト表示(uGUIのText).
	/// </summary>
	public class Text : UnityEngine.UI.Text
	{
	}
}
