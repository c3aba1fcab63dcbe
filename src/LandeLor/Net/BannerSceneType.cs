namespace LandeLor.Net {
    public enum BannerSceneType {
		None = 0,
		NONE = None,
		/// <summary>
		/// Members after None count up from 1 in order, so inserting a member shifts every later
		/// value.
		/// </summary>
		Home,
		Gacha,
		Battle,
		Training,
		Closet,
		VersionUp,
		Shop,				// スクラッチ
		MCShop,				// マジカル通販
		EventBigDetail,		// イベント ビックバナー詳細
        PvpDetail,			// 対人戦 詳細
	}
}
