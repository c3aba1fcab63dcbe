namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メニュー共通の定義。
	/// </summary>
	public static class MenuDefines
	{
		/// <summary>
		/// タッチのレイヤー (MenuTouchManager のフラグのビット番号)。
		/// </summary>
		public enum Layer
		{
			/// <summary>
			/// メニュー背景と共通のレイヤー (常に無効)。
			/// </summary>
			Common = 0,

			/// <summary>
			/// リストやボタン (タッチ対象の標準レイヤー)。
			/// </summary>
			List = 1,
		}
	}
}
