namespace LandeLor.Net {
    public enum BannerActionType {
		WebView = 1,	// WEBページ
		Scene = 2,		// ゲーム内画面
		Application = 3,	// 他アプリ起動
		/// <summary>
		/// WebBrowser and ExternalBrowser share values with WebView and Application, so they
		/// compare equal.
		/// </summary>
		WebBrowser = WebView,		// WEBページ
		ExternalBrowser = Application,	// 外部（他アプリ）
	}
}
