/*
 * Shows a paged window of present history. It keeps the current page, the max page and its own
 * copy of the entries, and feeds a slot map to an UnuniformUnlimitedScroll. Co_Restart fills the
 * title and empty-message texts from the "day" bank and initialises the scroll. RefreshList
 * replaces the data and builds one History slot per entry plus one trailing Page slot.
 * OnUpdateItem binds each slot's GameObject by slot type, either to a history row or to a pager
 * wired to the page numbers and handlers. Button presses are only forwarded to onClickClose,
 * onClickPagePrev and onClickPageNext; the view never changes pages itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using UI = UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	using Button = Common.Button;

	/// <summary>
	/// プレゼント受取履歴ウィンドウView
	/// </summary>
	public class PrsntHstryWndwView : UIObject
	{
		/// <summary>
		/// リストを構成する要素
		/// </summary>
		private enum ListItemType
		{
			/// <summary>
			/// These integer values go into the scroll's item map and come back as the id in
			/// OnUpdateItem, so their numbering decides which slot type is built.
			/// </summary>
			History,
			Page,
		}

		/// <summary>
		/// [Inspector] リスト全体
		/// </summary>
		[SerializeField]
		UnuniformUnlimitedScroll m_scroll = null;

		/// <summary>
		/// [Inspector] タイトル
		/// </summary>
		[SerializeField]
		UI.Text m_uiTitle = null;

		/// <summary>
		/// [Inspector] メッセージ
		/// </summary>
		[SerializeField]
		UI.Text m_uiMessage = null;

		/// <summary>
		/// [Inspector] 空メッセージ
		/// </summary>
		[SerializeField]
		UI.Text m_uiEmptyMessage = null;

		/// <summary>
		/// 現在ページ
		/// </summary>
		private int m_currentPage = 0;

		/// <summary>
		/// 最大ページ
		/// </summary>
		private int m_maxPage = 0;

		/// <summary>
		/// 履歴データリスト
		/// </summary>
		List<NetPresentHistoryData> m_dataList = new List<NetPresentHistoryData>();

		/// <summary>
		/// クローズ
		/// </summary>
		public System.Action onClickClose { get; set; }
		/// <summary>
		/// 前ページ動作
		/// </summary>
		public System.Action onClickPagePrev { get; set; }
		/// <summary>
		/// 次ページ動作
		/// </summary>
		public System.Action onClickPageNext { get; set; }

		/// <summary>
		/// レイアウトの初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			this.m_animInOutAbs = layout.FindViewByExId("root_1_past_list_detail_list_list") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// リスタート
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();

			// MessageBank確保
			MessageBank msgBank = null;
			if (Singleton<MessageManager>.Instance.IsExistBank("day"))
			{
				// msgBank stays null without the "day" bank, and the title and empty texts are
				// then left blank or unchanged.
				msgBank = Singleton<MessageManager>.Instance.GetBank("day");
			}

			// タイトル
			if (m_uiTitle != null)
			{
				m_uiTitle.text = string.Empty;
				if (msgBank != null)
				{
					m_uiTitle.text = msgBank.GetMessageByLabel("present_history_title", 0);
				}
			}

			// メッセージ
			if (m_uiMessage != null)
			{
				m_uiMessage.text = string.Empty;
			}

			// 空メッセージ
			if (m_uiEmptyMessage != null)
			{
				if (msgBank != null)
				{
					m_uiEmptyMessage.text = msgBank.GetMessageByLabel("present_history_empty_message", 0);
				}
				// The empty message is hidden until a list refresh decides whether there are
				// entries.
				m_uiEmptyMessage.enabled = false;
			}

			// m_scroll is used without a null check, so it must be assigned in the Inspector.
			yield return StartCoroutine(m_scroll.Co_Initialize());

			this.SubRefreshCount();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			yield return StartCoroutine(m_scroll.Co_Clear());
			this.SubRefreshCount();
		}

		/// <summary>
		/// [Public] 現在ページ
		/// </summary>
		public int currentPage
		{
			get { return m_currentPage; }
		}
		/// <summary>
		/// [Public] 最大ページ
		/// </summary>
		public int maxPage
		{
			get { return m_maxPage; }
		}

		/// <summary>
		/// リフレッシュ：期間メッセージ
		/// </summary>
		public void RefreshPeriodMessage(string _text)
		{
			if (m_uiMessage != null)
			{
				m_uiMessage.text = _text;
			}
		}

		/// <summary>
		/// リフレッシュ：リスト
		/// </summary>
		public void RefreshList(
			  int _page
			, int _maxPage
			, List<NetPresentHistoryData> _dataList
			)
		{
			StartCoroutine(this.Co_RefreshList(_page, _maxPage, _dataList));
		}

		/// <summary>
		/// リフレッシュ：リスト：再更新
		/// </summary>
		public IEnumerator Co_RefreshList(
			  int _page
			, int _maxPage
			, List<NetPresentHistoryData> _dataList
			)
		{
			// The body has no yield before the final yield break, so it runs to completion inside
			// the StartCoroutine call in RefreshList. The flag is therefore only true during that
			// call.
			this.isRefreshing_ = true;

			m_currentPage = _page;
			m_maxPage = _maxPage;
			// Entries are copied into the view's own list, so later changes to the caller's list
			// do not affect it. A null list leaves it empty.
			m_dataList.Clear();
			if (_dataList != null)
			{
				m_dataList.AddRange(_dataList);
			}

			if (m_uiEmptyMessage != null)
			{
				m_uiEmptyMessage.enabled = m_dataList.Count <= 0;
			}

			// With 3 entries the map becomes History, History, History, Page, that is 0, 0, 0, 1.
			List<int> itemPlaceList = new List<int>();
			for (int i = 0; i < m_dataList.Count; i++)
			{
				itemPlaceList.Add((int)ListItemType.History);
			}

			// ページコントールの種類
			itemPlaceList.Add((int)ListItemType.Page);

			m_scroll.SetItemMap(itemPlaceList);
			m_scroll.UpdateContentSize();

			this.isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// リストのアイテム更新処理
		/// </summary>
		public void OnUpdateItem(int id, int indexOfAll, int index, GameObject go)
		{
			ListItemType type = (ListItemType)id;
			switch (type)
			{
				case ListItemType.History:
					{
						// Slots whose index falls outside the current data are deactivated instead
						// of bound.
						go.SetActive(0 <= index && index < m_dataList.Count);

						if (go.activeSelf)
						{
							NetPresentHistoryData data = m_dataList[index];
							
							PrsntHstryListItem item = go.GetComponent<PrsntHstryListItem>();
							item.historyData = data;
							item.UpdateDisplay();
						}
						break;
					}
				case ListItemType.Page:
					{
						// データリストが存在しているなら
						go.SetActive((index == 0) && (0 < m_dataList.Count));

						if (go.activeSelf)
						{
							FrndPageListItem item = go.GetComponent<FrndPageListItem>();
							item.currentPage = m_currentPage;
							item.maxPage = m_maxPage;
							item.UpdateDisplay();
							// The handlers are assigned rather than added, so rebinding a reused
							// pager does not stack callbacks.
							item.onClickPagePrev = this.OnClick_PagePrev;
							item.onClickPageNext = this.OnClick_PageNext;
						}
						break;
					}
			}
		}

		/// <summary>
		/// 閲覧画面を閉じる
		/// </summary>
		public void OnClick_Close()
		{
			// Each click handler is a no-op when the owner has not supplied a callback.
			if (this.onClickClose != null)
			{
				this.onClickClose();
			}
		}

		/// <summary>
		/// 前ページ動作
		/// </summary>
		public void OnClick_PagePrev()
		{
			if (this.onClickPagePrev != null)
			{
				this.onClickPagePrev();
			}
		}

		/// <summary>
		/// 次ページ動作
		/// </summary>
		public void OnClick_PageNext()
		{
			if (this.onClickPageNext != null)
			{
				this.onClickPageNext();
			}
		}
	}

}
