/*
 * Pause screen that switches between a main panel and a sound settings panel under one root
 * object. Show always opens on the main panel. The sound button loads the current GameSettings
 * levels into three sliders before swapping panels. Slider callbacks push each change to
 * GameSettings straight away as an integer level, and the OK button swaps back and calls Apply. A
 * guard flag stops the callbacks from firing while code itself sets the slider values.
 */
using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
    public class ShUIPause : MonoBehaviour
    /// <summary>
    /// ポーズ画面制御.
    /// </summary>
    {
        #region Field
        [SerializeField] GameObject m_root = null;
        [SerializeField] GameObject m_mainObject = null;
        [SerializeField] GameObject m_soundSettingObject = null;
        [SerializeField] Slider m_sliderBGM = null;
        [SerializeField] Slider m_sliderSE = null;
        [SerializeField] Slider m_sliderVoice = null;

        /// <summary>
        /// True only while SetupSoundSlider writes to a slider. The OnValueChanged handlers ignore
        /// the change events those writes raise, so loading the UI does not write levels back to
        /// GameSettings.
        /// </summary>
        private bool mSettingSoundUI = false;

        #endregion

        #region 会話フロー制御用ボタン
        /// <summary>
        /// ポーズ開始.
        /// </summary>
        public void Show()
        {
            // Show resets both panels, so reopening the pause screen never resumes on the sound
            // panel.
            m_root.SetActive(true);

            m_mainObject.SetActive(true);
            m_soundSettingObject.SetActive(false);
        }

        /// <summary>
        /// ポーズ終了.
        /// </summary>
        public void Hide()
        {
            // Only the root is switched off; the child panels keep their state until Show resets
            // them.
            m_root.SetActive(false);
        }
        #endregion

        #region カスタマイズボタン
        /// <summary>
        /// Ｓｏｕｎｄ設定.
        /// </summary>
        public void OnClickSoundSetting()
        {
            // The sliders are filled before the panel becomes visible, so it opens showing the
            // stored levels.
            SetupSoundUI();

            m_mainObject.SetActive(false);
            m_soundSettingObject.SetActive(true);
            ShSound.PlaySE_Ok();
        }
        #endregion

        #region サウンド設定パネルのボタン
        /// <summary>
        /// サウンド設定Ok
        /// </summary>
        public void OnClickSoundOk()
        {
            m_soundSettingObject.SetActive(false);
            m_mainObject.SetActive(true);
            // The levels were already changed live by the slider handlers; Apply runs only when
            // leaving the panel.
            GameSettings.Instance.Apply();
            ShSound.PlaySE_Ok();
        }
        #endregion

        #region イベント
        /// <summary>
        /// Bgmスライダーの値を更新.
        /// </summary>
        /// <param name="v"></param>
        public void OnValueChanged_BGM(float v)
        {
            if (mSettingSoundUI) return;
            // With wholeNumbers on, v already holds an integer from 0 to 10, so the cast loses
            // nothing.
            GameSettings.ChangeBGMLevel((int)v);
        }

        /// <summary>
        /// seスライダーの値を更新.
        /// </summary>
        /// <param name="v"></param>
        public void OnValueChanged_SE(float v)
        {
            if (mSettingSoundUI) return;
            GameSettings.ChangeSELevel((int)v);
        }
        /// <summary>
        /// Voiceスライダーの値を更新.
        /// </summary>
        /// <param name="v"></param>
        public void OnValueChanted_Voice(float v)
        {
            if (mSettingSoundUI) return;
            GameSettings.ChangeVoiceLevel((int)v);
        }

        #endregion

        #region private func
        /// <summary>
        /// サウンド設定用UIパーツを設定.
        /// </summary>
        private void SetupSoundUI()
        {
            SetupSoundSlider(m_sliderBGM, GameSettings.Instance.soundBgmLevel);
            SetupSoundSlider(m_sliderSE, GameSettings.Instance.soundSeLevel);
            SetupSoundSlider(m_sliderVoice, GameSettings.Instance.soundVoiceLevel);
        }

        /// <summary>
        /// サウンド設定用スライダー設定.
        /// </summary>
        /// <param name="slider"></param>
        /// <param name="level"></param>
        private void SetupSoundSlider(Slider slider, int level)
        {
            // The guard also covers the range assignments, because changing the minimum or maximum
            // can clamp the value and raise the change event.
            mSettingSoundUI = true;

            slider.wholeNumbers = true;
            slider.minValue = 0;
            // The range is 0 to 10 in whole steps; a stored level of 7 shows as the seventh of ten
            // steps.
            slider.maxValue = 10;

            slider.value = level;

            mSettingSoundUI = false;

        }
        #endregion
    }
}
