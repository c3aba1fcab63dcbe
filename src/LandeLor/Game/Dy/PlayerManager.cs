namespace LandeLor.Game.Dy
{
	/// <summary>
	/// キャラ表示 (DyPlayerManager) の共通定義。
	/// </summary>
	public static class PlayerManager
	{
		/// <summary>
		/// 体のアニメーターの番号 (DyPlayerManager.Load / UnloadAnimator の bodyAnimIndex)。
		/// </summary>
		public static class AnimatorType
		{
			/// <summary>
			/// 育成画面 (キャラ選択・サポート選択)
			/// </summary>
			public const int TrainingNormal_Man = 6;
		}
	}
}
