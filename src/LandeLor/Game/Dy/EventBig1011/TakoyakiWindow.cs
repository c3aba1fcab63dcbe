/*
 * Wraps TakoyakiWndwView as a window, with data setters that forward to the view. Opening steps
 * through setup, restart, rebuild, and the main and sub appear animations, waiting on a view flag
 * after each step. After opening, a separate coroutine waits until everything is selected and all
 * animations have ended, plays the optional eat-up sound and closes the window. Closing runs the
 * leave animations in reverse order and clears the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1011
{
    /// <summary>
    /// タコ焼きウィンドウ.
    /// </summary>
    public class TakoyakiWindow : WindowBase
    {
        /// <summary>自身のビュー.</summary>
        [SerializeField]
        private TakoyakiWndwView m_myView;

        public void SetGetItemList(List<NetGetItemData> _dataList)
        {
            m_myView.SetGetItemList(_dataList);
        }

        public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
        {
            m_myView.SetSoundSetting(_soundSetting);
        }

        /// <summary>
        /// オープン処理を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator Co_Open()
        {
            // View setup runs only the first time; later opens reuse the ready view.
            if (!m_myView.isReady) {
                m_myView.Setup(null); // ビュー側の初期化処理を実行.
                while (!m_myView.isReady)
                {
                    // ウィンドウが使用可能になるのを待つ.
                    yield return null;
                }
            }

            // 再描画を開始する.
            m_myView.Restart();
            // 再描画が始まるまで待つ.
            while (m_myView.doRefreshing)
            {
                // Waits while doRefreshing is set after Restart, before rebuilding.
                yield return null;
            }

            // 再描画.
            m_myView.Rebuild();

            // 再描画が完了するのを待つ.
            while (m_myView.isRefreshing_)
            {
                yield return null;
            }

            // 再構築終了時の演出処理を実行.
            m_myView.AppearMain();
            // メイン画面出現演出が完了するのを待つ.
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }

            // サブ画面出現演出の準備.
            m_myView.AppearSub();
            // The watcher that follows is started without being awaited, so Co_Open finishes once
            // the sub appear animation has ended.
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }

            // ウォッチ後終了コルーチン開始.
            StartCoroutine(Co_WatchFinish());
        }

        /// <summary>
        /// クローズ処理を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator Co_Close()
        {
            // The sub screen leaves first, then the main screen, the reverse of the open order.
            m_myView.LeaveSub();
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }

            // 再描画終了時の演出処理を実行.
            m_myView.LeaveMain();
            // メイン画面退場演出が完了するのを待つ.
            while (m_myView.isPlayTransition)
            {
                yield return null;
            }
            // クリア.
            m_myView.Clear();
            // 再描画が始まるまで待つ.
            while (m_myView.doRefreshing)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 選択終了監視.
        /// </summary>
        private IEnumerator Co_WatchFinish()
        {
            // Closes only after every selection is made and no animation is still playing.
            while (!m_myView.isAllSelect)
            {
                yield return null;
            }

            // 演出中は待機.
            while(m_myView.isAnyPlayAnim)
            {
                yield return null;
            }

            // The sound is optional: a null setting or a missing Takoyaki_EatUp entry skips it,
            // and the window still closes.
            if(m_myView.soundSetting != null)
            {
                OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting("Takoyaki_EatUp");
                if(settingData != null)
                {
                    OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
                }
            }

            // ウィンドウを閉じる.
            CloseOwn();
        }
    }
}
