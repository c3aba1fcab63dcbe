namespace LandeLor.Net
{
	public enum BannerActionType
	{
		Scene,
		WebBrowser,
		ExternalBrowser
	}

	public enum BannerSceneType
	{
		NONE,
		MENU_BANNER,
		TITLE_BANNER,
		SECOND_BANNER,
		THIRD_BANNER,
	}

	public class NetEventBannerData
	{
		public int bannerID = -1;
		public long beginDate;
		public long endDate;
		public int eventID = -1;
		public BannerActionType actionType = BannerActionType.Scene;
		public BannerSceneType sceneType;
		public string url = string.Empty;
		public string banner_text = string.Empty;
	}
}
