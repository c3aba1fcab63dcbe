namespace LandeLor.Game.Common
{
	/// <summary>
	/// プレイヤーの弾のエフェクト種別	（ここに定義されているパターンだけで使用するエフェクトは限らない）
	/// </summary>
	public enum PlayerBulletFxType : int
	{
		/// <summary>
		/// Off is zero, so a default value plays no bullet effect.
		/// </summary>
		Off = 0,
		Default,		// 基本のエフェクト
		Machinegun,		// マシンガン
		Rifle,			// ライフル
		ExplosiveL,		// 爆発する自機の攻撃エフェクト（大）
		ExplosiveS,		// 爆発する自機の攻撃エフェクト（小）
		Laser_Piersing,	// レーザー貫通
		Laser_Homing,	// レーザー追尾
		Missile			// ミサイル
	}
}
