namespace LandeLor.Game.Sh
{
	public enum PlayerActionId
    {
        /// <summary>
        /// None is zero with no initializer; values follow listed order, ending with Freeze at 13.
        /// </summary>
        None      				,
        Idle             		, // 居る
        Move             		, // 移動
        Reload           		, // リロード
        Guard            		, // ガード
        Avoid            		, // 回避
        Damage           		, // ダメージ
        Dead             		, // 死亡
        DeadEnd          		,
        Marshal          		,
        Paralyze         		, // 麻痺状態
        Wait             		, // 移動待機
        Combination      		, // コンビネーションアクション
        Freeze           		, // 凍結状態
    }
}
