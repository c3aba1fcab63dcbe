using System;
using System.IO;
using UnityEngine;

namespace LandeLor
{
	/// <summary>
	/// Where the game's servers and files are. The addresses come from settings (environment variables), so that a run
	/// points the game at the servers it means:
	/// LANDELOR_ACTION_SERVER (the action server), LANDELOR_FILE_SERVER (the file server), each either host[:port] or a
	/// whole root URL with its scheme; a server type may have its own, e.g. LANDELOR_ACTION_SERVER_APPLICATION.
	/// LANDELOR_RSA_PUBLIC_KEY / LANDELOR_RSA_PRIVATE_KEY name the PEM files of the login id's key pair
	/// (otherwise the Resources text assets "rsa_public_key" / "rsa_private_key").
	/// </summary>
	public static class AppEnv
	{
		/// <summary>The action servers.</summary>
		public enum ActionServerType
		{
			DEVELOP,
			PRODUCTION,
			APPLICATION,
		}

		/// <summary>The file servers.</summary>
		public enum FileServerType
		{
			DEVELOP,
			PRODUCTION,
			APPLICATION,
		}

		/** 未設定時のサーバ */
		private const string DEFAULT_HOST = "localhost";

		/// <summary>Whether host[:port] settings are reached with https.</summary>
		public static bool useHttps { get; set; }

		/// <summary>The action server in use.</summary>
		public static ActionServerType actionServerType { get; set; } = ActionServerType.PRODUCTION;

		/// <summary>The file server in use.</summary>
		public static FileServerType fileServerType { get; set; } = FileServerType.PRODUCTION;

		/// <summary>The URL the actions are posted under, e.g. "https://host/mc/" (ends with '/').</summary>
		public static string GetActionRootUrl()
		{
			return MakeRootUrl(GetSetting("LANDELOR_ACTION_SERVER", actionServerType.ToString()), "mc/");
		}

		/// <summary>The URL of a file on the file server.</summary>
		public static string GetFileServerPath(string fileName)
		{
			return MakeRootUrl(GetSetting("LANDELOR_FILE_SERVER", fileServerType.ToString()), "files/") + fileName;
		}

		/// <summary>The folder (a file:// URL ending with '/') where downloaded files are kept.</summary>
		public static string GetStorageRoot()
		{
			return "file://" + Path.Combine(Application.persistentDataPath, "storage").Replace('\\', '/') + "/";
		}

		/// <summary>The storage URL of a file.</summary>
		public static string GetStoragePath(string fileName)
		{
			return GetStorageRoot() + fileName;
		}

		/// <summary>The storage URL of an asset installed by the file update (sound, textures...).</summary>
		public static string GetLocalAssetPath(string path)
		{
			return GetStoragePath(path);
		}

		/// <summary>The bytes (PEM text) of the login id's public key; null when none is set.</summary>
		public static byte[] GetRsaPublicKey()
		{
			return LoadKey("LANDELOR_RSA_PUBLIC_KEY", "rsa_public_key");
		}

		/// <summary>The bytes (PEM text) of the login id's private key; null when none is set.</summary>
		public static byte[] GetRsaPrivateKey()
		{
			return LoadKey("LANDELOR_RSA_PRIVATE_KEY", "rsa_private_key");
		}

		/** 設定値：サーバ種別ごとの設定、なければ共通の設定 */
		private static string GetSetting(string name, string serverType)
		{
			string value = Environment.GetEnvironmentVariable(name + "_" + serverType);
			if (string.IsNullOrEmpty(value))
			{
				value = Environment.GetEnvironmentVariable(name);
			}
			return string.IsNullOrEmpty(value) ? DEFAULT_HOST : value;
		}

		/** host[:port] なら scheme と既定のパスを付ける */
		private static string MakeRootUrl(string setting, string defaultPath)
		{
			string url = setting.Contains("://") ? setting : (useHttps ? "https://" : "http://") + setting + "/" + defaultPath;
			return url.EndsWith("/") ? url : url + "/";
		}

		/** 鍵：設定のファイル、なければリソース */
		private static byte[] LoadKey(string settingName, string resourceName)
		{
			string path = Environment.GetEnvironmentVariable(settingName);
			if (!string.IsNullOrEmpty(path))
			{
				return File.ReadAllBytes(path);
			}
			TextAsset asset = Resources.Load<TextAsset>(resourceName);
			return asset != null ? asset.bytes : null;
		}
	}
}
