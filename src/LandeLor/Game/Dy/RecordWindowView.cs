/*
 * Shows one page of event record history in a scrollable window. Co_Restart sets the title and
 * empty-history texts from the "day" message bank and initializes the scroll. RefreshList copies
 * the records and builds an item map with a page row at the head and one Record row per entry. The
 * scroll fills rows through OnUpdateItem, and the close, previous and next clicks forward to the
 * actions set by the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class RecordWindowView : LandeLor.Game.Dy.UIObject
	{
		/// <summary>
		/// Unlike the other history windows, Page is 0 and Record is 1 here. OnUpdateItem must read
		/// the map with this enum.
		/// </summary>
		private enum ListItemType
		{
			Page = 0,
			Record,
		}

		[SerializeField] private UnuniformUnlimitedScroll m_scroll;

		/// <summary>
		/// ウィンドウタイトル.
		/// </summary>
		[SerializeField] private Text m_uiTitle;

		/// <summary>
		/// 履歴無し時に表示するメッセージ
		/// </summary>
		[SerializeField] private Text m_uiEmptyMessage;

		/// <summary>
		/// 今のページ
		/// </summary>
		private int m_currentPage = 0;

		/// <summary>
		/// マックスページ.
		/// </summary>
		private int m_maxPage = 0;


		/// <summary>
		/// 表示用データリスト
		/// </summary>
		private List<LandeLor.Net.NetEventRecordData> m_dataList = new List<LandeLor.Net.NetEventRecordData>();

		/// <summary>
		/// The owner sets these. Each OnClick handler skips the call while its action is null.
		/// </summary>
		public System.Action onClickClose { get; set; }
		public System.Action onClickPagePrev { get; set; }
		public System.Action onClickPageNext { get; set; }

		/// <summary>
		/// NOTE: アニメーションを取り込みたいので UIObject で作るたびに取り込んでいる。
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			// true is returned whatever the base returns. The as cast leaves m_animInOutAbs null
			// if the node is not an AbsoluteLayout.
			base.InitializeFromLayout(layout, uvMan);
			// アニメ済みのレイアウトをルートとしてフェードイン・アウトを取得する.
			m_animInOutAbs = layout.FindViewByExId("root_1_pastrecord_detail_list_list") as LanbeTix.Gfx.AbsoluteLayout; // ノードはレイアウト確認用なので多少ターゲットが変わっても問題ないように
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			LanbeTix.MessageBank msgBank = null;
			// If the "day" bank is missing, the title and empty message keep empty strings.
			if( LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank( "day"))
			{
				msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank( "day");
			}
			
			if( m_uiTitle != null)
			{
				m_uiTitle.text = string.Empty;
				
				if( msgBank != null)
				{
					m_uiTitle.text = msgBank.GetMessageByLabel( "event_record_title", 0);
				}
			}
			
			if (m_uiEmptyMessage != null)
			{
				m_uiEmptyMessage.text = string.Empty;
				if( msgBank != null)
				{
					m_uiEmptyMessage.text = msgBank.GetMessageByLabel("event_record_empty_message", 0);
				}
				// The empty message stays hidden until Co_RefreshList finds the page empty.
				m_uiEmptyMessage.enabled = false;
			}
			
			// リストの初期化.
			yield return StartCoroutine( m_scroll.Co_Initialize());
			
			SubRefreshCount();
		}
		
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			
			yield return StartCoroutine( m_scroll.Co_Clear());
			
			SubRefreshCount();
		}
		
		/// <summary>
		/// 今のページ
		/// </summary>
		public int currentPage { get { return m_currentPage; } }
		/// <summary>
		/// マックスページ.
		/// </summary>
		public int maxPage { get { return m_maxPage; } }

		/// <summary>
		/// リストを更新する.
		/// </summary>
		public void RefreshList(int _page, int _maxPage, List<LandeLor.Net.NetEventRecordData> _dataList)
		{
			// Co_RefreshList has no yield before its final yield break, so the refresh is finished
			// when this returns.
			StartCoroutine(Co_RefreshList(_page, _maxPage, _dataList));
		}
		
		public IEnumerator Co_RefreshList(int _page, int _maxPage, List<LandeLor.Net.NetEventRecordData> _dataList)
		{
			isRefreshing_ = true;

			// ページ数をセット.
			m_currentPage = _page;
			m_maxPage = _maxPage;
			
			// データをコピー.
			m_dataList.Clear();
			// A null list counts as empty. The records are copied, so later edits to the caller's
			// list do not affect the rows.
			if (_dataList != null)
				m_dataList.AddRange(_dataList);
			
			if (m_uiEmptyMessage != null)
				m_uiEmptyMessage.enabled = m_dataList.Count <= 0;
			
			// For 3 records the map is [0, 1, 1, 1]: the Page row, then one Record row each. For
			// none it is [0], and that row is hidden.
			var itemPlaceList = new List<int>();

			// ページ情報は先頭固定.
			itemPlaceList.Add((int)ListItemType.Page);
			for (int i = 0; i < m_dataList.Count; ++i)
			{
				itemPlaceList.Add((int)ListItemType.Record);
			}
			
			// リスト更新.
			m_scroll.SetItemMap(itemPlaceList);
			m_scroll.UpdateContentSize();

			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// 各リスト項目の更新処理.
		/// </summary>
		/// <param name="index">リスト先頭を 0 としたインデックス値.</param>
		/// <param name="go">対応するリスト項目のアタッチされたゲームオブジェクト.</param>
		public void OnUpdateItem(int id, int indexOfAll, int index, GameObject go)
		{
			// index is used directly into m_dataList, so the code relies on Record rows being
			// counted from 0 apart from the Page row.
			var itemType = (ListItemType)id;
			if (itemType == ListItemType.Record)
			{
				// Rows beyond the copied records are hidden instead of indexed.
				go.SetActive(0 <= index && index < m_dataList.Count);
				if (go.activeSelf)
				{
					var data = m_dataList[index];
					var item = go.GetComponent<RecordListItem>();
					item.historyData = data;
					item.UpdateDisplay();
				}
			}
			else if (itemType == ListItemType.Page)
			{
				// The page control shows only in the first Page slot, and only when the page has
				// records.
				go.SetActive(index == 0 && 0 < m_dataList.Count);
				if (go.activeSelf)
				{
					var item = go.GetComponent<FrndPageListItem>();
					item.currentPage = m_currentPage;
					item.maxPage = m_maxPage;
					item.UpdateDisplay();
					
					// These are reassigned on every update, so the row always points back to this
					// window.
					item.onClickPagePrev = OnClick_PagePrev;
					item.onClickPageNext = OnClick_PageNext;
				}
			}
		}

		/// <summary>
		/// 閉じボタンを押した.
		/// </summary>
		public void OnClick_Close()
		{
			if (onClickClose != null)
			{
				onClickClose();
			}
		}

		/// <summary>
		/// 前のページを押したとき.
		/// </summary>
		public void OnClick_PagePrev()
		{
			if (onClickPagePrev != null)
			{
				onClickPagePrev();
			}
		}
		
		/// <summary>
		/// 次のページを押したとき.
		/// </summary>
		public void OnClick_PageNext()
		{
			if (onClickPageNext != null)
			{
				onClickPageNext();
			}
		}
	}
}
