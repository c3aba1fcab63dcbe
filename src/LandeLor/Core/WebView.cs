/*
 * Wraps a WebViewObject so a page can be shown in a screen rectangle and its messages forwarded to
 * one callback. Initialize must run before any other member, because they all call through
 * mObject. Destroy clears the callback and object, after which another Initialize is needed.
 */
using System;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Core
{
	/// <summary>
	/// Webビュー(プラグインの WebViewObject)の操作.
	/// 位置は画面左上を原点としたピクセルの矩形で指定する. ページからのメッセージは Initialize のコールバックに届く.
	/// </summary>
	public class WebView
	{
		WebViewObject mObject;
		Action<string> mCallback;

		/// <summary>表示中か.</summary>
		public bool visible { get; private set; }

		/// <summary>WebViewObject を使えるようにする. callback はページからのメッセージを受け取る.</summary>
		public void Initialize(WebViewObject webViewObject, Action<string> callback)
		{
			mObject = webViewObject;
			mCallback = callback;
			// The plugin is given this class's OnMessage rather than the callback itself, so
			// clearing mCallback in Destroy stops delivery.
			mObject.Init(OnMessage);
			// The view starts hidden, and LoadURL is what makes it visible.
			SetVisibility(false);
		}

		void OnMessage(string msg)
		{
			if (null != mCallback)
			{
				mCallback(msg);
			}
		}

		/// <summary>表示する矩形を画面のピクセル(左上原点)で指定する.</summary>
		public void SetScreenRect(int x, int y, int width, int height)
		{
			// The plugin takes margins, so right and bottom are derived from the screen size; on a
			// 1080x1920 screen, x=10 and width=100 give a right margin of 970, and y=20 and
			// height=50 give a bottom margin of 1850.
			mObject.SetMargins(x, y, Screen.width - (x + width), Screen.height - (y + height));
		}

		/// <summary>表示する矩形を基準画面サイズ(SystemManager.BaseScreenSize)の座標(左上原点)で指定する.</summary>
		public void SetBaseScreenRect(int x, int y, int width, int height)
		{
			Vector2 baseSize = SystemManager.BaseScreenSize;
			// Each axis scales separately; for example, if the base width is 720 and Screen.width
			// is 1080, sx is 1.5 and a base x of 100 becomes 150 pixels after rounding.
			float sx = Screen.width / baseSize.x;
			float sy = Screen.height / baseSize.y;
			SetScreenRect(Mathf.RoundToInt(x * sx), Mathf.RoundToInt(y * sy), Mathf.RoundToInt(width * sx), Mathf.RoundToInt(height * sy));
		}

		/// <summary>ページを読み込んで表示する.</summary>
		public void LoadURL(string url)
		{
			mObject.LoadURL(url);
			SetVisibility(true);
		}

		/// <summary>表示・非表示を切り替える.</summary>
		public void SetVisibility(bool v)
		{
			visible = v;
			mObject.SetVisibility(v);
		}

		/// <summary>WebViewObject を破棄する.</summary>
		public void Destroy()
		{
			// Visibility and callback are cleared even when there is no object, so Destroy may be
			// called more than once.
			visible = false;
			mCallback = null;
			if (null != mObject)
			{
				UnityEngine.Object.Destroy(mObject);
				mObject = null;
			}
		}
	}
}
