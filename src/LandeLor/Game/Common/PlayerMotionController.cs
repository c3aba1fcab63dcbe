/*
 * Drives layer 0 of one Animator and remembers the last motion name. The first request plays at
 * once, later ones cross-fade, and Skip can jump a non-loop motion to its end. PlayerMotionName
 * sorts motion names by their "_Loop" suffix or their "e_", "m_", "m0_", "m1_", "f_" and "c_"
 * prefixes. When isLoopRandom is set, loop motions start at a random time through
 * AnimatorExtension and normalizedTime is ignored.
 */
namespace LandeLor.Game.Common
{
    public class PlayerMotionController
    {
        UnityEngine.Animator m_animator;
        /// <summary>
        /// Null until the first Play or CrossFade. Reset clears it, so the next CrossFade plays at
        /// once with no blend.
        /// </summary>
        string m_lastMotionName;

        public PlayerMotionController(UnityEngine.Animator anim)
        {
            this.m_animator = anim;
            this.m_lastMotionName = null;
        }

        public void Reset()
        {
            this.m_lastMotionName = null;
        }

        /// <summary>
        /// Without a previous motion there is nothing to blend from, so the call falls back to Play
        /// and changeTime is unused. The name is recorded only after the fade has been started.
        /// </summary>
        public void CrossFade(string motionName, float changeTime, bool isLoopRandom=true, float normalizedTime=0.0f)
        {
            if (false == string.IsNullOrEmpty(this.m_lastMotionName))
            {
                if (isLoopRandom & PlayerMotionName.IsLoopMotion(motionName))
                {
                    LanbeTix.AnimatorExtension.CrossFadeRandomTime(this.m_animator, motionName, changeTime, 0);
                }
                else
                {
                    this.m_animator.CrossFade(motionName, changeTime, 0, normalizedTime);
                }
                this.m_lastMotionName = motionName;
            }
            else
            {
                this.Play(motionName, isLoopRandom, normalizedTime);
            }
        }

        public void Play(string motionName, bool isLoopRandom=true, float normalizedTime=0.0f)
        {
            if (isLoopRandom & PlayerMotionName.IsLoopMotion(motionName))
            {
                LanbeTix.AnimatorExtension.PlayRandomTime(this.m_animator, motionName, 0);
            }
            else
            {
                this.m_animator.Play(motionName, 0, normalizedTime);
            }
            this.m_lastMotionName = motionName;
        }

        /// <summary>
        /// Playing at normalizedTime 1 jumps straight to the end of the motion. Loop motions, and a
        /// state where nothing has been played yet, are left as they are.
        /// </summary>
        public void Skip()
        {
            if(false == string.IsNullOrEmpty(this.m_lastMotionName) && false == PlayerMotionName.IsLoopMotion(this.m_lastMotionName))
            {
                this.m_animator.Play(this.m_lastMotionName, 0, 1.0f);
            }
        }
    }

    // Playerモデルを操作する際使われるモーション名の定義
    public class PlayerMotionName
    {
        /// <summary>
        /// motionName must not be null, since EndsWith is called on it. For example, "Idle_Loop" is
        /// a loop motion and "Idle" is not.
        /// </summary>
        public static bool IsLoopMotion(string motionName)
        {
            return motionName.EndsWith("_Loop");
        }

        /// <summary>
        /// Always appends the suffix without checking for it, so "Idle_Loop" becomes
        /// "Idle_Loop_Loop".
        /// </summary>
        public static string GetLoopMotion(string motionName)
        {
            string ret = motionName + "_Loop";
            return ret;
        }

        public static bool IsEyeMotion(string motionName)
        {
            return motionName.StartsWith("e_");
        }
        
        public static bool IsMouthOpenMotion(string motionName)
        {
            return motionName.StartsWith("m0_");
        }

        public static bool IsMouthCloseMotion(string motionName)
        {
            return motionName.StartsWith("m1_");
        }

        public static bool IsMouthMotion(string motionName)
        {
            // "m_" does not match "m0_" or "m1_", so the open and close prefixes are tested
            // separately.
            return motionName.StartsWith("m_") || IsMouthOpenMotion(motionName) || IsMouthCloseMotion(motionName);
        }

        public static bool IsFullFaceMotion(string motionName)
        {
            return motionName.StartsWith("f_");
        }

        public static bool IsFacialMotion(string motionName)
        {
            return IsEyeMotion(motionName) || IsMouthMotion(motionName) || IsFullFaceMotion(motionName);
        }

        public static bool IsCameraMotion(string motionName)
        {
            return motionName.StartsWith("c_");
        }

        /// <summary>
        /// Replaces every "m0_" in the name, not only a leading one: "m0_smile" gives "m1_smile",
        /// and names without "m0_" come back unchanged.
        /// </summary>
        public static string ConvertMouthMotionName(string motionName)
        {
            string ret = motionName.Replace("m0_", "m1_");
            return ret;
        }
    }
}
