/*
 * Animates the alpha of a bullet-time fill Image. SetValue maps 0–100 onto its fill amount, and
 * Begin and End show or hide it. Below blinkStartRate the image blinks, faster as it empties;
 * above that, its alpha climbs back to baseAlpha.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShUIBulletTime : MonoBehaviour
    {
        private Image mImage;

        public float baseAlpha = 0.4f;
        public float blinkStartRate = 0.25f;

        public float minCycle = 0.5f;
        public float maxCycle = 1.0f;

        private float mTime;

        private Color mColor;

        private System.Action<float> mUpdate;

        private void Awake()
        {
            mImage = GetComponent<Image>();
            mColor = new Color(1f, 1f, 1f, baseAlpha);
        }

        private void Update()
        {
            float deltaTime = ShTimeBehaviour.deltaTime_Pause;

            if (mImage.fillAmount < blinkStartRate)
            {
                // The blink period shrinks with the fill. With the defaults, a fill of 0.25 gives
                // a 1.0 s cycle and a fill of 0 gives 0.5 s.
                float cycle = Mathf.Lerp(minCycle, maxCycle, mImage.fillAmount / blinkStartRate);
                mTime += deltaTime;
                if (mTime > cycle)
                {
                    mTime -= cycle;
                }
                float t = mTime / cycle;

                // This folds the phase into a triangle wave: phase 0 gives t = 1, phase 0.5 gives
                // 0, and phase 1 gives 1 again, so the image fades out mid-cycle.
                if (t > 0.5f)
                {
                    t = 1.0f - t;
                }
                t *= 2f;
                t = 1.0f - t;

                mColor.a = Math.Tween.EasingInOutSine(0.0f, 1.0f, t) * baseAlpha;

                mImage.color = mColor;
            }
            else
            {
                if (mColor.a < baseAlpha)
                {
                    // Alpha recovers at twice baseAlpha per second, so a full return from zero
                    // takes half a second.
                    mColor.a += baseAlpha * 2f * deltaTime;
                    mColor.a = Mathf.Clamp(mColor.a, 0f, baseAlpha);

                    mImage.color = mColor;
                }
            }
        }

        public void SetValue(float v)
        {
            v = Mathf.Clamp(v, 0f, 100f);
            mImage.fillAmount = v / 100f;
        }

        public void Begin()
        {
            mImage.enabled = true;

            if (mColor.a < baseAlpha)
            {
                mColor.a = baseAlpha;
            }
        }

        public void End()
        {
            mImage.enabled = false;
        }
    }
}
