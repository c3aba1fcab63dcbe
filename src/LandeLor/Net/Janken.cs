/*
 * Static helpers step a JankenType one place back or forward in enum order, wrapping between Rock
 * and Paper. GetEnemyHand uses them to work out the opponent's hand from a result and the player's
 * own hand.
 */
using UnityEngine;
using LanbeTix;



namespace LandeLor.Net
{
    /** じゃんけん */
    public static class Janken
    {
        /** 次に勝つ手 */
        public static JankenType GetWinTo(JankenType type)
        {
            // Stepping back from Rock goes below the range and wraps to Paper.
            type = (JankenType)((int)type - 1);
            if (type < JankenType.Rock) { type = JankenType.Paper; }
            return type;
        }
        /** 次に負ける手 */
        public static JankenType GetLoseTo(JankenType type)
        {
            type = (JankenType)((int)type + 1);
            // Stepping forward from Paper wraps to Rock, so GetLoseTo(Paper) gives Rock.
            if (JankenType.Paper < type) { type = JankenType.Rock; }
            return type;
        }
        /** 敵の手 */
        public static JankenType GetEnemyHand(JankenResultType result, JankenType mine)
        {
            switch (result)
            {
            case JankenResultType.Draw:
                return mine;
            case JankenResultType.Win:
                return GetLoseTo(mine);
            }
            // Every result other than Draw and Win, including Lose, takes the step-back case.
            return GetWinTo(mine);
        }
    }
}
