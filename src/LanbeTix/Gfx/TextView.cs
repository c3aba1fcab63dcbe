namespace LanbeTix.Gfx
{
	/// <summary>
	/// 文字列を表示するビュー (uGUI では Text)
	/// </summary>
	public class TextView : ViewBase
	{
		/// <summary>表示する文字列</summary>
		public string Text { get; set; }

		/// <summary>文字の大きさ (Layout.fontInfo の size を掛けて使う)</summary>
		public int FontSize { get; set; }
	}
}
