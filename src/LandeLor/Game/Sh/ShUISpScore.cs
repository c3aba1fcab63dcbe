/*
 * Plays a special-attack score popup. Show writes the digits into images and starts the animator.
 * The run state then hides the object once the layer-0 state's normalized time reaches 1. mUpdate
 * switches between idle and run, and isPlaying reports whether the run state is active.
 */
using System;
using UnityEngine;

using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShUISpScore : MonoBehaviour
    /// <summary>
    /// スペシャルアタックのスコア演出.
    /// </summary>
    {
        #region Field
        [SerializeField] Animator m_animator = null;
        [SerializeField] UnityEngine.UI.Image[] m_images = null;
        /// <summary>
        /// 数値画像.
        /// </summary>
        [SerializeField] Sprite[] m_numberSprites = null;
        #endregion

        #region property

        /// <summary>
        /// スコア.
        /// </summary>
        public int score
        {
            get;
            private set;
        }
        #endregion

        #region public func
        /// <summary>
        /// Unity.Awake.
        /// </summary>
        private void Awake()
        {
            // Set in Awake so the first Update already has a step to call.
            mUpdate = Update_Idle;
        }

        /// <summary>
        /// Unity.Update.
        /// </summary>
        private void Update()
        {
            mUpdate();
        }

        private void Update_Idle()
        {
        }

        private void Update_Run()
        {
            AnimatorStateInfo info; 
            info = m_animator.GetCurrentAnimatorStateInfo(0);

            // A normalized time of 1 marks the end of one pass through the current state.
            if (1.0f <= info.normalizedTime)
            {
                Hide();
            }
        }

        /// <summary>
        /// スコアを表示.
        /// </summary>
        /// <param name="score_"></param>
        public void Show(int score_)
        {
            // Capped at six digits, so m_images needs at least six entries.
            if (999999 < score_) score_ = 999999;
            gameObject.SetActive(true);

            //スコア保持.
            score = score_;

            //スコア画像を一度非表示に戻す.
            string scoreString = score.ToString();
            // Every image is cleared first, so a shorter score after a longer one leaves no stale
            // digits.
            for (int i = 0; i < m_images.Length; i++)
            {
                m_images[i].enabled = false;
            }

            int length = scoreString.Length;
            // Digits are read from the end: 1234 puts 4, 3, 2 and 1 into images 0 to 3.
            int srcIndex = length - 1;
            for (int i = 0; i < length; i++)
            {
                m_images[i].enabled = true;

                int number = scoreString[srcIndex] - '0';
                m_images[i].sprite = m_numberSprites[number];
                --srcIndex;
            }

            //アニメーション再生.
            m_animator.Play(ShConst.AnimHashId_Play);
            mUpdate = Update_Run;
        }

        /// <summary>
        /// スコアを非表示.
        /// </summary>
        public void Hide()
        {
            m_animator.Stop();
            mUpdate = Update_Idle;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 実行中?
        /// </summary>
        public bool isPlaying
        {
            get
            {
                // Delegate equality compares the target and the method, so a fresh method-group
                // delegate still matches the stored one.
                if (mUpdate == Update_Run)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region private func
        private Action mUpdate;
        #endregion
    }
}
