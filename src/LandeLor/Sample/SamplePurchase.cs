/*
 * A test scene for in-app purchasing, driven by a delegate state machine in mGuiUpdate. The states
 * run in order: enter the license key and initialize, wait for the Initialized state, edit product
 * IDs and request their info, wait for GotProductList, then browse, inspect and buy. The product
 * ID list persists in PlayerPrefs across runs. It is read on awake and written back when the scene
 * is left, before Purchase is released. The callbacks passed to Purchase.Initialize record the
 * latest receipt. Whether a purchase is consumed follows the mEnableConsume toggle shown on the
 * purchase screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Core;

namespace LandeLor.Sample
{
	/// <summary>
	/// 課金テストシーンのソースコードです。
	/// </summary>
	public class SamplePurchase : MainSceneBase
	{
		/// <summary>
		/// 対象商品IDリスト
		/// android用のIDリストはUnityUIのクラスメンバで指定してください。
		/// </summary>
		public List<string> productIds;
	
		/// <summary>
		/// License key passed to Purchase.licenceKey when the initialize button is pressed; edited
		/// on the first screen.
		/// </summary>
		public string androidLicenseKey;

		/// <summary>
		/// 現在表示中の商品情報
		/// </summary>
		PurchaseProductInfo mCurrentProductInfo;
	
		/// <summary>
		/// 現在表示中のレシート
		/// </summary>
		PurchaseReceipt mCurrentReceipt;

		/// <summary>
		/// OnGUIで描画する処理のデリゲートです
		/// </summary>
		Action mGuiUpdate;
	
		/// <summary>
		/// 消費判定フラグ
		/// </summary>
		bool mEnableConsume;

		/// <summary>
		/// Mirrors whether Platform logging is on; flipped by the "Log" button.
		/// </summary>
		bool mLog;
	
		/// <summary>
		/// Receives the rect returned by GUI.Window for the product info window.
		/// </summary>
		Rect mWindowRect;
	
		protected override void DoAwake()
		{
			// Fills productIds from PlayerPrefs, replacing whatever was set in the inspector.
			LoadProduct();
			mCurrentProductInfo = null;
			mGuiUpdate = OnGUI_Initialize;
			mEnableConsume = false;
		}

		protected override bool DoUpdateLeave()
		{
			// Writes the IDs back before Purchase.Release so edits made on the list screen survive
			// to the next run.
			SaveProduct();
			Purchase.Release();
			return true;
		}

        void LoadProduct()
        {
			productIds.Clear();

			// Always seven slots, keyed "SamplePurchase-Product0" to "SamplePurchase-Product6". A
			// missing key yields an empty string, so unused slots become empty entries.
			for(int i=0; i<7; ++i)
			{
				string key = "SamplePurchase-Product" + i;
				string productId = PlayerPrefs.GetString(key, string.Empty);
				productIds.Add(productId);
			}
        }

		void SaveProduct()
        {
			// Writes however many entries the list holds. Since LoadProduct always makes seven,
			// the same seven keys are rewritten.
			for(int i=0; i<productIds.Count; ++i)
            {
				string key = "SamplePurchase-Product" + i;
				string value = productIds[i];
				PlayerPrefs.SetString(key, value);
            }

			PlayerPrefs.Save();
        }

		protected override void DoOnGUI()
		{
			// 終了時にフォントサイズやalignmentを元に戻す為に、保存しておく。
			int	fontSize = GUI.skin.label.fontSize;
			int	buttonFontSize = GUI.skin.button.fontSize;
			TextAnchor alignment = GUI.skin.label.alignment;

			SetButtonFontSize(0.03f);
			if(GUI.Button(GUIUtil.PercentageRect(0, 0, 20, 10), "終了"))
				NextScene("Debug");
			if(GUI.Button(GUIUtil.PercentageRect(20, 0, 20, 10), "Log : " + mLog))
			{
				mLog = !mLog;
				Platform.EnableLog(mLog);
			}

			// 状態別のGUI描画処理を実行する
			mGuiUpdate();

			// 初期化完了後はOnGUI関連の処理とは無関係に表示する付随情報
			if(Purchase.isInitialized)
			{
				SetLabelFontSize(0.03f);
				SetLabelAnchor(TextAnchor.LowerLeft);
				// Shown in every state once Purchase reports it is initialized, not just on the
				// purchase screen.
				GUI.Label(GUIUtil.PercentageRect(0, 90, 100, 5), "Unsent : " + Purchase.GetUnsentReceiptCount());
			}

			GUI.skin.button.fontSize = buttonFontSize;
			GUI.skin.label.fontSize = fontSize;
			GUI.skin.label.alignment = alignment;

		}
	
		void OnGUI_Initialize()
		{
			int posY = 20;

			SetLabelFontSize(0.02f);
			TextAnchor prevAnchor = GUI.skin.label.alignment;
			SetLabelAnchor(TextAnchor.LowerLeft);
			GUI.Label(GUIUtil.PercentageRect(0, posY - 5, 100, 5), "Android License Key:");
			GUI.skin.label.alignment = prevAnchor;
			androidLicenseKey = GUI.TextArea(GUIUtil.PercentageRect(0, posY, 100, 10), androidLicenseKey);
			posY += 15;

			if(GUI.Button(GUIUtil.PercentageRect(0, posY, 20, 10), "初期化"))
			{
				// ライセンスキーをセット
				Purchase.licenceKey = androidLicenseKey;

				// デリゲートの状態遷移
				mGuiUpdate = OnGUI_WaitInitialize;
				// The state switches to the waiting screen before Initialize is called, so the
				// button cannot fire a second time on a later frame.
				Purchase.Initialize(SendChecker, SendReceipt, Watcher, ConsumeChecker);
			}

			if(GUI.Button(GUIUtil.PercentageRect(0, 50, 20, 10), "Show"))
			{
				Platform.ShowIndicator();
			}
			if(GUI.Button(GUIUtil.PercentageRect(20, 50, 20, 10), "Hide"))
			{
				Platform.HideIndicator();
			}
		}
	
		void OnGUI_WaitInitialize()
		{
			// Polled every GUI pass; moves on only once Purchase reaches Initialized.
			if(Purchase.state != PurchaseState.Initialized)
				return;
	
			mGuiUpdate = OnGUI_RequestProductInfo;
		}
	
		void OnGUI_RequestProductInfo()
		{
			if(GUI.Button(GUIUtil.PercentageRect(40, 0, 20, 10), "履歴削除"))
				Purchase.DeletePrefs();
	
			// 購入可能商品の（IDのみの）一覧表示
			SetLabelFontSize(0.03f);
			GUI.skin.label.alignment = TextAnchor.MiddleRight;
			// Edit mode: the rows are editable text fields, and their values go straight into
			// productIds.
			int posY = DisplayProductList(false, 15);
	
			// 商品情報取得要求
			if(GUI.Button(GUIUtil.PercentageRect(80, 80, 20, 10), "商品情報要求"))
			{
				// The current list, including any empty slots, is sent as the product ID array.
				Purchase.RequestProductInfo(productIds.ToArray());
				mGuiUpdate = OnGUI_WaitRequest;
			}
		}
	
		void OnGUI_WaitRequest()
		{
			// Polled like OnGUI_WaitInitialize; the purchase screen appears only after the product
			// list has arrived.
			if(Purchase.state != PurchaseState.GotProductList)
				return;
	
			mGuiUpdate = OnGUI_Purchase;
		}
	
		void OnGUI_Purchase()
		{
			if(GUI.Button(GUIUtil.PercentageRect(40, 0, 20, 10), "履歴削除"))
				Purchase.DeletePrefs();

			if(GUI.Button(GUIUtil.PercentageRect(60, 0, 20, 10), "未消費取得"))
				Purchase.RequestProductInfo(productIds.ToArray());

			string consume = "消費許可:" + mEnableConsume;
			if(GUI.Button(GUIUtil.PercentageRect(80, 0, 20, 10), consume))
				mEnableConsume = !mEnableConsume;
			if(GUI.Button(GUIUtil.PercentageRect(80, 90, 20, 10), "レシートログ") && mCurrentReceipt != null)
			{
			}
	
			// 購入可能商品の一覧表示と各項目の操作
			SetLabelFontSize(0.03f);
			GUI.skin.label.alignment = TextAnchor.MiddleRight;
			DisplayProductList(true, 15);

			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			
			// 商品情報表示ウィンドウ
			if(mCurrentProductInfo != null)
				mWindowRect = GUI.Window(0, GUIUtil.PercentageRect(0, 0, 100, 100), OnWindowPurchaseInfo, "商品情報");
	
			if(mCurrentReceipt != null)
			{
				SetLabelFontSize(0.03f);
				SetLabelAnchor(TextAnchor.LowerLeft);
				string msg = "レシート：\n" + mCurrentReceipt;
				GUI.Label(GUIUtil.PercentageRect(0, 65, 100, 20), msg);
			}
	
			// こっそり状態表示
			SetLabelFontSize(0.03f);
			SetLabelAnchor(TextAnchor.LowerLeft);
			GUI.Label(GUIUtil.PercentageRect(0, 95, 100, 5), "Purchase.state = " + Purchase.state);
		}
	
		/// <summary>
		/// Window body drawn by GUI.Window; it reads mCurrentProductInfo, which is non-null
		/// whenever the window is shown.
		/// </summary>
		void OnWindowPurchaseInfo(int windowId)
		{
			SetLabelFontSize(0.03f);
			SetLabelAnchor(TextAnchor.LowerLeft);
			GUI.Label(GUIUtil.PercentageRect(10, 15, 80, 30), mCurrentProductInfo.ToString());
			if(GUI.Button(GUIUtil.PercentageRect(40, 90, 20, 10), "Close"))
				mCurrentProductInfo = null;
		}
	
		/// <summary>
		/// productIdsを一覧表示する。
		/// purchaseMode: trueだと「購入」ボタンが表示される。
		/// </summary>
		/// <returns>表示に要した高さ</returns>
		int DisplayProductList(bool purchaseMode, int y)
		{
			for(int i=0; i<productIds.Count; ++i)
			{
				GUI.Label(GUIUtil.PercentageRect(0, y, 5, 10), i.ToString());
				if(purchaseMode)
				{
					Color prevColor = GUI.skin.textField.normal.textColor;
					GUI.skin.textField.normal.textColor = Color.gray;
					GUI.TextField(GUIUtil.PercentageRect(10, y, 50, 10), productIds[i]);
					GUI.skin.textField.normal.textColor = prevColor;

					if(GUI.Button(GUIUtil.PercentageRect(60, y, 20, 10), "情報取得"))
						mCurrentProductInfo = Purchase.GetProductInfo(productIds[i]);
			
					if(GUI.Button(GUIUtil.PercentageRect(80, y, 20, 10), "購入"))
					{
						// Clears the old receipt so the label shows only the one reported for this
						// purchase through SendChecker.
						mCurrentReceipt = null;
						Purchase.Payment(productIds[i], "payload:ABCDEF");	// 購入リクエスト
					}
				}
				else
					productIds[i] = GUI.TextField(GUIUtil.PercentageRect(10, y, 50, 10), productIds[i]);
					

				y += 10;
			}
	
			return y;
		}
	
		void SetButtonFontSize(float scaleX)
		{
			// Font size is a fraction of the screen width in pixels; 0.03 at 1080 gives 32 after
			// truncation.
			GUI.skin.button.fontSize = (int)(SystemManager.ScreenSize.x * scaleX);
		}
	
		void SetLabelFontSize(float scaleX)
		{
			GUI.skin.label.fontSize = (int)(SystemManager.ScreenSize.x * scaleX);
		}

		void SetLabelAnchor(TextAnchor anchor)
		{
			GUI.skin.label.alignment = anchor;
		}

		#region 仮処理
		/// <summary>
		/// Receipt callback given to Purchase.Initialize. It stores the receipt for display and
		/// answers with the consume toggle.
		/// </summary>
		bool SendChecker(PurchaseReceipt receipt)
		{
			mCurrentReceipt = receipt;
			if(mEnableConsume)
			{
			}
			return mEnableConsume;
		}

		void SendReceipt(PurchaseReceipt receipt)
		{
		}

		/// <summary>
		/// Always reports success.
		/// </summary>
		PurchaseReceiptResult Watcher()
		{
			return PurchaseReceiptResult.Succeeded;
		}

		/// <summary>
		/// Consume decision callback; it follows the same toggle as SendChecker and ignores the
		/// result value.
		/// </summary>
		bool ConsumeChecker(PurchaseReceiptResult result)
		{
			if(mEnableConsume)
			{
			}
			return mEnableConsume;
		}
		#endregion
    }
}
