/*
 * Plain holder for state that the album root menu and its child menus share: request flag,
 * character, selected album and episode index.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アルバムメニューとその子メニュー間で共有したい内容を記述するデータベース
	/// </summary>
	public class AlbmTempDatabase
	{
		public bool doRequest = false;
		public int characterID = -1;
		public AlbumData selectAlbumData = null;
		public int selectEpisodeIndex = -1;
	}
}
