/*
 * Runs the present box menu. On entry it fetches the present list from the server, updates the
 * badges and passes the list to the view, keeping that request as the latest list. Clicking one
 * present, or "receive all" (sent as present ID 0), sends a receipt request, shows a result popup,
 * reloads the user status and then refreshes the list. System touch input is blocked during these
 * steps. A PRESENT_NOT_FOUND return code shows a not-found popup and refreshes the list. The
 * view's click callbacks are bound in ExecuteSetup, so clicks only reach this class after setup
 * has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレゼントボックス管理
	/// </summary>
	public class PresentBox : MenuBase
	{
		/// <summary>
		/// Cached view, filled lazily by myView from m_menuView.
		/// </summary>
		PrsntView m_myView = null;

		/// <summary>
		/// 表示期限付きプレゼント：リスト
		/// </summary>
		NetPresentGetPresentList m_latestPresentNet = null;
		/// <summary>
		/// 表示期限付きプレゼント：最大数
		/// </summary>
		int m_presentMax = 0;

		/// <summary>
		/// 自身のView
		/// </summary>
		private PrsntView myView
		{
			get
			{
				// If m_menuView is not a PrsntView, the cast yields null and is retried on each
				// access.
				if (m_myView == null)
				{
					m_myView = m_menuView as PrsntView;
				}
				return m_myView;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// Base setup runs first, so myView is read only after it.
			yield return StartCoroutine(base.ExecuteSetup());

			myView.onClickPresent = this.OnClick_Present;
			myView.onClickAllRecieve = this.OnClick_AllRecieve;
			myView.onClickHistory = this.OnClick_History;
		}

		/// <summary>
		/// ロード / 再接続
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// The list is loaded before the base entry transition runs.
			yield return StartCoroutine(Co_Refresh());
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		private IEnumerator Co_Refresh()
		{
			IndicatorController.Instance.Show();
			// Replaces the latest list request; Co_PresentRecieve later reads its retPresentList
			// for the expiry check.
			m_latestPresentNet = new NetPresentGetPresentList();
			yield return StartCoroutine(Co_RequestNet(m_latestPresentNet));

			CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
			if (menu != null)
			{
				menu.UpdateBadges();
			}

			// Holds the count of presents actually returned; retPresentMax is passed only to the
			// view.
			m_presentMax = m_latestPresentNet.retPresentList.Count;
			myView.Refresh(
				 m_latestPresentNet.retReceiveServerTime
				, m_latestPresentNet.retReceiveGameTime
				, m_latestPresentNet.retPresentList
				, m_latestPresentNet.retPresentMax
				);
			// The indicator stays up until the view finishes its refresh.
			while (myView.isRefreshing)
			{
				yield return null;
			}

			IndicatorController.Instance.Hide();
		}

		private IEnumerator Co_PresentRecieve(int presentID)
		{
			// Touch is re-enabled at the end of the success branch, or by the PRESENT_NOT_FOUND
			// handler after its refresh.
			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.Request.System, false);

			IndicatorController.Instance.Show();
			var net = new NetPresentReceiptPresent();
			net.reqPresentID = presentID;
			yield return StartCoroutine(Co_RequestNet(net));
			IndicatorController.Instance.Hide();

			if (this.isLatestRequestNetSuccess)
			{
				bool isExistLimitOver = false;
				// Scans the list from the last refresh, taken before this receipt, for any present
				// whose limitDate is already before server time. For example, a present limited to
				// 10:00 checked at 10:05 sets the flag. With the flag set, "receive all" shows the
				// not-found-multi message instead of the all-received one.
				for(int i = 0; i < m_latestPresentNet.retPresentList.Count; i++)
				{
					NetPresentData data = m_latestPresentNet.retPresentList[i];
					if (data.limitDate < NetState.serverTime)
					{
						isExistLimitOver = true;
						break;
					}
				}

				// Reloads user status before UpdateUserInfo refreshes the header.
				yield return StartCoroutine(Co_RequestNet(new NetUserStatus()));

				var popup = GameManager.Instance.systemPopup;

				string message = string.Empty;
				// Zero is the "receive all" request sent by OnClick_AllRecieve.
				if (presentID == 0)
				{
					// メッセージ：すべて受け取ったメッセージ
					message = (isExistLimitOver) ?
						Singleton<MessageManager>.Instance.GetMessage("common", "net_error_present_not_found_multi")
						: Singleton<MessageManager>.Instance.GetMessage("day", "present_box_receive_all_message");
				}
				else
				{
					// メッセージ：受け取ったメッセージ
					message = Singleton<MessageManager>.Instance.GetMessage("day", "present_box_receive_message");
					// A single receipt always fills the message's count with 1.
					message = string.Format(message, 1);
				}
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				popup.Open();
				// Waits until the player closes the popup before updating user info and
				// refreshing.
				while (popup.visible)
				{
					yield return null;
				}

				CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
				if (menu != null)
				{
					menu.UpdateUserInfo();
				}

				yield return StartCoroutine(Co_Refresh());

				MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.Request.System, true);
			}
		}


		public void OnClick_Present(int presentID)
		{
			StartCoroutine(Co_PresentRecieve(presentID));
		}

		public void OnClick_AllRecieve()
		{
			StartCoroutine(Co_PresentRecieve(0));
		}

		public void OnClick_History()
		{
			// Opens the history window over the current screen, with an empty callback.
			SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.PresentHistoryWindow, (w) =>
			{
			});
		}

		/// <summary>
		/// NetConst.ReturnCode 例外
		/// </summary>
		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			// Base handling runs first; return codes other than PRESENT_NOT_FOUND get only that
			// base handling.
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			switch (_returnCode)
			{
				// プレゼントがない
				case NetConst.ReturnCode.PRESENT_NOT_FOUND:
					{
						MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.Request.System, false);

						var popup = GameManager.Instance.systemPopup;

						MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("common");
						string message = msgBank.GetMessageByLabel("net_error_present_not_found_single", 0);
						// プレゼント受取の場合にはメッセージを変える
						NetPresentReceiptPresent netReceipt = _net as NetPresentReceiptPresent;
						// _net is the failed request. Only a receipt with ID 0 switches to the
						// multi message; list fetches and single receipts keep the single message.
						if (netReceipt != null)
						{
							if (netReceipt.reqPresentID == 0)
							{
								// メッセージ：すべて受け取るを選択した
								message = msgBank.GetMessageByLabel("net_error_present_not_found_multi", 0);
							}
						}

						popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
						popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
						popup.SetupText(string.Empty, message);
						popup.Open();
						while (popup.visible)
						{
							yield return null;
						}

						// Refreshes so the list matches the server before touch is re-enabled.
						yield return StartCoroutine(Co_Refresh());

						MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.Request.System, true);
						break;
					}
			}
		}
	}

}
