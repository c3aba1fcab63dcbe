/*
 * Displays the current time as text, formatted by Utility from the current Unix time. The text
 * refreshes every half second of TimeWrapper time and also on the first Update after the component
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 時計
    /// </summary>
    public class CommonMenuClock : LayoutUGUIScriptBase {
        const float UPDATE_INTERVAL = 0.5f;// 更新間隔            

        [SerializeField] Text m_text;       //!< テキスト
        float m_deltaTime;              //!< 更新時間計測用

        void Update() {
            m_deltaTime += TimeWrapper.deltaTime;
            if( UPDATE_INTERVAL <= m_deltaTime ) {
                m_deltaTime = 0;
                SetTime( Utility.GetCurrentUnixTime() );
            }
        }

        void OnEnable() {
            // Starting the timer at the full interval makes the first Update refresh the text at
            // once.
            m_deltaTime = UPDATE_INTERVAL;
        }

        // 時間設定
        public void SetTime( long unixTime ) {
            m_text.text = Utility.GetTimeStringFromUNIXTime( unixTime );
        }
    }
}
