/*
 * Marker component that carries a free-form string parameter on a layout element.
 */
namespace LandeLor.Game.Dy
{
	using LanbeTix.Gfx;

	/// <summary>
	/// キャラカット差し込み表示タグ
	/// </summary>
	public class PasteMarking : LayoutUGUIScriptBase
	{
		public string Param;
	}
}
