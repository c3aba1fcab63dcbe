/*
 * Album list item button that, when the base button moves from Off to OffIdle, calls
 * OnClick_Memory on its AlbmLstAlbumItem; nothing happens when m_root is null.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 制服図鑑アルバムボタン
	/// </summary>
	public class AlbmLstAlbumItemBtnParts : AnimButtonBaseEx
	{
		[SerializeField]
		private AlbmLstAlbumItem			m_root;

		/// <summary>
		/// 状態遷移のコールバック
		/// </summary>
		/// <param name="preState"></param>
		/// <param name="nextState"></param>
		protected override void		CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			if( preState == State.Off && nextState == State.OffIdle ) {
				CallbackDecide();
			}
		}

		private void			CallbackDecide()
		{
			if( m_root == null ) {
				return;
			}

			m_root.OnClick_Memory();
		}
	}
}
