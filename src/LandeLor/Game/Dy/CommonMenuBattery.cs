/*
 * Shows the device battery level as a whole percentage. The text refreshes every 60 seconds of
 * TimeWrapper time, and also on the first Update after the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// バッテリー
	/// </summary>
	public class CommonMenuBattery : LayoutUGUIScriptBase {
		const float UPDATE_INTERVAL = 60.0f;//!< 更新間隔

		[SerializeField] Text m_text;       //!< テキスト
        float m_deltaTime;              //!< 更新時間計測用

        void Update() {
            m_deltaTime += TimeWrapper.deltaTime;
            if( UPDATE_INTERVAL <= m_deltaTime ) {
                m_deltaTime = 0;
                // The level is scaled and truncated, so 0.734 is shown as "73%".
                m_text.text = ( int )( 100.0f * GetBatteryLevel() ) + "%";
            }
        }

        void OnEnable() {
            // Starting the timer at the full interval forces a refresh on the first Update.
            m_deltaTime = UPDATE_INTERVAL;
        }

        float GetBatteryLevel() {
            // Monitoring is switched on only for the duration of the read.
            Platform.EnableBatteryMonitoring( true );
            float level = Platform.GetBatteryLevel();
            Platform.EnableBatteryMonitoring( false );
            return level;
        }
	}
}
