namespace LandeLor.Game.Common
{
	//スキル有効範囲の条件
	public enum SkillCondition
	{
		Permanent,		// 常時発動
		Center,			// プレイヤーが中央に配置時
		Wing,			// プレイヤーが中央以外に配置時
		Forward,		// プレイヤーが前方配置時
		Back,			// プレイヤーが後方配置時
		BossBattle,		// ボス戦
		/// <summary>
		/// LifeLess and LifeGreater compare HP with a threshold given elsewhere.
		/// </summary>
		LifeLess,		// HPが指定値以下で発動
		LifeGreater		// HPが指定値以上で発動
	}
}
