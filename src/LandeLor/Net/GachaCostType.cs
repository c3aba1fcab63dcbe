namespace LandeLor.Net {
	/// <summary>
	/// ガチャの値段タイプ
	/// クライアントへ送信される文字列と対応している
	/// </summary>
	public enum GachaCostType {
		/// <summary>
		/// Starts at 1, so zero is not a valid cost type.
		/// </summary>
		Normal = 1,			// 0<x<=1
		FirstDiscount = 2,	// x==0かつ初回のみ
		DayFirstFree = 3,	// x>0かつ要day_use == 1
		DayOnceDiscount = 4,// x==0かつ要day_use == 1
		FirstOnly = 5,		// x==0かつ初回のみ && 要day_use == 0
	}
}
