/*
 * Holds the per-scene tuning that DyActiveHeroDrink reads: the time limit, the guide duration, the
 * KO event ID and the limits of the orbit camera.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	// シーン単位で変わる設定をここに記述する
	public class DyActiveHeroDrinkSetting : ScriptableObject
	{
		/// <summary>
		/// When true, the camera button passes SetCameraActiveParam along so the camera parameters
		/// can be applied again.
		/// </summary>
		public bool isCameraReset = false;

		[Header("ゲーム成立するための時間・・・これ経過するとCLEAR")]
		public int maxTime = 99;

		[Header("必要時に表示するガイド表示、何秒で消えるか")]
		public float guideDisplaySecond = 2f;

		public int KOEventID = 66030000;

		[Header("カメラ設定")]
		public float cameraAngleXMin = -40f;
		public float cameraAngleXMax = 12f;
		public float cameraRadius = 2f;
		public float cameraRadiusMin = 1.2f;
		public float cameraRadiusMax = 3f;
		public float cameraAngleSpeed = 1f;
		public float cameraRadiusSpeed = -0.6f;
		public float cameraHeight = 0.7f;
	}
}
