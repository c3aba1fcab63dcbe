/*
 * Holds one store purchase and turns it into a single saveable string and back. Serialize encodes
 * each text field as UTF-8 Base64 and joins the six fields with a control character. Deserialize
 * splits on that character, requires exactly six parts and a numeric time, and returns null
 * instead of throwing when the layout or Base64 is bad.
 */
using System;

namespace LandeLor.Core
{
	/// <summary>
	/// ストアでの購入のレシート. purchaseData と signature をそのままサーバーへ送って検証する.
	/// </summary>
	public class PurchaseReceipt
	{
		/// <summary>
		/// The unit separator cannot occur inside a field, because every text field is Base64,
		/// whose alphabet has no control characters, and the time is plain digits.
		/// </summary>
		const char FIELD_SEPARATOR = '\u001f';

		/// <summary>商品ID.</summary>
		public string productId { get; private set; }

		/// <summary>注文ID(ストアが付ける、購入ごとに一意).</summary>
		public string orderId { get; private set; }

		/// <summary>購入時に渡した付加情報.</summary>
		public string payload { get; private set; }

		/// <summary>購入時刻(UNIX時間のミリ秒).</summary>
		public long purchaseTime { get; private set; }

		/// <summary>ストアが返した購入情報(JSON)そのもの.</summary>
		public string purchaseData { get; private set; }

		/// <summary>purchaseData の署名.</summary>
		public string signature { get; private set; }

		public PurchaseReceipt(string productId, string orderId, string payload, long purchaseTime, string purchaseData, string signature)
		{
			this.productId = productId;
			this.orderId = orderId;
			this.payload = payload;
			this.purchaseTime = purchaseTime;
			this.purchaseData = purchaseData;
			this.signature = signature;
		}

		/// <summary>保存用の文字列にする.</summary>
		internal string Serialize()
		{
			// The field order here (product, order, payload, time, data, signature) must match the
			// indexes read back in Deserialize; the time is written as decimal text, not Base64.
			return string.Join(FIELD_SEPARATOR.ToString(), new string[] {
				Encode(productId), Encode(orderId), Encode(payload), purchaseTime.ToString(), Encode(purchaseData), Encode(signature) });
		}

		/// <summary>Serialize した文字列から戻す. 壊れていれば null.</summary>
		internal static PurchaseReceipt Deserialize(string text)
		{
			string[] f = text.Split(FIELD_SEPARATOR);
			long time;
			// Exactly six parts are required, so a string with a missing or extra separator is
			// rejected before any decoding is tried.
			if (f.Length != 6 || !long.TryParse(f[3], out time))
			{
				return null;
			}
			try
			{
				// Convert.FromBase64String throws FormatException on malformed input, which the
				// catch below turns into a null result.
				return new PurchaseReceipt(Decode(f[0]), Decode(f[1]), Decode(f[2]), time, Decode(f[4]), Decode(f[5]));
			}
			catch (FormatException)
			{
				return null;
			}
		}

		static string Encode(string s)
		{
			// Null is encoded as an empty string, so a null field comes back as "" after a round
			// trip rather than null.
			return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s ?? string.Empty));
		}

		static string Decode(string s)
		{
			return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(s));
		}

		public override string ToString()
		{
			return "productId : " + productId
				+ "\norderId : " + orderId
				+ "\npayload : " + payload
				+ "\npurchaseTime : " + purchaseTime
				+ "\npurchaseData : " + purchaseData
				+ "\nsignature : " + signature;
		}
	}
}
