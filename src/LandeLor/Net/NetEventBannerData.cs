/*
 * Holds one event banner as parsed from the event list response, with -1 IDs and empty strings
 * standing for unset values.
 */
namespace LandeLor.Net
{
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
