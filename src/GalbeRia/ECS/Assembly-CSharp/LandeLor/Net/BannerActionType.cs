namespace LandeLor.Net {
    public enum BannerActionType {
		WebView = 1,	// WEBページ
		Scene = 2,		// ゲーム内画面
		Application = 3	// 他アプリ起動
	}
}
