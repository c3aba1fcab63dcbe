namespace LandeLor.Game.Common
{
	public enum EquipEffectType
	{
		/// <summary>
		/// Values are explicit, so members can be reordered without changing numbers.
		/// </summary>
		None=0,					// なし
		ScoreUp=1,				// スコア上昇
		ParameterUp=2,			// パラメータアップ
		EventPointUp=3,			// ボスバトル時のイベントポイントアップ
		LotteryRateUp=4,		// 福引時の当たりやすさアップ
		ItemDropRateUp=5		// バトル時のドロップアイテムアップ
	}
}
