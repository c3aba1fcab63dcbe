/*
 * Drives the salary confirmation menu. On entry it finds its SalaryDetail child, asks the server
 * for the balance list, fills SlryCnfrmView with it and plays the view's main then sub appearance.
 * Clicks reach this class through the view's callbacks: a detail click opens SalaryDetail for one
 * character, and the detail's close callbacks come back here. Touch apply slot 1 is switched off
 * while the detail panel animates, and this class switches it back on after the panel closes. A
 * SALARY_NOT_ACHIEVED reply shows a notice whose dismissal closes the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;
using TransitionStep = SelectConversationManager.TransitionStep;
using SelectJokerFlag = SelectConversationManager.SelectJokerFlag;

namespace LandeLor.Game.Dy
{
	public class SalaryConfirm : SalaryChild
		// Child.
		, ILayoutUGUIPaste	// UI\[X̍\zXN.
	{
		//--------------------------------------------------------
		// \bh.
		// ݒ.
		//--------------------------------------------------------
		// ڍv~.
		//--------------------------------------------------------
		private SlryCnfrmView myView
		{
			// Casts the base m_menuView once and caches it; the result is null if the view is not
			// a SlryCnfrmView.
			get
			{
				if (null == m_myView)
				{
					m_myView = m_menuView as SlryCnfrmView;
				}
				return m_myView;
			}
		}
		private SlryCnfrmView m_myView;

		private SalaryDetail m_detail;
		//--------------------------------------------------------
		// y.
		//--------------------------------------------------------
		// _̏⑫.
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			// The view's button callbacks are wired after base setup, so they are in place before
			// the entry transition fills and shows the list.
			myView.onClickClose = OnClick_Close;
			myView.onClickDetail = OnClick_Detail;
			myView.onClickHelp = OnClick_Help;
			myView.onClickItem = OnClick_Item;
		}

		// OoebOeCBEׂ߂ɕItĂ.
		protected override IEnumerator ExecuteEntryTransition()
		{
			//ꎞr.
			for (int i = 0; i < childMenus.Count; ++i)
			{
				// Takes the first child menu whose transition name is SalaryDetail. If none
				// matches, m_detail stays null, and detail clicks and detail close requests then
				// do nothing.
				if (childMenus[i].transitionName == UIAssetManager.Type.SalaryDetail)
				{
					m_detail = childMenus[i].GetComponent<SalaryDetail>();
					break;
				}
			}
			if (null != m_detail)
			{
				m_detail.onClickClose = OnClick_DetailClose;
				m_detail.onCallbackOpend = OnCallback_DetailOpened;
				m_detail.onCallbackClosed = OnCallback_DetailClosed;
			}


			NetSalaryGetBalanceOfPayments net = new NetSalaryGetBalanceOfPayments();
			// Co_RequestNet leaves isLatestRequestNetSuccess set. On failure nothing is shown, and
			// the error handler below may close the menu.
			yield return StartCoroutine(Co_RequestNet(net));
			//̂ŃN[Y.
			if (isLatestRequestNetSuccess)	//Ԃ.
			{
				//mpriKjeB.
				myView.Refresh(net.retBalanceList);
				// Each stage waits for the one before it. The list must finish refreshing before
				// the main part appears, and the sub part (the list rows) starts only once the
				// main transition has ended.
				while (myView.isRefreshing)
				{
					yield return null;
				}

				myView.AppearMain();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
				myView.AppearSub();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		// gJڎs.
		protected override IEnumerator ExecuteExitTransition()
		{
			// Leaves in the reverse order of entry, sub first and then main. The animation is
			// skipped when the list was never shown because the request failed.
			if (IsVisible && isLatestRequestNetSuccess)
			{
				myView.LeaveSub();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
				myView.LeaveMain();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		// {^ڍ.
		public void OnClick_Detail(int charaID)
		{
			if (null != m_detail)
			{
				m_detail.Open(charaID);
			}
		}
		// {^.
		public void OnClick_Close()
		{
			//삱삿HbLOn{^ŔƏ悯.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// Touch apply slot 1 is turned off first, so no further clicks land while the menu
			// transition runs.
			DyScene.Instance.MenuTransitionProgressTime(false, false);
		}
		// {^w.
		public void OnClick_Help()
		{
		}
		// {^i.
		public void OnClick_Item()
		{
			DyUtility.ExecuteWebView(DyUtility.GetStudentItemURL(), null);
		}
		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		public void OnClick_DetailClose()
		{
			if (null != m_detail)
			{
				m_detail.Close();
			}
		}
		public void OnCallback_DetailOpened()
		{

		}
		public void OnCallback_DetailClosed()
		{
			//삱삿HbLOnlpU[o[͔Ăہ.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		//--------------------------------------------------------
		// PbgG[ߊ֐.
		//--------------------------------------------------------
		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			switch(_returnCode)
			{
			case NetConst.ReturnCode.SALARY_NOT_ACHIEVED:
				{
					string msg = "お給料の支払いはありません。";

					PopupWindow popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, msg);
					// systemPopup is shared, so the handler clears itself before closing the menu;
					// a later use of the same popup then does not close this menu again.
					popup.onClosed = () =>
					{
						popup.onClosed = null;
						OnClick_Close();
					};
					popup.Open();
				}
				break;
			}
		}
	}
}
