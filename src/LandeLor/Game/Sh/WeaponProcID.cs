namespace LandeLor.Game.Sh
{
	public enum WeaponProcID
	{
		/// <summary>
		/// Missle_Multi is 5, after Laser_Piercing rather than next to Missle_Single.
		/// </summary>
		Handgun_Twin = 0 , // ハンドガン
		Rifle_Sniper     , // ライフル
		Rifle_Assult     , // ライフル
		Missle_Single    , // ミサイル
		Laser_Piercing   , // レーザー
		Missle_Multi     , // ミサイル
	}
}
