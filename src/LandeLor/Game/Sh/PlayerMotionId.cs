namespace LandeLor.Game.Sh
{
	public enum PlayerMotionId
	{
		/// <summary>
		/// Invalid is -1 so that Standby can be the zero default.
		/// </summary>
		Invalid = -1 , // 識別子無効

		Standby = 0  , // 待機モーション
		Attack       , // 射撃モーション
		Attack_Loop  , // 射撃モーション(ループ)
		Reload       , // リロード(開始)モーション
		Reload_Loop  , // リロード(ループ)モーション
		Avoid        , // 回避モーション
		Down         , // ダウン
		Avoid_Back   ,
		Avoid_Left   ,
		Avoid_Right  ,
	}
}
