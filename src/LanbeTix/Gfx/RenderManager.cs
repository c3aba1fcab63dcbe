/*
 * Converts between app coordinates (screen height scaled to 1280 units, origin top left, y down)
 * and screen pixels (origin bottom left), always using the current Screen.height. It also records
 * the screen size once, on the first call that needs it, so later resolution changes do not alter
 * startWidth or startHeight.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 描画解像度の管理
	/// 起動時の画面の大きさ (startWidth / startHeight) を覚えておき、解像度の変更と、
	/// アプリ座標 (基準画面 1280 基準の高さ、左上原点・y 下向き) とスクリーン座標 (ピクセル、左下原点) の変換を行う。
	/// </summary>
	public static class RenderManager
	{
		/// <summary>アプリ座標の基準の高さ</summary>
		public const float APP_HEIGHT = 1280f;

		private static bool sIsInitialized;
		private static float sStartWidth;
		private static float sStartHeight;

		/// <summary>起動時の画面の幅 (ピクセル)</summary>
		public static float startWidth
		{
			get
			{
				Initialize();
				return sStartWidth;
			}
		}

		/// <summary>起動時の画面の高さ (ピクセル)</summary>
		public static float startHeight
		{
			get
			{
				Initialize();
				return sStartHeight;
			}
		}

		/// <summary>アプリ座標 1 あたりのスクリーンのピクセル数</summary>
		public static float renderingScale
		{
			// For example, a 720-pixel-high screen gives 720 / 1280 = 0.5625 pixels per app unit.
			get { return Screen.height / APP_HEIGHT; }
		}

		/// <summary>
		/// 解像度の変更 (refreshRate は表示装置のリフレッシュレートの希望、0 で指定なし)
		/// </summary>
		public static void ChangeResolution(Vector2 size, int refreshRate)
		{
			// The start size is recorded before SetResolution changes the screen.
			Initialize();
			Screen.SetResolution((int)size.x, (int)size.y, Screen.fullScreen, refreshRate);
		}

		/// <summary>
		/// アプリ座標からスクリーン座標へ
		/// </summary>
		public static Vector3 AppToScreenPosition(Vector3 appPosition)
		{
			float scale = renderingScale;
			// For example, app (100, 200) on a 720-high screen becomes (56.25, 720 - 112.5 =
			// 607.5); z passes through unchanged.
			return new Vector3(appPosition.x * scale, Screen.height - appPosition.y * scale, appPosition.z);
		}

		/// <summary>
		/// スクリーン座標からアプリ座標へ
		/// </summary>
		public static Vector3 ScreenToAppPosition(Vector3 screenPosition)
		{
			float scale = renderingScale;
			// Inverse of AppToScreenPosition.
			return new Vector3(screenPosition.x / scale, (Screen.height - screenPosition.y) / scale, screenPosition.z);
		}

		private static void Initialize()
		{
			if (sIsInitialized) {
				return;
			}
			sIsInitialized = true;
			sStartWidth = Screen.width;
			sStartHeight = Screen.height;
		}
	}
}
