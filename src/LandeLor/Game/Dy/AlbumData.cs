/*
 * EpisodeData resolves its event ID to the matching special event in the school database when it
 * is constructed, and eventData stays null when nothing matches. AlbumData holds one character's
 * episodes in order and derives from that list the episode counts, the album's new flag and its
 * first and last events.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 回想の基礎データを記述したクラス
	/// </summary>
	public class EpisodeData
	{
		public EpisodeData(int _eventID)
		{
			eventID = _eventID;
			SetupEventData();
		}

		public int albumID { get; set; }
		public int episodeID { get; set; }

		public int eventID { get; private set; }

		public bool isUnlocked { get; set; }

		public bool isNew { get; set; }

		public SchoolEventData eventData { get; private set; }
		private void SetupEventData()
		{
			SchoolDatabase eventDat = SingletonBehaviour<Common.Database>.Instance.school;

			// First event with a matching ID wins.
			for (int i = 0; i < eventDat.specialEventData.Length; ++i)
			{
				if (eventDat.specialEventData[i].ID == eventID) {
					eventData = eventDat.specialEventData[i];
					break;
				}
			}
		}
	}

	/// <summary>
	/// 対象キャラクターのアルバムのリストを記述したクラス
	/// </summary>
	public class AlbumData
	{
		public AlbumData()
		{
			characterID = -1;
			albumMode = NetAlbumData.Mode.Friend;
			episodeList = new List<EpisodeData>();
		}

		public int characterID { get; set; }
		public NetAlbumData.Mode albumMode { get; set; }

		public int albumID { get; set; }

		public List<EpisodeData> episodeList { get; private set; }

		public int episodeCount {
			get { return episodeList.Count; }
		}

		public int unlockedEpisodeCount {
			get {
				int count = 0;
				// Counted afresh on every read.
				for (int i = 0; i < episodeList.Count; ++i) {
					if (episodeList[i].isUnlocked) {
						++count;
					}
				}
				return count;
			}
		}

		public bool isNew {
			get {
				// The album counts as new as soon as any one episode is new.
				for (int i = 0; i < episodeList.Count; ++i)
				{
					if (episodeList[i].isNew)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Both frontEvent and backEvent return null for an empty list, and also when the end
		/// episode found no event.
		/// </summary>
		public SchoolEventData frontEvent {
			get {
				if (0 < episodeList.Count) {
					return episodeList[0].eventData;
				}
				return null;
			}
		}

		public SchoolEventData backEvent {
			get {
				if (0 < episodeList.Count) {
					return episodeList[episodeList.Count - 1].eventData;
				}
				return null;
			}
		}
	}
}
