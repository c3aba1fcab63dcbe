/*
 * Presents the master menu's friend history list in an UnlimitedScroll and shows a message when
 * the list is empty. Co_Setup loads the empty-list text and numbers the close and friend buttons.
 * Co_AppearMain sizes the scroll content to the member count before the base appear animation
 * runs. OnUpdateItem then fills each row GameObject it is handed from HistoryMemList at that data
 * index.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class FriendHistoryWindowView : UIObject
	{
		/// <summary>
		/// ボタンの番号 (FriendHistoryWindow.OnClick_Execute の index。0 は閉じる)
		/// </summary>
		private enum BtnIndex
		{
			Close = 0,
			Friend = 1,
		}

		[SerializeField]
		private FriendHistoryWindow m_masterMenu = null;

		[SerializeField]
		private UnlimitedScroll m_scroll = null;

		[SerializeField]
		protected UnityEngine.UI.Text m_emptyMessage = null;

		[SerializeField]
		protected BaseMenuBtnParts m_btn_close = null;

		[SerializeField]
		protected BaseMenuBtnParts m_btn_friend = null;

		private AbsoluteLayout m_absLytRoot = null;

		private ViewBase m_vbEmptyText = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			//Root
			m_absLytRoot = layout.FindViewByExId("root_1_list_friend_layout_root") as AbsoluteLayout;
			m_animInOutAbs = layout.FindViewByExId("root_1_list_friend_list") as AbsoluteLayout;

			m_vbEmptyText = layout.FindViewByExId("sw_list_friend_txt_txt");

			return true;
		}

		protected override IEnumerator Co_Setup(GameObject src)
		{
			yield return StartCoroutine(base.Co_Setup(src));


			if (null != m_emptyMessage)
			{
				// The text stays empty when the message manager or the "big_event_1161" bank is
				// missing.
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;

				if (MessageManager.Instance != null && MessageManager.Instance.IsExistBank("big_event_1161")) 
				{
					m_emptyMessage.text = MessageManager.Instance.GetMessage("big_event_1161", "info_list_no_friend_choco");
				}
			}


			if (null != m_btn_close)
			{
				m_btn_close.BtnIndex = (int)BtnIndex.Close;
			}

			if (null != m_btn_friend)
			{
				m_btn_friend.BtnIndex = (int)BtnIndex.Friend;
			}


		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Hidden on restart; Co_AppearMain decides again whether to show it once the count is
			// known.
			if (null != m_emptyMessage)
			{
				m_emptyMessage.enabled = false;
			}

			m_absLytRoot.StartAllAnimDefault();
			// Waits one frame after starting the root's default animations before ending the
			// refresh.
			yield return null;

			SubRefreshCount();
		}


		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			int memCnt = 0;
			if (m_masterMenu.HistoryMemList != null)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			// The scroll is initialized before its item size is read.
			yield return StartCoroutine(m_scroll.Co_Initialize());

			var size = m_scroll.GetItemSize();
			// Content height is one item height per member: an item 120 high with 5 members gives
			// 600, and 0 members give 0.
			size.y *= (memCnt);
			m_scroll.UpdateContentSize(size);

			if((bool)m_emptyMessage)
			{
				// Shown only when the list is empty or missing.
				m_emptyMessage.enabled = (memCnt <= 0);
			}

			yield return StartCoroutine(base.Co_AppearMain());

			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			yield return StartCoroutine(base.Co_LeaveMain());
			SubTransitionCount();
		}


		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			// Re-reads the count on each call, so rows follow the current list.
			int memCnt = 0;
			if (m_masterMenu.HistoryMemList != null)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			// Rows past the end or with a negative index are deactivated and left unfilled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < memCnt);

			if (_go.activeSelf)
			{
				NetFriendGetEffectFriendHist.datHistory data = m_masterMenu.HistoryMemList[_dataIndex];

				FriendHistoryItem item = _go.GetComponent<FriendHistoryItem>();
				// The data index becomes the row's index, which picks its alternating background.
				item.itemIndex = _dataIndex;
				item.userName = data.UserName;
				item.DateValue = data.Date;
				item.TitleID = data.TitleID;
				item.UpdateDisplay();
			}
		}
	}
}
