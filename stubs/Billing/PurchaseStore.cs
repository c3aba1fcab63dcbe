// Stand-in for the store's billing plug-in (Google Play billing / App Store, native code in the app): the store
// side of LandeLor.Core.Purchase. It knows the app's products (products.txt beside it) and answers every payment
// unpaid, unless a test's own call sets a product or a paid result.
using System;
using System.Collections.Generic;
using System.IO;
using LanbeTix;

namespace LandeLor.Core
{
	public static partial class Purchase
	{
		//==================================================================================================
		// ストアの課金プラグインとの境目.
		// アプリではストアの課金サービス(Google Play の課金 / App Store)にネイティブのプラグインを通して繋がる.
		// ここにあるのはその代わり(スタンドイン): アプリの商品(products.txt)を知り、どの購入も失敗(未払い)で答える.
		// ほかの商品を持たせる・支払いを成立させるのはテスト自身の呼び出し(Store.SetProduct / Store.SetPaid)だけ.
		//==================================================================================================

		/// <summary>
		/// Stand-in for the store's billing plug-in (native code in the app, not available here). It lists the
		/// app's products and answers every payment as failed (unpaid); only a test's own call to SetProduct / SetPaid
		/// makes it list another product or complete a payment.
		/// </summary>
		public static class Store
		{
			static readonly Dictionary<string, PurchaseProductInfo> s_storeProducts = new Dictionary<string, PurchaseProductInfo>();
			static readonly List<PurchaseReceipt> s_owned = new List<PurchaseReceipt>();
			static bool s_paid;
			static int s_orderCount;

			static Store()
			{
				LoadProducts();
			}

			/// <summary>The app's products as the store registers them: a line each of products.txt, id, title and price in yen.</summary>
			static void LoadProducts()
			{
				using (StreamReader reader = new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("products.txt")))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] columns = line.Split('\t');
						long yen = long.Parse(columns[2]);
						SetProduct(new PurchaseProductInfo(columns[0], columns[1], columns[1], "¥" + yen, yen * 1000000L, "JPY"));
					}
				}
			}

			/// <summary>The licence key the game handed over at the last start.</summary>
			public static string licenceKey { get; private set; }

			/// <summary>Test only: makes the store list this product.</summary>
			public static void SetProduct(PurchaseProductInfo info)
			{
				s_storeProducts[info.productId] = info;
			}

			/// <summary>Test only: whether the payments that follow are paid (false, unpaid, unless a test says so).</summary>
			public static void SetPaid(bool paid)
			{
				s_paid = paid;
			}

			/// <summary>Test only: back to a store that knows the app's products, owns no purchase and answers unpaid.</summary>
			public static void Reset()
			{
				s_storeProducts.Clear();
				LoadProducts();
				s_owned.Clear();
				s_paid = false;
				s_orderCount = 0;
				licenceKey = null;
			}

			internal static bool Start(string key)
			{
				licenceKey = key;
				return true;
			}

			internal static PurchaseProductInfo GetProduct(string productId)
			{
				PurchaseProductInfo info;
				if (null != productId && s_storeProducts.TryGetValue(productId, out info))
				{
					return info;
				}
				return null;
			}

			/// <summary>The purchases paid and not yet consumed.</summary>
			internal static PurchaseReceipt[] GetOwned()
			{
				return s_owned.ToArray();
			}

			internal static PurchaseReceipt Pay(string productId, string payload, out PurchaseErrorCode error)
			{
				if (null == GetProduct(productId))
				{
					error = PurchaseErrorCode.IllegalProduct;
					return null;
				}
				if (null != s_owned.Find(r => r.productId == productId))
				{
					error = PurchaseErrorCode.ReceivedReceipt;
					return null;
				}
				if (!s_paid)
				{
					error = PurchaseErrorCode.Other;
					return null;
				}
				error = PurchaseErrorCode.None;
				++s_orderCount;
				string orderId = "STANDIN." + s_orderCount.ToString("D6");
				long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				string data = "{\"orderId\":\"" + Escape(orderId) + "\",\"productId\":\"" + Escape(productId)
					+ "\",\"purchaseTime\":" + time + ",\"purchaseState\":0,\"developerPayload\":\"" + Escape(payload) + "\"}";
				PurchaseReceipt receipt = new PurchaseReceipt(productId, orderId, payload, time, data, string.Empty);
				s_owned.Add(receipt);
				return receipt;
			}

			internal static void Consume(PurchaseReceipt receipt)
			{
				s_owned.RemoveAll(r => r.orderId == receipt.orderId);
			}

			static string Escape(string s)
			{
				return (s ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
			}
		}
	}
}
