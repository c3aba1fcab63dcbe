using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System;
using LandeLor.Core;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 敵のダメージ表示管理.
    /// </summary>
    [Serializable]
    public class ShUIEnemyDamagePool : Pool<ShUIEnemyDamage>
    {

    }
}
