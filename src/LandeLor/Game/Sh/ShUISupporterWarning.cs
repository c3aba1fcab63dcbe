/*
 * Blinks an image's alpha on a sine wave for a fixed number of cycles, then holds it fully opaque
 * for a wait period and hides the object. Show activates the object and resets the blink state.
 * Update runs the current step only while mUpdate is set, and Hide clears it.
 */
using System;
using UnityEngine;

using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShUISupporterWarning : MonoBehaviour
    {
        [SerializeField] UnityEngine.UI.Image m_image = null;
        private const float CYCLE = 0.3F; // Alphaブリンクの周期.
        private const float WAIT = 1.5F; // Alphaブリンク終了後の待機時間.
        private const int COUNT = 5; // Alphaブリンクの回数.
        private float mTime; // 経過時間.
        private Color mColor;
        private int mCount; // Alphaブリンクの回数カウンタ.
        private Action mUpdate = null;

        public void Show()
        {
            gameObject.SetActive(true);
            ResetParam();
        }

        /// <summary>
        /// パラメータ初期化.
        /// </summary>
        private void ResetParam()
        {
            // Starting at 0.225 s puts the phase at 270°, where (sin + 1) / 2 is 0, so the blink
            // begins fully transparent and rises.
            mTime = CYCLE * 0.75F; // 本来は CYCLE = 0.3F * 0.75F = 0.225F だが、ブリンクの初速を上げるために、開始時間を進めています.
            mColor = new Color(1F, 1F, 1F, 0F);
            mCount = 0;
            mUpdate = Update_Blink;
        }

        public void Hide()
        {
            mUpdate = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity.Update()
        /// </summary>
        private void Update()
        {
            if (null != mUpdate)
            {
                mUpdate();
            }
        }

        /// <summary>
        /// Alphaブリンク更新.
        /// </summary>
        private void Update_Blink()
        {
            mTime += TimeWrapper.deltaTime;
            // Subtracting CYCLE keeps the remainder, so frame-time overshoot carries into the next
            // cycle. The first crossing comes 0.075 s after Show and the fifth at 1.275 s. With
            // the 1.5 s wait, the warning hides about 2.775 s after Show.
            if (mTime >= CYCLE)
            {
                mTime -= CYCLE;
                mCount++;
                if (mCount >= COUNT)
                {
                    // Alphaが最大の状態で、一定時間待機する.
                    mTime = WAIT;
                    // Color.white has alpha 1, the peak of the blink.
                    m_image.color = Color.white;
                    mUpdate = Update_Wait;
                    return;
                }
            }

            // Alpha is (sin(360° × mTime / CYCLE) + 1) / 2, which ranges from 0 to 1; at mTime
            // 0.075 the angle is 90° and alpha is 1.
            float t = 360.0F * (mTime / CYCLE);
            t *= Mathf.Deg2Rad;
            float sine = Mathf.Sin(t) + 1.0F;
            mColor.a = sine * 0.5F;
            m_image.color = mColor;
        }

        /// <summary>
        /// Alphaブリンク終了後の待機中更新.
        /// </summary>
        private void Update_Wait()
        {
            // mTime is reused here as a countdown from WAIT.
            mTime -= TimeWrapper.deltaTime;
            if (mTime > 0F)
            {
                // 待機指定時間に達していないため、待機継続.
                return;
            }

            Hide();
        }
    }
}
