/*
 * Enemy targeting modes numbered 0 to 3; PlayerHighLife takes 3 implicitly after the members
 * commented 0 to 2.
 */
namespace LandeLor.Game.Sh
{
	public enum EnemyFireType
	{
        //前方に射撃
        Forward = 0,// 0

        //プレイヤールランダム射撃
        PlayerRandom,// 1

        //プレイヤーの最低ヘルスを狙って撃つ
        PlayerLowLife, // 2

        //プレイヤーの最大ヘルスを狙って撃つ
        PlayerHighLife
    }
}
