using UnityEngine;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// Implicit ordinals 0 to 5 follow declaration order; inserting a member renumbers later ones.
    /// </summary>
    public enum WeaponGroup
    {
        Real,               // 0: 実弾近接
        RealB,              // 1: 実弾近接B
        Thunder,            // 2: 雷
        SF,                // 3: SF
        Magic,              // 4: 魔法
        Chuni,              // 5: 中二
    }

}
