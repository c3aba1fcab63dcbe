/*
 * Plays one of several preset layout animations, chosen by DemoID, on a layout runtime, and
 * reports through isPlaying when it has finished. Update runs a swappable step. Update_Standby
 * waits until the runtime is ready, gathers one AbsoluteLayout per entry of m_viewIdList and
 * disables each, then hands over to Update_Run. Update_Run ends the current demo once its check
 * layout stops playing. Play must only be called after that gathering step, since it indexes the
 * gathered list by the DemoID value. PlayBattleCount writes the two wave numbers into the
 * battle-count layout before playing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// デモ演出ボード.
    /// </summary>
    public class ShUIDemo : LayoutUGUIScriptBase
    {
        /// <summary>
        /// 演出ID.
        /// </summary>
        public enum DemoID
        {
            /// <summary>
            /// Each value is used as an index into the gathered layout list, so m_viewIdList must
            /// name the views in this same order.
            /// </summary>
            BattleStart = 0,
            BattleCount,
            BossAppear,
            StageClear,
            GameOver,
        }

        /// <summary>
        /// 対象Viewリスト.
        /// </summary>
        [UnityEngine.SerializeField]
        List<string> m_viewIdList;

        /// <summary>
        /// 再生対象Layoutリスト.
        /// </summary>
        List<AbsoluteLayout> mLayoutList;
        /// <summary>
        /// 現在の演出ID.
        /// </summary>
        DemoID mDemoId;

        /// <summary>
        /// プレイ中.
        /// </summary>
        public bool isPlaying { get; private set; }

        /// <summary>
        /// プレイ中のメインLayout.
        /// </summary>
        AbsoluteLayout mPlayingLayout;
        /// <summary>
        /// プレイ中のバトル回数チェックLayout.
        /// </summary>
        AbsoluteLayout mPlayingCheckLayout;

        /// <summary>
        /// レイアウトのランタイム.
        /// </summary>
        LayoutUGUIRuntime mRuntime;

        /// <summary>
        /// Current per-frame step: Update_Standby until the layouts are gathered, then Update_Run.
        /// </summary>
        System.Action mUpdate;

        /// <summary>
        /// 現在の戦闘回数.
        /// </summary>
        int mCurrentBattleCount;
        /// <summary>
        /// 最大戦闘回数.
        /// </summary>
        int mMaxBattleCount;

        void Awake()
        {
            mUpdate = Update_Standby;

            mRuntime = GetComponent<LayoutUGUIRuntime>();

            mLayoutList = new List<AbsoluteLayout>();
        }
        public void Update()
        {
            mUpdate();
        }

        void Update_Standby()
        {
            if ( mRuntime.IsReady == false )
            {
                return;
            }

            // Layouts are added in list order, which is what lets a DemoID value index them later;
            // each one starts disabled.
            for (int i = 0; i < m_viewIdList.Count; ++i )
            {
                AbsoluteLayout l = mRuntime.Layout.FindViewById(m_viewIdList[i]) as AbsoluteLayout;
                mLayoutList.Add(l);

                l.enabled = false;
            }

            mUpdate = Update_Run;
        }

        void Update_Run()
        {
            // 終了チェック
            if ( isPlaying == true )
            {
                // The demo counts as finished when the first child of the main layout stops
                // playing, not the main layout itself; the main layout is then stopped, disabled
                // and forgotten.
                if ( mPlayingCheckLayout.IsPlaying() == false )
                {
                    mPlayingLayout.StopAllAnim();

                    mPlayingLayout.enabled = false;
                    mPlayingLayout = null;
                    mPlayingCheckLayout = null;

                    isPlaying = false;
                }
            }
        }

        /// <summary>
        /// 演出再生.
        /// </summary>
        /// <param name="demoId"></param>
        public void Play( DemoID demoId )
        {
            isPlaying = true;

            mDemoId = demoId;

            // Disabling every layout first means a Play during another demo simply replaces it.
            for ( int i = 0 ; i < m_viewIdList.Count ; ++i )
            {
                mLayoutList[i].enabled = false;
            }
            int index = (int)demoId;

            mPlayingLayout = mLayoutList[index];
            mPlayingLayout.enabled = true;
            // Child 0 becomes the layout whose playback Update_Run watches to decide when the demo
            // ends.
            mPlayingCheckLayout = mPlayingLayout[0] as AbsoluteLayout;

            // Animations are started on the whole runtime layout between the in-start and out-end
            // labels, while every layout but the selected one stays disabled.
            mRuntime.Layout.StartAllAnimGoStop(ViewBase.ANIMLABEL_IN_START, ViewBase.ANIMLABEL_OUT_END);
        }

        /// <summary>
        /// 戦闘回数演出.
        /// </summary>
        /// <param name="current"></param>
        /// <param name="max"></param>
        public void PlayBattleCount(int current, int max)
        {
            bool displayQuestion = false;
            {
                ShMissionEventGenerator.WaveDisplayType waveDispType = SingletonBehaviour<ShMissionEventController>.Instance.waveDisplayType;
                // Only the RightQuestion display type turns on the question mark for the maximum;
                // every other type shows the number.
                switch (waveDispType)
                {
                case ShMissionEventGenerator.WaveDisplayType.RightQuestion:
                    {
                        displayQuestion = true;
                    }
                    break;
                default:
                    {}
                    break;
                }
            }

            // Both counts are clamped to 0..99 because the layout has only a one-digit view and a
            // two-digit pair; for example 120 becomes 99.
            mCurrentBattleCount = Mathf.Clamp(current, 0, 99);
            mMaxBattleCount = Mathf.Clamp(max, 0, 99);

            SetupBattleCountValue(mCurrentBattleCount, "num_wave");
            SetupBattleCountValue(mMaxBattleCount, "num_wave_max_", displayQuestion);

            Play( DemoID.BattleCount );
        }

        /// <summary>
        /// Fills one number in the battle-count layout using three child views named baseName plus
        /// "1" (single digit), "10" (tens) and "01" (ones), enabling either the single view or the
        /// pair. For example 7 puts digit 7 in the "1" view, while 37 puts 3 in "10" and 7 in "01".
        /// With displayQuestion set, only the single view is enabled and it carries the question
        /// image whatever the count.
        /// </summary>
        void SetupBattleCountValue(int count, string baseName, bool displayQuestion = false)
        {
            AbsoluteLayout l = mLayoutList[(int)DemoID.BattleCount];

            AbsoluteLayout intValue = l.FindViewById(baseName + "1") as AbsoluteLayout;
            AbsoluteLayout decimal10Value = l.FindViewById(baseName + "10") as AbsoluteLayout;
            AbsoluteLayout decimal01Value = l.FindViewById(baseName + "01") as AbsoluteLayout;

            if (displayQuestion)
            {
                intValue.enabled = true;
                decimal10Value.enabled = false;
                decimal01Value.enabled = false;

                {
                    ImageView iv = intValue[0] as ImageView;
                    SetQuestionImage(iv);
                }

                return;
            }

            if ( 10 > count )
            {
                ImageView iv = intValue[0] as ImageView;
                SetNumberImage(iv, count);

                intValue.enabled = true;
                decimal10Value.enabled = false;
                decimal01Value.enabled = false;
                return;
            }
            else
            {
                int int10_ = count / 10;
                int int01_ = count % 10;

                ImageView iv = decimal10Value[0] as ImageView;
                SetNumberImage(iv, int10_);

                iv = decimal01Value[0] as ImageView;
                SetNumberImage(iv, int01_);

                decimal01Value.enabled = true;
                decimal10Value.enabled = true;
                intValue.enabled = false;
            }
        }

        /// <summary>
        /// Points the RawImageEx under the image view at the atlas region found by a UV name built
        /// from a fixed prefix plus the digit, so num must name an existing entry, 0 to 9 as called
        /// here.
        /// </summary>
        void SetNumberImage(ImageView iv, int num)
        {
            RawImageEx rawImage = iv.UguiInfo.RectTrans.GetComponent<RawImageEx>();

            TexUVData uvData;

            string uvName = "mv2_txt_num" + num.ToString();
            uvData = mRuntime.UvMan.GetUVData(uvName);

            rawImage.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
        }

        /// <summary>
        /// Same as SetNumberImage but always uses one fixed UV entry instead of a digit entry.
        /// </summary>
        void SetQuestionImage(ImageView iv)
        {
            RawImageEx rawImage = iv.UguiInfo.RectTrans.GetComponent<RawImageEx>();

            TexUVData uvData;

            string uvName = "mv2_txt_num10";
            uvData = mRuntime.UvMan.GetUVData(uvName);

            rawImage.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
        }
    }
}
