/*
 * Drives the shop's scrolling list of exchange items and its tab, buy and exchange buttons.
 * Co_SwitchTab copies the given data, sizes the scroll content to fit it and updates the tab
 * buttons and currency counts. OnUpdateItem then binds each scroll object to the entry at its data
 * index. Button parts and list items report clicks back here, and each click is forwarded to the
 * matching delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップ 内部View
	/// </summary>
	public class ShpInternalView : UIObject
	{
		[System.Serializable]
		public enum TabType
		{
			MC,                     // MC購入
			Jewel,                  // ジュエル交換
		}

		[SerializeField]
		private UnlimitedScroll m_scroll;

		[SerializeField]
		private List<ShpInternalViewBtnParts> m_btnParts;

		// データリスト(スクロールのデータ)
		private List<NetExchangeItemData> m_exchangeDataList = null;

		/// <summary>
		/// 交換アイテムがクリックされた時に呼ばれるdelegate
		/// </summary>
		public Action<TabType, NetExchangeItemData> onClickItem
		{
			get; set;
		}

		/// <summary>
		/// タブ切り替えでコールされるdelegate
		/// </summary>
		public Action<TabType> onClickTab
		{
			get; set;
		}

		/// <summary>
		/// MC購入ボタンが押されたらコールされるdelegate
		/// </summary>
		public Action onClickBuyMC
		{
			get; set;
		}

		/// <summary>
		/// 交換ボタンが押されたらコールされるdelegate
		/// </summary>
		public Action onClickExchange
		{
			get; set;
		}

		// 現在のタブタイプ
		private TabType m_currentTabType = TabType.MC;

		// パーツが表示状態か
		private bool m_isAppeared = false;

		// セール画像
		private ImageView m_saleView = null;
		/// <summary>
		/// The sale image is shown only when both this flag and m_isValidMCButton are true; see
		/// UpdateSaleView.
		/// </summary>
		private bool m_isValidSale = false;
		private bool m_isValidMCButton = false;
		private bool m_isValidExchangeButton = false;
		//-------------------------------------------------------------------------------------------------------
		/// <summary>
		/// 初期化処理：レイアウト情報から初期化(必要に応じてoverrideすること)
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// アニメのレイアウトビュー
			m_animInOutAbs = layout.FindViewByExId("root_1_shop_tab_jewel") as AbsoluteLayout;

			m_saleView = layout.FindViewByExId("root_set_shop_saleset") as ImageView;
			return true;
		}

		/// <summary>
		/// リスタート処理：Co_Opened中のみ動作可能
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		/// <summary>
		/// クリア処理：Co_Opened中のみ動作可能
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		/// <summary>
		/// Seconds waited after starting each visible item's transition, which staggers the items.
		/// </summary>
		[Range(0, 20)]
		[SerializeField]
		private float m_transitionItemInterval = 0.05f;

		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// 演出開始(UIObjectを継承した物で独自処理を行う場合のみ利用)
		/// </summary>
		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();

			// The first pass starts the visible items one by one, waiting m_transitionItemInterval
			// after each. With four active items and 0.05, this loop waits 0.2 seconds in all.
			// Inactive scroll objects are skipped.
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if (!go.activeSelf)
					continue;

				UIObject item = go.GetComponent<UIObject>();
				item.AppearMain();

				yield return new WaitForSeconds( m_transitionItemInterval );
			}

			// 演出待ち
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if (!go.activeSelf)
					continue;

				UIObject item = go.GetComponent<UIObject>();
				while ( item.isPlayTransition ) {
					yield return null;
				}
			}
			// Set only after the second pass has waited for every visible item to finish. It is
			// cleared again at the end of Co_LeaveSub. OnUpdateItem hands this state to every item
			// it binds.
			m_isAppeared = true;

			SubTransitionCount();
		}

		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// 演出終了(UIObjectを継承した物で独自処理を行う場合のみ利用)
		/// </summary>
		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();

			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if (!go.activeSelf)
					continue;

				UIObject item = go.GetComponent<UIObject>();
				item.LeaveMain();

				yield return new WaitForSeconds(m_transitionItemInterval);
			}

			// 演出待ち
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if (!go.activeSelf)
					continue;

				UIObject item = go.GetComponent<UIObject>();
				while (item.isPlayTransition)
				{
					yield return null;
				}
			}
			m_isAppeared = false;

			SubTransitionCount();
		}

		/// <summary>
		/// 現在のタブタイプ
		/// </summary>
		public TabType currentTabType
		{
			get { return m_currentTabType; }
		}

		/// <summary>
		/// タブ切り替え
		/// </summary>
		public void SwitchTab( TabType _tabType, List<NetExchangeItemData> _exchangeDataList )
		{
			StartCoroutine(Co_SwitchTab(_tabType, _exchangeDataList));
		}

		/// <summary>
		/// タブ切り替え 
		/// </summary>
		public IEnumerator Co_SwitchTab( TabType _tabType, List<NetExchangeItemData> _exchangeDataList )
		{
			isRefreshing_ = true;

			// The special sale flag is read again on every tab switch, so the sale image follows
			// the user's current state.
			m_isValidSale = UserData.Instance.IsExistSpecialSale;
			UpdateSaleView();

			// cloneリストを作る
			m_currentTabType = _tabType;

			// The list stays null until the first tab switch; OnUpdateItem treats null as having
			// no entries.
			if( m_exchangeDataList == null ) {
				m_exchangeDataList = new List<NetExchangeItemData>();
			}

			// The list is cleared and refilled rather than replaced, so the caller's list is never
			// stored and later changes to it do not reach the scroll.
			m_exchangeDataList.Clear();
			m_exchangeDataList.AddRange( _exchangeDataList );

			// スクロールのコンテンツを更新
			Vector2 contentSize = m_scroll.GetItemSize();
			// Content height is one item height per entry: items 120 high with 5 entries give 600.
			// The width stays that of one item.
			contentSize.y *= m_exchangeDataList.Count;

			m_scroll.UpdateContentSize( contentSize );

			// タブボタンの表示更新
			SwitchButtonTab( m_currentTabType );

			// 通貨を更新
			RefreshCurrency();

			isRefreshing_ = false;

			yield break;
		}

		/// <summary>
		/// リフレッシュ処理開始
		/// </summary>
		public void Refresh()
		{
			StartCoroutine(Co_Refresh());
		}

		/// <summary>
		/// リフレッシュ
		/// </summary>
		public IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			RefreshCurrency();

			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject go = m_scroll.GetItem(i);
				if( go != null && go.activeSelf ) {
					ShpListItem item = go.GetComponent<ShpListItem>();
					item.UpdateDisp();
				}
			}

			yield return null;

			isRefreshing_ = false;
		}

		/// <summary>
		/// 通貨の現在持ってる数の更新
		/// </summary>
		private void RefreshCurrency()
		{
			for( int i = 0; i < m_btnParts.Count; i++ ) {
				ShpInternalViewBtnParts parts = m_btnParts[i];
				if( parts.partsType == ShpInternalViewBtnParts.PartsType.Tab ) {	
					parts.RefreshCurrency();
				}
			}
		}
		/// <summary>
		/// MC購入ボタンの表示状態切り替え
		/// </summary>
		public void SetEnableShopMCButton( bool _isEnable )
		{
			m_isValidMCButton = _isEnable;
			// Refreshes the sale image because it depends on the MC button's state.
			UpdateSaleView();

			for ( int i = 0; i < m_btnParts.Count; i++ ) {
				if (m_btnParts[i].partsType == ShpInternalViewBtnParts.PartsType.BuyMC ) {
					m_btnParts[i].SetVisible(_isEnable);
				}
			}
		}

		/// <summary>
		/// 交換ボタンの表示状態切り替え
		/// </summary>
		public void SetEnableExchangeButton(bool _isEnable )
		{
			m_isValidExchangeButton = _isEnable;

			for (int i = 0; i < m_btnParts.Count; i++) {
				if (m_btnParts[i].partsType == ShpInternalViewBtnParts.PartsType.Exchange) {
					m_btnParts[i].SetVisible( m_isValidExchangeButton );
				}
			}
		}

		/// <summary>
		/// タブ切り替えで、ボタン演出を更新
		/// </summary>
		private void SwitchButtonTab(TabType tabType)
		{
			// The tab matching tabType gets its decide idle animation with touch off. The other
			// tab gets off idle with touch on. Non-Tab parts are untouched.
			for (int i = 0; i < m_btnParts.Count; i++) {
				// タブボタンの時だけ表示切り替え更新
				if (m_btnParts[i].partsType == ShpInternalViewBtnParts.PartsType.Tab ) {
					
					// 現在表示中の方を決定状態の演出
					if( m_btnParts[i].tabType == TabType.MC ) {
						
						if( tabType == TabType.MC ) {
							m_btnParts[i].ForceDecideIdle();
							m_btnParts[i].SetEnableTouch( false );
						} else {	
							m_btnParts[i].ForceOffIdle();
							m_btnParts[i].SetEnableTouch( true );
						}

					} else if( m_btnParts[i].tabType == TabType.Jewel ) {

						if( tabType == TabType.Jewel ) {
							m_btnParts[i].ForceDecideIdle();
							m_btnParts[i].SetEnableTouch( false );
						} else {
							m_btnParts[i].ForceOffIdle();
							m_btnParts[i].SetEnableTouch( true );
						}
					}
				}
			}
		}

		/// <summary>
		/// 個々の更新
		/// </summary>
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Hides the object when there is no data or the index is out of range. With 3 entries,
			// data index 3 is hidden and 0 to 2 are shown.
			if ( m_exchangeDataList == null || dataIndex < 0 || m_exchangeDataList.Count <= dataIndex ) {
				go.SetActive( false );
			} else {
				go.SetActive( true );
			}

			if ( go.activeSelf ) {
				NetExchangeItemData itemData = m_exchangeDataList[dataIndex];
				
				ShpListItem item = go.GetComponent<ShpListItem>();
				// The item's mode follows the current tab. Its index is the data index that
				// OnClick_Item later uses to look the entry up.
				item.mode = ( m_currentTabType == TabType.MC ) ? ShpListItem.Mode.MC : ShpListItem.Mode.Jewel;
				item.index = dataIndex;
				item.itemData = itemData;
				item.UpdateDisp();
				item.SetAppeared( m_isAppeared );

				// クリック通知
				item.onCliskItem = OnClick_Item;
			}
		}

		/// <summary>
		/// アイテムがクリックされた
		/// </summary>
		public void OnClick_Item( int index )
		{
			if( onClickItem != null ) {
				// The index is the data index set in OnUpdateItem, so it refers to
				// m_exchangeDataList as it was after the last tab switch.
				onClickItem( m_currentTabType, m_exchangeDataList[index] );
			}
		}

		/// <summary>
		/// タブがクリックされた
		/// </summary>
		public void OnClick_Tab( TabType tabType )
		{
			// The tab visuals change before the handler is notified, so the clicked tab already
			// looks selected. The data list itself changes only when SwitchTab is called again.
			SwitchButtonTab( tabType );

			if( onClickTab != null ) {
				onClickTab( tabType );
			}
		}

		/// <summary>
		/// MC購入ボタンクリック
		/// </summary>
		public void OnClick_BuyMC()
		{
			if ( onClickBuyMC != null ) {
				onClickBuyMC();
			}
		}

		/// <summary>
		/// 交換ボタンクリック
		/// </summary>
		public void OnClick_Exchange()
		{
			if( onClickExchange != null ) {
				onClickExchange();
			}
		}

		/// <summary>
		///セール表示の更新
		/// </summary>
		private void UpdateSaleView()
		{
			m_saleView.enabled = m_isValidMCButton && m_isValidSale;
		}
	}
}
