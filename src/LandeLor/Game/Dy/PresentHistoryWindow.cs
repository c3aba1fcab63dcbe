/*
 * Shows the paged history of received presents in a window. Opening prepares the view if needed,
 * binds the page and close handlers, restarts the view and plays the main and then the sub appear
 * transitions. It then loads page 1. Closing plays the sub and then the main leave transitions,
 * then clears the view. Each page load requests that page and, on success, fills the period
 * message and the list, blocking system touch while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class PresentHistoryWindow : WindowBase
	{
		/// <summary>
		/// [Inspector] ビュー
		/// </summary>
		[SerializeField]
		PrsntHstryWndwView m_myView = null;

		/// <summary>
		/// 開く
		/// </summary>
		protected override IEnumerator Co_Open()
		{
			IndicatorController.Instance.Show();

			// 準備する
			if (!m_myView.isReady)
			{
				// Setup gets null, then the loop polls isReady until the view is ready.
				m_myView.Setup(null);
				while (!m_myView.isReady)
				{
					yield return null;
				}
			}

			m_myView.onClickPagePrev = this.OnClick_PagePrev;
			m_myView.onClickPageNext = this.OnClick_PageNext;
			m_myView.onClickClose = this.OnClick_Close;

			m_myView.Restart();
			while (m_myView.doRefreshing)
			{
				yield return null;
			}

			// メイン用Appear
			m_myView.AppearMain();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			// サブ用Appear
			m_myView.AppearSub();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			IndicatorController.Instance.Hide();

			// 更新処理
			StartCoroutine(this.Co_UpdateView(1));
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override IEnumerator Co_Close()
		{
			// サブ用Leave
			m_myView.LeaveSub();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			// メイン用Leave
			m_myView.LeaveMain();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			// 無効状態にする
			m_myView.Clear();
			while (m_myView.doRefreshing)
			{
				yield return null;
			}
		}

		/// <summary>
		/// ビューの中身を更新する
		/// </summary>
		IEnumerator Co_UpdateView(int _page)
		{
			// リクエストしている間にリストを操作させない
			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.Request.System, false);

			var net = new NetPresentHistoryPresentBox(_page);
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));
			// On any other return code the view keeps its previous content, but touch is still
			// re-enabled.
			if (NetState.returnCode == NetConst.ReturnCode.Success)
			{
				string msg = string.Empty;
				// 期間
				if (Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					msg = Singleton<MessageManager>.Instance.GetMessage(
						 "day"
						, "present_history_message"
						 );

					msg = string.Format(msg, net.retHistoryPeriodDayText);
				}

				m_myView.RefreshPeriodMessage(msg);
				m_myView.RefreshList(
					 net.retPage
					, net.retMaxPage
					, net.retHistoryList
					);
				while (m_myView.isRefreshing_)
				{
					yield return null;
				}
			}

			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.Request.System, true);
		}

		/// <summary>
		/// 閲覧画面を閉じる
		/// </summary>
		public void OnClick_Close()
		{
			CloseOwn();
		}

		/// <summary>
		/// 履歴の前ページ動作
		/// </summary>
		public void OnClick_PagePrev()
		{
			// Clamped at 1, so pressing previous on page 1 reloads page 1.
			int page = m_myView.currentPage - 1;
			if (page < 1)
			{
				page = 1;
			}

			StartCoroutine(this.Co_UpdateView(page));
		}

		/// <summary>
		/// 履歴の次ページ動作
		/// </summary>
		public void OnClick_PageNext()
		{
			// Clamped to maxPage: with currentPage 3 and maxPage 3, page 3 is reloaded.
			int page = m_myView.currentPage + 1;
			if (m_myView.maxPage < page)
			{
				page = m_myView.maxPage;
			}

			StartCoroutine(this.Co_UpdateView(page));
		}
	}
}
