// Stand-in for WebViewObject (the unity-webview plug-in, a native web view laid over the game screen): no page
// is shown or fetched; it keeps the URL it was asked to load, its margins and visibility, and hands a message
// from the page (CallFromJS, what the page's script sends) to the callback given to Init.
using UnityEngine;

/// <summary>The web view plug-in's component, with the members the game calls.</summary>
public class WebViewObject : MonoBehaviour
{
	/// <summary>Receives a message from the page.</summary>
	public delegate void Callback(string msg);

	Callback mCallback;
	bool mVisibility;

	/// <summary>The URL last asked to load (null before any).</summary>
	public string url { get; private set; }

	/// <summary>The margins from the screen edges in pixels: left, top, right, bottom.</summary>
	public int marginLeft { get; private set; }
	public int marginTop { get; private set; }
	public int marginRight { get; private set; }
	public int marginBottom { get; private set; }

	/// <summary>Sets the view up; cb receives the messages the page sends.</summary>
	public void Init(Callback cb = null)
	{
		mCallback = cb;
	}

	/// <summary>Loads a page.</summary>
	public void LoadURL(string url)
	{
		this.url = url;
	}

	/// <summary>Places the view by its margins from the screen edges.</summary>
	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	/// <summary>Shows or hides the view.</summary>
	public void SetVisibility(bool v)
	{
		mVisibility = v;
	}

	public bool GetVisibility()
	{
		return mVisibility;
	}

	/// <summary>A message from the page (the page's script calls this through the plug-in).</summary>
	public void CallFromJS(string message)
	{
		if (mCallback != null)
		{
			mCallback(message);
		}
	}
}
