/*
 * Displays a special gauge from a rate between 0 and 1, which callers set through SetRate; Update
 * does nothing. At 0 or below, both the gauge and the aura are hidden. At 1 or above, the gauge is
 * hidden and the aura is shown and its animation is played. Between the two, one of the stepped
 * gauge sprites is chosen by rate. Awake seeds the previous rate with 1 before calling SetRate(0),
 * so the change check passes and the gauge starts hidden.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
    public class ShUISpGauge : MonoBehaviour
    /// <summary>
    /// ゲージ調整用スクリプト.
    /// </summary>
    /// <remarks>
    /// 割合は外部から操作してください.
    /// </remarks>
    {
        #region Field
        /// <summary>
        /// ゲージ.
        /// </summary>
        [SerializeField] UnityEngine.UI.Image m_gauge;

        /// <summary>
        /// オーラ.
        /// </summary>
        [SerializeField] UnityEngine.UI.Image m_aura;

        /// <summary>
        /// ゲージ用スプライト.
        /// </summary>
        [SerializeField] Sprite[] m_gaugeSprites = null;

        /// <summary>
        /// 割合.
        /// </summary>
        /// <remarks>
        /// 0.0f ～ 1.0f を取ります.
        /// 1.0f は満タンです.
        /// </remarks>
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_rate = 0.0f;

        /// <summary>
        /// オーラアニメーション制御.
        /// </summary>
        private Animator mAuraAnim;

        /// <summary>
        /// Last rate applied. Repeated equal calls return early, so the aura animation is not
        /// restarted every time a full gauge is set again.
        /// </summary>
        private float mPrevRate;
        #endregion

        #region Unity
        /// <summary>
        /// Ｕｎｉｔｙ.Ａｗａｋｅ.
        /// </summary>
        private void Awake()
        {
            mAuraAnim = m_aura.GetComponentInChildren<Animator>(true);
            mPrevRate = 1f;
            SetRate(0f);
        }

        /// <summary>
        /// Unity.Update.
        /// </summary>
        private void Update()
        {
        }
        #endregion

        #region public func
        /// <summary>
        /// ゲージの割合を設定.
        /// </summary>
        /// <param name="rate">割合</param>
        public void SetRate(float rate)
        {
            if (mPrevRate == rate) return;
            mPrevRate = rate;
            m_rate = rate;
            if (0.0f >= rate)
            {
                m_gauge.gameObject.SetActive(false);
                m_aura.gameObject.SetActive(false);
            }
            else if (1.0f <= rate)
            {
                m_gauge.gameObject.SetActive(false);
                m_aura.gameObject.SetActive(true);
                // Because of the change check, this plays once each time the rate arrives at full.
                mAuraAnim.Play(ShConst.AnimHashId_Play);
            }
            else
            {
                // Each sprite covers an equal share of the range. With eight sprites the step is
                // 0.125, so a rate of 0.3 gives 2.4, which truncates to index 2, and 0.999 gives
                // index 7.
                float spriteFrameRate = 1.0f / m_gaugeSprites.Length;
                int spriteIndex = (int)(rate / spriteFrameRate);
                // The clamp keeps the index inside the sprite array.
                spriteIndex = Mathf.Clamp(spriteIndex, 0, m_gaugeSprites.Length - 1);
                m_gauge.sprite = m_gaugeSprites[spriteIndex];
                m_gauge.gameObject.SetActive(true);
                m_aura.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}
