/*
 * Runs in-app purchases for the MC shop as coroutines on one singleton, joining the store layer in
 * Purchase with server requests. Each public operation returns at once if another is running.
 * BeginExecute and EndExecute bracket each operation, resetting and then setting isExecuting,
 * isAnyError, appServReturnCode and purchaseState; callers poll isExecuting and then read the
 * results. The receipt callbacks given to Purchase.Initialize send receipts to the server and
 * share m_receiptResult with the Payment coroutine, which waits on it and on the store state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// MCショップの課金処理。ストア課金 (LandeLor.Core.Purchase) とサーバーの store/* をつなぐ。
	/// </summary>
	/// <remarks>
	/// Initialize → RequestProductInfo (store/getProductList の商品をストアに問い合わせて purchaseDatas を作る) →
	/// Payment (store/check で購入できるか確かめてからストアで購入し、レシートを store/androidPurchase で送って消費する)。
	/// どれも isExecuting が false になるまで待ち、isAnyError で結果を見る。
	/// 支払いが済むかどうかはストアが決める (ストアが支払い済みと答えない限り購入は失敗)。
	/// </remarks>
	public class PurchaseController : SingletonMonoBehaviour<PurchaseController>
	{
		private List<PurchaseProductData> m_purchaseDatas = new List<PurchaseProductData>();
		/// <summary>
		/// Latest receipt-send state. SendReceipt and its coroutine write it; the store reads it
		/// through Watcher, and Co_Payment reads it too.
		/// </summary>
		private PurchaseReceiptResult m_receiptResult = PurchaseReceiptResult.None;

		/// <summary>
		/// ストアとの接続が済んでいるか
		/// </summary>
		public bool isInitialized { get; private set; }

		/// <summary>
		/// 処理中か
		/// </summary>
		public bool isExecuting { get; private set; }

		/// <summary>
		/// 直前の処理が失敗したか
		/// </summary>
		public bool isAnyError { get; private set; }

		/// <summary>
		/// 直前の処理でサーバーが返したリターンコード
		/// </summary>
		public NetConst.ReturnCode appServReturnCode { get; private set; }

		/// <summary>
		/// 直前の処理を終えたときのストア課金の状態
		/// </summary>
		public PurchaseState purchaseState { get; private set; }

		/// <summary>
		/// 販売中の商品 (RequestProductInfo で作る)
		/// </summary>
		public List<PurchaseProductData> purchaseDatas
		{
			get { return m_purchaseDatas; }
		}

		/// <summary>
		/// レシートをサーバーに送れたとき (追加で付与されたアイテム)
		/// </summary>
		public Action<List<NetProductAdditionData>> onSucceededToSendReceipt { get; set; }

		#region 商品の表示用

		/// <summary>
		/// 商品の画像ID (商品IDの末尾の番号)
		/// </summary>
		public static int GetTextureIDFromProductID(string _productID)
		{
			// For example, "pack_012" gives 12, and an ID without digits gives 0.
			return ParseNumber(_productID, true);
		}

		/// <summary>
		/// 販売期限のテキスト (残り～～)
		/// </summary>
		public static string GetPeriodText(long _endSaleDate)
		{
			// Remaining time is the end of sale minus the current Unix time, formatted by
			// DyUtility.
			return DyUtility.GetRemainingTimeText(_endSaleDate - Utility.GetCurrentUnixTime());
		}

		/// <summary>
		/// 文字列の中の数 (末尾の数 / 最初の数)。なければ 0。
		/// </summary>
		private static int ParseNumber(string _text, bool _isLast)
		{
			if (string.IsNullOrEmpty(_text))
			{
				return 0;
			}
			int end = -1;
			int start = -1;
			if (_isLast)
			{
				// Scanning backward, end is fixed at the first digit met and start moves left over
				// that run; the first non-digit after the run stops the scan. For "pack_012",
				// start is 5 and end is 8, giving "012", which parses to 12.
				for (int i = _text.Length - 1; 0 <= i; --i)
				{
					if (char.IsDigit(_text[i]))
					{
						if (end < 0)
						{
							end = i + 1;
						}
						start = i;
					}
					else if (0 <= end)
					{
						break;
					}
				}
			}
			else
			{
				// A forward scan picks the first run of digits, so "100 Coins" gives 100.
				for (int i = 0; i < _text.Length; ++i)
				{
					if (char.IsDigit(_text[i]))
					{
						if (start < 0)
						{
							start = i;
						}
						end = i + 1;
					}
					else if (0 <= start)
					{
						break;
					}
				}
			}
			int value;
			// No digits, or a run too long for an int such as eleven digits, returns 0.
			if (start < 0 || !int.TryParse(_text.Substring(start, end - start), out value))
			{
				return 0;
			}
			return value;
		}

		#endregion

		#region 初期化・終了

		/// <summary>
		/// ストアに接続する
		/// </summary>
		public void Initialize()
		{
			// Does nothing once connected or while another operation is running.
			if (isInitialized || isExecuting)
			{
				return;
			}
			BeginExecute();
			StartCoroutine(Co_Initialize());
		}

		private IEnumerator Co_Initialize()
		{
			m_receiptResult = PurchaseReceiptResult.None;
			// Hands the store layer the four receipt callbacks defined below.
			Purchase.Initialize(SendChecker, SendReceipt, Watcher, ConsumeChecker);
			// Polls each frame until the store has finished connecting, whether it succeeded or
			// failed.
			while (Purchase.state != PurchaseState.Initialized && Purchase.state != PurchaseState.Failed)
			{
				yield return null;
			}
			isInitialized = Purchase.isInitialized;
			EndExecute(!isInitialized);
		}

		/// <summary>
		/// ストアとの接続を切る
		/// </summary>
		public void Terminate()
		{
			// Stops every coroutine on this object, including any operation in progress, so
			// isExecuting is forced false without EndExecute running.
			StopAllCoroutines();
			Purchase.Release();
			isInitialized = false;
			isExecuting = false;
			m_receiptResult = PurchaseReceiptResult.None;
		}

		#endregion

		#region 商品情報

		/// <summary>
		/// 販売中の商品を取得する (purchaseDatas)
		/// </summary>
		public void RequestProductInfo()
		{
			if (isExecuting)
			{
				return;
			}
			BeginExecute();
			StartCoroutine(Co_RequestProductInfo());
		}

		private IEnumerator Co_RequestProductInfo()
		{
			// The list is emptied first, so it stays empty during the request and after any
			// failure.
			m_purchaseDatas.Clear();

			// サーバーの商品一覧
			NetStoreGetProductList net = new NetStoreGetProductList();
			net.exceptionFailCallback = OnNetExceptionFail;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
			appServReturnCode = (NetConst.ReturnCode)net.returnCode;
			// A nonzero server code or missing product data ends the operation with an error, with
			// the code kept in appServReturnCode.
			if (net.returnCode != 0 || net.retProductData == null)
			{
				EndExecute(true);
				yield break;
			}

			List<NetProductItemData> itemDataList = new List<NetProductItemData>();
			for (int i = 0; i < net.retProductData.itemDataList.Count; ++i)
			{
				NetProductItemData itemData = net.retProductData.itemDataList[i];
				// Items the server marks as not on sale are never asked of the store.
				if (itemData.isOnSale)
				{
					itemDataList.Add(itemData);
				}
			}

			// ストアの商品情報
			string[] productIDs = new string[itemDataList.Count];
			for (int i = 0; i < itemDataList.Count; ++i)
			{
				productIDs[i] = itemDataList[i].productID;
			}
			Purchase.RequestProductInfo(productIDs);
			// Waits while the store is fetching; afterwards, any state other than Failed counts as
			// success.
			while (Purchase.state == PurchaseState.GettingProductList)
			{
				yield return null;
			}
			if (Purchase.state == PurchaseState.Failed)
			{
				EndExecute(true);
				yield break;
			}

			// ストアで売っている商品だけを並べる
			for (int i = 0; i < itemDataList.Count; ++i)
			{
				NetProductItemData itemData = itemDataList[i];
				PurchaseProductInfo info = Purchase.GetProductInfo(itemData.productID);
				// Products the store has no info for are left out; the rest keep the server's
				// order.
				if (info == null)
				{
					continue;
				}

				PurchaseProductData data = new PurchaseProductData();
				data.productID = itemData.productID;
				data.title = info.title;
				// Integer division truncates: 120,000,000 micros gives 120, and 1,990,000 gives 1.
				data.price = (int)(info.priceAmountMicros / 1000000L);
				// The quantity comes from the first number in the store title, so "100 Coins"
				// gives 100, or 0 if the title has no number.
				data.quantity = ParseNumber(info.title, false);
				data.isSale = itemData.isSale;
				data.limitCount = itemData.limitCount;
				data.packType = itemData.packType;
				data.endSaleDate = itemData.endSaleDate;
				if (itemData.additionItemList != null)
				{
					data.additionItemList.AddRange(itemData.additionItemList);
				}
				m_purchaseDatas.Add(data);
			}

			EndExecute(false);
		}

		#endregion

		#region 購入

		/// <summary>
		/// 購入する
		/// </summary>
		public void Payment(string _productID)
		{
			if (isExecuting)
			{
				return;
			}
			BeginExecute();
			StartCoroutine(Co_Payment(_productID));
		}

		private IEnumerator Co_Payment(string _productID)
		{
			// 購入できるかサーバーに確認 (期間外・回数制限・年齢未設定)
			NetStoreCheck check = new NetStoreCheck(_productID);
			check.exceptionFailCallback = OnNetExceptionFail;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(check));
			appServReturnCode = (NetConst.ReturnCode)check.returnCode;
			// A nonzero code from the server check stops the purchase before the store is
			// involved.
			if (check.returnCode != 0)
			{
				EndExecute(true);
				yield break;
			}

			// ストアで購入
			m_receiptResult = PurchaseReceiptResult.None;
			// The user ID goes to the store as a string along with the product.
			Purchase.Payment(_productID, UserData.Instance.userID.ToString());
			while (Purchase.state == PurchaseState.Purchasing)
			{
				yield return null;
			}
			// Any state other than Purchased after the wait ends the operation with an error.
			if (Purchase.state != PurchaseState.Purchased)
			{
				EndExecute(true);
				yield break;
			}

			// レシートを送って消費し終わるまで待つ
			while (true)
			{
				// A failed receipt send ends the payment as an error, even though the store
				// reported the purchase.
				if (m_receiptResult == PurchaseReceiptResult.Error)
				{
					EndExecute(true);
					yield break;
				}
				// Success needs both the store's Consumed state and no receipts left unsent.
				if (Purchase.state == PurchaseState.Consumed && Purchase.GetUnsentReceiptCount() == 0)
				{
					break;
				}
				yield return null;
			}

			EndExecute(false);
		}

		#endregion

		#region レシート

		/// <summary>
		/// レシートを送るか
		/// </summary>
		private bool SendChecker(PurchaseReceipt _receipt)
		{
			// Receipts are sent only while the store connection is up.
			return Purchase.isInitialized;
		}

		/// <summary>
		/// レシートを送る
		/// </summary>
		private void SendReceipt(PurchaseReceipt _receipt)
		{
			// Marked Sending at once, so Watcher reports that state while the request runs.
			m_receiptResult = PurchaseReceiptResult.Sending;
			StartCoroutine(Co_SendReceipt(_receipt));
		}

		private IEnumerator Co_SendReceipt(PurchaseReceipt _receipt)
		{
			NetStorePurchase net = new NetStorePurchase(_receipt.purchaseData, _receipt.signature);
			net.exceptionFailCallback = OnNetExceptionFail;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
			appServReturnCode = (NetConst.ReturnCode)net.returnCode;
			if (net.returnCode != 0)
			{
				m_receiptResult = PurchaseReceiptResult.Error;
				yield break;
			}

			// The callback receives the server's list of added items.
			m_receiptResult = PurchaseReceiptResult.Succeeded;
			if (onSucceededToSendReceipt != null)
			{
				onSucceededToSendReceipt(net.resultAddtionItemList);
			}
		}

		/// <summary>
		/// レシート送信の結果
		/// </summary>
		private PurchaseReceiptResult Watcher()
		{
			return m_receiptResult;
		}

		/// <summary>
		/// 送信の結果を見て消費するか
		/// </summary>
		private bool ConsumeChecker(PurchaseReceiptResult _result)
		{
			// Only Succeeded and AlreadyReceived allow consuming; None, Sending and Error do not.
			return (_result == PurchaseReceiptResult.Succeeded || _result == PurchaseReceiptResult.AlreadyReceived);
		}

		#endregion

		private void OnNetExceptionFail(UrlRequest _request)
		{
			// Records the network layer's return code when a request fails with an exception.
			appServReturnCode = NetState.returnCode;
		}

		private void BeginExecute()
		{
			isExecuting = true;
			// Each operation starts with a clear error flag and NO_ERROR.
			isAnyError = false;
			appServReturnCode = NetConst.ReturnCode.NO_ERROR;
		}

		private void EndExecute(bool _isError)
		{
			// The store state is captured at the end so callers can see where an operation
			// stopped.
			purchaseState = Purchase.state;
			isAnyError = _isError;
			isExecuting = false;
		}
	}
}
