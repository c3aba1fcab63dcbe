/*
 * Runs the point exchange shop menu. ExecuteStart reads the shop type, event ID and sub type from
 * the transition arguments, loads a settings asset to pick the background image, loads the
 * point_exchange message sheet, sends two item-list requests, then builds the screen from an
 * exchange request. A tap on a list row goes through the view to OnClick_Exchange, which chains
 * popups on the shared system popup: quantity choice, then a shortage warning or a yes/no confirm,
 * and finally Co_Exchange. Co_Exchange sends the request, redraws, and shows one result popup per
 * item received. Known server error codes get their own popups, which either redraw the list or
 * return to Home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポイント交換ショップ メニュークラス
	/// </summary>
	public class ShopPtExchange : MenuBase
	{
		//=========================================================================
		// フィールド
		//=========================================================================
		/// <summary>ショップ種類.</summary>
		private LandeLor.Net.ExchangeShopType m_shopType;

		/// <summary>イベントID.</summary>
		private int m_eventID = -1;

		/// <summary>サブタイプ.</summary>
		private int m_subType;

		/// <summary>ロードアセットのハッシュ値.</summary>
		private int m_loadassetHash;

		/// <summary>ロード済みアセット.</summary>
		private Dictionary<string, UnityEngine.Object> m_loadedAssets;

		/// <summary>背景オブジェクト.</summary>
		private MenuBGComp m_bgObj;

		//=========================================================================
		// プロパティ
		//=========================================================================
		//	ビュー
		private ShopPtExchangeView myView => m_menuView as ShopPtExchangeView;

		//	設定セッティング
		private ShopPtExchangeBgSetting setting {
			get {
				if (m_loadedAssets != null && m_loadedAssets.ContainsKey("BgSetting")) {
					return m_loadedAssets["BgSetting"] as ShopPtExchangeBgSetting;
				}
				return null;
			}
		}

		//=========================================================================
		// コルーチン (public)
		//=========================================================================
		/// <summary>
		/// セットアップ
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// Base setup runs first so myView exists before the delegates are attached to it.
			yield return StartCoroutine(base.ExecuteSetup());

			//	コールバック設定.
			myView.onClickStore = OnClick_Store;
			myView.onClickExchange = OnClick_Exchange;
			myView.onClickReleaseTerms = OnClick_ReleaseTerms;
		}

		/// <summary>
		/// 開始
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			IndicatorController.Instance.Show();

			//	引数処理.
			if (TransitionArgs != null && 3 <= TransitionArgs.Length) {
				int argIdx = 0;
				m_shopType = (LandeLor.Net.ExchangeShopType)TransitionArgs[argIdx++];
				m_eventID = (int)TransitionArgs[argIdx++];
				m_subType = (int)TransitionArgs[argIdx++];
			}

			// 設定アセットの読み込み
			yield return StartCoroutine(Co_LoadSettingAsset());

			// 背景の取得.
			if (DyScene.Instance != null && DyScene.Instance.MenuBG != null) {
				MenuBG menubg = DyScene.Instance.MenuBG;
				while (menubg.isExecSetup) yield return null;
				if (menubg.goBG != null) {
					m_bgObj = menubg.goBG.GetComponent<MenuBGComp>();
				}
			}

			// 背景画像のセット.
			if (m_bgObj != null) {
				int bgImageID = setting.GetImageID(m_eventID, m_subType);
				// -1 means no settings entry matches this event/sub pair, so any earlier image is
				// cleared.
				if (bgImageID != -1) {
					m_bgObj.SetImage(bgImageID);
				} else {
					m_bgObj.ClearImage();
				}
			}

			// The base start runs only after the background is chosen.
			yield return StartCoroutine(base.ExecuteStart());

			//	メッセージ読み込み.
			MessageLoader.Instance.Request(MessageLoader.eSheet.point_exchange);
			while (MessageLoader.Instance.IsLoading) {
				yield return null;
			}

			//	ネットワーク関連.
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetUserGetItemList()));
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetUserGeVersionUpMaterialList()));

			IndicatorController.Instance.Hide();

			//	画面作成.
			yield return StartCoroutine(Co_RefreshMenu(false));
		}

		/// <summary>
		/// 終了
		/// </summary>
		protected override IEnumerator ExecuteEnd()
		{
			// Teardown order: base end, unload the settings asset, release the message sheet, then
			// clear the background image and drop the reference.
			yield return StartCoroutine(base.ExecuteEnd());

			// 設定アセットの破棄
			yield return StartCoroutine(Co_UnloadSettingAsset());

			MessageLoader.Instance.Release(MessageLoader.eSheet.point_exchange);

			//	背景の後始末.
			if (m_bgObj != null) {
				//	画像をクリア.
				m_bgObj.ClearImage();
				m_bgObj = null;
			}
		}

		/// <summary>
		/// 遷移開始
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// When the base class reports that the last network request failed, the entry
			// animation is skipped.
			if (!isLatestRequestNetSuccess) {
				yield break;
			}
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		/// <summary>
		/// 遷移終了
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			// Same failure check as the entry transition, here for the exit animation.
			if (!isLatestRequestNetSuccess) {
				yield break;
			}
			yield return StartCoroutine(base.ExecuteExitTransition());
		}

		//=========================================================================
		// コルーチン (private)
		//=========================================================================
		//	画面作成.
		private IEnumerator Co_RefreshMenu(bool _controllTouch)
		{
			IndicatorController.Instance.Show();

			// Only the error-popup path passes true, so input is blocked while the list reloads.
			if (_controllTouch) {
				//	入力を止める.
				MenuTouchManager.Instance.SetEnableApply(1, false);
			}

			//	リクエスト作成.
			Net.NetExchange req = GenerateNetExchange();

			//	通信をまとめて投げる.
			yield return StartCoroutine(Co_RequestNet(req));
			// On failure it returns before the view is touched. The indicator and input state are
			// left to the error handler.
			if (!isLatestRequestNetSuccess) {
				yield break;
			}

			//	データ保持.
			myView.SetCostItemDataList(req.retHaveCostList);
			myView.SetExchangeDataList(req.retExchangeList);

			//	情報を表示させる.
			myView.Refresh();

			//	設定後の演出を待つ.
			while (myView.isRefreshing_) {
				yield return null;
			}

			if (_controllTouch) {
				//	入力を有効化する.
				MenuTouchManager.Instance.SetEnableApply(1, true);
			}

			IndicatorController.Instance.Hide();
		}

		//	交換する.
		private IEnumerator Co_Exchange(LandeLor.Net.NetExchangeData _data, int _quantity)
		{
			IndicatorController.Instance.Show();

			//	入力を止める.
			MenuTouchManager.Instance.SetEnableApply(1, false);

			//	リクエスト作成.
			Net.NetExchange req = GenerateNetExchange();
			// Here the request carries an exchange ID and quantity, unlike the plain refresh built
			// by the same helper.
			req.reqExchangeID = _data.ID;
			req.reqExchangeQuantity = _quantity;

			//	通信をまとめて投げる.
			yield return StartCoroutine(Co_RequestNet(req));
			if (!isLatestRequestNetSuccess) {
				yield break;
			}

			//  ユーザ情報更新
			if (DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				// Updates the shared menu's user info after a successful exchange.
				DyScene.Instance.CommonMenu4Menu.UpdateUserInfo();
			}

			//	所持数更新.
			myView.SetCostItemDataList(req.retHaveCostList);
			myView.SetExchangeDataList(req.retExchangeList);

			//	情報を表示させる.
			myView.Refresh();

			//	設定後の演出を待つ.
			while (myView.isRefreshing_) {
				yield return null;
			}

			IndicatorController.Instance.Hide();

			//	取得アイテム分、結果ダイアログ表示.
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			// One popup per received item, shown in sequence. Each waits until the previous one
			// has closed.
			for (int i = 0; i < req.retGetList.Count; i++) {
				Net.NetExchangeGetData getData = req.retGetList[i];

				//	アイテム名.
				string itemMsg = string.Empty;
				// When totalQuantity is above 1, the name is formatted with quantity through the
				// item bank's "item_name_multi" template. Otherwise the plain item name is used.
				if (1 < getData.totalQuantity) {
					itemMsg = MessageManager.Instance.GetMessage("item", "item_name_multi");
					itemMsg = string.Format(itemMsg, DyUtility.GetItemName(getData.itemID), getData.quantity);
				} else {
					itemMsg = DyUtility.GetItemName(getData.itemID);
				}

				//	メッセージ.
				string msg = ShopPtConst.GetResultText(m_eventID, m_subType);
				msg = string.Format(msg, itemMsg);

				//	ポップアップオープン.
				sysPop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
				sysPop.SetupItemQuantity(getData.itemID, getData.quantity);
				sysPop.SetupText(string.Empty, msg);
				sysPop.Open();

				//	閉じ終わるまで待つ.
				while (sysPop.visible) {
					yield return null;
				}
			}

			//	入力を有効化する.
			MenuTouchManager.Instance.SetEnableApply(1, true);
		}

		//	リクエストパラメータ作成.
		private LandeLor.Net.NetExchange GenerateNetExchange()
		{
			// Pvp shops build NetPvpExchange and every other shop type builds NetEventExchange.
			// Both get the current event and sub type.
			switch (m_shopType) {
			case LandeLor.Net.ExchangeShopType.Pvp:
				return new Net.NetPvpExchange(m_eventID, m_subType, 0, 0);
			}
			return new Net.NetEventExchange(m_eventID, m_subType, 0, 0);
		}

		// 設定アセットの読み込みコルーチン
		private IEnumerator Co_LoadSettingAsset()
		{
			// 通常のアセットロード完了待ち
			while (GameAssetManager.Instance.isLoading) {
				yield return null;
			}

			// 設定のアセットロード
			m_loadedAssets = null;
			// The callback is registered before Load is called so the result goes to
			// Co_AssetloadCallback.
			GameAssetManager.Instance.loadedCallback = Co_AssetloadCallback;
			m_loadassetHash = GameAssetManager.Instance.Load(
				GameAssetManager.FileType.MenuSetting,
				8);
			// Ends only once the callback has built the dictionary.
			while (m_loadedAssets == null) {
				yield return null;
			}
		}

		// 設定アセットの破棄コルーチン
		private IEnumerator Co_UnloadSettingAsset()
		{
			// Does nothing if loading never completed.
			if (m_loadedAssets != null) {
				m_loadedAssets.Clear();
				GameAssetManager.Instance.Unload(m_loadassetHash, true);
			}
			yield break;
		}

		// アセット読み込みコールバック
		private IEnumerator Co_AssetloadCallback(UnityEngine.Object[] _loaded)
		{
			m_loadedAssets = new Dictionary<string, UnityEngine.Object>();
			foreach (UnityEngine.Object obj in _loaded) {
				// Keyed by asset name. Dictionary.Add throws if two loaded assets share a name.
				m_loadedAssets.Add(obj.name, obj);
			}
			yield break;
		}

		//=========================================================================
		// コールバック (public)
		//=========================================================================
		/// <summary>
		/// ショップへのボタン.
		/// </summary>
		public void OnClick_Store()
		{
			//	ポイントショップへ遷移.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Shop, true, null);
		}

		/// <summary>
		/// 交換ボタン.
		/// </summary>
		/// <param name="_data">Exchange.</param>
		public void OnClick_Exchange(Net.NetExchangeData _data)
		{
			//	入力を止める.
			MenuTouchManager.Instance.SetEnableApply(1, false);

			// Only the first cost entry and the first result entry of the exchange are used.
			LandeLor.Net.NetItemData costItemData = _data.costItemList[0];
			LandeLor.Net.NetItemData haveCostItemData = myView.GetCostItemData(costItemData.itemID);
			LandeLor.Net.NetExchangeGetData getItemData = _data.resultItemList[0];

			int costItemID = costItemData.itemID;
			int costValue = costItemData.quantity;
			int haveCostQuantity = haveCostItemData.quantity;
			int getItemID = getItemData.itemID;
			int getItemValue = getItemData.quantity;
			// Remaining allowance, capped to 0..99. For example, limit 10 with 3 already exchanged
			// gives 7, limit 200 with 0 used gives 99, and a count past the limit gives 0.
			int buyMaxQuantity = Mathf.Clamp(_data.exchangeLimitQuantity - _data.exchangeQuantity, 0, 99);

			//	アイテム名.
			string itemMsg = string.Empty;
			if (1 < getItemData.totalQuantity) {
				itemMsg = MessageManager.Instance.GetMessage("item", "item_name_multi");
				itemMsg = string.Format(itemMsg, DyUtility.GetItemName(getItemID), getItemValue);
			} else {
				itemMsg = DyUtility.GetItemName(getItemData.itemID);
			}

			//	テキストセット.
			string title = ShopPtConst.GetTitleText(m_eventID, m_subType);
			string msg = ShopPtConst.GetSelectText(m_eventID, m_subType);
			msg = string.Format(msg, itemMsg);

			bool doExchange = false;
			PopupWindow sysPop = GameManager.Instance.systemPopup;

			sysPop.SetupWindowStyle(PopupWindow.WindowType.ShopMulti, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.Cancel, PopupWindow.ButtonTextType.Exchange);
			sysPop.SetupBuyItem(costItemID, getItemID, costValue, haveCostQuantity, buyMaxQuantity);
			sysPop.SetupText(title, itemMsg, msg);
			// The buttons were set as Cancel then Exchange, so index 1 means Exchange. Only the
			// flag is recorded here; the action runs in onClosed after the window has closed.
			sysPop.onClick = (int _index) => {
				sysPop.onClick = null;
				doExchange = (_index == 1);
			};
			sysPop.onClosed = () => {
				sysPop.onClosed = null;
				// Input comes back as soon as the first popup closes, even before any follow-up
				// popup opens.
				MenuTouchManager.Instance.SetEnableApply(1, true);

				//	交換するよ.
				if (doExchange) {
					int exchangeQuantity = sysPop.buyNum;
					int costTotalQuantity = sysPop.buyTotalPrice;
					// A chosen quantity of 0 ends the flow with no further popup.
					if (0 < exchangeQuantity) {
						// Checked against the balance captured when the dialog opened. For
						// example, holding 50 with a total price of 60 gives the shortage popup.
						if (haveCostQuantity < costTotalQuantity) {
							//	必要アイテム不足.
							msg = ShopPtConst.GetWarningShortCostText(m_eventID, m_subType);
							msg = string.Format(msg, DyUtility.GetItemName(costItemID));

							sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
							sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
							sysPop.SetupText(string.Empty, msg);
							sysPop.onClosed = () => {
								sysPop.onClosed = null;
								//	入力を有効化する.
								MenuTouchManager.Instance.SetEnableApply(1, true);
							};
						} else {
							//	交換するかどうか.
							bool doReallyExchange = false;
							msg = ShopPtConst.GetConfirmText(m_eventID, m_subType);
							// Format arguments: item text, chosen quantity, cost item name, total
							// cost.
							msg = string.Format(msg, itemMsg, exchangeQuantity, DyUtility.GetItemName(costItemID), costTotalQuantity);

							sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
							sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
							sysPop.SetupText(string.Empty, msg);
							sysPop.onClick = (int _retIndex) => {
								sysPop.onClick = null;
								doReallyExchange = (_retIndex == 1);
							};
							sysPop.onClosed = () => {
								sysPop.onClosed = null;
								MenuTouchManager.Instance.SetEnableApply(1, true);
								if (doReallyExchange) {
									//	交換するよ.
									StartCoroutine(Co_Exchange(_data, exchangeQuantity));
								}
							};
						}
						// The same popup is reopened with the content prepared above.
						sysPop.Open();
					}
				}
			};
			sysPop.Open();
		}

		/// <summary>
		/// 開放条件ボタン.
		/// </summary>
		/// <param name="_data">Exchange.</param>
		public void OnClick_ReleaseTerms(Net.NetExchangeData _data)
		{
			//	入力を止める.
			MenuTouchManager.Instance.SetEnableApply(1, false);

			//	メッセージ.
			string msg = _data.unlockText;

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
			sysPop.SetupText(string.Empty, msg);
			sysPop.onClosed = () => {
				sysPop.onClosed = null;
				MenuTouchManager.Instance.SetEnableApply(1, true);
			};
			sysPop.Open();
		}

		//=========================================================================
		//	API のエラーレスポンス共通処理
		//  ※ NG の場合は各々で呼ばれない処理を記載
		//=========================================================================
		protected override IEnumerator Co_CatchNetExceptionError(LandeLor.Net.NetConst.ReturnCode _returnCode, LandeLor.Net.NetBase _net)
		{
			// The base handling runs first; this class then hides the indicator for every code.
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			IndicatorController.Instance.Hide();

			// Only these six codes get a popup here; other codes get just the base handling.
			switch (_returnCode) {
			case LandeLor.Net.NetConst.ReturnCode.EVENT_OUT_PERIOD:
			case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_OUT_PERIOD:
			case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_SHORTAGE_ITEM:
			case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_NUM_OVER:
			case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_NOT_UNLOCK:
			case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_SHOP_OUT_PERIOD: {
					PopupWindow popup = GameManager.Instance.systemPopup;
					MessageBank msgBank = MessageManager.Instance.GetBank("common");
					string msg = string.Empty;
					// By default, closing the popup reloads the list with input blocked.
					Action callback = () => {
						// 表示を更新する
						StartCoroutine(Co_RefreshMenu(true));
					};

					switch (_returnCode) {
					case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_OUT_PERIOD:
						msg = msgBank.GetMessageByLabel("exchange_error_out_period_item");
						break;
					case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_SHORTAGE_ITEM:
						msg = msgBank.GetMessageByLabel("exchange_error_short_cost");
						break;
					case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_NUM_OVER:
						msg = msgBank.GetMessageByLabel("exchange_error_excess");
						break;
					case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_NOT_UNLOCK:
						msg = msgBank.GetMessageByLabel("exchange_error_locked");
						break;
					// EVENT_OUT_PERIOD and EXCHANGE_SHOP_OUT_PERIOD both reach here: they show the
					// shop-expired message and, instead of refreshing, return to Home.
					default:
						msg = msgBank.GetMessageByLabel("exchange_error_out_period_shop");
						callback = () => {
							// ホームへ戻すだけ.
							DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true, null);
						};
						break;
					}

					// 入力抑止.
					MenuTouchManager.Instance.SetEnableApply(1, false);

					popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
					popup.SetupText(string.Empty, msg);
					popup.onClosed = () => {
						popup.onClosed = null;

						// 入力抑止解除
						MenuTouchManager.Instance.SetEnableApply(1, true);

						// 処理実施
						if (callback != null) {
							callback();
						}
					};
					popup.Open();
				}
				break;
			}
		}
	}
}
