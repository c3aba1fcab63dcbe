using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ゆううつ設定
	/// </summary>
	public class DyActiveDepressSetting : ScriptableObject
	{
		/// <summary>
		/// 制限時間
		/// </summary>
		public int maxTime = 99;

		/// <summary>
		/// 無操作待ち
		/// </summary>
		public float noTouchWait = 5.0f;

		/// <summary>
		/// リセットモーションモーフ時間
		/// </summary>
		public float resetMotionFadeSecond = 0.2f;

		/// <summary>
		/// ネックモーション最大角度
		/// </summary>
		public float neckShakeDegree = 10.0f;

		/// <summary>
		/// タッチ反応待ちを有効にするかどうか
		/// </summary>
		public bool isReactionWait = true;
	}
}
