/*
 * Places the attached Camera each frame from the selected MayaCameraData entry. It derives a
 * vertical field of view from the film aperture and focal length. It then converts the zoom-out
 * and zoom-in points with Maya2Unity, blends them by zoomRate and aims the camera along the
 * blended line of sight. Because it runs in edit mode too, inspector edits show at once.
 */
using LanbeTix;
using UnityEngine;


namespace LandeLor.Game.Sh
{
    /// <summary>
    /// １カメラ
    /// </summary>
    [ExecuteInEditMode]
    public class ShCamera : MonoBehaviour
    {
        [System.Serializable]
        public class MayaCameraData
        {
            // zoomOut はバトルルートで撮影地点.
            // zoomIn は結果表示で使用.

            public string name;
            public Vector3 zoomOutPosition;
            public Vector3 zoomOutTarget;
            public Vector3 zoomInPosition;
            public Vector3 zoomInTarget;
            public float verticalFilmAperture = 0.945f;//ミリ
            public float focalLength = 67.176f;//ミリ.

			// ゲームオブジェクトとしてmayaカメラを作り、キーで作った位置に合わせて値を入れる.
			// ゲーム内では、前方向、左手系座標、cm、座標にする.
        }

        /// <summary>
        /// Index into mayaCameraData, so the array must hold at least activeCameraID + 1 entries.
        /// </summary>
        [Range(0, 2)]
        public int activeCameraID;
        public MayaCameraData[] mayaCameraData;
        /// <summary>
        /// Going by the Lerp calls in Update, 0 gives the zoomIn points and 1 gives the zoomOut
        /// points.
        /// </summary>
        [Range(0f, 1f)]
	    public float zoomRate;//0=zoomOut時、１＝zoomIn時.

		private Camera mCamera;

		/// <summary>
		/// camera取得.
		/// </summary>
		public Camera myCamera {
			get{return mCamera;}
		}


		private void Start()
		{
			mCamera=gameObject.GetComponent<Camera> ();
		}

		/// <summary>
		/// Update.
		/// </summary>
		private void Update()
		{
			Camera camera = mCamera;
			MayaCameraData mayaCameraData = this.mayaCameraData[this.activeCameraID];

			// カメラパラメーター計算
			float scale = 0.5f * mayaCameraData.verticalFilmAperture;
			float height = mayaCameraData.focalLength * 0.03937f;
			float tangent = scale / height;
			// With the defaults: 0.4725 / (67.176 × 0.03937 ≈ 2.645) ≈ 0.1787, atan ≈ 0.1768 rad,
			// so fov ≈ 20.3°.
			float fov = 2.0f * Mathf.Atan(tangent) * Mathf.Rad2Deg;

			// 世界座標計算
			Vector3 zoomPosition1 = Maya2Unity(mayaCameraData.zoomOutPosition);
			Vector3 zoomTarget1 = Maya2Unity(mayaCameraData.zoomOutTarget);
			Vector3 zoomPosition2 = Maya2Unity(mayaCameraData.zoomInPosition);
			Vector3 zoomTarget2 = Maya2Unity(mayaCameraData.zoomInTarget);
			Vector3 position = Vector3.Lerp(zoomPosition2, zoomPosition1, this.zoomRate);
			Vector3 target = Vector3.Lerp(zoomTarget2, zoomTarget1, this.zoomRate);

			// 回転計算
			Vector3 direction = target - position;
			direction.Normalize();
			// A shortest-arc turn from +Z, so roll comes from that arc and not from any up vector.
			Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, direction);

			// 結果反映
			camera.fieldOfView = fov;
			camera.transform.rotation = rotation;
			camera.transform.position = position;
		}

		/// <summary>
		/// maya座標をunity座標に
		/// </summary>
		/// <returns>The to unity.</returns>
		/// <param name="maya">Maya.</param>
		private Vector3 Maya2Unity(Vector3 maya)
		{
			Vector3 unity = maya;
			// Example: (100, 200, 300) becomes (1, 2, -3).
			unity.z *= -1f;//右出し左座標を前出し右座標に.
			unity *= 0.01f;// cm をｍに.
			return unity;
		}
    }
}
