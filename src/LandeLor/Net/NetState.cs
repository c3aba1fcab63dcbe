namespace LandeLor.Net
{
	/// <summary>
	/// The common part of the latest reply (NetBase sets it): return code, server version, service mode and text,
	/// server time, and the client data version with whether it changed.
	/// </summary>
	public static class NetState
	{
		/** サービス提供状態フラグ：メンテナンス中 */
		public const long SERVICE_MODE_MAINTENANCE = 1L;

		/** サービス提供状態フラグ：提供終了 */
		public const long SERVICE_MODE_END = 2L;

		/** クライアント側の保持DBバージョン */
		private static long mClientDataVersion = -1L;

		/// <summary>The latest return code.</summary>
		public static NetConst.ReturnCode returnCode { get; set; }

		/// <summary>The server's version string.</summary>
		public static string serverVersion { get; set; } = "0.0.0";

		/// <summary>サービス提供状態フラグ値 (SERVICE_MODE_*).</summary>
		public static long serviceMode { get; set; }

		/// <summary>The text the server gives with the service mode (shown in the maintenance / service end popup).</summary>
		public static string serviceText { get; set; } = string.Empty;

		/// <summary>The server's unix time of the latest reply (0: none).</summary>
		public static long serverTime { get; set; }

		/// <summary>
		/// While true a change of the client data version is not reported (the title's first load and the scenes
		/// that do not allow it); a change seen while false sets isUpdateClientDataVersion.
		/// </summary>
		public static bool stopUpdateClientData { get; set; } = true;

		/// <summary>Whether the server reported a client data version other than the one the client holds.</summary>
		public static bool isUpdateClientDataVersion { get; private set; }

		/// <summary>The client data version the server serves (-1: not known yet).</summary>
		public static long clientDataVersion
		{
			get { return mClientDataVersion; }
			set
			{
				if (0 <= mClientDataVersion && mClientDataVersion != value && !stopUpdateClientData)
				{
					isUpdateClientDataVersion = true;
				}
				mClientDataVersion = value;
			}
		}

		/// <summary>Whether the server is under maintenance.</summary>
		public static bool IsServiceMaintenance()
		{
			return (serviceMode & SERVICE_MODE_MAINTENANCE) != 0;
		}

		/// <summary>Whether the service has ended.</summary>
		public static bool IsServiceEnd()
		{
			return (serviceMode & SERVICE_MODE_END) != 0;
		}

		/// <summary>Forgets the state of the session (before login / getting the client data).</summary>
		public static void Reset()
		{
			returnCode = NetConst.ReturnCode.NO_ERROR;
			serverVersion = "0.0.0";
			serviceMode = 0L;
			serviceText = string.Empty;
			serverTime = 0L;
			mClientDataVersion = -1L;
			isUpdateClientDataVersion = false;
		}
	}
}
