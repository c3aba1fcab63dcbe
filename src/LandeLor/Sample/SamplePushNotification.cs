/*
 * A device test scene combining push notification registration, a screen resolution switch and a
 * large WWW download. A per-frame delegate, mUpdater, is idle by default. After "登録" is pressed,
 * it polls Platform for the device token every frame until a non-empty one arrives, then goes idle
 * again. OnGUI also lets the user edit the sender ID and URL and start or dispose the download.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Core;

namespace LandeLor.Sample
{
	/// <summary>
	/// プッシュ通知サンプル
	/// </summary>
	public class SamplePushNotification : MainSceneBase
	{
		string mDeviceToken;
		/// <summary>
		/// Called once per frame from Update; swapping it changes what Update does.
		/// </summary>
		System.Action mUpdater;
		string mSenderId;


		/// <summary>
		/// テストURL
		/// </summary>
		string mURL = "http://dev-server.example/cdndir/ios/database/database_00000000";	// 実データ（100MB）

		WWW mWWW;

		
		void Start()
		{
			mSenderId = "YOUR_SENDER_ID";
			mDeviceToken = "???";
			mUpdater = Update_Idle;
		}
		
		void Update()
		{
			mUpdater();
		}
		
		void Update_Idle()
		{
		}
		
		void Update_ReceiveToken()
		{
			// Polled each frame after registration; an empty string means the token has not
			// arrived yet.
			mDeviceToken = Platform.GetRemoteNotificationToken();
			if(mDeviceToken == string.Empty)
				return;
			
			mUpdater = Update_Idle;
		}
		
		void OnGUI()
		{
			int size = GUI.skin.label.fontSize;
			// Title, buttons and token use a font of 5% of the screen width; the size is restored
			// before the resolution label.
			GUI.skin.label.fontSize = (int)(Screen.width * 0.05f);
			GUI.Label(GUIUtil.PercentageRect(0, 0, 100, 10), "Sample Push Notification");
			if(GUI.Button(GUIUtil.PercentageRect(0, 20, 30, 10), "登録"))
			{
				Platform.RegisterRemoteNotification(mSenderId);
				mUpdater = Update_ReceiveToken;
			}
			if(GUI.Button(GUIUtil.PercentageRect(30, 20, 30, 10), "解除"))
				Platform.UnregisterRemoteNotification();
			mSenderId = GUI.TextField(GUIUtil.PercentageRect(30, 30, 50, 10), mSenderId);
			GUI.Label(GUIUtil.PercentageRect(0, 50, 100, 20), "トークン：" + mDeviceToken);

			GUI.skin.label.fontSize = size;
			GUI.Label(GUIUtil.PercentageRect(0, 60, 100, 10), "Size = " + Screen.width + " x " + Screen.height);


			// デバッグ時間短縮用。画面解像度を下げる
			{
				bool next = false;
				float margin = LanbeTix.Gfx.RenderManager.startHeight;
				if(GUI.Button(GUIUtil.PercentageRect(0, 70, 20, 10), "960"))
				{
					margin = 960f;
					next = true;
				}
				if(GUI.Button(GUIUtil.PercentageRect(20, 70, 20, 10), "1280"))
				{
					margin = 1280f;
					next = true;
				}
				if(GUI.Button(GUIUtil.PercentageRect(40, 70, 20, 10), "default"))
				{
					margin = LanbeTix.Gfx.RenderManager.startHeight;
					next = true;
				}
				if(next)
				{
					// The chosen height is divided by the startup height, and the result is capped
					// at 1 so it never scales up. For example, a startup size of 1080x1920 with
					// "960" gives a scale of 0.5 and 540x960. "default" gives a scale of 1.
					float scale = margin / LanbeTix.Gfx.RenderManager.startHeight;
					if(scale > 1.0f) scale = 1.0f;
					Vector2 size2 = Vector2.zero;
					size2.x = LanbeTix.Gfx.RenderManager.startWidth * scale;
					size2.y = LanbeTix.Gfx.RenderManager.startHeight * scale;
					LanbeTix.Gfx.RenderManager.ChangeResolution(size2, 0);
				}
			}
			

			if(GUI.Button(GUIUtil.PercentageRect(0, 80, 20, 10), "Start"))
			{
				StartCoroutine(Co_WWW());
			}
			if(GUI.Button(GUIUtil.PercentageRect(20, 80, 20, 10), "Dispose"))
			{
				if(mWWW != null)
				{
					Debug.LogWarning("Dispose Start");
					mWWW.Dispose();
					Debug.LogWarning("Dispose End");
					mWWW = null;
				}
			}
			mURL = GUI.TextField(GUIUtil.PercentageRect(0, 90, 100, 10), mURL);
		}

		IEnumerator Co_WWW()
		{
			// Assigned to the field so the "Dispose" button can reach the request while it is in
			// flight.
			mWWW = new WWW(mURL);

			Debug.LogWarning("Start URL : " + mURL);
			yield return mWWW;
			Debug.LogWarning("End error=" + mWWW.error);
			// Reports the byte count, or "????" when bytes is null.
			Debug.LogWarning("WWW bytes=" + (mWWW.bytes == null ? "????" : mWWW.bytes.Length.ToString()));
		}
	}
}
