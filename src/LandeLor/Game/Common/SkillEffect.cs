namespace LandeLor.Game.Common
{
	//スキル効果
	public enum SkillEffect
	{
		/// <summary>
		/// Values are implicit, from None at zero to InitialHP at 20, so inserting an effect shifts
		/// every later one.
		/// </summary>
		None,					// なし
		Attack,					// 攻撃力
		Defence,				// 防御力
		Evasion,				// 回避力
		Reload,					// リロード
		CriticalDamage,			// クリティカル威力アップ
		CriticalRatio,			// lクリティカル確率アップ
		SpDamage,				// 属性威力アップ
		TP,						// 戦闘報酬アップ
		EXP,					// 経験値アップ
		Barrier,				// 電磁ワープ
		Paralyze,				// 一定確率で麻痺状態に
		RecoverLife,			// 体力回復
		Berserk,				// 一定確率でバーサーク状態に
		ResistPosion,			// 毒状態の効果時間半減
		ReduceLife,				// グレイズで耐久値消費
		EvasionRecover,			// 回避彼岸で体力回復
		Invincible,				// Nクリティカルを防ぐ
		PreventDamage,			// ダメージ無効
		PreventDead,			// 一定確率でHP1で耐える
		InitialHP,				// 初期挿入HPアップ
	}
}
