/*
 * A serializable pool of ShUIScoreBonus popups, built on the generic Pool.
 */
using System;

using UnityEngine;
using LandeLor.Core;


namespace LandeLor.Game.Sh
{
    [Serializable]
    public class ShUIScoreBonusPool : Pool<ShUIScoreBonus>
    { }

}
