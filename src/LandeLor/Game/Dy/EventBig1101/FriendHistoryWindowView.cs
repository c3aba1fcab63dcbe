/*
 * A window that lists friend history entries held by m_masterMenu.HistoryMemList in an
 * UnlimitedScroll. Co_Setup loads the empty-list message from the "big_event_1101" bank and
 * numbers the close and friend buttons. Co_AppearMain initializes the scroll and sizes its content
 * to one item height per entry. It shows the empty message only when there are no entries.
 * OnUpdateItem fills a row GameObject with the entry at a data index, or hides the row when the
 * index is out of range. Co_Clear clears the scroll.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1101
{
	/// <summary>
	/// フレンド情報ウインドウ.
	/// </summary>
	public class FriendHistoryWindowView : UIObject
	{
		[SerializeField]
		private FriendHistoryWindow m_masterMenu;

		[SerializeField]
        private UnlimitedScroll m_scroll = null;

		[SerializeField]
		protected Text m_emptyMessage = null;

		/// <summary>
		/// 「もどる」ボタン.
		/// </summary>
		[SerializeField]
		protected BaseMenuBtnParts m_btn_close = null;

		/// <summary>
		/// 「仲良くなったメンバー」ボタン.
		/// </summary>
		[SerializeField]
		protected BaseMenuBtnParts m_btn_friend = null;

		private AbsoluteLayout m_absLytRoot = null;

		private ViewBase m_vbEmptyText = null;
		
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absLytRoot = layout.FindViewByExId("root_1_list_friend_layout_root") as AbsoluteLayout;

			m_animInOutAbs = layout.FindViewByExId("root_1_list_friend_list") as AbsoluteLayout;

			m_vbEmptyText = layout.FindViewByExId("sw_list_friend_txt_txt");

			return true;
		}

		protected override IEnumerator Co_Setup(GameObject src)
		{
			yield return StartCoroutine(base.Co_Setup(src));

			if (m_emptyMessage != null)
			{
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;
				// If the bank is missing, the message stays empty.
				if( MessageManager.Instance != null && MessageManager.Instance.IsExistBank("big_event_1101"))
				{
					m_emptyMessage.text = MessageManager.Instance.GetMessage("big_event_1101", "info_list_no_friend_choco");
				}
			}

			if(null != m_btn_close)
			{
				// The close button gets index 0 and the friend button index 1.
				m_btn_close.BtnIndex = 0;
			}
			if(null != m_btn_friend)
			{
				m_btn_friend.BtnIndex = 1;
			}
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			
			if (null != m_emptyMessage)
			{
				m_emptyMessage.enabled = false;
			}
			// Hidden on restart; Co_AppearMain decides again from the entry count.
			m_absLytRoot.StartAllAnimDefault();

			yield return null;

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
			yield break;
		}
		/// <summary>
		/// 表示開始前準備.
		/// </summary>
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			// A null list is treated as zero entries.
			int memCnt = 0;
			if (m_masterMenu.HistoryMemList != null)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			yield return StartCoroutine(m_scroll.Co_Initialize());
			
			var size = m_scroll.GetItemSize();
			// Only the height is scaled; for an item height of 120 and 5 entries the content is
			// 600 high, with width unchanged.
			size.y *= memCnt;
			m_scroll.UpdateContentSize(size);

			if (m_emptyMessage)
			{
				// The Unity object check skips this when no message Text is assigned.
				m_emptyMessage.enabled = ((memCnt <= 0) ? true : false);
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
			// リストアイテム数の動的変化に対応.
			int memCnt = 0;
			if (m_masterMenu.HistoryMemList != null)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			// An index at or past the count hides the row; with 3 entries, index 3 is hidden.
			_go.SetActive(0 <= _dataIndex && _dataIndex < memCnt);

			if (_go.activeSelf)
			{
				var dat = m_masterMenu.HistoryMemList[_dataIndex];
				// The row GameObject must carry a FriendHistoryItem component.
				var item = _go.GetComponent<FriendHistoryItem>();
				item.itemIndex = _dataIndex;
				item.userName = dat.UserName;
				item.DateValue = dat.Date;
				item.TitleID = dat.TitleID;

				item.UpdateDisplay();
			}
        }
	}
}
