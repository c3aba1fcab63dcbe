//----------------------------------------------------------------------
// 制服図鑑アルバムビュー
//----------------------------------------------------------------------
using System.Collections;
using System.Collections.Generic;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	//----------------------------------------------------------------------
	// 制服図鑑アルバムビュー
	//----------------------------------------------------------------------
	public class AlbmLstView : UIObject
	{
		//-----------------------------------------------------
		// エディタ
		//-----------------------------------------------------
		// リストスクロール
		[SerializeField]
		UnlimitedScroll					m_scroll;
		[SerializeField]
		Text							m_uiTitle;
		[SerializeField]
		private List<AlbmLstViewBtnParts>	m_btnParsList;	// ボタンリスト

		[SerializeField]
		[Range(0, 20)]
		private float				m_transitionItemInterval = 0.1f;

		//-----------------------------------------------------
		// メンバー
		//-----------------------------------------------------
		List<AlbumData>					m_albumList;
		/// <summary>
		/// True from the start of Co_Refresh until the content size has been updated; AlbumList
		/// polls it through isRebuild.
		/// </summary>
		bool							m_isRebuild;
		int								m_characterID = -1;

		/// <summary>
		/// Guards Co_Appear and Co_Leave against overlapping; while one runs, a call to the other
		/// returns without doing anything.
		/// </summary>
		private bool				m_isPlayingTransition;

		//--------------------------------------------------------------
		// プロパティ
		//--------------------------------------------------------------
		public bool						isRebuild { get { return m_isRebuild; } }
		public System.Action<AlbumData>	onClickAlbum { get; set; }			// アイテムクリック
		public System.Action			onClickClose { get; set; }			// 閉じるボタン

		//--------------------------------------------------------------
		// パブリックメソッド
		//--------------------------------------------------------------
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			m_animInOutAbs		= layout.FindViewByExId( "root_1_album_list" ) as AbsoluteLayout;
			m_uiTitle.text		= string.Empty;
			return	true;
		}

		protected override IEnumerator		Co_Setup( GameObject src )
		{
			yield return StartCoroutine( m_scroll.Co_Initialize() );

			// ソートボタンは非表示にする
			if( m_btnParsList != null ) {
				for( int i = 0; i < m_btnParsList.Count; i++ ) {
					if( m_btnParsList[i].partsType == AlbmLstViewBtnParts.PartsType.Sort ) {
						// Sort buttons are hidden after the scroll is initialized.
						m_btnParsList[i].SetVisible( false );
					}
				}
			}
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			yield return	StartCoroutine( m_scroll.Co_Initialize() );
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			yield return	StartCoroutine( m_scroll.Co_Clear() );
			m_animInOutAbs.StartSiblingAnimGoStop( ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT );
			SubRefreshCount();
		}

		public void Rebuild( int _charaID, List<AlbumData> _albumList )
		{
			StartCoroutine( Co_Refresh( _charaID, _albumList ) );
		}
		public IEnumerator Co_Refresh( int _charaID, List<AlbumData> _albumList )
		{
			m_isRebuild			= true;
			m_characterID		= _charaID;
			// A copy is kept so later changes to the caller's list do not change what the view
			// shows.
			m_albumList			= new List<AlbumData>( _albumList );

			// タイトル
			m_uiTitle.text = string.Empty;
			var bank = Singleton< MessageManager >.Instance.GetBank( "day" );
			if( bank != null ){
				var cdb = ( SingletonBehaviour<Database>.Instance ).chara;
				// The title format is the "ALBUM_TITLE" message of the "day" bank with the
				// character's full name filled in; the title stays empty when the bank is missing.
				m_uiTitle.text = string.Format( bank.GetMessageByLabel( "ALBUM_TITLE", 0 ), cdb.GetFullName( m_characterID ) );
			}

			// 1フレーム待つ
			yield return null;

			// スクロール再構築
			int numPerLine = 3;
			Vector2 size = m_scroll.GetItemSize();
			// Rows are rounded up by integer division, for example 7 albums at 3 per line give (7
			// + 2) / 3 = 3 rows, and 0 albums give a height of 0.
			size.y *= ( m_albumList.Count + numPerLine - 1 ) / numPerLine;
			m_scroll.UpdateContentSize( size );

			m_isRebuild			= false;
		}


		/// <summary>
		/// Covers both the layout animation and the staged child sequences.
		/// </summary>
		public override bool isPlayTransition { get { return m_animInOutAbs.IsPlaying() | m_isPlayingTransition; } }

		/// <summary>
		/// 開始
		/// </summary>
		public override void AppearMain()
		{
			StartCoroutine( Co_Appear() );
		}

		private IEnumerator	Co_Appear()
		{
			if( m_isPlayingTransition ) {
				yield break;
			}
			m_isPlayingTransition = true;

			// レイアウトアニメ開始
			m_animInOutAbs.StartSiblingAnimGoStop( "go_in", "st_in" );
			while( m_animInOutAbs.IsPlaying() ) {
				yield return null;
			}

			// 子に開始命令
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				var go = m_scroll.GetItem( i );
				if( go != null && go.activeSelf ) {
					var item = go.GetComponent<AlbmLstAlbumItem>();
					item.AppearMain();
				}
			}
			// 終わるのを待つ
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				var go = m_scroll.GetItem( i );
				if( go != null && go.activeSelf ) {
					var item = go.GetComponent<AlbmLstAlbumItem>();
					while( item.isPlayTransition ) {
						yield return null;
					}
				}
			}

			m_isPlayingTransition = false;
		}

		/// <summary>
		/// 終了
		/// </summary>
		public override void LeaveMain()
		{
			StartCoroutine( Co_Leave() );
		}

		private IEnumerator	Co_Leave()
		{
			if( m_isPlayingTransition ) {
				yield break;
			}
			m_isPlayingTransition = true;

			// 子呼出し
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				var go = m_scroll.GetItem( i );
				if( go != null && go.activeSelf ) {
					var item = go.GetComponent<AlbmLstAlbumItem>();
					item.LeaveMain();
				}
			}
			// 終わるのを待つ
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				var go = m_scroll.GetItem( i );
				if( go != null && go.activeSelf ) {
					var item = go.GetComponent<AlbmLstAlbumItem>();
					while( item.isPlayTransition ) {
						yield return null;
					}
				}
			}

			// 親開始
			m_animInOutAbs.StartSiblingAnimGoStop( "go_out", "st_out" );
			while( m_animInOutAbs.IsPlaying() ) {
				yield return null;
			}

			m_isPlayingTransition = false;
		}


		//-----------------------------------------------------
		// データ取得
		//-----------------------------------------------------
		public AlbumData GetAlbumData( int index )
		{
			// Out-of-range indexes return null instead of throwing.
			if( 0 <= index && index < m_albumList.Count ){
				return	m_albumList[index];
			}
			return	null;
		}

		//-----------------------------------------------------
		// アイテム生成時イベント
		//-----------------------------------------------------
		public void OnUpdateItem( int id, int index, GameObject go )
		{
			// The scroll may request more slots than there are albums; those slots are
			// deactivated.
			go.SetActive( m_albumList != null && (0 <= index && index < m_albumList.Count ) );
			if( !go.activeSelf ){
				return;
			}
			
			var item = go.GetComponent<AlbmLstAlbumItem>();
			item.index				= index;
			item.albumData			= m_albumList[index];
			item.UpdateDisp();
			// Item clicks report their index, which OnClick_Album maps back to album data.
			item.onClickMemory		= OnClick_Album;
		}

		//--------------------------------------------------------------
		// クリックイベント
		//--------------------------------------------------------------
		public void OnClick_Album( int index )
		{
			if( onClickAlbum != null ){
				onClickAlbum( m_albumList[index] );
			}
		}
		public void OnClick_Close()
		{
			if( onClickClose != null ){
				onClickClose();
			}
		}
	}
}
