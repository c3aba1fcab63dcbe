/*
 * Drives a paged cheer-comment screen of friends. Setup points the view's cheer, apply and page
 * callbacks at this class. The entry transition shows the common menu, plays the view's main
 * appearance, fetches the current page through NetFriendGetComment, then plays the sub appearance.
 * m_currentPage is the shared state: the page buttons change it and then re-request, and a
 * successful reply replaces it with the page the server returns. A successful cheer updates the
 * common menu's user info and badges and reloads the list.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Menu;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class CheerComment : FriendBase
	{
		//------------------------------------------------
		//  プロパティ
		//------------------------------------------------
		private ChrCmmntView m_myView = null;
		private ChrCmmntView myView
		{
			get
			{
				// Caches the cast on first use; if m_menuView is not a ChrCmmntView the field
				// stays null and the cast is tried again on each access.
				if (m_myView == null) m_myView = m_menuView as ChrCmmntView;
				return m_myView;
			}
		}

		//------------------------------------------------
		//  状態変数系
		//------------------------------------------------
		private int m_currentPage = 1;



		//--------------------------------------------
		//  override メインフロー実行部
		//--------------------------------------------
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			
			myView.onClickCheer		= OnClick_Cheer;
			myView.onClickApply		= OnClick_Apply;
			myView.onClickPagePrev	= OnClick_PagePrev;
			myView.onClickPageNext	= OnClick_PageNext;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.isEnableBackButton = true;
			comMenu.slideMgr.Appear(null);
			myView.AppearMain();
			while (myView.isPlayTransition) yield return null;

			// The list is fetched between the two appearance phases, so the sub part appears
			// already filled.
			yield return StartCoroutine(Co_RequestCommentList());

			myView.AppearSub();
			while (myView.isPlayTransition) yield return null;
		}

		//--------------------------------------------
		//  Co_ System
		//--------------------------------------------
		protected IEnumerator Co_RequestCommentList()
		{
			var net = new LandeLor.Net.NetFriendGetComment();
			net.reqPage = m_currentPage;
			yield return StartCoroutine(Co_RequestNet(net));

			if (isLatestRequestNetSuccess)
			{
				// Follows the page the server returns: a request for 5 answered with 3 leaves
				// m_currentPage at 3. On an unsuccessful reply, the value set by the page handlers
				// stays.
				m_currentPage = net.retPage;
				myView.Refresh(net.retPage, net.retMaxPage, net.retFriendList);
				while (myView.isRefreshing) yield return null;
			}
		}

		/// <summary>
		/// 画面リフレッシュ
		/// </summary>
		private IEnumerator Co_RefreshPage()
		{
			// The Exclusion apply setting stays off for the whole request and is switched back on
			// afterward, even when the reply is unsuccessful.
			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.ApplyType.Exclusion, false);
			yield return StartCoroutine(Co_RequestCommentList());
			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.ApplyType.Exclusion, true);
		}

		/// <summary>
		/// 挨拶成功時の処理
		/// </summary>
		protected override IEnumerator Co_SuccessCheerComment(int _userID)
		{
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			if (null != comMenu)
			{
				comMenu.UpdateUserInfo();
				comMenu.UpdateBadges();
			}

			// 挨拶を変えられるユーザーもいるのでリフレッシュしなおす
			StartCoroutine(Co_RequestCommentList());

			// The reload is started but not awaited, so this coroutine ends at once while the list
			// refreshes on its own.
			yield break;
		}

		//--------------------------------------------
		//  event
		//--------------------------------------------

		public void OnClick_Cheer(int userID, string nickname)
		{
			StartCoroutine(Co_CheerComment(userID, nickname));
		}
		public void OnClick_CheerAll()
		{
			StartCoroutine(Co_CheerComment(-1, string.Empty));
		}

		public void OnClick_Apply(int userID, string nickname)
		{
			StartCoroutine(Co_Apply(userID, nickname));
		}

		public void OnClick_PagePrev()
		{
			// The counter moves before the request, so Co_RefreshPage asks for the new page: from
			// page 2, previous requests page 1.
			--m_currentPage;
			StartCoroutine(Co_RefreshPage());
		}
		public void OnClick_PageNext()
		{
			++m_currentPage;
			StartCoroutine(Co_RefreshPage());
		}
	}
}
