// Platform: the device side of the framework. On a phone these calls went to native plug-ins; here:
// - preferences (InitializePreference / LoadPreference / SavePreference) keep their values through PlayerPrefs,
// - language, device name, OS version and device info come from .NET and the engine's SystemInfo,
// - application version, signatures and battery level are plain settings a host may set,
// - the indicator and the native log only keep their on/off state,
// - push notification: stand-in for the push-notification plug-in. Registering asks no service: no token ever
//   arrives, so GetRemoteNotificationToken answers an empty string.
using System.Globalization;
using UnityEngine;

namespace LanbeTix
{
	/// <summary>The device: preferences, language, device and application facts, battery, indicator, push notification.</summary>
	public static class Platform
	{
		static string s_preferenceName = string.Empty;

		/// <summary>The application's version (a host may set it).</summary>
		public static string applicationVersion = "1.0.0";

		/// <summary>The application's signing signatures as the device reports them (a host may set them; none by default).</summary>
		public static string signature = string.Empty;
		public static string signature2 = string.Empty;

		/// <summary>The battery level from 0 to 1 (a host may set it; a machine without battery reads as full).</summary>
		public static float batteryLevel = 1f;

		/// <summary>Whether battery monitoring is on.</summary>
		public static bool isBatteryMonitoring { get; private set; }

		/// <summary>Whether the native busy indicator is shown.</summary>
		public static bool isIndicatorShown { get; private set; }

		/// <summary>Whether the native plug-ins log.</summary>
		public static bool isLogEnabled { get; private set; }

		/// <summary>The sender id given to the last push-notification registration (null when not registered).</summary>
		public static string remoteNotificationSenderId { get; private set; }

		// ---- preferences ----

		/// <summary>Opens the preference file of that name (its keys are kept apart from other files').</summary>
		public static void InitializePreference(string name)
		{
			s_preferenceName = name ?? string.Empty;
		}

		static string PreferenceKey(string key)
		{
			return s_preferenceName + "/" + key;
		}

		/// <summary>The preference saved under the key (null when there is none).</summary>
		public static string LoadPreference(string key)
		{
			string k = PreferenceKey(key);
			return PlayerPrefs.HasKey(k) ? PlayerPrefs.GetString(k) : null;
		}

		/// <summary>Saves the preference under the key.</summary>
		public static void SavePreference(string key, string value)
		{
			PlayerPrefs.SetString(PreferenceKey(key), value);
			PlayerPrefs.Save();
		}

		// ---- device and application ----

		/// <summary>The device's language (from the system's UI culture).</summary>
		public static SystemConst.Language GetLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			if (culture.TwoLetterISOLanguageName == "ja")
			{
				return SystemConst.Language.Japanese;
			}
			if (culture.TwoLetterISOLanguageName == "en")
			{
				return culture.Name == "en-GB" ? SystemConst.Language.English_UK : SystemConst.Language.English;
			}
			return SystemConst.Language.Unknown;
		}

		/// <summary>The device's name and OS version, "name OS".</summary>
		public static string GetDeviceNameAndOsVersion()
		{
			return SystemInfo.deviceModel + " " + SystemInfo.operatingSystem;
		}

		/// <summary>Facts about the device: name, OS and memory.</summary>
		public static string GetDeviceInfo()
		{
			return SystemInfo.deviceModel + "," + SystemInfo.operatingSystem + "," + SystemInfo.systemMemorySize + "MB";
		}

		/// <summary>The application's version.</summary>
		public static string GetApplicationVersion()
		{
			return applicationVersion;
		}

		/// <summary>The application's signing signature.</summary>
		public static string GetSignature()
		{
			return signature;
		}

		/// <summary>The application's second signing signature.</summary>
		public static string GetSignature2()
		{
			return signature2;
		}

		// ---- battery, indicator, log ----

		/// <summary>Turns battery monitoring on or off.</summary>
		public static void EnableBatteryMonitoring(bool enable)
		{
			isBatteryMonitoring = enable;
		}

		/// <summary>The battery level from 0 to 1 (-1 while battery monitoring is off).</summary>
		public static float GetBatteryLevel()
		{
			return isBatteryMonitoring ? batteryLevel : -1f;
		}

		/// <summary>Shows the native busy indicator.</summary>
		public static void ShowIndicator()
		{
			isIndicatorShown = true;
		}

		/// <summary>Hides the native busy indicator.</summary>
		public static void HideIndicator()
		{
			isIndicatorShown = false;
		}

		/// <summary>Turns the native plug-ins' log on or off.</summary>
		public static void EnableLog(bool enable)
		{
			isLogEnabled = enable;
		}

		// ---- push notification (stand-in for the plug-in: no token ever arrives) ----

		/// <summary>Registers for push notifications with the sender id (the stand-in asks no service).</summary>
		public static void RegisterRemoteNotification(string senderId)
		{
			remoteNotificationSenderId = senderId;
		}

		/// <summary>Cancels the push-notification registration.</summary>
		public static void UnregisterRemoteNotification()
		{
			remoteNotificationSenderId = null;
		}

		/// <summary>The device token for push notifications: empty, as no token arrives without the plug-in.</summary>
		public static string GetRemoteNotificationToken()
		{
			return string.Empty;
		}
	}
}
