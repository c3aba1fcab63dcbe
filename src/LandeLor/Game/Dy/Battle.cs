namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 対戦画面の共通定義。
	/// </summary>
	public static class Battle
	{
		/// <summary>
		/// デイシーン側の定義。
		/// </summary>
		public static class DyDefine
		{
			/// <summary>
			/// キャラを表示する体のアニメーター (DyPlayerManager.Load の bodyAnimIndex)。
			/// </summary>
			public static class LayerType
			{
				/// <summary>
				/// PvP のキャラ (PvP のトップと同じ)
				/// </summary>
				public const int Character1 = 11;
			}
		}
	}
}
