/*
 * Shows three volume gauges, BGM, SE and Voice, each driven by a whole-number slider from 0 to 10
 * that opens at the level stored in GameSettings. Any value change, whether from a slider or from
 * UpdateDisplay, does three things: it stores the value in the matching public volume field, moves
 * that gauge's point animation to a frame derived from the value, and forwards the value through
 * the matching onCallbackChange action. An owner such as CnfgView assigns those actions, and can
 * write the volume fields and then call UpdateDisplay to push them to the gauges.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// サウンド設定リストアイテム.
    /// </summary>
    public class CnfgSoundListItem : UIObject
    {
        /// <summary>
        /// BGMスライダー.
        /// </summary>
        [SerializeField] private SliderEx m_uiBGMSlider;

        /// <summary>
        /// SEスライダー.
        /// </summary>
        [SerializeField] private SliderEx m_uiSESlider;

        /// <summary>
        /// Voiceスライダー.
        /// </summary>
        [SerializeField] private SliderEx m_uiVoiceSlider;

        /// <summary>
        /// BGMアニメ.
        /// </summary>
        private AbsoluteLayout m_animBGMAbs = null;

        /// <summary>
        /// SEアニメ.
        /// </summary>
        private AbsoluteLayout m_animSEAbs = null;

        /// <summary>
        /// Voiceアニメ.
        /// </summary>
        private AbsoluteLayout m_animVoiceAbs = null;

        /// <summary>
        /// 設定した音量（BGM）.
        /// </summary>
        public float volumeBGM = 1.0f;

        /// <summary>
        /// 設定した音量（SE）.
        /// </summary>
        public float volumeSE = 1.0f;

        /// <summary>
        /// 設定した音量（Voice）.
        /// </summary>
        public float volumeVoice = 1.0f;

        #region コールバック.
        /// <summary>
        /// Invoked with the new value after volumeBGM and the gauge have been updated; null means
        /// there is no listener. The SE and Voice actions follow the same rule.
        /// </summary>
        public System.Action<float> onCallbackChangeBGM { get; set; }
        public System.Action<float> onCallbackChangeSE { get; set; }
        public System.Action<float> onCallbackChangeVoice { get; set; }
        #endregion

        #region レイアウト生成.
        /// <summary>
        /// レイアウトからオブジェクトを生成.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // ゲージ用パーツ取得.
            m_animBGMAbs = layout.FindViewByExId("swfrm_menu_config_gauge_01_point") as AbsoluteLayout;
            m_animSEAbs = layout.FindViewByExId("swfrm_menu_config_gauge_02_point") as AbsoluteLayout;
            m_animVoiceAbs = layout.FindViewByExId("swfrm_menu_config_gauge_03_point") as AbsoluteLayout;

            // Each slider is optional; when one is missing, its gauge still moves through
            // UpdateDisplay, which calls the change handlers directly.
            if (m_uiBGMSlider != null)
            {
                m_uiBGMSlider.onValueChanged.AddListener(OnCallback_ChangeValueBGM);
                m_uiBGMSlider.onTouchUp.AddListener(OnCallback_TouchUpBGM);

                // Whole numbers from 0 to 10 give eleven steps, and the stored GameSettings level
                // becomes the slider's starting value.
                m_uiBGMSlider.wholeNumbers = true;
                m_uiBGMSlider.minValue = 0;
                m_uiBGMSlider.maxValue = 10;
                m_uiBGMSlider.value = GameSettings.Instance.soundBgmLevel;
            }

            if (m_uiSESlider != null)
            {
                m_uiSESlider.onValueChanged.AddListener(OnCallback_ChangeValueSE);
                m_uiSESlider.onTouchUp.AddListener(OnCallback_TouchUpSE);

                m_uiSESlider.wholeNumbers = true;
                m_uiSESlider.minValue = 0;
                m_uiSESlider.maxValue = 10;
                m_uiSESlider.value = GameSettings.Instance.soundSeLevel;
            }

            if (m_uiVoiceSlider != null)
            {
                m_uiVoiceSlider.onValueChanged.AddListener(OnCallback_ChangeValueVoice);
                m_uiVoiceSlider.onTouchUp.AddListener(OnCallback_TouchUpVoice);

                m_uiVoiceSlider.wholeNumbers = true;
                m_uiVoiceSlider.minValue = 0;
                m_uiVoiceSlider.maxValue = 10;
                m_uiVoiceSlider.value = GameSettings.Instance.soundVoiceLevel;
            }

            // 表示反映.
            UpdateDisplay();

            return true;
        }

        #endregion	// レイアウト生成.

        #region 表示の更新

        /// <summary>
        /// Replays the stored volumes through the change handlers, so the gauges redraw and the
        /// onCallbackChange actions fire even though no slider moved.
        /// </summary>
        public void UpdateDisplay()
        {
            OnCallback_ChangeValueBGM(volumeBGM);
            OnCallback_ChangeValueSE(volumeSE);
            OnCallback_ChangeValueVoice(volumeVoice);
        }

        #region フレーム切替コールバック

        public void OnCallback_ChangeValueBGM(float value)
        {
            volumeBGM = value;
            if (m_animBGMAbs != null)
            {
                // The frame is ten times the value, rounded up; for example 0.35 gives 3.5 and
                // frame 4, while a whole slider step of 3 gives frame 30.
                var frame = Mathf.CeilToInt(10 * value);
                m_animBGMAbs.StartSiblingAnimGoStop(frame, frame);
            }

            // Fires last, so a listener that reads volumeBGM already sees the new value.
            if (onCallbackChangeBGM != null) onCallbackChangeBGM(value);
        }

        public void OnCallback_ChangeValueSE(float value)
        {
            volumeSE = value;
            if (m_animSEAbs != null)
            {
                var frame = Mathf.CeilToInt(10 * value);
                m_animSEAbs.StartSiblingAnimGoStop(frame, frame);
            }

            if (onCallbackChangeSE != null) onCallbackChangeSE(value);
        }

        public void OnCallback_ChangeValueVoice(float value)
        {
            volumeVoice = value;
            if (m_animVoiceAbs != null)
            {
                var frame = Mathf.CeilToInt(10 * value);
                m_animVoiceAbs.StartSiblingAnimGoStop(frame, frame);
            }

            if (onCallbackChangeVoice != null) onCallbackChangeVoice(value);
        }

        /// <summary>
        /// Registered as the BGM slider's touch-up listener; releasing the slider adds nothing
        /// beyond what the change handler already did, and the same holds for SE and Voice.
        /// </summary>
        public void OnCallback_TouchUpBGM()
        {

        }

        public void OnCallback_TouchUpSE()
        {

        }

        public void OnCallback_TouchUpVoice()
        {

        }

        #endregion

        #endregion	// 表示の更新.
    }
}
