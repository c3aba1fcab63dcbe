namespace LandeLor.Game.Common
{
	// 武器の種類（属性）
	public enum WeaponAttackAttr : int
	{
		/// <summary>
		/// Normal is zero; the other attributes follow listed order up to Homing at 7.
		/// </summary>
		Normal = 0,	// 通常	(リボルバー)
		Piercing,	// 貫通	(スナイパーライフル)
		Rapid,		// 連射	(アサルトライフル)
		Energy,		// エネルギー(レーザー)
		Explosion,	// 爆発(ミサイル)
		Sword,		// 剣	(ファンネル)
		Twin,		// 連射(ツインリボルバー)
		Homing,		// 追尾	(跡の力)
	}
}
