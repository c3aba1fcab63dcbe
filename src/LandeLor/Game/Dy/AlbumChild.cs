/*
 * Base for album child menus that gives them the root Album's shared temp database. The root is
 * fetched from TransitionManager on first access and kept once found. tempDatabase is null while
 * no Album menu is found.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アルバムメニューとその子メニューの基底クラス
	/// </summary>
	public class AlbumChild : MenuBase
	{
		private Album		m_rootMenu;
		public Album		rootMenu {
			get {
				if (m_rootMenu == null) {
					m_rootMenu = TransitionManager.Get(UIAssetManager.Type.Album) as Album;
				}
				return m_rootMenu;
			}
		}

		public AlbmTempDatabase	tempDatabase {
			get {
				if (rootMenu != null) {
					return rootMenu.tempDatabase;
				}
				return null;
			}
		}
	}
}
