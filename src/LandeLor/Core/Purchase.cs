/*
 * Runs store purchases through one per-frame pump. Public calls only set state and queue closures,
 * and a DontDestroyOnLoad runner calls Update every frame; Update runs the queued store work and
 * then advances at most one receipt step. Receipts from purchases and from owned-item queries go
 * into s_unsent, which is saved to PlayerPrefs after each change, so they survive restarts until
 * consumed. Only one receipt is in flight at a time, always the first in the list. The Initialize
 * callbacks decide whether to send it and whether its result lets it be consumed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Core
{
	/// <summary>
	/// ストア課金.
	/// Initialize → (state が Initialized) → RequestProductInfo → (GotProductList) → GetProductInfo / Payment.
	/// 購入で得たレシートは未送信レシートとして保存し(PlayerPrefs)、毎フレーム次の順で処理する:
	/// sendChecker(レシート) が true なら sendReceipt(レシート) で送信 → watcher() が結果を返したら
	/// consumeChecker(結果) が true ならストアで消費して未送信レシートから消す.
	/// sendChecker か consumeChecker が false を返したレシートは、次の Payment・RequestProductInfo・Initialize まで保留する.
	/// ストアの応答は一フレーム後に届く(ネイティブのプラグインからのメッセージと同じく).
	/// </summary>
	public static partial class Purchase
	{
		const string PREFS_KEY = "LandeLor.Core.Purchase.UnsentReceipts";
		/// <summary>
		/// Joins serialized receipts in the saved string; empty pieces are skipped on load.
		/// </summary>
		const char RECEIPT_SEPARATOR = '\u001e';

		static Func<PurchaseReceipt, bool> s_sendChecker;
		static Action<PurchaseReceipt> s_sendReceipt;
		static Func<PurchaseReceiptResult> s_watcher;
		static Func<PurchaseReceiptResult, bool> s_consumeChecker;

		static PurchaseRunner s_runner;
		static readonly Queue<Action> s_storeMessages = new Queue<Action>();
		static readonly Dictionary<string, PurchaseProductInfo> s_products = new Dictionary<string, PurchaseProductInfo>();
		static readonly List<PurchaseReceipt> s_unsent = new List<PurchaseReceipt>();
		/// <summary>
		/// The receipt whose send result is awaited. It stays in s_unsent until consumed, so it
		/// remains saved if the app ends mid-send.
		/// </summary>
		static PurchaseReceipt s_sending;
		/// <summary>
		/// Set when a checker declines. It blocks UpdateReceipt until a purchase, a product query
		/// or Initialize clears it, so a declined receipt is not offered again every frame.
		/// </summary>
		static bool s_hold;

		/// <summary>ストアのライセンスキー(Android: アプリの公開鍵). Initialize の前に設定する.</summary>
		public static string licenceKey { get; set; }

		/// <summary>ストアとの接続が済んでいるか.</summary>
		public static bool isInitialized { get; private set; }

		/// <summary>処理の状態.</summary>
		public static PurchaseState state { get; private set; }

		/// <summary>state が Failed になった理由.</summary>
		public static PurchaseErrorCode errorCode { get; private set; }

		/// <summary>
		/// ストアに接続する.
		/// sendChecker: レシートを送信するか / sendReceipt: レシートを送信する / watcher: 送信結果(送信中は Sending) /
		/// consumeChecker: 送信結果を見て消費するか.
		/// </summary>
		public static void Initialize(Func<PurchaseReceipt, bool> sendChecker, Action<PurchaseReceipt> sendReceipt,
			Func<PurchaseReceiptResult> watcher, Func<PurchaseReceiptResult, bool> consumeChecker)
		{
			s_sendChecker = sendChecker;
			s_sendReceipt = sendReceipt;
			s_watcher = watcher;
			s_consumeChecker = consumeChecker;

			isInitialized = false;
			state = PurchaseState.None;
			errorCode = PurchaseErrorCode.None;
			s_storeMessages.Clear();
			s_products.Clear();
			s_sending = null;
			s_hold = false;
			LoadUnsent();

			if (null == s_runner)
			{
				GameObject go = new GameObject("Purchase");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_runner = go.AddComponent<PurchaseRunner>();
			}

			// The key is read now, so changing licenceKey after this call does not reach the
			// queued start.
			string key = licenceKey;
			PostStoreMessage(() =>
			{
				if (!Store.Start(key))
				{
					Fail(PurchaseErrorCode.ServiceStart);
					return;
				}
				isInitialized = true;
				state = PurchaseState.Initialized;
			});
		}

		/// <summary>ストアとの接続を切る. 未送信レシートは保存したまま残る.</summary>
		public static void Release()
		{
			isInitialized = false;
			state = PurchaseState.None;
			errorCode = PurchaseErrorCode.None;
			s_sendChecker = null;
			s_sendReceipt = null;
			s_watcher = null;
			s_consumeChecker = null;
			s_storeMessages.Clear();
			s_products.Clear();
			s_sending = null;
			if (null != s_runner)
			{
				UnityEngine.Object.Destroy(s_runner.gameObject);
			}
			s_runner = null;
		}

		/// <summary>商品情報と、消費されていない購入をストアに問い合わせる.</summary>
		public static void RequestProductInfo(string[] productIds)
		{
			if (!isInitialized)
			{
				Fail(PurchaseErrorCode.Uninitialize);
				return;
			}
			state = PurchaseState.GettingProductList;
			errorCode = PurchaseErrorCode.None;
			// Copied because the query runs on a later frame, and the caller's array may change
			// meanwhile.
			string[] ids = (string[])productIds.Clone();
			PostStoreMessage(() =>
			{
				s_products.Clear();
				foreach (string id in ids)
				{
					PurchaseProductInfo info = Store.GetProduct(id);
					if (null != info)
					{
						s_products[id] = info;
					}
				}
				foreach (PurchaseReceipt owned in Store.GetOwned())
				{
					// Owned purchases are matched by orderId, so a receipt already saved is not
					// added twice.
					if (null == s_unsent.Find(r => r.orderId == owned.orderId))
					{
						s_unsent.Add(owned);
					}
				}
				SaveUnsent();
				s_hold = false;
				state = PurchaseState.GotProductList;
			});
		}

		/// <summary>RequestProductInfo で得た商品情報. ストアにない商品は null.</summary>
		public static PurchaseProductInfo GetProductInfo(string productId)
		{
			PurchaseProductInfo info;
			if (null != productId && s_products.TryGetValue(productId, out info))
			{
				return info;
			}
			return null;
		}

		/// <summary>購入する. payload はレシートに入る付加情報.</summary>
		public static void Payment(string productId, string payload)
		{
			if (!isInitialized)
			{
				Fail(PurchaseErrorCode.Uninitialize);
				return;
			}
			state = PurchaseState.Purchasing;
			errorCode = PurchaseErrorCode.None;
			PostStoreMessage(() =>
			{
				PurchaseErrorCode error;
				PurchaseReceipt receipt = Store.Pay(productId, payload, out error);
				if (null == receipt)
				{
					Fail(error);
					return;
				}
				s_unsent.Add(receipt);
				SaveUnsent();
				s_hold = false;
				state = PurchaseState.Purchased;
			});
		}

		/// <summary>未送信(未消費)のレシートの数.</summary>
		public static int GetUnsentReceiptCount()
		{
			return s_unsent.Count;
		}

		/// <summary>保存している未送信レシートを消す.</summary>
		public static void DeletePrefs()
		{
			s_unsent.Clear();
			s_sending = null;
			PlayerPrefs.DeleteKey(PREFS_KEY);
			PlayerPrefs.Save();
		}

		static void Fail(PurchaseErrorCode error)
		{
			errorCode = error;
			state = PurchaseState.Failed;
		}

		static void PostStoreMessage(Action message)
		{
			s_storeMessages.Enqueue(message);
		}

		/// <summary>毎フレーム: ストアからの応答を受け、未送信レシートを進める.</summary>
		static void Update()
		{
			// Only messages present at the start run this frame; the count check stops early if a
			// message empties the queue.
			for (int n = s_storeMessages.Count; n > 0 && s_storeMessages.Count > 0; --n)
			{
				s_storeMessages.Dequeue()();
			}
			UpdateReceipt();
		}

		static void UpdateReceipt()
		{
			// Receipts wait while store work is pending, so a send never starts while a purchase,
			// a query or a consume is still queued.
			if (!isInitialized || s_hold || s_storeMessages.Count > 0)
			{
				return;
			}
			if (null == s_sending)
			{
				if (0 == s_unsent.Count)
				{
					return;
				}
				PurchaseReceipt receipt = s_unsent[0];
				// A missing sendChecker counts as a refusal and holds the queue.
				if (null == s_sendChecker || !s_sendChecker(receipt))
				{
					s_hold = true;
					return;
				}
				s_sending = receipt;
				if (null != s_sendReceipt)
				{
					s_sendReceipt(receipt);
				}
				return;
			}

			// With no watcher the result is Error, which goes to consumeChecker like any other
			// finished result; None and Sending mean keep waiting.
			PurchaseReceiptResult result = (null != s_watcher) ? s_watcher() : PurchaseReceiptResult.Error;
			if (PurchaseReceiptResult.None == result || PurchaseReceiptResult.Sending == result)
			{
				return;
			}
			PurchaseReceipt sent = s_sending;
			s_sending = null;
			// s_sending is cleared before the check, so after a refusal the same first receipt is
			// sent again once the hold lifts.
			if (null == s_consumeChecker || !s_consumeChecker(result))
			{
				s_hold = true;
				return;
			}
			state = PurchaseState.Consuming;
			PostStoreMessage(() =>
			{
				Store.Consume(sent);
				// Removal and saving happen only after Store.Consume, so the receipt stays
				// persisted until then.
				s_unsent.Remove(sent);
				SaveUnsent();
				state = PurchaseState.Consumed;
			});
		}

		static void LoadUnsent()
		{
			s_unsent.Clear();
			string saved = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
			// A receipt that Deserialize rejects with null is dropped and disappears from storage
			// at the next SaveUnsent.
			foreach (string text in saved.Split(new char[] { RECEIPT_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
			{
				PurchaseReceipt receipt = PurchaseReceipt.Deserialize(text);
				if (null != receipt)
				{
					s_unsent.Add(receipt);
				}
			}
		}

		static void SaveUnsent()
		{
			StringBuilder sb = new StringBuilder();
			foreach (PurchaseReceipt receipt in s_unsent)
			{
				if (sb.Length > 0)
				{
					sb.Append(RECEIPT_SEPARATOR);
				}
				sb.Append(receipt.Serialize());
			}
			PlayerPrefs.SetString(PREFS_KEY, sb.ToString());
			PlayerPrefs.Save();
		}

		/// <summary>Purchase の毎フレーム処理を回す.</summary>
		sealed class PurchaseRunner : MonoBehaviour
		{
			void Update()
			{
				Purchase.Update();
			}
		}
	}
}
