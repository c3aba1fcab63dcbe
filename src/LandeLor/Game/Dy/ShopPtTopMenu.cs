/*
 * Builds the point exchange top menu. ShopPtTop shows a loading indicator, loads the
 * point_exchange message sheet and requests the exchange shop list over the network. On success it
 * hands the list to ShopPtTopView and hides the indicator after the view refreshes. The view sizes
 * an UnlimitedScroll to one item height per shop, and OnUpdateItem binds each row object it
 * receives to its shop. Button parts act when their animation moves from Off to OffIdle: a row
 * click climbs item, view, menu and opens the exchange menu, and the store button opens the Shop
 * menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポイント交換所トップリストアイテム.
	/// </summary>
	public class ShopPtTopListItem : UIObject
	{
		/// <summary> 選択決定通知関数(引数:選択された交換所情報). </summary>
		public Action<NetExchangeShopData> onClickSelect { get; set; }

		/// <summary> 画像. </summary>
		[SerializeField] LoadImageIcon m_uiImage;

		/// <summary>
		/// 開始コルーチン.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// Restart loads nothing, so the count is raised and lowered at once to keep the
			// inherited refresh counter balanced.
			AddRefreshCount();
			SubRefreshCount();
			yield break;
		}
		/// <summary>
		/// 終了コルーチン.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// The image removal falls between the paired count calls, so it is part of the counted
			// clear.
			AddRefreshCount();
			// 画像の削除.
			if (m_uiImage != null) { m_uiImage.RemoveImage(); }
			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// インデックス.
		/// </summary>
		public int index { get; set; }
		/// <summary>
		/// 交換所情報.
        /// </summary>
		public NetExchangeShopData shopData { get; set; }

		/// <summary>
		/// 交換所のタイプ.
		/// </summary>
		public ExchangeShopType shopType { get { return shopData != null ? shopData.shopType : ExchangeShopType.Event; } }
		/// <summary>
		/// イベントID.
		/// </summary>
		public int eventID { get { return shopData != null ? shopData.eventID : -1; } }
		/// <summary>
		/// 画像ID.
		/// </summary>
		public int imageID { get { return shopData != null ? shopData.imageID : -1; } }

		/// <summary>
		/// 表示更新.
		/// </summary>
		public void UpdateDisplay()
		{
			// 画像の更新.
			if(m_uiImage != null) { m_uiImage.SetImage(TextureLoader.TextureType.ExchangeShop, imageID); }
		}
		/// <summary>
		/// クリック：選択.
		/// </summary>
		public void OnClick_Select()
		{
			// 通知.
			if(onClickSelect != null) { onClickSelect(shopData); }
		}
	}

	/// <summary>
	/// ポイント交換所トップリストアイテムのボタンパーツ.
	/// </summary>
	public class ShopPtTopListItemBtnParts : AnimButtonBaseEx
	{		
		/// <summary> ルートになるスクリプト. </summary>
		[SerializeField] private ShopPtTopListItem m_root = null;

		/// <summary>
		/// インエフェクト切り替え.
		/// </summary>
		override protected void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// The base handler has already run. Only the change from Off to OffIdle counts as a
			// decided click, and every other state change does nothing more here.
			if(preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}
		/// <summary>
		/// 決定コールバック.
		/// </summary>
		private void CallbackDecide()
		{
			// A row without its root item assigned ignores the click instead of throwing.
			if (m_root == null) { return; }

			m_root.OnClick_Select();
		}
	}


	/// <summary>
	/// ポイント交換所トップメニュー.
	/// </summary>
	public class ShopPtTop : MenuBase
	{
		/// <summary>
		/// ビューの取得.
		/// </summary>
		private ShopPtTopView myView { get { return m_menuView as ShopPtTopView; } }

		/// <summary>
		/// 準備.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// The callbacks are attached only after the base setup finishes. This is before
			// ExecuteStart refreshes the list, so row and store clicks reach this menu.
			yield return StartCoroutine(base.ExecuteSetup());
			
			myView.onClickStore = OnClick_Store;
			myView.onClickExchangeShop = OnClick_ExchangeShop;
		}
		/// <summary>
		/// 開始.
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			// The indicator covers the whole load: base start, message sheet, network request and
			// view refresh.
			IndicatorController.Instance.Show();
			yield return StartCoroutine(base.ExecuteStart());

			// メッセージの読み込みを開始.
            MessageLoader.Instance.Request(MessageLoader.eSheet.point_exchange);
			// 通信が終わるまで待つ.
			while (MessageLoader.Instance.IsLoading) { yield return null; }

			// 交換所リストの取得.
			var netShop = new NetStoreExchangeEventShop();
			// Co_RequestNet records its outcome in isLatestRequestNetSuccess. On failure the
			// coroutine stops here, so the view is not filled and the entry and exit transitions
			// below skip too.
			yield return StartCoroutine(Co_RequestNet(netShop));
			if (isLatestRequestNetSuccess == false) { yield break; }
			// 表示処理.
			myView.SetShopDataList(netShop.retShopList);
			// SetShopDataList copies the list first, so Refresh sizes the scroll from the new
			// count. Co_Refresh clears its flag without yielding, so the wait below ends at once.
			myView.Refresh();
			// 表示更新が終わるまで待つ.
			while (myView.isRefreshing_) { yield return null; }

			// Reached only when the request succeeded.
			IndicatorController.Instance.Hide();
		}
		/// <summary>
		/// 終了.
		/// </summary>
		protected override IEnumerator ExecuteEnd()
		{	
			// The message sheet is released only after the base end completes, pairing with the
			// request in ExecuteStart.
			yield return StartCoroutine(base.ExecuteEnd());

			// メッセージの解放.
			MessageLoader.Instance.Release(MessageLoader.eSheet.point_exchange);
		}

		/// <summary>
		/// イン遷移.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// When the shop list request failed, the menu skips its entry animation.
			if(isLatestRequestNetSuccess == false) { yield break; }

			yield return StartCoroutine(base.ExecuteEntryTransition());
		}
		/// <summary>
		/// 終了遷移.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			// Likewise, a failed request skips the exit animation.
			if (isLatestRequestNetSuccess == false) { yield break; }

			yield return StartCoroutine(base.ExecuteExitTransition());
		}

		/// <summary>
		/// クリック：ストア.
		/// </summary>
		public void OnClick_Store()
		{
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Shop, isDestroy: false, args: null);
		}

		/// <summary>
		/// クリック：交換所選択.
		/// </summary>
		public void OnClick_ExchangeShop(NetExchangeShopData _data)
		{
			// The exchange menu receives three arguments in this order: shop type, event ID,
			// sub-type. _data must not be null, because its members are read directly.
			var args = new object[]{_data.shopType, _data.eventID, _data.shopSubType};
			DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopPtExchange, isDestroy: false, args: args);
		}
	}

	/// <summary>
	/// ポイント交換所トップビュー.
	/// </summary>
	public class ShopPtTopView : UIObject
	{
		/// <summary> 無限スクロールコントローラ. </summary>
		[SerializeField] private UnlimitedScroll m_scroll = null;
		/// <summary> 空文言テキスト. </summary>
		[SerializeField] private Text m_uiEmptyMessage = null;
		/// <summary> ショップボタン. </summary>
		[SerializeField] private ShopPtTopViewBtnParts m_shopButton;

		/// <summary> 交換所リスト. </summary>
		private List<NetExchangeShopData> m_shopDataList = new List<NetExchangeShopData>();

		/// <summary> ショップを選択した際の通知先. </summary>
		public Action onClickStore { get; set; }
		/// <summary> 交換所を選択した際の通知先. </summary>
		public Action<NetExchangeShopData> onClickExchangeShop { get; set; }

		/// <summary>
		/// レイアウト情報から初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			// This override returns true whatever the base returns.
			base.InitializeFromLayout(l, uvMan);

			// ルート.
			m_animInOutAbs = l.FindViewByExId("root_1_shop_pt_top_btn_move") as AbsoluteLayout;

			if(m_uiEmptyMessage != null) {
				// The empty message starts blank, and Co_Refresh fills it from the point_exchange
				// sheet.
				m_uiEmptyMessage.text = string.Empty;
			}

			return true;
		}

		/// <summary>
		/// 開始コルーチン.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// The empty message stays hidden while the scroll initializes, and Co_Refresh later
			// decides its visibility.
			AddRefreshCount();

			// 空文言を非表示に.
			if(m_uiEmptyMessage != null) { m_uiEmptyMessage.enabled = false; }
			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}
		/// <summary>
		/// 終了コルーチン.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Clearing the scroll inside the counted section keeps the view marked busy until the
			// rows are cleared.
			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		/// <summary>
		/// 交換所リストの設定.
		/// </summary>
		public void SetShopDataList(List<NetExchangeShopData> _dataList)
		{
			// The view keeps its own copy, so later changes to the caller's list do not reach it.
			// A null list leaves it empty, which shows the empty message on the next refresh.
			m_shopDataList.Clear();
			if(_dataList != null) { m_shopDataList.AddRange(_dataList); }
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Refresh() { StartCoroutine(Co_Refresh()); }

		/// <summary>
		/// 更新コルーチン.
		/// </summary>
		public IEnumerator Co_Refresh()
		{
			// ShopPtTop polls isRefreshing_. Nothing here yields before the flag is cleared, so a
			// refresh completes inside the Refresh call.
			isRefreshing_ = true;

			// 空文言の表示.
			if(m_uiEmptyMessage != null) {
				m_uiEmptyMessage.text = MessageManager.Instance.GetMessage("point_exchange", "warning_not_exist_shop");
				// The text is set on every refresh, but the message is shown only when the list
				// has no entries.
				m_uiEmptyMessage.enabled = m_shopDataList.Count <= 0;
			}

			// スクロールを更新.
			var contentSize = m_scroll.GetItemSize();
			// Content height is one item height per shop, and the width stays the item width. For
			// example, items 120 high and 5 shops give 600; an empty list gives 0.
			contentSize.y *= m_shopDataList.Count;
			m_scroll.UpdateContentSize(contentSize);

			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// ショップボタンの表示設定変更.
		/// </summary>
		public void SetEnableShopButton(bool _isEnable)
		{
			if(m_shopButton != null) { m_shopButton.SetVisible(_isEnable); }
		}

		/// <summary>
		/// スクロール更新.
		/// </summary>
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// 描画オプションを変える.
			bool isVisible = 0 <= dataIndex && dataIndex < m_shopDataList.Count;
			// Rows at negative indexes or past the end of the list are hidden. For example, with 3
			// shops, dataIndex 3 deactivates its row.
			go.SetActive(isVisible);

			// activeSelf reflects the SetActive call just above, so only in-range rows are bound
			// and the indexing is within bounds.
			if(go.activeSelf)
			{
				var shopData = m_shopDataList[dataIndex];

				// Every row object must carry a ShopPtTopListItem. Rows are reused, so each bind
				// overwrites the index, data and callback and reloads the image for the new
				// imageID.
				var item = go.GetComponent<ShopPtTopListItem>();
				item.index = dataIndex;
				item.shopData = shopData;
				item.UpdateDisplay();
				// Clicks go back through this view, which reads onClickExchangeShop at click time,
				// so a handler set later still receives them.
				item.onClickSelect = OnClick_ExchangeShop;	// 選択.
			}

		}

		/// <summary>
		/// クリック：交換所選択.
		/// </summary>
		public void OnClick_ExchangeShop(NetExchangeShopData _data)
		{
			// 通知.
			if(onClickExchangeShop != null) { onClickExchangeShop(_data); }
		}

		/// <summary>
		/// クリック：Store.
		/// </summary>
		public void OnClick_Store()
		{
			// 通知.
			if(onClickStore != null) { onClickStore(); }
		}
	}

	/// <summary>
	/// ポイント交換所トップメニュー.ビューのボタンパーツ.
	/// </summary>
	public class ShopPtTopViewBtnParts : AnimButtonBaseEx
	{
		/// <summary> パーツ種別. </summary>
		public enum PartsType
		{
			/// <summary>
			/// Illegal is the serialized default. A button left at it matches no case in
			/// CallbackDecide and does nothing.
			/// </summary>
			Illegal = 0,
			Shop,
		}

		/// <summary> パーツ種別. </summary>
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		public PartsType partsType { get { return m_partsType; } }

		/// <summary> ルートになるスクリプト. </summary>
		[SerializeField] private ShopPtTopView m_root = null;
		
		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(l, uvMan);

			return true;
		}

		/// <summary>
		/// インエフェクト切り替え.
		/// </summary>
		override protected void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the change from Off to OffIdle counts as a decision; the base handler has
			// already run.
			if(preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}
		/// <summary>
		/// 決定コールバック.
		/// </summary>
		private void CallbackDecide()
		{
			if (m_root == null) { return; }
			switch (m_partsType)
			{
				// Shop is the only handled type. The view forwards the click to the menu's store
				// handler.
				case PartsType.Shop:
					m_root.OnClick_Store();
					break;
			}
		}
	}

	/// <summary>
	/// 特別イベントシーン.
	/// </summary>
	public class SpecialEventScene : TransitionRoot
	{		
		/// <summary>
		/// イン遷移の実行.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// The entry transition is only DyScene's event entry, and it ends when that coroutine
			// ends.
			yield return StartCoroutine( DyScene.Instance.EnterEvent() );
		}
	}
}
