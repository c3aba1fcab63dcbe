namespace LandeLor.Net {
	public enum BalanceType {
		/// <summary>
		/// The explicit values have gaps, so nothing here is 4; Illegal marks zero.
		/// </summary>
		Illegal = 0,

		Accessory = 3,	// アクセサリー
		Sweets = 5,		// おやつ
		Lunch = 6,	// 弁当
		Supply = 7,	// 支給
		Deposit = 8,	// メニュー支給
		Shopping = 9,	// ショップ購入
		Event = 10,	// イベント

		TotalCost = 98,	// 利用総計
		Remain = 101,	// 現在残高
		CarryOver = 103,	// 繰り越し
		Salary = 104,	// 給料
		Recycle = 105,	// リサイクル
	}
}
