/*
 * Shows the friend history list. FriendHistoryWindowView sizes an UnlimitedScroll from the master
 * window's HistoryMemList, and the scroll calls OnUpdateItem whenever a row object needs data.
 * OnUpdateItem copies one history entry into that row's FriendHistoryItem and calls UpdateDisplay,
 * which fills the name, date, alternating background and optional medal. Each row's root is
 * disabled by Restart and Clear and enabled again only by UpdateDisplay, so a row shows only after
 * it has been filled. The window shows a bank message when the list is empty and gives its close
 * and friend buttons indices 0 and 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141
{
	public class FriendHistoryItem : UIObject
	{
		[SerializeField] private Text m_txtUserName;
		[SerializeField] private Text m_txtDate;
		[SerializeField] private LoadImageIcon m_ldimgMedal;
		[SerializeField] private RawImageEx m_imgBG;

		private Rect[] m_BGTexUVs;

		private ViewBase m_vbMedal;

		/// <summary>時間</summary>
		private long m_date;

		/// <summary>配列に表示するデータのインデックス</summary>
		public int itemIndex { get; set; }

		/// <summary>ユーザー名</summary>
		public string userName { get; set; }
		/// <summary>
		/// The title ID defaults to -1, and any value of 0 or below hides the medal.
		/// </summary>
		public int TitleID { get { return titleID; } set { titleID = value; } }
		private int titleID = -1;

		/// <summary>時間（日月時分）</summary>
		private string dateString
		{
			get
			{
				return DyUtility.GetDateFormatText_mmdd_hhMM(m_date);
			}
		}

		/// <summary>時間（UNIXtime）</summary>
		public long DateValue
		{
			set
			{
				m_date = value;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_vbMedal = layout.FindViewById("medal_tc");

			StringBuilder b = new StringBuilder();
			// Builds the two background UV rects named list_friend_base_other_01 and _02 once at
			// initialization, for UpdateDisplay to alternate between.
			m_BGTexUVs = new Rect[2];
			for (int i = 0; i < m_BGTexUVs.Length; ++i)
			{
				b.Clear();
				b.AppendFormat("list_friend_base_other_{0:D2}", (i + 1));
				TexUVData view = uvMan.GetUVData(b.ToString());
				m_BGTexUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(view);
			}
			return true;
		}

		public override void Restart()
		{
			// Hides the row until UpdateDisplay fills it with data.
			m_layoutRuntime.Layout.Root.enabled = false;
		}

		public override void Clear()
		{
			m_ldimgMedal.RemoveImage();
			m_vbMedal.enabled = false;
			m_layoutRuntime.Layout.Root.enabled = false;
		}

		/// <summary>表示を更新する</summary>
		public void UpdateDisplay()
		{
			if (null != m_txtUserName)
			{
				m_txtUserName.text = userName;
			}
			if(null != m_txtDate)
			{
				m_txtDate.text = dateString;
			}
			if (null != m_imgBG)
			{
				// Even indices get the first background and odd indices the second, so index 4
				// uses _01 and index 5 uses _02.
				m_imgBG.uvRect = m_BGTexUVs[itemIndex % 2];
			}
			if(null != m_vbMedal)
			{
				// The medal view and the title image both require a positive title ID; with a
				// value of 0 or below the previous image is not reloaded, only its view is hidden.
				m_vbMedal.enabled = 0 < titleID ? true : false;
			}
			if (null != m_ldimgMedal && 0 < titleID)
			{
				m_ldimgMedal.SetTitleImage(titleID, TextureLoader.PachType.S);
			}

			m_layoutRuntime.Layout.Root.enabled = true;
		}
	}

	public class FriendHistoryWindowView : UIObject
	{
		[SerializeField] private FriendHistoryWindow m_masterMenu;
		[SerializeField] private UnlimitedScroll m_scroll;
		[SerializeField] protected Text m_emptyMessage;
		[SerializeField] protected BaseMenuBtnParts m_btn_close;
		[SerializeField] protected BaseMenuBtnParts m_btn_friend;

		private AbsoluteLayout m_absLytRoot;
		private ViewBase m_vbEmptyText;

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
			if (null != m_emptyMessage)
			{
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;
				// The empty-list text stays blank if the message bank is absent.
				if (MessageManager.Instance != null && MessageManager.Instance.IsExistBank("big_event_1141"))
				{
					m_emptyMessage.text = MessageManager.Instance.GetMessage("big_event_1141", "info_list_no_friend_choco");
				}
			}
			if (null != m_btn_close)
			{
				// These indices are what each button passes as BtnIndex to the menu's handlers.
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
			int memCnt = 0;
			if (null != m_masterMenu.HistoryMemList)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}
			yield return StartCoroutine(m_scroll.Co_Initialize());
			// The content height is one item height times the entry count; for example, 5 entries
			// of height 120 give 600.
			m_scroll.UpdateContentSize(new Vector2(m_scroll.GetItemSize().x, m_scroll.GetItemSize().y * memCnt));

			if((bool)m_emptyMessage)
			{
				// Shown only when there are no entries.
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

		/// <summary>リスト内容</summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			int memCnt = 0;
			if (null != m_masterMenu.HistoryMemList)
			{
				memCnt = m_masterMenu.HistoryMemList.Count;
			}

			// Rows outside 0 to count-1 are deactivated; with 3 entries, data index 3 hides its
			// row, and only active rows are filled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < memCnt);
			if (_go.activeSelf)
			{
				NetFriendGetEffectFriendHist.datHistory item =
					m_masterMenu.HistoryMemList[_dataIndex];

				FriendHistoryItem cmpnt = _go.GetComponent<FriendHistoryItem>();
				// This index also drives the alternating background in UpdateDisplay.
				cmpnt.itemIndex = _dataIndex;
				cmpnt.userName = item.UserName;

				cmpnt.DateValue = item.Date;

				cmpnt.TitleID = item.TitleID;

				cmpnt.UpdateDisplay();
			}
		}
	}

}
