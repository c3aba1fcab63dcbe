/*
 * When an album is picked, its data is stored in tempDatabase and the menu switches to the
 * AlbumEpisode screen.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public partial class AlbumList : AlbumChild
	{
		/// <summary>
		/// アルバム選択
		/// </summary>
		/// <param name="albumData"></param>
		public void OnClick_Album( AlbumData albumData )
		{
			tempDatabase.selectAlbumData = albumData;
			DyScene.Instance.MenuTransition( UIAssetManager.Type.AlbumEpisode, true, null );
		}
	}
}
