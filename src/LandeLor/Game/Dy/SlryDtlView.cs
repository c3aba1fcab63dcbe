/*
 * Shows one character's balance history in a scroll list. Refresh stores the character ID and
 * history, waits a frame, builds the title from the character's full name, and sizes the scroll
 * content to one item height per entry. The scroll then calls OnUpdateItem to fill each row object
 * from the stored list. isRefreshing is true while that coroutine runs, and the close button
 * forwards to onClickClose.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 給与詳細表示.
	/// </summary>
	public class SlryDtlView : UIObject
	{
		// ----------------------------------------------
		// serialize

		/// <summary>
		/// スクロールコンポーネント.
		/// </summary>
		[SerializeField]
		UnlimitedScroll m_scroll;

		// ----------------------------------------------

		/// <summary>
		/// タイトルテキスト.
		/// </summary>
		[SerializeField]
		Text	m_uiTitle;

		// ----------------------------------------------

		NetBalanceHistoryData m_balanceHistoryData;

		/// <summary>
		/// This is set for the whole of Co_Refresh, so callers can poll isRefreshing until the
		/// title and content size are in place.
		/// </summary>
		bool m_isRefreshing;

		// ----------------------------------------------
		// property methods

		public bool isRefreshing
		{
			get
			{
				return m_isRefreshing;
			}
		}

		// ----------------------------------------------

		int m_characterID = -1;

		// ----------------------------------------------
		// property action

		public Action onClickClose { get; set; }

		// ----------------------------------------------
		// methods

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">Uv man.</param>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_money_detail_bg") as LanbeTix.Gfx.AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// メニュー開始時の挙動.
		/// </summary>
		/// <returns>The restart.</returns>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// The scroll is initialized on every restart, before any Refresh sizes its content.
			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		/// <summary>
		/// メニュー終了時の挙動.
		/// </summary>
		/// <returns>The clear.</returns>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		// ----------------------------------------------
		// refresh disp

		/// <summary>
		/// リクエスト.
		/// </summary>
		/// <param name="characterID">キャラクタID.</param>
		/// <param name="historyData">History data.</param>
		public void Refresh(int characterID, NetBalanceHistoryData historyData)
		{
			// This returns immediately. Callers that need the finished result should poll
			// isRefreshing or yield Co_Refresh directly.
			StartCoroutine(Co_Refresh( characterID, historyData ));
		}

		/// <summary>
		/// リクエスト (コルーチン).
		/// </summary>
		/// <returns>The refresh.</returns>
		/// <param name="characterID">キャラクタID.</param>
		/// <param name="historyData">History data.</param>
		public IEnumerator Co_Refresh(int characterID, NetBalanceHistoryData historyData)
		{
			m_isRefreshing = true;

			m_characterID = characterID;
			m_balanceHistoryData = historyData;

			// The character ID and history are stored before this one-frame wait, and the title
			// and size are set after it.
			yield return null;

			// タイトル
			if ( m_uiTitle != null ) {

				// The title is cleared first, so it stays empty when the database, its character
				// data or the day message bank is missing.
				m_uiTitle.text = string.Empty;

				if ( LanbeTix.SingletonBehaviour<Common.Database>.Instance != null &&
					LanbeTix.SingletonBehaviour<Common.Database>.Instance.chara != null &&
					LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank( "day" ) ) {
					string title = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage(
						"day",
						"salary_cost_title" );
					title = string.Format(
						title,
						LanbeTix.SingletonBehaviour<Common.Database>.Instance.chara.GetFullName( m_characterID ) );
					m_uiTitle.text = title;
				}
			}

			Vector2 contentSize = m_scroll.GetItemSize();
			// Content height is item height times entry count, with the item width kept. For
			// example, items 120 tall with 5 entries give a height of 600, and an empty list gives
			// 0.
			contentSize.y *= m_balanceHistoryData.balanceList.Count;
			m_scroll.UpdateContentSize( contentSize );

			m_isRefreshing = false;
		}

		/// <summary>
		/// アイテムが変更される際に呼ばれる.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="dataIndex">Data index.</param>
		/// <param name="go">Go.</param>
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Row objects with no data, or with an index outside the list, are deactivated and
			// skipped, so the scroll may ask for any index.
			go.SetActive(m_balanceHistoryData != null && 0 <= dataIndex && dataIndex < m_balanceHistoryData.balanceList.Count);
			if (!go.activeSelf)
			{
				return;
			}

			NetBalanceData balanceData = m_balanceHistoryData.balanceList[dataIndex];

			// The row's SlryDtlBalanceItem gets its index and balance entry before it redraws.
			SlryDtlBalanceItem balanceItem = go.GetComponent<SlryDtlBalanceItem>();
			balanceItem.index = dataIndex;
			balanceItem.balanceData = balanceData;

			balanceItem.UpdateDisp();
		}

		// ----------------------------------------------
		// Button events

		/// <summary>
		/// ボタン動作 (終了).
		/// </summary>
		public void OnClick_Close()
		{
			if (onClickClose != null)
			{
				onClickClose();
			}
		}
	}
}
