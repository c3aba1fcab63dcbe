/*
 * Holds the tuning data for the cleaning minigame: camera and route point indices, tap speed
 * values and per-character walk timing.
 */
namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using LandeLor.Game.Common;

    public class DyActiveCleaningSetting : ScriptableObject
    {
        [System.Serializable]
        public class MoveSetting
        {
            public AnimationCurve curve;
            /// <summary>
            /// Walk duration in seconds; the game uses its reciprocal as the walk speed.
            /// </summary>
            public float second;
            public Character.Enum chara;
        }

        public MoveSetting[] moveSetting;

        public float guideDisplaySecond = 2.0f;

        public int startCamera = 1;
        public int goalCamera = 2;
        public int startPoint = 1;
        public int goalPoint = 2;

        public float accele = 0.1f;
        public float brake = 0.05f;
        public float maxSpeed = 0.5f;

        /// <summary>
        /// Returns the first entry whose character matches the argument.
        /// </summary>
        public MoveSetting GetMoveSetting(Character.Enum chara)
        {
            MoveSetting setting = null;
            for (int i = 0, max = moveSetting.Length; i < max; ++i)
            {
                setting = moveSetting[i];
                if (setting.chara == chara)
                {
                    return setting;
                }
            }
            // With no match, falls back to the first entry; an empty array throws here.
            return moveSetting[0];
        }
    }
}
