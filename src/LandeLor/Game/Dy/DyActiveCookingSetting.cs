/*
 * Holds the cooking mini-game's tunable values: time limits, guide time, food count, failure
 * chance and scale.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
    public class DyActiveCookingSetting : ScriptableObject
    {
        public int maxTime = 99;
        public float guideDisplaySecond = 2.0f;
        public float cookingTime = 5.0f;
        public int foodMax = 3;
        public float failedPercent = 50.0f;
        public float shrimpScale = 1f;
    }
}
