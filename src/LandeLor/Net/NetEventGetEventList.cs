/*
 * Fetches the event banners for a scene type and replaces the school database's banner list with
 * them, reading eight fields per banner at fixed positions.
 */
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetEventGetEventList : NetBase
	{
		public NetEventGetEventList() : base("event/getEventList") { }

		public BannerSceneType reqSceneType { get; set; }

		protected override void DoRequest()
		{
			AddParam((int)reqSceneType);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			var _db = Database.Instance.school;
			// The list is cleared before reading, so a response with no banners leaves it empty.
			_db.eventBannerList.Clear();

			var _res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				var item = new NetEventBannerData();
				item.bannerID = (int)GetElementValue<long>(_data, 0);
				item.beginDate = GetElementValue<long>(_data, 1);
				item.endDate = GetElementValue<long>(_data, 2);
				item.actionType = (BannerActionType)(int)GetElementValue<long>(_data, 3);
				item.sceneType = (BannerSceneType)(int)GetElementValue<long>(_data, 4);
				item.url = GetElementValue<string>(_data, 5);
				// A failure while reading the text at position 6 leaves the banner text empty
				// instead of stopping the parse, so the event ID at position 7 is still read.
				try {
					item.banner_text = GetElementValue<string>(_data, 6);
				}
				catch (System.Exception e) {
					item.banner_text = string.Empty;
				}
				item.eventID = (int)GetElementValue<long>(_data, 7);
				_db.eventBannerList.Add(item);
			}

			return true;
		}
	}
}
