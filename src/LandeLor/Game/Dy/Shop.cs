/*
 * Drives a shop screen that can be hosted either as a full menu or as a modal window. It prepares
 * its ShpView, routes the view's buttons back into itself, and fetches a per-tab exchange list
 * from the server before handing it to the view. Tab switches and rebuilds run as coroutines that
 * lock touch input and show a loading indicator around the network requests. Tapping an item opens
 * a quantity popup, then a confirmation popup whose buttons depend on whether the current balance
 * covers the total. A confirmed exchange is sent, and on success the user and item data are
 * refreshed and the list is redrawn. Failed exchange requests go through a shared error callback
 * that shows a message chosen by return code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップビューコントローラ.
	/// </summary>
	public class Shop : UIObject
	{
		//==============================================================
		// UnityEditor上設定項目.
		//==============================================================
		[SerializeField]
		private	ShpView				m_myView				= null;

		//==============================================================
		// プロパティ.
		//==============================================================
		/// <summary>
		/// ThisView
		/// </summary>
		public ShpView myView { get { return m_myView; } }
		/// <summary>
		/// クローズボタンタッチ時コールバック.
		/// </summary>
		public System.Action onClickClose { get; set; }

		//--------------------------------------------------------------
		// タブデフォルト
		//--------------------------------------------------------------
		private ShpInternalView.TabType									m_defaultTab = ShpInternalView.TabType.MC;

		//--------------------------------------------------------------
		// 画面制御
		//--------------------------------------------------------------
		private bool			m_IsWindowType { get; set; }			//trueならウィンドウ版, false内部

		//==============================================================
		// メソッド (unity override).
		//==============================================================

		/// <summary>
		/// 再開処理。
		/// </summary>
		override public IEnumerator Co_Restart()
		{
			// The refresh count is raised first and lowered only as the last step, so it spans
			// view setup, the view restart and callback registration. ShopMenu and ShopWindow call
			// Restart() and then wait on doRefreshing.
			AddRefreshCount();

			//==========================================================
			// View初期設定.
			//==========================================================
			if (!myView.isReady)
			{
				// Setup runs only while the view reports it is not ready, and the loop then yields
				// frame by frame until it is.
				myView.Setup(null);
				while (!myView.isReady)
				{
					yield return null;
				}
			}

			//==========================================================
			// ビュー再開.
			//==========================================================
			myView.Restart();
			// The per-frame wait keeps the callback assignments below from running until the view
			// has finished its own refresh. Assigning with = replaces any handlers left by an
			// earlier restart.
			while (myView.doRefreshing)
			{
				yield return null;
			}

			//==========================================================
			// コールバック登録.
			//==========================================================
			myView.onClickItem			= OnClick_Item;
			myView.onClickBuyMC			= OnClick_BuyMC;
			myView.onClickExchange		= OnClick_Exchange;
			myView.onClickTab			= OnClick_Tab;
			myView.onClickClose			= OnClick_Close;

			SubRefreshCount();
		}
	
		/// <summary>
		/// クリア。
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// Mirrors Co_Restart: the refresh count covers the view clear and the reset of the
			// default tab.
			AddRefreshCount();

			//==========================================================
			// クリア.
			//==========================================================
			myView.Clear();
			while (myView.doRefreshing)
			{ 
				yield return null;
			}

			// After a clear, the next Rebuild opens on MC unless SetDefaultTab is called again
			// first.
			m_defaultTab	= ShpInternalView.TabType.MC;

			SubRefreshCount();
		}
	
		/// <summary>
		/// 購入タブの初期位置を設定.
		/// </summary>
		/// <param name="_tab"></param>
		public void SetDefaultTab( ShpInternalView.TabType _tab )
		{
			// Only stores the tab. It takes effect at the next Rebuild, which switches to it and
			// fetches its list.
			m_defaultTab = _tab;
		}

		/// <summary>
		/// 特定のボタンの活性、非活性.
		/// </summary>
		/// <param name="_isEnable"></param>
		public void SetEnableUniqueButton(bool _isEnable)
		{
			myView.SetEnableShopMCButton(_isEnable);
			myView.SetEnableExchangeButton(_isEnable);

			// Window mode is the inverse of the flag. Passing false, as ShopWindow does, hides
			// both special buttons and makes OnClick_BuyMC and the MC shortage redirect open
			// ShopMCWindow on top instead of changing menus. Passing true, as ShopMenu does,
			// selects menu transitions.
			m_IsWindowType = ( _isEnable ) ? false : true;
		}

		/// <summary>
		/// 購入情報を再構築.
		/// </summary>
		public void Rebuild()
		{
			// Returns at once. Callers poll isRefreshing_, which Co_Rebuild holds true for the
			// whole tab switch.
			StartCoroutine(Co_Rebuild());
		}

		/// <summary>
		/// 購入情報を再構築コルーチン.
		/// </summary>
		/// <returns>コルーチン</returns>
		private IEnumerator Co_Rebuild()
		{
			// Set before the first yield, so a caller polling isRefreshing_ right after Rebuild()
			// already sees it true.
			isRefreshing_ = true;
			yield return StartCoroutine(Co_SwitchTab(m_defaultTab));
			isRefreshing_ = false;
		}

		//--------------------------------------------------------------
		// トランジション.
		//--------------------------------------------------------------

		/// <summary>
		/// 表示トランジションメイン.
		/// </summary>
		/// <returns>コルーチン</returns>
		override protected IEnumerator Co_AppearMain()
		{
			// The main part appears first, and the sub part starts only after the main transition
			// stops playing. Co_LeaveMain runs these in the reverse order.
			AddTransitionCount();

			myView.AppearMain();
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			myView.AppearSub();
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		///  退場トランジションメイン.
		/// </summary>
		/// <returns>コルーチン</returns>
		override protected IEnumerator Co_LeaveMain()
		{
			// The reverse of Co_AppearMain: the sub part leaves fully before the main part starts
			// leaving.
			AddTransitionCount();

			myView.LeaveSub();
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			myView.LeaveMain();
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 表示.
		/// </summary>
		/// <returns>コルーチン</returns>
		override protected IEnumerator Co_Show()
		{
			// The transition count stays raised until the view's show animation stops playing, so
			// callers waiting on isPlayTransition resume only afterwards.
			AddTransitionCount();

			myView.Show();
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 非表示.
		/// </summary>
		/// <returns>コルーチン</returns>
		override protected IEnumerator Co_Hide()
		{
			AddTransitionCount();

			myView.Hide();
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// タブ切り替えを処理するコルーチン
		/// </summary>
		/// <param name="tab">購入タブのタイプ</param>
		/// <returns>コルーチン</returns>
		private IEnumerator Co_SwitchTab(ShpInternalView.TabType tab)
		{
			//========================
			// UIを操作不可にする.
			//========================
			MenuTouchManager.Instance.SetEnableApply( 1 , false);
			// Input is locked and the indicator shown before any request. Both are restored only
			// at the end, after the view has finished refreshing with the new list.
			IndicatorController.Instance.Show();

			var dataList = new List<NetExchangeItemData>();
			
			//========================
			// 通貨情報取得
			//========================
			{
				// The user's item list is requested before the product list, whichever tab is
				// selected.
				yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserGetItemList()));
			}

			//========================
			// 商品データ取得.
			//========================
			switch(tab)
			{
				// Each tab has its own list request. A tab value other than MC or Jewel issues no
				// request and passes an empty list to the view.
				case ShpInternalView.TabType.MC:
				{
					var net = new NetStoreGetExchangeList();
					yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));
					dataList.AddRange(net.retExchangeList);
				}
				break;
				case ShpInternalView.TabType.Jewel:
				{
					var net = new NetStoreGetExchangeJewelList();
					yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));
					dataList.AddRange(net.retExchangeList);
				}
				break;
			}
	

			// リストビュー表示調整
			myView.SwitchTab(tab, dataList);
			// Waits on the view's own isRefreshing_ flag, not this controller's.
			while (myView.isRefreshing_)
			{
				yield return null;
			}

			//========================
			// UIガード解除.
			//========================
			IndicatorController.Instance.Hide();
			MenuTouchManager.Instance.SetEnableApply( 1 , true);
		}

		/// <summary>
		/// 交換を行うコルーチン
		/// </summary>
		/// <param name="tabType">タブタイプ</param>
		/// <param name="itemData">交換アイテム情報</param>
		/// <param name="itemQuantity">交換アイテム数量</param>
		/// <returns>コルーチン</returns>
		private IEnumerator Co_Exchange(ShpInternalView.TabType tabType, NetExchangeItemData itemData, int itemQuantity)
		{
			//========================
			// UIを操作不可にする.
			//========================
			MenuTouchManager.Instance.SetEnableApply( 1 , false);
			IndicatorController.Instance.Show();

			//========================
			// 商品交換WEB処理.
			//========================
			NetBase net = null;
			// Only the MC tab uses NetStoreExchange. Any other tab value falls through to the
			// jewel exchange request, with the same store item ID and count.
			if (tabType == ShpInternalView.TabType.MC)
			{
				net = new NetStoreExchange()
				{
					reqStoreItemID		= itemData.storeItemID,		// ストアアイテムID
					reqStoreItemQuantity= itemQuantity,				// 個数
				};
			}
			else
			{
				net = new NetStoreExchangeJewel()
				{
					reqStoreItemID		= itemData.storeItemID,		// ストアアイテムID
					reqStoreItemQuantity= itemQuantity,				// 個数
				};
			}

			//共通例外エラー処理を実装.
			net.exceptionFailCallback = OnCallback_NetExceptionFail;


			// After the request, only a returnCode of 0 refreshes data, shows the completion popup
			// and re-enables input here. Any other code skips straight to hiding the indicator.
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));

			//通信成功時のみ情報を更新する.
			if (net.returnCode == 0) {

				//============================================================
				// 情報を更新
				//============================================================
				
				// ユーザー情報更新
				yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserStatus()));
			
				// アイテムリスト更新
				yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserGetItemList()));
			
				// Filled below from a fresh product request for the same tab, so the view is
				// redrawn from data fetched after the exchange.
				var dataList = new List<NetExchangeItemData>();
				{
				yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserGetItemList()));
				}

				// 商品リスト更新
				switch(tabType)
				{
					case ShpInternalView.TabType.MC:
					{
						var netList = new NetStoreGetExchangeList();
						yield return StartCoroutine(NetController.Instance.CoroutineRequest(netList));
						dataList.AddRange(netList.retExchangeList);
					}
					break;
					case ShpInternalView.TabType.Jewel:
					{
						var netList = new NetStoreGetExchangeJewelList();
						yield return StartCoroutine(NetController.Instance.CoroutineRequest(netList));
						dataList.AddRange(netList.retExchangeList);
					}
					break;
				}
				
				//============================================================
				// 交換完了ポップアップ処理.
				//============================================================
				var popup = GameManager.Instance.systemPopup;
				// The completion popup is opened without waiting for it to close, so the list
				// refresh and currency update below run while it is still visible.
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
				popup.SetupText(string.Empty, Singleton<MessageManager>.Instance.GetMessage("common", "shop_exchagne_after"));
				// The handler clears itself on the first click, so a later reuse of the shared
				// system popup does not keep this one.
				popup.onClick = (idx) => { popup.onClick = null; };
				popup.Open();

				//============================================================
				// 商品UIを更新.
				//============================================================
				myView.SwitchTab(tabType, dataList);
				while (myView.isRefreshing_)
				{
					yield return null;
				}

				//============================================================
				// 左上にある通貨情報を更新.
				//============================================================
				if (DyScene.Instance != null)
				{
					// The two null checks skip the currency display update when the scene or its
					// common menu is absent.
					CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
					if (comMenu != null)
					{
						comMenu.userInfo.UpdateDisplay();
					}
				}
				
				//========================
				// UIガード解除.
				//========================
				MenuTouchManager.Instance.SetEnableApply( 1 , true);
			}
			
			// Runs whether or not the exchange succeeded.
			IndicatorController.Instance.Hide();
		}

		/// <summary>
		/// 交換ポップアップ表示と出力が行われた場合の交換コルーチンを実行する。
		/// </summary>
		/// <param name="tabType">タブタイプ</param>
		/// <param name="itemData">交換アイテム情報</param>
		/// <returns>コルーチン</returns>
		private IEnumerator Co_ExchangePopup(ShpInternalView.TabType tabType, NetExchangeItemData itemData)
		{
			//========================
			// UIを操作不可にする.
			//========================
			MenuTouchManager.Instance.SetEnableApply( 1 , false);

			//============================================================
			// 交換ポップアップ処理.
			//============================================================
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("common");
			UserData user = Database.Instance.user;
			// Set only by the quantity popup's click handler. It stays false unless button index 1
			// is pressed.
			bool isExchange = false;
			
			var popup = GameManager.Instance.systemPopup;

			// The cost item ID picked here also decides which balance is read and which shortage
			// or confirmation messages are used further down. The Jewel tab selects user.jewel;
			// any other tab selects user.totalMC.
			int costItemID = (tabType == ShpInternalView.TabType.Jewel) ? 2000001 : 1000001;
			int buyItemID = itemData.itemID;
			int quantity = itemData.quantity;
			int price = itemData.price;
			int haveCost = (int)((costItemID == 2000001) ? user.jewel : user.totalMC);
			// The quantity selector is capped at 99 unless the item has a purchase limit, in which
			// case restCount replaces the cap whether it is smaller or larger. For example,
			// restCount 3 caps the selector at 3.
			int maxExchangeCount = 99;
			
			if (itemData.isExistLimitCount) {
				// 理論上、表示時点の購入可能数量が入る
				maxExchangeCount = itemData.restCount;
			}

			string messageTitle = string.Empty;
			if(tabType == ShpInternalView.TabType.Jewel)
			{
				messageTitle = msgBank.GetMessageByLabel("shop_exchange_title_mc", 0);
			}
			else
			{
				messageTitle = msgBank.GetMessageByLabel("shop_exchange_title_jewel", 0);
			}

			//購入する商品名.
			string itemName = string.Empty;
			// For bundles, where quantity is greater than 1, the name comes from the
			// item_name_multi template, formatted with the item name and quantity as arguments 0
			// and 1. A quantity of 1 or less shows the bare item name.
			if (quantity > 1)
			{
				itemName = Singleton<MessageManager>.Instance.GetMessage("item", "item_name_multi");
				itemName = string.Format(itemName, DyUtility.GetItemName(buyItemID), quantity);
			}
			else
			{
				itemName = string.Format("{0}", DyUtility.GetItemName(buyItemID));
			}

			//購入する回数選択.
			string messageItemDescription = msgBank.GetMessageByLabel("shop_exchange_descripsion_num_select", 0);
			messageItemDescription = string.Format(messageItemDescription, DyUtility.GetItemDescription(buyItemID));

			// The quantity popup receives the price, current balance and cap. buyNum and
			// buyTotalPrice are read back from it once it has closed.
			popup.SetupWindowStyle(PopupWindow.WindowType.ShopMulti, PopupWindow.ButtonType.Double);
			popup.SetupButtonText(PopupWindow.ButtonTextType.Cancel, PopupWindow.ButtonTextType.Buy);
			popup.SetupBuyItem(costItemID, buyItemID, price, haveCost, maxExchangeCount);
			popup.SetupText(messageTitle, itemName, messageItemDescription);
			// Index 1 matches the second button text passed above (Buy). The first (Cancel) leaves
			// isExchange false.
			popup.onClick = (idx) =>
			{
				popup.onClick = null;
				isExchange = (idx == 1) ? true : false;
			};
			popup.Open();

			// ポップアップが閉じるまで待つ
			while (popup.visible) {
				yield return null;
			}

			//交換ポップアップで「OK」選択された場合、商品交換する.
			if (isExchange)
			{
				// Marks the MC shortage case. In that case the confirmation's Yes leads to the MC
				// shop instead of an exchange.
				bool isShopMC = false;
				// Read only after the popup has closed, so they hold the final selection and its
				// computed total.
				int buyNum = popup.buyNum;
				int buyTotalPrice = popup.buyTotalPrice;

				//選択数が1以上. (念のため)
				if (buyNum >= 1)
				{
					// 文字列や所持数チェックなど現在の所持金に応じて変更する必要があるもの
					string kakunin = string.Empty;

					//ジェムと交換する.
					if(costItemID == 2000001)
					{
						// A jewel shortage shows a one-button notice. The MC shortage, by
						// contrast, offers No/Yes with a redirect.
						if (user.jewel < buyTotalPrice)
						{
                            //所持ジェム数を超えている.
                            kakunin = msgBank.GetMessageByLabel("shop_exchange_shortage_jewel", 0);
							popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Single);
							popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
                        }
						else
						{
                            //交換できます.
                            kakunin = msgBank.GetMessageByLabel("shop_exchange_jewel_kakunin", 0);
							popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Double);
							popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
						}
					}
					//マジカルパイントに交換する.
					else
					{
						//マジカルパイントが足りない.
						if (user.totalMC < buyTotalPrice)
						{
                            //所持マジカルポイントを超えています.商品交換画面へ誘導.
                            kakunin = msgBank.GetMessageByLabel("shop_exchange_shortage_mc", 0);
							popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Double);
							popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
							// The total is compared with user.totalMC as read now, after the
							// quantity popup, not the haveCost passed to it earlier.
							isShopMC = true;
						}
						else
						{
							//交換できます.
							kakunin = msgBank.GetMessageByLabel("shop_exchange_mc_kakunin", 0);
							popup.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Double);
							popup.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
						}
					}

					// Each shortage or confirmation template gets the item name, chosen count and
					// the popup's total price as arguments 0, 1 and 2.
					kakunin = string.Format(kakunin, itemName, buyNum, buyTotalPrice);

					bool isOk = false;
					// The same shared popup is reconfigured and reopened for confirmation after
					// the quantity popup has closed.
					popup.SetupText(msgBank.GetMessageByLabel("shop_exchange_title", 0), kakunin);
					popup.onClick = (idx) =>
					{
						popup.onClick = null;
						isOk = (idx == 1) ? true : false;
					};
					popup.Open();

					while (popup.visible)
					{ 
						yield return null;
					}
					
					//確認ポップアップで「OK」選択された場合、商品交換する.
					if (isOk)
					{
						//マジカルパイント交換ポップアップがOKの場合マジカルパイント交換へ遷移. 
						if (isShopMC)
						{
							//マジカルパイント交換画面飛ぶ.
							if (m_IsWindowType)
							{
								//購入モーダル上に購入モーダルを表示する.
								WindowManager.Instance.Open(UIAssetManager.Type.ShopMCWindow);
							}
							else
							{
								// Same branch as OnClick_BuyMC: window mode stacks ShopMCWindow,
								// and menu mode transitions to the ShopMC menu.
								DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopMC, true);
							}
						}
						else
						{
							// Awaited so that input is re-enabled below only after the exchange
							// coroutine, including its refreshes, has finished.
							yield return StartCoroutine(Co_Exchange(tabType, itemData, buyNum));
						}
					}
				}
			}
			
			//========================
			// UIガード解除.
			//========================
			MenuTouchManager.Instance.SetEnableApply( 1 , true);
		}

		/// <summary>
		/// アイテムボタンタッチ時コールバック.
		/// </summary>
		/// <param name="tabType"></param>
		/// <param name="itemData"></param>
		public void OnClick_Item( ShpInternalView.TabType tabType, NetExchangeItemData itemData )
		{
			// Each tap starts a separate popup coroutine, which locks input as its first step.
			StartCoroutine(Co_ExchangePopup(tabType, itemData));
		}

		/// <summary>
		/// [MCタブ] ショップ(マジカルパイント)タッチ時コールバック.
		/// </summary>
		public void OnClick_BuyMC()
		{
			// Window mode opens the MC shop as another modal over this one. Otherwise the scene
			// transitions menus.
			if (m_IsWindowType)
			{
				//購入モーダル上に購入モーダルを表示する.
				WindowManager.Instance.Open(UIAssetManager.Type.ShopMCWindow);
			}
			else
			{
				DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopMC, true);
			}
		}

		/// <summary>
		/// [Jewelタブ] 交換(通貨以外のアイテム)タッチ時コールバック.
		/// </summary>
		public void OnClick_Exchange()
		{
			// Transitions regardless of window mode. In window mode SetEnableUniqueButton(false)
			// has disabled this button.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopPtRoot, true);
		}

		/// <summary>
		/// 上部タブタッチ時コールバック.
		/// </summary>
		/// <param name="tab"></param>
		public void OnClick_Tab( ShpInternalView.TabType tab )
		{
			// Used by the view's tabs and by the error popups to reload the currently shown tab.
			StartCoroutine(Co_SwitchTab(tab));
		}

		/// <summary>
		/// クローズボタンタッチ時コールバック.
		/// </summary>
		public void OnClick_Close()
		{
			//コールバック通知.
			if(onClickClose != null)
			{
				// Without a subscriber the close tap does nothing. ShopWindow subscribes in its
				// Co_Open.
				onClickClose();
			}
		}

		/// <summary>
		/// APIエラー時コールバック
		/// </summary>
		/// <param name="request">リクエストデータ</param>
		public void OnCallback_NetExceptionFail(UrlRequest request)
		{
			// The return code is taken from NetState rather than from the request. It is handled
			// in a coroutine so handling can wait for NetController to complete.
			StartCoroutine(Co_CatchNetExceptionError(NetState.returnCode));
		}

		/// <summary>
		/// APIエラー時処理
		/// </summary>
		/// <param name="returnCode">リターンコード</param>
		public IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode returnCode)
		{
			// WEB通信が完了するまで待つ
			while (!NetController.Instance.isCompleted)
			{
				// The indicator is hidden, and any popup opened, only after NetController reports
				// completion.
				yield return null;
			}

			//========================
			// Loading削除.
			//========================
			IndicatorController.Instance.Hide();

			// Four return codes are handled. Any other code shows no popup and leaves touch input
			// as it is.
			switch (returnCode)
			{
				//----------------------
				// 商品の購入上限オーバー.
				//----------------------
				case NetConst.ReturnCode.STORE_PURCHASE_PURCHASE_LIMIT_OVER:
				{
					//保持枚数を超えています.
					
					//========================
					// UIを操作不可にする.
					//========================
					MenuTouchManager.Instance.SetEnableApply( 1 , false);

					var popup = GameManager.Instance.systemPopup;

					MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("common");

					string message = msgBank.GetMessageByLabel("store_error_excess", 0);
					
					popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, message);
					// Input is unlocked and the current tab reloaded only when the popup closes,
					// so the list is fetched again after the error is dismissed.
					popup.onClosed = () =>
					{
						popup.onClosed = null;

						//========================
						// UIガード解除.
						//========================
						MenuTouchManager.Instance.SetEnableApply( 1 , true);

						//========================
						// 特定タブの商品情報.
						//========================
						OnClick_Tab(myView.currentTab);
					};
					
					popup.Open();
				}
				break;
				//----------------------
				// 商品の購入期限オーバー.
				//----------------------
				case NetConst.ReturnCode.STORE_PURCHASE_DEADLINE_OVER:
				{
					//========================
					// UIを操作不可にする.
					//========================
					MenuTouchManager.Instance.SetEnableApply( 1 , false);
					var popup = GameManager.Instance.systemPopup;
					MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("common");
					string message = "購入期限が過ぎています。";
					
					popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, message);
					// Same close handling as the purchase limit case: unlock input, then reload
					// the current tab.
					popup.onClosed = () =>
					{
						popup.onClosed = null;
						//========================
						// UIガード解除.
						//========================
						MenuTouchManager.Instance.SetEnableApply( 1 , true);
						//========================
						// 特定タブの商品情報.
						//========================
						OnClick_Tab(myView.currentTab);
					};
					popup.Open();
				}
				break;
				//----------------------
				// ジェム不足.
				//----------------------
				case NetConst.ReturnCode.USER_SHORT_JEWEL:
				//----------------------
				// マジカルパイント不足.
				//----------------------
				case NetConst.ReturnCode.USER_SHORT_MC:
				{
					//========================
					// UIを操作不可にする.
					//========================
					MenuTouchManager.Instance.SetEnableApply( 1 , false);

					var popup = GameManager.Instance.systemPopup;

					MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("common");
					// Both shortage codes share one case, and the message label is chosen by code.
					// Unlike the two cases above, closing does not reload the tab.
					string message = (returnCode == NetConst.ReturnCode.USER_SHORT_MC) ? msgBank.GetMessageByLabel("ERROR_SHORT_MC", 0) : msgBank.GetMessageByLabel("ERROR_SHORT_JEWEL", 0);
					
					popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, message);
					popup.onClosed = () =>
					{
						popup.onClosed = null;

						//========================
						// UIガード解除.
						//========================
						MenuTouchManager.Instance.SetEnableApply( 1 , true);
					};	
					popup.Open();
				}
				break;
			}
		}
	}
}
