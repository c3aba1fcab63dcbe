using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System;
using LandeLor.Core;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 敵のライフ管理.
    /// </summary>
    [Serializable]
    public class ShUIEnemyLifePool : Pool<ShUIEnemyLife>
    {

    }
}
