/*
 * Estimates the server's current time in Unix seconds from the last known server time plus the
 * local time elapsed since it was recorded.
 */
using System;
using LanbeTix;

namespace LandeLor.Game.Common
{
    //=================================================================================
    //! @brief 時刻管理
    //=================================================================================
    public class TimeUtility : Singleton<TimeUtility>, IDisposable
    {

        public long latestServerTime = 0;

        public long startTime = 0;

        //=================================================================================
        //! @brief デストラクタ
        //=================================================================================
        public void Dispose()
        {
        }

        //=================================================================================
        //! @brief 現在の時刻（unixtime秒で返す）
        //=================================================================================
        public static long GetCurrentTime()
        {
            if (TimeUtility.Instance != null)
            {
                // Server time plus local seconds since startTime: latestServerTime 1000 with
                // startTime 500, read at local time 530, gives 1030.
                return TimeUtility.Instance.latestServerTime + (Utility.GetCurrentUnixTime() - TimeUtility.Instance.startTime);
            }
            else
            {
                // Falls back to the plain local Unix time when no instance is available.
                return Utility.GetCurrentUnixTime();
            }
        }
    }
}
