namespace LandeLor.Game.Sh
{
	public enum PlayerBulletProcID
	{
		//プレイヤー弾処理ID
		Handgun = 0,	//ハンドガン
		Sniper,			//スナイパー
		Assult,			//アサルト
		AAM01,			//AAM(ミサイル)
		Laser,			//レーザー
		/// <summary>
		/// AAM02 is 5, appended after Laser rather than placed beside AAM01.
		/// </summary>
		AAM02,
	}
}
