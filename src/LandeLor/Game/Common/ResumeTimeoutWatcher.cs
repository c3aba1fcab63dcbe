/*
 * Measures how long the app stayed in the background and, when the gap exceeds TimeoutSecond,
 * raises NetController's resume-timeout flag once and switches itself off. A pause records
 * realtimeSinceStartup and the resume compares against it. For example, paused at 100 s and
 * resumed at 2000 s gives 1900, which is over the default 1800 and triggers the error.
 */
using LanbeTix;
using UnityEngine;
using LandeLor.Net;

namespace LandeLor.Game.Common
{
    public class ResumeTimeoutWatcher : MonoBehaviour
    {
        private float m_resumeTime = 0.0f;

        private float m_timeoutSecond = 1800.0f;

        //=================================================================================
        //! @brief タイムアウト秒数
        //=================================================================================
        public float TimeoutSecond
        {
            get { return m_timeoutSecond; }
            set { m_timeoutSecond = value; }
        }

        //=================================================================================
        //! @brief トリガーの有効化
        //=================================================================================
        public bool IsValid
        {
            get
            {
                return enabled;
            }
            set
            {
                // Validity is simply the component's enabled state; switching it off also clears
                // the resume-timeout flag.
                enabled = value;

                if (!enabled)
                {
                    NetController.Instance.IsResumeTimeout = false;
                }
            }
        }

        //=================================================================================
        //!@brief ポーズ
        //=================================================================================
        private void OnApplicationPause(bool pause)
        {
            // Checked explicitly, so a disabled watcher neither records a pause time nor reports a
            // timeout.
            if (!IsValid)
            {
                return;
            }

            if (pause)
            {
                //バックグラウンド移行は一旦記録
                m_resumeTime = TimeWrapper.realtimeSinceStartup;

            }
            else
            {
                //戻った時間の取得
                var diff = TimeWrapper.realtimeSinceStartup - m_resumeTime;

                //オーバーしているならエラーを出力
                if (diff > m_timeoutSecond)
                {
                    // SetError first disables the watcher, which clears the flag, and only then
                    // sets it, so the flag ends up true; reversing those two steps would leave it
                    // false.
                    SetError();
                }
            }
        }

        //=================================================================================
        //! @brief エラー設定
        //=================================================================================
        private void SetError()
        {
            //動かなくする
            IsValid = false;

            //タイムアウトを出すフラグを立てる
            NetController.Instance.IsResumeTimeout = true;
        }
    }
}
