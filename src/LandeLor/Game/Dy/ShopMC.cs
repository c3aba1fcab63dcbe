/*
 * Drives the paid-shop screen: it loads and clears its view, builds the product list from
 * PurchaseController, and runs the purchase flow. A payment can end in an error popup, an
 * age-confirmation window, pop-ups for added items, a list rebuild, and an event refresh. Two
 * fields carry state between calls. m_isResumeWatcher is saved in Co_Restart and restored in
 * Co_Clear. m_additionList is filled by the receipt callback and used once a payment succeeds.
 * Hosts call Restart before Rebuild, because the view's click handlers are wired only after its
 * restart ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Controller between a host (menu or window) and ShpMCView; each phase starts a view call and
	/// polls the view's flag until it ends.
	/// </summary>
	public class ShopMC : UIObject
	{
		/// <summary>
		/// Invoked by OnClick_Close when set; when null a close click does nothing.
		/// </summary>
		public System.Action onClickClose
		{
			get;
			set;
		}

		[SerializeField]
		private ShpMCView m_myView;
		public ShpMCView myView { get { return m_myView; } }

		/// <summary>
		/// Set by OnSucceededToSendReceipt during a payment and reset to null after its items are
		/// shown; Co_Rebuild also resets it, so a rebuild discards any list not yet shown.
		/// </summary>
		private List<LandeLor.Net.NetProductAdditionData> m_additionList = null;

		/// <summary>
		/// Watcher validity captured on restart and written back on clear, so the watcher stays off
		/// while this screen is loaded.
		/// </summary>
		private bool m_isResumeWatcher = false;

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();

			// The single | evaluates both operands; e.g. watcher invalid but NetController
			// reporting a resume timeout saves true, so Co_Clear turns the watcher on.
			this.m_isResumeWatcher = GameManager.Instance.resumeTimeoutWatcher.IsValid | LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.IsResumeTimeout;
			GameManager.Instance.resumeTimeoutWatcher.IsValid = false;
			// Viewセットアップ
			if(this.myView.isReady == false)
			{
				// Setup runs only on the first restart; later restarts skip straight to the view's
				// Restart.
				this.myView.Setup(null);
				while(this.myView.isReady == false) { yield return null; }
			}
			this.myView.Restart();
			// The ShpMCView callback setters write into the internal view that its restart loads,
			// so the handlers are assigned only after doRefreshing drops.
			while(this.myView.doRefreshing == true) { yield return null; }
			this.myView.onClickItem = OnClick_Item;
			this.myView.onClickShop = OnClick_Shop;
			this.myView.onClickClose = OnClick_Close;
			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			// The resume watcher is restored only after the view finishes clearing.
			this.myView.Clear();
			while(this.myView.doRefreshing == true) { yield return null; }

			GameManager.Instance.resumeTimeoutWatcher.IsValid = this.m_isResumeWatcher;

			this.SubRefreshCount();
		}

		public void SetEnableShopButton(bool _isEnable)
		{
			myView.SetEnableShopButton(_isEnable);
		}

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		/// <summary>
		/// Sets isRefreshing_ for the whole sequence so hosts polling it wait. It re-initializes
		/// the purchase controller, waits for it, requests product info, waits again, then passes
		/// purchaseDatas to the view and waits for the view's rebuild.
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			this.isRefreshing_ = true;

			this.m_additionList = null;

			LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.Initialize();
			// Reassigned on every rebuild so receipts sent during Payment report their added items
			// to this instance.
			LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.onSucceededToSendReceipt = OnSucceededToSendReceipt;
			LanbeTix.Singleton<IndicatorController>.Instance.Show();
			while(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.isExecuting) { yield return null; }
			LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.RequestProductInfo();
			while(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.isExecuting) { yield return null; }
			myView.Rebuild(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.purchaseDatas);
			while(myView.isRefreshing_) { yield return null; }
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();

			this.isRefreshing_ = false;
		}

		protected override IEnumerator Co_AppearMain()
		{
			this.AddTransitionCount();

			// Main part appears before the sub part (the product items); Co_LeaveMain reverses
			// this order.
			this.myView.AppearMain();
			while(this.myView.isPlayTransition == true) { yield return null; }
			this.myView.AppearSub();
			while(this.myView.isPlayTransition == true) { yield return null; }

			this.SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			this.AddTransitionCount();

			this.myView.LeaveSub();
			while(this.myView.isPlayTransition == true) { yield return null; }
			this.myView.LeaveMain();
			while(this.myView.isPlayTransition == true) { yield return null; }

			this.SubTransitionCount();
		}

		protected override IEnumerator Co_Show()
		{
			this.AddTransitionCount();

			this.myView.Show();
			while(this.myView.isPlayTransition == true) { yield return null; }

			this.SubTransitionCount();
		}

		protected override IEnumerator Co_Hide()
		{
			this.AddTransitionCount();

			this.myView.Hide();
			while(this.myView.isPlayTransition == true) { yield return null; }

			this.SubTransitionCount();
		}

		/// <summary>
		/// Input is turned off at the start and turned back on at the end of whichever path is
		/// taken: directly, through the age window's close handler, or at the end of Co_RegistAge.
		/// </summary>
		private IEnumerator Co_Payment(PurchaseProductData productData)
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// Products with added items, or pass products, show a notice first; e.g. texture ID 3
			// picks message key "shop_mc_sale_set_3".
			if(0 < productData.additionItemList.Count || productData.packType == LandeLor.Net.ProductPack.Pass)
			{
				int texID = PurchaseController.GetTextureIDFromProductID(productData.productID);
				string message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "shop_mc_sale_set_" + texID.ToString());

				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
				popup.SetupText(string.Empty, message);
				popup.Open();
				while(popup.visible == true) { yield return null; }
			}

			LanbeTix.Singleton<IndicatorController>.Instance.Show();
			LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.Payment(productData.productID);
			while(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.isExecuting) { yield return null; }
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();

			// Every error branch ends at the yield break below, so the refresh and notification
			// steps run only after a successful payment.
			if(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.isAnyError)
			{
				//購入対象者が未年齢決定者なら購入対象者の年齢認証を先んじて行うようにする
				if(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.appServReturnCode == LandeLor.Net.NetConst.ReturnCode.STORE_BIRTH_NOT_SET)
				{
					// Captured by both closures: onClickAge records the choice and onClosed acts
					// on it. This coroutine does not wait for the window and exits at once, so
					// input stays off until onClosed runs.
					bool doRegist = false;
					int registAgeType = 0;
					LanbeTix.SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.ShopMCConfirmAge, delegate (WindowBase _window)
					{
						ShopMCConfirmAge confirmWindow = _window as ShopMCConfirmAge;
						confirmWindow.onClickAge = delegate (int _ageType)
						{
							doRegist = true;
							registAgeType = _ageType;
						};

						confirmWindow.onClosed = delegate ()
						{
							if(doRegist == true)
							{
								StartCoroutine(Co_RegistAge(registAgeType));
							}
							else
							{
								LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
							}
						};
					});
				}
				else if(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.appServReturnCode == LandeLor.Net.NetConst.ReturnCode.STORE_AMOUNT_EXCEEDING_LIMIT)
				{
					// Both popup callbacks clear onClick on the shared system popup.
					string message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "shop_mc_error_amount_exceeding");

					PopupWindow popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, message);
					popup.onClick = delegate (int idx)
					{
						popup.onClick = null;
					};
					popup.onClosed = delegate ()
					{
						popup.onClick = null;
					};
					popup.Open();
					while(popup.visible == true) { yield return null; }

					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				}
				else if(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.appServReturnCode == LandeLor.Net.NetConst.ReturnCode.STORE_PURCHASE_DEADLINE_OVER)
				{
					// Same popup pattern as above, but the product list is rebuilt before input
					// comes back.
					string message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "shop_mc_error_deadline_over");

					PopupWindow popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, message);
					popup.onClick = delegate (int idx)
					{
						popup.onClick = null;
					};
					popup.onClosed = delegate ()
					{
						popup.onClick = null;
					};
					popup.Open();
					while(popup.visible == true) { yield return null; }

					// 表示を陳腐化した情報で更新するため情報取得からやり直し
					yield return StartCoroutine(Co_Rebuild());
					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				}
				else
				{
					// Default store-error text, replaced by the cancel text when purchaseState is
					// Failed or Canceled.
					string message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "shop_mc_error_appstore");
					switch(LanbeTix.SingletonMonoBehaviour<PurchaseController>.Instance.purchaseState)
					{
						// 決済コードの失敗時はこちらも考慮し、こちらのメッセージに
						case LanbeTix.PurchaseState.Failed:
						case LanbeTix.PurchaseState.Canceled:
							message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "shop_mc_error_cancel");
							break;
					}

					PopupWindow popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText("エラー", message);
					popup.onClick = delegate (int idx)
					{
						popup.onClick = null;
					};
					popup.onClosed = delegate ()
					{
						popup.onClick = null;
					};
					popup.Open();
					while(popup.visible == true) { yield return null; }

					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				}
				yield break;
			}

			// コモン情報を更新
			if(DyScene.Instance != null)
			{
				CommonMenu2 commMenu = DyScene.Instance.CommonMenu4Menu;
				if(commMenu != null)
				{
					commMenu.userInfo.UpdateDisplay();
				}
			}

			// 購入回数制限のある商品なら情報更新
			bool isRefresh = (0 <= productData.limitCount);

			// 追加アイテムの付与通知
			if(m_additionList != null)
			{
				// One item popup per added item, each awaited before the next. This runs before
				// the rebuild because Co_Rebuild nulls m_additionList.
				for(int i = 0 ; i < m_additionList.Count ; ++i)
				{
					LandeLor.Net.NetProductAdditionData item = m_additionList[i];
					PopupWindow popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
					popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
					popup.SetupItemQuantity(item.itemID, item.quantity);
					string itemName = DyUtility.GetItemName(item.itemID);
					string message  = string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "shop_mc_get_addition"), itemName, item.quantity);
					popup.SetupText(string.Empty, message);
					popup.Open();
					while(popup.visible == true) { yield return null; }
					// Resets the shared popup's item count after each item popup closes.
					popup.itemNum = 0;
					isRefresh = true;
				}

				m_additionList = null;
			}

			// 表示を陳腐化させるパックを購入していたら再構成を行う
			if(isRefresh == true)
			{
				yield return StartCoroutine(Co_Rebuild());
			}

			// イベント情報を更新
			yield return StartCoroutine(LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(new LandeLor.Net.NetEventGetEvent(LandeLor.Net.NetEventGetEvent.SceneType.Purchase)));
			{
				// 新イベント通知を確認
				bool doneNotifyInfo = false;
				NotifyInfoWindow.TryNotify(delegate {
					doneNotifyInfo = true;
				});
				while(doneNotifyInfo == false) { yield return null; }
			}

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Stores the chosen age type on the user record, then sends the birth registration request
		/// behind the indicator with input off.
		/// </summary>
		private IEnumerator Co_RegistAge(int ageType)
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			LanbeTix.Singleton<IndicatorController>.Instance.Show();

			LanbeTix.SingletonBehaviour<Database>.Instance.user.birthType = ageType;
			LandeLor.Net.NetUserRegistBirth net = new LandeLor.Net.NetUserRegistBirth();
			yield return this.StartCoroutine(LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(net));
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Each click starts a separate payment coroutine; Co_Payment disables input first.
		/// </summary>
		public void OnClick_Item(PurchaseProductData productData)
		{
			StartCoroutine(Co_Payment(productData));
		}

		public void OnClick_Shop()
		{
			// Switches the UI transition to the regular shop screen.
			TransitionRoot.ChangeTransition(UIAssetManager.Type.Shop, true, null);
		}

		public void OnClick_Close()
		{
			if(onClickClose != null)
			{
				onClickClose();
			}
		}

		/// <summary>
		/// Refreshes the user display and stores the added-item list for Co_Payment. If the scene
		/// exists but has no common menu, it returns before storing the list, so no item popups
		/// follow.
		/// </summary>
		private void OnSucceededToSendReceipt(List<LandeLor.Net.NetProductAdditionData> additionList)
		{
			if(DyScene.Instance != null)
			{
				CommonMenu2 commMenu = DyScene.Instance.CommonMenu4Menu;
				if(null == commMenu)
				{
					return;
				}

				commMenu.userInfo.UpdateDisplay();
			}

			m_additionList = additionList;
		}
	}
}
