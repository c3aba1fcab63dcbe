using System.Collections.Generic;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// MCショップで売る商品 1 つの情報 (サーバーの商品一覧とストアの商品情報を合わせたもの)。
	/// </summary>
	public class PurchaseProductData
	{
		/// <summary>
		/// 商品ID (ストアの商品ID)
		/// </summary>
		public string productID = string.Empty;

		/// <summary>
		/// 商品名 (ストアの商品名)
		/// </summary>
		public string title = string.Empty;

		/// <summary>
		/// 価格 (ストアの価格、通貨の単位)
		/// </summary>
		public int price = 0;

		/// <summary>
		/// 個数 (ストアの商品名にある数)
		/// </summary>
		public int quantity = 0;

		/// <summary>
		/// セール中か
		/// </summary>
		public bool isSale = false;

		/// <summary>
		/// 残り購入可能回数 (-1: 制限なし、0: 売り切れ)
		/// </summary>
		public int limitCount = -1;

		/// <summary>
		/// パックの種類
		/// </summary>
		public ProductPack packType = ProductPack.Normal;

		/// <summary>
		/// 販売終了日時 (UNIX時間)
		/// </summary>
		public long endSaleDate = -1;

		/// <summary>
		/// 購入でついてくる追加アイテム
		/// </summary>
		public List<NetProductAdditionData> additionItemList = new List<NetProductAdditionData>();
	}
}
