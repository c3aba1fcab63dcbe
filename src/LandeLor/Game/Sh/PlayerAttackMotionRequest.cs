/*
 * Attack motion requests: Begin is zero and Shot is one.
 */
namespace LandeLor.Game.Sh
{
    public enum PlayerAttackMotionRequest
    {
        Begin = 0 , // 射撃開始モーション要求
        Shot , // 射撃中モーション要求
    }
}
