using System.Collections;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// Runs NetBase requests as coroutines: sends one through UrlRequestManager, waits for its reply, and routes what
	/// went wrong (failure, time-out, maintenance, service end, app update, session, version...) to the system popups;
	/// after a time-out or a failure the player may send the request again. Also holds the game's web page URLs
	/// (set from the system database).
	/// </summary>
	public class NetController : SingletonBehaviour<NetController>
	{
		/** 通信エラーの行き先（リクエストごと） */
		private class Route
		{
			public bool hasError;
			public SystemPopupController.Type type;
			public bool isRetry;
			public bool isQaVersion;
		}

		/** 実行中のリクエスト数 */
		private int mExecutingCount;

		/// <summary>ストアのアプリページ.</summary>
		public static string applicationURL { get; set; }

		/// <summary>公式サイト.</summary>
		public static string officialURL { get; set; }

		/// <summary>公式Twitter.</summary>
		public static string twitterURL { get; set; }

		/// <summary>プライバシーポリシー.</summary>
		public static string privacyPolicyURL { get; set; }

		/// <summary>特定商取引法に基づく表記.</summary>
		public static string specifiedURL { get; set; }

		/// <summary>資金決済法に基づく表示.</summary>
		public static string settlementURL { get; set; }

		/// <summary>利用規約.</summary>
		public static string termsURL { get; set; }

		/// <summary>お問い合わせ.</summary>
		public static string contactURL { get; set; }

		/// <summary>ガイドライン.</summary>
		public static string useGuideURL { get; set; }

		/// <summary>ギャラリー.</summary>
		public static string galleryURL { get; set; }

		/// <summary>レビュー.</summary>
		public static string reviewURL { get; set; }

		/// <summary>お知らせ（サーバドメインからのパス）.</summary>
		public static string infomationURL { get; set; }

		/// <summary>タイトルからのお知らせ（サーバドメインからのパス）.</summary>
		public static string infomationFromTitleURL { get; set; }

		/// <summary>ガチャ詳細（サーバドメインからのパス、{0} にガチャID）.</summary>
		public static string gachaURL { get; set; }

		/// <summary>クレジット（サーバドメインからのパス）.</summary>
		public static string creditURL { get; set; }

		/// <summary>ヘルプ（サーバドメインからのパス）.</summary>
		public static string helpURL { get; set; }

		/// <summary>生徒アイテム（サーバドメインからのパス）.</summary>
		public static string studentItemURL { get; set; }

		/// <summary>True while no request started here is on its way.</summary>
		public bool isCompleted
		{
			get { return mExecutingCount == 0; }
		}

		/// <summary>Set when the app came back after too long away: the next request shows the resume time-out instead.</summary>
		public bool IsResumeTimeout { get; set; }

		/// <summary>Starts a request; isCompleted tells when it is over.</summary>
		public void Request(NetBase net)
		{
			StartCoroutine(CoroutineRequest(net));
		}

		/// <summary>Sends a request and waits for its reply; shows the popup its error asks for and sends it again if the player chooses so.</summary>
		public IEnumerator CoroutineRequest(NetBase net)
		{
			++mExecutingCount;
			if (IsResumeTimeout)
			{
				IsResumeTimeout = false;
				net.Failed();
				SystemPopupController.Instance.OpenPopup_Title(SystemPopupController.Type.ResumeTimeout);
				while (SystemPopupController.Instance.isShowing)
				{
					yield return null;
				}
				--mExecutingCount;
				yield break;
			}

			Route route = new Route();
			SetCallbacks(net, route);
			while (true)
			{
				route.hasError = false;
				route.isRetry = false;
				route.isQaVersion = false;

				UrlRequestManager.Instance.AddRequest(net);
				UrlRequestManager.Instance.BeginRequest();
				while (!net.isDone)
				{
					yield return null;
				}

				if (route.isQaVersion && AppEnv.actionServerType != AppEnv.ActionServerType.APPLICATION)
				{
					// 仮バージョン：審査用サーバへ切り替えて送り直す
					GameManager.ChangeAppMode();
					continue;
				}
				if (!route.hasError)
				{
					break;
				}

				OpenPopup(route);
				while (SystemPopupController.Instance.isShowing)
				{
					yield return null;
				}
				if (!route.isRetry)
				{
					break;
				}
			}
			--mExecutingCount;
		}

		/** 呼び出し側が設定していないコールバックを設定する */
		private static void SetCallbacks(NetBase net, Route route)
		{
			if (net.failedCallback == null)
			{
				net.failedCallback = (UrlRequest request) => SetError(route, SystemPopupController.Type.NetFail);
			}
			if (net.timeOutCallback == null)
			{
				net.timeOutCallback = (UrlRequest request) => SetError(route, SystemPopupController.Type.TimeOut);
			}
			if (net.maintenanceCallback == null)
			{
				net.maintenanceCallback = () => SetError(route, SystemPopupController.Type.Maintenance);
			}
			if (net.serviceEndCallback == null)
			{
				net.serviceEndCallback = () => SetError(route, SystemPopupController.Type.ServiceEnd);
			}
			if (net.appUpdateCallback == null)
			{
				net.appUpdateCallback = () => SetError(route, SystemPopupController.Type.AppUpdate);
			}
			if (net.qaVersionCallback == null)
			{
				net.qaVersionCallback = () =>
				{
					route.isQaVersion = true;
					SetError(route, SystemPopupController.Type.ClientVersion);
				};
			}
			if (net.unavailableCallback == null)
			{
				net.unavailableCallback = () => SetError(route, SystemPopupController.Type.Unavailable);
			}
			if (net.sessionExpiredCallback == null)
			{
				net.sessionExpiredCallback = () => SetError(route, SystemPopupController.Type.SessionExpired);
			}
			if (net.doubleLoginCallback == null)
			{
				net.doubleLoginCallback = () => SetError(route, SystemPopupController.Type.DoubleLogin);
			}
			if (net.clientDataVersionCallback == null)
			{
				net.clientDataVersionCallback = () => SetError(route, SystemPopupController.Type.ClientVersion);
			}
			if (net.resetRequestCallback == null)
			{
				net.resetRequestCallback = () => SetError(route, SystemPopupController.Type.ResetRequest);
			}
			if (net.abnormalCodeCallback == null)
			{
				net.abnormalCodeCallback = () => SetError(route, SystemPopupController.Type.AbnormalCode);
			}
		}

		private static void SetError(Route route, SystemPopupController.Type type)
		{
			route.hasError = true;
			route.type = type;
		}

		/** エラーポップアップ：タイムアウトと通信失敗は送り直しを選べる、他はタイトルへ戻る */
		private static void OpenPopup(Route route)
		{
			SystemPopupController popup = SystemPopupController.Instance;
			switch (route.type)
			{
			case SystemPopupController.Type.TimeOut:
			case SystemPopupController.Type.NetFail:
				popup.OpenPopup_TitleRetry(route.type, () => route.isRetry = true);
				break;
			case SystemPopupController.Type.AppUpdate:
				popup.OpenPopup_AppUpdate();
				break;
			default:
				popup.OpenPopup_Title(route.type);
				break;
			}
		}
	}
}
