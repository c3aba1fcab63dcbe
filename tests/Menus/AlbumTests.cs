using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Album: the girls' list's ALBUM button opens the selected girl's album (school/getAlbum), made of her own episode and
	/// the friend episodes she stars in.
	/// </summary>
	public class AlbumTests : MenuTest
	{
		/// <summary>
		/// The master DB's event settings pack, the same index MenuTest fills.
		/// </summary>
		const int EVENT_SETTING = 2;

		public AlbumTests()
		{
			ServeCharacters(1, 2);
		}

		/// <summary>A friend episode in the master DB (a special event, closed so the school never plays it): album_episode, its main girl.</summary>
		void FriendEpisode(int eventID, string album, string mainGirl)
		{
			// Same row layout as MenuTest's normal talk; only the id, the album_episode and the
			// main girl differ.
			m_db.Pack(EVENT_SETTING).Int(eventID, 0, 0, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String(album).String(mainGirl).String(mainGirl).String("").String("").String("").Int(0, 0, 0);
		}

		[Fact]
		public void AlbumOfTheSelectedGirlHoldsHerOwnEpisode()
		{
			// Both girls' own (character) episodes are unlocked; no friend episodes.
			m_server.On("school/getAlbum", r => new object[] { new object[] { new object[] { new object[] { 1L, 1L }, new object[] { 2L, 0L } }, new object[0] } });
			StudentCharacterSelect list = OpenStudentList();
			// Marks after the list has opened, so Since holds only what the ALBUM button sends.
			Mark();

			list.OnClick_Album();
			AlbumList album = WaitScreen<AlbumList>(UIAssetManager.Type.AlbumList);

			// Opening the album reloads the girls before asking for the album.
			Assert.Equal("closet/getCharacterList,school/getAlbum", Since());
			List<AlbumData> albums = Value<List<AlbumData>>(album, "albumList");
			// The selected girl is 2 (the highest level), so her single own album holds only event
			// 2.
			AlbumData own = Assert.Single(albums);
			Assert.Equal(Net.NetAlbumData.Mode.InCharacter, own.albumMode);
			Assert.Equal(2, Assert.Single(own.episodeList).eventID);
			AssertNoErrors();
		}

		[Fact]
		public void FriendEpisodesOfTheGirlShowLockedUntilUnlocked()
		{
			// Album 1 of girl 2 ("クー"): episode 2 unlocked, episode 1 not yet; girl 1's ("良い") episode is unlocked but not hers.
			FriendEpisode(20000101, "1_2", "クー");
			FriendEpisode(20000102, "1_1", "クー");
			FriendEpisode(20000103, "2_1", "良い");
			m_server.On("school/getAlbum", r => new object[] { new object[] { new object[0], new object[] { new object[] { 20000101L, 1L }, new object[] { 20000103L, 1L } } } });
			StudentCharacterSelect list = OpenStudentList();

			list.OnClick_Album();
			AlbumList album = WaitScreen<AlbumList>(UIAssetManager.Type.AlbumList);

			AlbumData friend = Assert.Single(Value<List<AlbumData>>(album, "albumList"));
			Assert.Equal(Net.NetAlbumData.Mode.Friend, friend.albumMode);
			Assert.Equal(1, friend.albumID);
			// Episodes follow album_episode order: "1_1" (20000102, locked) before "1_2"
			// (20000101), though its id is higher. 20000103 is unlocked but belongs to the other
			// main girl, so it is not in this album.
			Assert.Equal(new[] { (20000102, false), (20000101, true) }, friend.episodeList.ConvertAll(e => (e.eventID, e.isUnlocked)));
			AssertNoErrors();
		}

		[Fact]
		public void BackFromAnEpisodeShowsTheListAgain()
		{
			m_server.On("school/getAlbum", r => new object[] { new object[] { new object[] { new object[] { 1L, 1L }, new object[] { 2L, 0L } }, new object[0] } });
			StudentCharacterSelect list = OpenStudentList();
			list.OnClick_Album();
			// Opens the first album row.
			WaitScreen<AlbumList>(UIAssetManager.Type.AlbumList).GetComponentInChildren<AlbmLstView>().OnClick_Album(0);
			AlbumEpisode episode = WaitScreen<AlbumEpisode>(UIAssetManager.Type.AlbumEpisode);

			// OnClick_Bakc is the handler's name as the view declares it.
			episode.GetComponentInChildren<AlbmEpsdView>().OnClick_Bakc();
			AlbumList album = WaitScreen<AlbumList>(UIAssetManager.Type.AlbumList);

			// The list asks school/getAlbum once per visit: its row is the one it had before the episode.
			AlbumData own = album.GetComponentInChildren<AlbmLstView>().GetAlbumData(0);
			Assert.NotNull(own);
			Assert.Equal(2, Assert.Single(own.episodeList).eventID);
			AssertNoErrors();
		}
	}
}
