/*
 * Asset holding rounding flags for the player's and friends' rich box counts, with a digit count
 * for each.
 */
using UnityEngine;
using Net = LandeLor.Net;
using Common = LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121
{
    public class MenuSetting : ScriptableObject
    {
        public bool isRoundFixRichBoxFriendCount = false;
        public bool isRoundFixRichBoxMineCount = true;
        public int fixRichBoxMineRoundDigit = 2;
        public int fixRichBoxFriendRoundDigit = 2;
    }
}
