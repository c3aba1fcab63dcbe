/*
 * A menu that drives AlbmRsltView. The entry transition reads up to four positional transition
 * args: event ID, event type, item list and close callback. It shows the first item not flagged
 * usePopup as the reward, rebuilds the view, plays the appear transitions, then starts Co_Execute
 * to show popups for the flagged items. The view's OK button leads to OnClick_OK, which starts the
 * exit. The exit plays the leave transitions if the menu is visible and then calls the close
 * callback.
 */
namespace LandeLor.Game.Dy
{
	public class AlbumResult : LandeLor.Game.Common.MenuBase
	{
		private AlbmRsltView m_myView;

		private System.Collections.Generic.List<LandeLor.Net.NetSchoolSetEventResult.ItemData> m_getItemList = new System.Collections.Generic.List<LandeLor.Net.NetSchoolSetEventResult.ItemData>();

		/// <summary>
		/// Cached on first use; null if the menu view is not an AlbmRsltView.
		/// </summary>
		private AlbmRsltView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = m_menuView as AlbmRsltView;
				}
				return m_myView;
			}
		}

		private System.Action onCallbackClosed
		{
			get;
			set;
		}

		protected override System.Collections.IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			// The OK handler is wired after base setup has run.
			myView.onClickOK = () => OnClick_OK();
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			// Clears state left from a previous entry before the args are read.
			onCallbackClosed = null;
			m_getItemList.Clear();

			int eventID = -1;
			LandeLor.Net.NetSchoolSetEventResult.EventType eventType = LandeLor.Net.NetSchoolSetEventResult.EventType.None;

			// Every arg is optional. Missing trailing args keep their defaults, so with two args
			// the item list stays empty and no callback is set.
			int argIndex = 0;
			if (argIndex < TransitionArgs.Length)
			{
				eventID = (int)TransitionArgs[argIndex];
			}
			++argIndex;

			if (argIndex < TransitionArgs.Length)
			{
				// The boxed value is unboxed as int and then converted to the enum.
				eventType = (LandeLor.Net.NetSchoolSetEventResult.EventType)(int)TransitionArgs[argIndex];
			}
			++argIndex;

			if (argIndex < TransitionArgs.Length)
			{
				var dataList = (System.Collections.Generic.List<LandeLor.Net.NetSchoolSetEventResult.ItemData>)TransitionArgs[argIndex];
				m_getItemList.AddRange(dataList);
			}
			++argIndex;

			if (argIndex < TransitionArgs.Length)
			{
				onCallbackClosed = (System.Action)TransitionArgs[argIndex];
			}

			int rewardItemID = -1;
			int rewardItemQuantity = 0;
			// Takes the first non-popup item. For a list of popup A, non-popup B and non-popup C,
			// B becomes the reward and C is not shown.
			for (int i = 0; i < m_getItemList.Count; ++i)
			{
				var data = m_getItemList[i];
				if (!data.usePopup)
				{
					rewardItemID = data.itemID;
					rewardItemQuantity = data.itemNum;
					break;
				}
			}

			myView.SetEventID(eventID, eventType);
			myView.SetReward(rewardItemID, rewardItemQuantity);
			myView.Rebuild();
			// Rebuild finishes the view's state before this loop checks the flag.
			while (myView.isRefreshing_)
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
			
			// Started without waiting, so the entry transition completes while the popups run.
			StartCoroutine(Co_Execute());
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			// When hidden, the leave animations are skipped but the close callback still runs.
			if (IsVisible)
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

			if (onCallbackClosed != null)
			{
				onCallbackClosed();
			}
		}

		private System.Collections.IEnumerator Co_Execute()
		{
			yield return null;

			// Unlike the window version, this loop does not close the menu; leaving waits for the
			// OK button.
			for (int i = 0; i < m_getItemList.Count; i++)
			{
				LandeLor.Net.NetSchoolSetEventResult.ItemData data = m_getItemList[i];
				if (data.usePopup == false)
				{
					continue;
				}
				string msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "common_get_item_message");
				msg = string.Format(msg, DyUtility.GetItemName(data.itemID));
				LandeLor.Game.Common.PopupWindow sysPop = LandeLor.Game.GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Item, LandeLor.Game.Common.PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
				sysPop.SetupItemQuantity(data.itemID, data.itemNum);
				sysPop.SetupText(string.Empty, msg);
				sysPop.Open();
				while (sysPop.visible)
				{
					yield return null;
				}
			}
		}

		public void OnClick_OK()
		{
			ExitTransitionByChild();
		}
	}
}
