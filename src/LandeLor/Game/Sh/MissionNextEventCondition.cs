namespace LandeLor.Game.Sh
{
	// ミッションイベントの待機条件
	public enum MissionNextEventCondition
	{
		// 指定時間
		Time = 0,

		// マネージャー側から指示を受ける
		Manual,

		// 敵殲滅時
		EnemyAnnihilation,
	}
}
