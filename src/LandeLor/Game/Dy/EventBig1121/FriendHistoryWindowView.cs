/*
 * Shows a scrollable list of history entries held by the owning FriendHistoryWindow, with one row
 * for each entry in its HistoryMemList. InitializeFromLayout binds the layout views. Co_Setup
 * prepares the empty-list message and the button indexes. Co_AppearMain sizes the scroll content
 * from the list count before the base appear runs. The UnlimitedScroll then calls OnUpdateItem for
 * each row it recycles, and that method copies one history record into the row's
 * FriendHistoryItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1121
{
	/// <summary>
	/// フレンド一覧ビュー.
	/// </summary>
	public class FriendHistoryWindowView : UIObject
	{
		#region inspector members

		/// <summary>
		/// Source of the history list, which is read each time the view appears and each time a row
		/// is filled.
		/// </summary>
		[SerializeField]
		private FriendHistoryWindow m_masterMenu = null;

		/// <summary>
		/// 無限スクロールコンポーネント.
		/// </summary>
		[SerializeField]
		private UnlimitedScroll m_scroll = null;

		/// <summary>
		/// なしメッセージ.
		/// </summary>
		[SerializeField]
		protected Text m_emptyMessage = null;

		/// <summary>
		/// 閉じるボタン.
		/// </summary>
		[SerializeField]
		protected BaseMenuBtnParts m_btn_close = null;

		[SerializeField]
		protected BaseMenuBtnParts m_btn_friend = null;

		#endregion

		#region private member

		private AbsoluteLayout m_absLytRoot;

		private ViewBase m_vbEmptyText;
		#endregion

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public FriendHistoryWindowView()
		{
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absLytRoot = layout.FindViewByExId("root_1_list_friend_layout_root") as AbsoluteLayout;

			// The list layout becomes the inherited in/out animation target.
			m_animInOutAbs = layout.FindViewByExId("root_1_list_friend_list") as AbsoluteLayout;

			m_vbEmptyText = layout.FindViewByExId("sw_list_friend_txt_txt");

			return true;
		}

		protected override IEnumerator Co_Setup(GameObject src)
		{
			yield return StartCoroutine(base.Co_Setup(src));

			// なしメッセージ.
			if(m_emptyMessage != null)
			{
				// Cleared and hidden first, so nothing shows if the message bank is missing;
				// whether it is visible is decided later in Co_AppearMain.
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;

				if(Singleton<MessageManager>.Instance != null && Singleton<MessageManager>.Instance.IsExistBank("big_event_1121"))
				{
					m_emptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("big_event_1121", "info_list_no_friend_choco");
				}
			}

			// The close and friend buttons get distinct indexes, eBtn_Close and eBtn_1, so their
			// presses can be told apart.
			if(null != m_btn_close)
			{
				m_btn_close.BtnIndex = (int)BaseMenuBtnParts.eBtnIndex.eBtn_Close;
			}

			if(null != m_btn_friend)
			{
				m_btn_friend.BtnIndex = (int)BaseMenuBtnParts.eBtnIndex.eBtn_1;
			}
		}

		public override IEnumerator Co_Restart()
		{
			// 初期化処理をここに.

			AddRefreshCount();

			// Hidden on restart; Co_AppearMain shows it again only when the list is empty.
			if(null != m_emptyMessage)
			{
				m_emptyMessage.enabled = false;
			}

			// 開始アニメーションを再生する.
			m_absLytRoot.StartAllAnimDefault();

			//更新完了.
			yield return null;

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			// 終了処理をここに.

			AddRefreshCount();

			// コンテンツをクリア.
			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			// 出現中に.

			AddTransitionCount();

			//　総データサイズ.
			int memCnt = 0;
			if(null != m_masterMenu.HistoryMemList)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			// 初期化中.
			yield return StartCoroutine(m_scroll.Co_Initialize());

			// コンテンツサイズを更新.
			var size = m_scroll.GetItemSize();
			// Content height is one item height times the entry count; for example, rows of 120
			// with 5 entries give 600. With a null list the count stays 0 and the content has no
			// height.
			size.y *= memCnt;
			m_scroll.UpdateContentSize(size);

			// なしメッセージ.
			if(m_emptyMessage)
			{
				// Shown only when there are no entries, including when the list is null.
				m_emptyMessage.enabled = 0 >= memCnt;
			}

			yield return StartCoroutine(base.Co_AppearMain());

			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			// 隠れ中に.

			AddTransitionCount();

			yield return StartCoroutine(base.Co_LeaveMain());

			SubTransitionCount();
		}

		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			int memCnt = 0;
			if(null != m_masterMenu.HistoryMemList)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			// Rows whose index falls outside 0 to count-1 are deactivated, so surplus recycled
			// rows stay hidden when the list is shorter than the scroll area.
			_go.SetActive(0 <= _dataIndex && _dataIndex < memCnt);

			if(_go.activeSelf)
			{
				// Only reached for an in-range index, because activeSelf reflects the SetActive
				// call just above.
				NetFriendGetEffectFriendHist.datHistory history = m_masterMenu.HistoryMemList[_dataIndex];

				FriendHistoryItem item = _go.GetComponent<FriendHistoryItem>();
				item.itemIndex = _dataIndex;

				item.userName = history.UserName;
				item.DateValue = history.Date;
				item.TitleID = history.TitleID;
				item.UpdateDisplay();
			}
		}
	}
}
