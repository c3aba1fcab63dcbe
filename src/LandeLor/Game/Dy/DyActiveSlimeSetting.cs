/*
 * Holds the slime event's tunable values as a Unity asset, which is loaded by name and read for
 * the time limit, guide switch, idle delay, clear count, drag scale and depth, result costume and
 * camera parameters.
 */
namespace LandeLor.Game.Dy
{
	public class DyActiveSlimeSetting : UnityEngine.ScriptableObject
	{
		// カメラボタン押下時にカメラ設定を再設定する
		public bool isCameraReset = false;

		// 制限時間
		public int maxTime = 99;
		
		// 操作説明表示時間
		public float guideDisplaySecond = 2.0f;
		
		// 放置リアクションまでの秒数
		public float noTouchWait = 5.0f;

		//　クリアに必要なスライムの撃破数
		public int slimeCount = 2;

		// スワイプ中のローカルスケール
		public float swipeScale = 0.3f;

		// スワイプで指を追尾するカメラスクリーンのZ
		public float swipeScreenZ = 0.75f;

		//裸衣装情報
		public int nakedCostumeID = 6100542;

		// アクティブカメラ
		public float cameraAngleXMin = -40.0f;
		public float cameraAngleXMax = 12.0f;
		public float cameraRadius = 2.0f;
		public float cameraRadiusMin = 1.2f;
		public float cameraRadiusMax = 3.0f;
		public float cameraAngleSpeed = 1.0f;
		public float cameraRadiusSpeed = -0.6f;
		public float cameraHeight = 0.7f;
	}
}
