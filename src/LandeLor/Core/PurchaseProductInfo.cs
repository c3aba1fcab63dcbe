/*
 * Holds the details of one product registered in the store, set once through the constructor and
 * read through getters, with ToString giving a one-field-per-line dump for logs.
 */
namespace LandeLor.Core
{
	/// <summary>
	/// ストアに登録された商品の情報.
	/// </summary>
	public class PurchaseProductInfo
	{
		/// <summary>商品ID.</summary>
		public string productId { get; private set; }

		/// <summary>商品名.</summary>
		public string title { get; private set; }

		/// <summary>説明.</summary>
		public string description { get; private set; }

		/// <summary>表示用の価格(通貨記号つき).</summary>
		public string price { get; private set; }

		/// <summary>価格(100万分の1単位).</summary>
		public long priceAmountMicros { get; private set; }

		/// <summary>通貨コード(ISO 4217).</summary>
		public string currencyCode { get; private set; }

		/// <summary>
		/// Every value is stored as given, with no checks, so null strings stay null and
		/// priceAmountMicros is not tied to the display price string.
		/// </summary>
		public PurchaseProductInfo(string productId, string title, string description, string price, long priceAmountMicros, string currencyCode)
		{
			this.productId = productId;
			this.title = title;
			this.description = description;
			this.price = price;
			this.priceAmountMicros = priceAmountMicros;
			this.currencyCode = currencyCode;
		}

		/// <summary>
		/// Null fields come out as empty text after the label, because string concatenation treats
		/// null as empty.
		/// </summary>
		public override string ToString()
		{
			return "productId : " + productId
				+ "\ntitle : " + title
				+ "\ndescription : " + description
				+ "\nprice : " + price
				+ "\npriceAmountMicros : " + priceAmountMicros
				+ "\ncurrencyCode : " + currencyCode;
		}
	}
}
