/*
 * Opens the game's official community on Android. If the community app can be launched, it opens
 * the app's community page through a VIEW intent; otherwise it opens a web landing page. Both
 * routes carry the same game ID and return scheme.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	public class LobiCommunityBridge
	{
		// 公式コミュニティを開く
		private void OpenOfficialCommunity_android()
		{
			const string gameId = "majigirl";
			const string backScheme = "belletra.majigirl://jp.co.belletra.majigirl:";

			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			using (var packageManager = unityActivity.Call<AndroidJavaObject>("getPackageManager")) {
				AndroidJavaObject lobiIntent = null;
				// getLaunchIntentForPackage gives null when the package isn't installed, and any
				// exception here is swallowed, so both cases lead to the browser fallback.
				try {
					lobiIntent = packageManager.Call<AndroidJavaObject>(
						"getLaunchIntentForPackage",
						"com.kayac.nakamap");
				} catch (Exception) {

				}
				if (lobiIntent == null) {
					Application.OpenURL("https://web.lobi.co/special/community-lp/" + gameId + "?backScheme=" + backScheme);
				} else {
					// The launch intent only served as an installed check, so it is disposed, and
					// a separate intent with the deep-link URI is started.
					lobiIntent.Dispose();

					using (var intent = new AndroidJavaObject("android.content.Intent")) {
						using (var uri = new AndroidJavaClass("android.net.Uri")) {
							intent.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW");
							intent.Call<AndroidJavaObject>("setData", uri.CallStatic<AndroidJavaObject>("parse", "lobi://game_community?gameId=" + gameId + "&backScheme=" + backScheme));
							unityActivity.Call("startActivity", intent);
						}
					}
				}
			}
		}
		
		// 公式コミュニティを開く
		public void officialCommunityHandler()
		{
			OpenOfficialCommunity_android();
		}

	}
}
