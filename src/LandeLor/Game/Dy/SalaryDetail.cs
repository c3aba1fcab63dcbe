/*
 * Shows one character's salary history panel on demand. Open requests the history for a character
 * ID, refreshes SlryDtlView with the latest entry and plays the main then sub appearance; Close
 * plays the leave animations in reverse. Touch apply slot 1 is disabled for the length of each
 * animation. Co_Open turns it back on itself, while Co_Close leaves that to whoever handles
 * onCallbackClosed. The close button only forwards to onClickClose, so the owner decides when
 * Close runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;
using TransitionStep = SelectConversationManager.TransitionStep;
using SelectJokerFlag = SelectConversationManager.SelectJokerFlag;

namespace LandeLor.Game.Dy
{
	public class SalaryDetail : SalaryChild
	{
		//--------------------------------------------------------
		// \bh.
		// ݒ.
		//--------------------------------------------------------
		// ڍv~.
		//--------------------------------------------------------
		private SlryDtlView myView
		{
			// Lazily casts and caches m_menuView; the result is null when the view is of another
			// type.
			get
			{
				if (null == m_myView)
				{
					m_myView = m_menuView as SlryDtlView;
				}
				return m_myView;
			}
		}
		private SlryDtlView m_myView;
		//--------------------------------------------------------
		// y.
		//--------------------------------------------------------
		public Action onClickClose
		{
			set;
			get;
		}
		public Action onCallbackOpend
		{
			set;
			get;
		}
		public Action onCallbackClosed
		{
			set;
			get;
		}
		//-------------------------------------------------------
		//
		//-------------------------------------------------------
		public void Open(int characterID)
		{
			// Fire and forget: a second Open before the first finishes runs a second coroutine
			// alongside the first.
			StartCoroutine(Co_Open(characterID));
		}
		public void Close()
		{
			StartCoroutine(Co_Close());
		}
		//--------------------------------------------------------
		//
		//--------------------------------------------------------
		// _̏⑫.
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			myView.onClickClose = OnClick_Close;
		}

		// Jڎs.
		protected override IEnumerator ExecutePreTransition()
		{
			// These three transition overrides do nothing and replace the base steps, so the panel
			// appears and leaves only through Co_Open and Co_Close.
			yield break;
		}

		// OoebOeCBEׂ߂ɕItĂ.
		protected override IEnumerator ExecuteEntryTransition()
		{
			yield break;
		}

		// gJڎs.
		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}
		//-------------------------------------------------------
		//
		//-------------------------------------------------------
		private IEnumerator Co_Open(int characterID)
		{
			//삱삿HbLOn{^ŔƏ悯.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			NetSalaryGetBalanceOfPaymentsHst net = new NetSalaryGetBalanceOfPaymentsHst();
			net.reqCharacterID = characterID;
			// The request waits on NetController directly. The view is then filled from what
			// GetLatestHistoryData returns.
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));

			myView.Refresh(characterID, net.GetLatestHistoryData());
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

			//삱삿HbLOnlpU[o[͔Ăہ.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

			// Fires only after every animation has finished and touch is back on.
			if (null != onCallbackOpend)
			{
				onCallbackOpend();
			}
		}

		private IEnumerator Co_Close()
		{
			//삱삿HbLOn{^ŔƏ悯.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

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

			// Touch is still disabled at this point; SalaryConfirm's handler for this callback
			// re-enables it.
			if (null != onCallbackClosed)
			{
				onCallbackClosed();
			}
		}
		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		public void OnClick_Close()
		{
			if (null != onClickClose)
			{
				onClickClose();
			}
		}
	}
}
