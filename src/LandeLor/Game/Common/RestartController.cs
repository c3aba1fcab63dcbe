/*
 * Runs one guarded screen transition on the singleton instance. Touch input is disabled, the
 * screen fades out, an optional clear coroutine registered beforehand runs, then the screen fades
 * back in and touch is restored. Callers set callbackClear and IsUnloadUI before calling
 * GoToTitle. The transition consumes and resets both, so each registration applies to one run
 * only.
 */
using System;
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
    //リスタートコントローラ
    public class RestartController : SingletonMonoBehaviour<RestartController>
    {
        //多重実行防止
        private bool m_isExecuting = false;

        //クリア処理
        private Func<bool, IEnumerator> m_callbackClear = null;
        //クリア処理内でUIアンロードを行うかのフラグ
        private bool m_isUnloadUIInClear = false;

        private SceneAsyncLoader asyncLoader;

        //=================================================================================
        //ゲームホームへ戻る
        //=================================================================================
        public static void GoToTitle()
        {
            Instance.GoToTitleImp();
        }

        //コールバックセッター
        public static Func<bool, IEnumerator> callbackClear
        {
            set { Instance.m_callbackClear = value; }
        }

        //UIアンロードフラグセッター
        public static bool IsUnloadUI
        {
            set { Instance.m_isUnloadUIInClear = value; }
        }

        //実行中フラグゲッター
        public bool IsExecuting
        {
            get { return m_isExecuting; }
        }

        //ゲームホームへ戻る処理
        private void GoToTitleImp()
        {
            StartCoroutine(Co_GoToTitleImp());
        }

        private IEnumerator Co_GoToTitleImp()
        {
            //二重実行防止
            if (IsExecuting)
            {

                yield break;
            }
            // Set before any yield and cleared only at the very end, so a second GoToTitle during
            // the fades or the callback exits at once instead of starting a parallel transition.
            m_isExecuting = true;

            //タッチを無効化
            MenuTouchManager.Instance.SetEnableApply(1, false);

            //フェードアウト開始
            GameManager.FadeOut(0.4f);

            //フェードアウト待ち
            while (GameManager.IsFading())
            {

                // Polled once per frame until the 0.4 s fade-out completes; the callback must not
                // start while the screen is still visible.
                yield return null;

            }

            //クリア処理実行
            if (m_callbackClear != null)
            {
                //クリア処理
                yield return StartCoroutine(m_callbackClear(m_isUnloadUIInClear));

                //フラグ初期化
                m_isUnloadUIInClear = false;
            }
            // The callback, awaited above with the unload flag, is cleared whether or not it ran.
            // Each registration therefore serves one transition, and a later call without a new
            // registration only fades out and back in.
            m_callbackClear = null;

            //フェードイン開始
            GameManager.FadeIn(0.4f);

            //フェードイン待ち
            while (GameManager.IsFading())
            {

                yield return null;

            }

            //タッチを有効化
            MenuTouchManager.Instance.SetEnableApply(1, true);
            m_isExecuting = false;
        }

        //ホームルームかのフラグゲッター
        private bool IsHome
        {
            get { return DyScene.Instance != null; }
        }
    }
}
