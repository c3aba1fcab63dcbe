/*
 * Shows the friends' chocolate history held by the FriendChocoWindow. Co_AppearMain sizes an
 * UnlimitedScroll to the member count and shows an empty-list message when the count is zero.
 * OnUpdateItem fills a row GameObject from the same list by data index. Co_Setup loads the
 * empty-message text and gives the close and friend buttons fixed indices, and Co_Clear clears the
 * scroll.
 */
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LanbeTix;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class FriendChocoWindowView : UIObject
	{
		[SerializeField]
		FriendChocoWindow m_masterMenu;
		[SerializeField]
		UnlimitedScroll m_scroll;
		[SerializeField]
		protected Text m_emptyMessage = null;
		[SerializeField]
		protected BaseMenuBtnParts m_btn_close = null;
		[SerializeField]
		protected BaseMenuBtnParts m_btn_friend = null;

		private AbsoluteLayout m_absLytRoot;
		private ViewBase m_vbEmptyText;

		public override bool InitializeFromLayout(Layout _layout, TexUVListManager _uvMan)
		{
			base.InitializeFromLayout(_layout, _uvMan);
			m_absLytRoot = _layout.FindViewByExId("root_1_list_friend_choco_layout_root") as AbsoluteLayout;
			m_animInOutAbs = _layout.FindViewByExId("root_1_list_friend_choco_list") as AbsoluteLayout;
			m_vbEmptyText = _layout.FindViewByExId("sw_list_friend_choco_txt_txt");

			return true;
		}

		protected override IEnumerator Co_Setup(GameObject _src)
		{
			// The base setup runs first, and then the message and button indices are set on top of
			// it.
			yield return StartCoroutine(base.Co_Setup(_src));

			if (m_emptyMessage != null)
			{
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;

				// The text is filled only when the message bank exists. Otherwise it stays empty,
				// and it stays disabled until Co_AppearMain decides.
				if (Singleton<MessageManager>.Instance != null)
				{
					if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1081"))
					{
						m_emptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("big_event_1081", "info_list_no_friend_choco");
					}
				}
			}

			// ボタンindex
			if (null != m_btn_close)
			{
				// The two buttons get distinct indices, 0 and 1, because BtnIndex is the value a
				// BaseMenuBtnParts passes on for its AreaSelect, Reward and Execute types.
				m_btn_close.BtnIndex = 0;
			}

			if (null != m_btn_friend)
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
			m_absLytRoot.StartAllAnimDefault();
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

			// A null member list counts as zero members, which gives an empty content area and
			// shows the empty message.
			int memCnt = 0;
			if (m_masterMenu.ChocoMemList != null)
			{
				memCnt = m_masterMenu.ChocoMemList.Count;
			}

			yield return StartCoroutine(m_scroll.Co_Initialize());

			Vector2 size = m_scroll.GetItemSize();
			// Content height is the row height times the member count. For example, a row height
			// of 120 with 5 members gives 600.
			size.y *= memCnt;
			m_scroll.UpdateContentSize(size);
			if (m_emptyMessage != null)
			{
				m_emptyMessage.enabled = memCnt <= 0;
			}

			yield return StartCoroutine(base.Co_AppearMain());
			SubTransitionCount();
		}
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// 標準
			yield return StartCoroutine(base.Co_LeaveMain());

			SubTransitionCount();
		}

		/// <summary>
		/// スクロール項目を更新通知.
		/// </summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			int dataListNum = 0;
			if (m_masterMenu.ChocoMemList != null)
			{
				dataListNum = m_masterMenu.ChocoMemList.Count;
			}
			// Rows whose data index is outside the list are deactivated. With 3 members, index 3
			// is hidden and indices 0 to 2 are filled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < dataListNum);
			if (_go.activeSelf)
			{
				// The list is read only for active rows, so the index is already known to be in
				// range.
				Net.NetFriendGetEffectFriendHist.datHistory datHist = m_masterMenu.ChocoMemList[_dataIndex];
				FriendChocoItem item = _go.GetComponent<FriendChocoItem>();

				item.itemIndex = _dataIndex;
				item.userName = datHist.UserName;
				item.DateValue = datHist.Date;
				item.TitleID = datHist.TitleID;

				item.UpdateDisplay();
			}
		}
	}
}
