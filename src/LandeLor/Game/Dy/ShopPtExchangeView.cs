/*
 * List view for the exchange shop. It keeps its own copies of the cost item list and the exchange
 * list. Refresh sizes the scroll content to the number of exchanges and shows the first cost
 * item's icon and count. OnUpdateItem binds a row object to the exchange at a data index. Row and
 * shop-button taps are forwarded to delegates that ShopPtExchange assigns during setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポイント交換ショップ View クラス.
	/// </summary>
	public class ShopPtExchangeView : UIObject
	{
		//////////////////////////////////////////////////////////////
#pragma warning disable 0169
#pragma warning disable 0067
#pragma warning disable 0414
		//////////////////////////////////////////////////////////////

		//=========================================================================
		// フィールド
		//=========================================================================
		/// <summary>リスト管理.</summary>
		[SerializeField] private UnlimitedScroll m_scroll;

		/// <summary>所持アイテム画像.</summary>
		[SerializeField] private LoadImageIcon m_uiCostImage;

		/// <summary>所持数.</summary>
		[SerializeField] private ManualNumberDigit m_uiHaveCost;

		// ボタンアタッチ用
		[SerializeField] private ShopPtExchangeViewBtnParts m_shopButton;
		//=========================================================================

		/// <summary>所持アイテム情報.</summary>
		private List<NetItemData> m_costItemDataList = new List<NetItemData>();

		/// <summary>交換商品情報.</summary>
		private List<NetExchangeData> m_exchangeDataList = new List<NetExchangeData>();

		//=========================================================================
		// コールバック
		//=========================================================================

		public System.Action onClickStore { get; set; }

		/// <summary>
		/// Assigned by ShopPtExchange.ExecuteSetup. A null delegate makes the matching OnClick
		/// method do nothing.
		/// </summary>
		public System.Action<NetExchangeData> onClickExchange { get; set; }

		public System.Action<NetExchangeData> onClickReleaseTerms { get; set; }

		//=========================================================================
		// LanbeTix.Gfx.UIObject
		//=========================================================================
		// レイアウトを使って初期化
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// レイアウト管理.
			m_animInOutAbs = layout.FindViewByExId("root_1_shop_pt_btn_move") as AbsoluteLayout;

			return true;
		}

		//=========================================================================
		//	パーツコントロール
		//=========================================================================
		// リスタート
		public override IEnumerator Co_Restart()
		{
			// The scroll initialization is bracketed by the base class refresh count.
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		// クリア
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Clears the scroll list and the cost icon. The stored data lists are kept.
			yield return StartCoroutine(m_scroll.Co_Clear());

			// アイテムアイコンのクリア.
			if (m_uiCostImage != null) {
				m_uiCostImage.RemoveImage();
			}

			SubRefreshCount();
		}

		//=========================================================================
		// 初期化関数
		//=========================================================================
		// 所持アイテムリスト登録
		public void SetCostItemDataList(List<NetItemData> _dataList)
		{
			// The list is copied rather than kept by reference. A null argument leaves it empty.
			m_costItemDataList.Clear();
			if (_dataList != null) {
				m_costItemDataList.AddRange(_dataList);
			}
		}

		// 交換商品リスト登録
		public void SetExchangeDataList(List<NetExchangeData> _dataList)
		{
			m_exchangeDataList.Clear();
			if (_dataList != null) {
				m_exchangeDataList.AddRange(_dataList);
			}
		}

		// アイテム情報を取得
		public NetItemData GetCostItemData(int _id)
		{
			// Linear search by item ID. Returns null when the ID is not in the list.
			for (int i = 0; i < m_costItemDataList.Count; i++) {
				if (m_costItemDataList[i].itemID == _id) {
					return m_costItemDataList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 更新実施.
		/// </summary>
		public void Refresh()
		{
			// Unity runs Co_Refresh up to its first yield inside StartCoroutine. It has none
			// before the end, so isRefreshing_ is already false when this returns.
			StartCoroutine(Co_Refresh());
		}

		//=========================================================================
		//	更新
		//=========================================================================
		public IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			// リストの更新.
			Vector2 contentSizeSelect = m_scroll.GetItemSize();
			// Content height is row height times row count. For example, 120 per row with 5
			// exchanges gives 600.
			contentSizeSelect.y *= m_exchangeDataList.Count;
			m_scroll.UpdateContentSize(contentSizeSelect);

			// 所持アイテムの更新.
			RefreshCost();

			isRefreshing_ = false;
			yield break;
		}

		// 所持アイテム表示
		public void RefreshCost()
		{
			int costItemID = -1;
			int costValue = 0;
			// Only the first cost item is shown. With an empty list, ID -1 and count 0 are used.
			if (0 < m_costItemDataList.Count) {
				NetItemData costItemData = m_costItemDataList[0];
				costItemID = costItemData.itemID;
				costValue = costItemData.quantity;
			}

			if (m_uiCostImage != null) {
				m_uiCostImage.isVisible = true;
				m_uiCostImage.SetItemImage(costItemID);
			}

			if (m_uiHaveCost != null) {
				m_uiHaveCost.SetNumber(costValue);
			}
		}

		/// <summary>
		/// ショップボタンの表示状態を設定.
		/// </summary>
		public void SetEnableShopButton(bool _isEnable)
		{
			if (m_shopButton != null) {
				m_shopButton.SetVisible(_isEnable);
			}
		}

		//=========================================================================
		//	コールバック
		//=========================================================================
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Indices outside the exchange list hide the row object.
			bool isSetting = (0 <= dataIndex && dataIndex < m_exchangeDataList.Count);

			go.SetActive(isSetting);
			// activeSelf here reflects the value just set from isSetting.
			if (go.activeSelf) {
				NetExchangeData exchangeData = m_exchangeDataList[dataIndex];
				ShopPtExchangeListItem play = go.GetComponent<ShopPtExchangeListItem>();
				play.index = dataIndex;
				play.exchangeData = exchangeData;
				play.UpdateDisp();

				//	タッチ条件.
				play.SetEnableTouchSelect(!exchangeData.IsLocked() && !exchangeData.IsSoldOut());

				//	告知条件.
				play.SetEnableReleaseTerms(exchangeData.IsLocked() == true);

				//	コールバック設定.
				play.onClickExchange = OnClick_Exchange;
				// Row taps go through this view so that the menu's delegates can be swapped
				// without rebinding rows.
				play.onClickReleaseTerms = OnClick_ReleaseTerms;
			}
		}

		//	交換ボタン
		public void OnClick_Exchange(NetExchangeData _data)
		{
			if (onClickExchange != null) {
				onClickExchange(_data);
			}
		}

		//	開放ボタン
		public void OnClick_ReleaseTerms(NetExchangeData _data)
		{
			if (onClickReleaseTerms != null) {
				onClickReleaseTerms(_data);
			}
		}

		//	ショップボタン
		public void OnClick_Shop()
		{
			if (onClickStore != null) {
				onClickStore();
			}
		}
	}
}
