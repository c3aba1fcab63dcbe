using UnityEngine;

namespace LandeLor.Game.Dy
{
    /// <summary>
	/// DyActiveWakeup設定動作
	/// </summary>
    public class DyActiveWakeupSetting : ScriptableObject
    {
        /// <summary>
        /// シナリオ上の最大演出時間
        /// </summary>
        public int maxTime = 99;

        /// <summary>
        /// ガイドの表示秒数
        /// </summary>
        public float guideDisplaySecond = 2.0f;
    }
}
