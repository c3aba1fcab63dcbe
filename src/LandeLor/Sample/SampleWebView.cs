/*
 * A WebView test scene. "Init" creates a WebView bound to the serialized webViewObject and sets
 * its base screen rect. "Load" opens the URL from the text field. The visibility and destroy
 * buttons appear only while a WebView exists, and "Destroy" clears the reference.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Core;

namespace LandeLor.Sample
{
	/// <summary>
	/// WebViewサンプル
	/// </summary>
	public class SampleWebView : MainSceneBase
	{
		[SerializeField] WebViewObject webViewObject;
		
		string mURL;
		WebView mWebView;
		
		protected override void DoAwake()
		{
			mURL = "http://www.company.example";
		}
		
		protected override void DoOnGUI()
		{
			mURL = GUI.TextField(GUIUtil.PercentageRect(0, 0, 100, 10), mURL);

			if(Button(0, 10, "Init"))
			{
				mWebView = new WebView();
				mWebView.Initialize(webViewObject, UserCallback);
				mWebView.SetBaseScreenRect(0, 480, 270, 400);
			}
			if(Button(20, 10, "Load") && mWebView != null)
			{
				mWebView.LoadURL(mURL);
			}
			if(mWebView != null)
			{
				if(Button(40, 10, "Visible:" + mWebView.visible) && mWebView != null)
				{
					mWebView.SetVisibility(!mWebView.visible);
				}
				if(Button(60, 10, "Destroy"))
				{
					mWebView.Destroy();
					mWebView = null;
				}
			}
		}

		void UserCallback(string msg)
		{
		}

		/// <summary>
		/// Draws a 20%-wide, 10%-high button at percentage position (x, y) and returns whether it
		/// was pressed this pass.
		/// </summary>
		bool Button(int x, int y, string name)
		{
			if(GUI.Button(GUIUtil.PercentageRect(x, y, 20, 10), name))
				return true;
			return false;
		}
	}
}
