using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	///　アクティブイベント Spa の演出設定
	/// </summary>
	public class DyActiveSpaSetting : ScriptableObject
	{
		/// <summary>
		/// Spa開始時 Camera
		/// </summary>
		public int multiStartCamera = 0;

		/// <summary>
		/// Spa終了時 Camera
		/// </summary>
		public int multiEndCamera = 1;

		/// <summary>
		/// 操作回数
		/// </summary>
		public int multiMoveCount = 30;

		/// <summary>
		/// 移動時間
		/// </summary>
		public float multiMoveSecond = 0.3f;

		/// <summary>
		/// 回転量上限
		/// </summary>
		public float singleRollLimit = 160.0f;

		/// <summary>
		/// ガイド表示時間
		/// </summary>
		public float guideDisplaySecond = 2.0f;
	}
}
