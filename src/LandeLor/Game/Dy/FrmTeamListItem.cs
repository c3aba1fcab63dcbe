/*
 * A team row built from serialized character items. Each item gets a pair object that adds
 * drag-and-drop boxes, with an ID made of the Team area and a slot index taken from
 * POSITION_TABLE. The pair list is then sorted by that slot index, so lookups by index follow slot
 * order rather than the serialized order. Also shows or hides the row's wallpaper image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LandeLor.Game.Common;



namespace LandeLor.Game.Dy
{
	/// <summary>
	/// チームリストアイテム
	/// </summary>
	public class FrmTeamListItem : UIObject
	{
		[SerializeField] List<FrmTeamCharaListItem> m_charaItemList;	// 編成キャラアイテムリスト
		[SerializeField] LoadImageIcon m_uiWallpaperImage;	// 背景イメージ

		List<FrmTeamCharaBoxPair> m_charaBoxPairList;	// 表示ドラッグドロップペアリスト

		/// <summary>
		/// Maps serialized item i to its slot index, so m_charaItemList can hold at most five
		/// items.
		/// </summary>
		private readonly int[] POSITION_TABLE = new int[]{ 2, 1, 3, 0, 4 };	// 配置テーブル

	    //### 継承用オーバーライド ここから ####

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			LanbeTix.Gfx.ViewBase bgView = layout.FindViewByExId("BgView");
			if(null != bgView)
			{
				// The layout's own background view is switched off, and the result is always true
				// whatever the base call returns.
				bgView.enabled = false;
			}
			
			return true;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override IEnumerator Co_Setup( GameObject src )
		{
			// キャラアイテム生成
			yield return this.StartCoroutine( Co_SetupCharaItem() );
		}
		
		/// <summary>
		/// 解放
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// The refresh count is raised before the image is removed and lowered afterwards.
			AddRefreshCount();

			if(null != m_uiWallpaperImage)
			{
				m_uiWallpaperImage.RemoveImage();
			}

			SubRefreshCount();

			yield break;
		}


		//### 継承用オーバーライド ここまで ####


		/// <summary>
		/// キャラアイテム生成
		/// </summary>
		IEnumerator Co_SetupCharaItem()
		{
			// 表示ドラッグドロップペアリストを生成
			m_charaBoxPairList = new List<FrmTeamCharaBoxPair>( m_charaItemList.Count  );
			
			for( int i = 0 ; i < m_charaItemList.Count ; i++ ) {
				
				// 表示キャラアイテム
				var item = m_charaItemList[i];
				item.Setup( null );
				// Each item and each pair is polled every frame until it reports ready, so the
				// items are built one after another.
				while( item.isReady == false ) {
					yield return null;
				}

				// 表示/ドラッグドロップペア
				var pair = CreateCharaBoxPair( "Team_" + i.ToString("D2") );
				pair.Setup( null );
				while( pair.isReady == false ) {
					yield return null;
				}
				
				// The pair is moved under the row before RegistCharaItem, which places the empty
				// box in the same parent space as the item.
				DyUtility.SetParent( this.transform, pair.transform, false );
				
				// 表示キャラアイテム収集
				pair.RegistCharaItem( item );
				// For example, serialized item 0 gets slot 2 and ID 2000, and item 3 gets slot 0
				// and ID 0.
				pair.dragDropID = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.Team, POSITION_TABLE[ i ], 0 );
				
				// 表示ドラッグドロップペアリストに登録
				m_charaBoxPairList.Add( pair );
			}
			
			// After sorting, the first entry holds the pair for item 3, slot 0. The subtraction
			// cannot overflow, because slot indexes stay between 0 and 4.
			m_charaBoxPairList.Sort( ( FrmTeamCharaBoxPair x, FrmTeamCharaBoxPair y )=>
			                                                  {
			                                                  	var xId = FrmConst.GetDragDropAreaIndex( x.dragDropID );
			                                                  	var yId = FrmConst.GetDragDropAreaIndex( y.dragDropID );
			                                                  	return xId - yId;
			                                                  });
		}

		/// <summary>
		/// チームX
		/// </summary>
		public int teamNo { get; set; }
		
		/// <summary>
		/// キャラクター数
		/// </summary>
		public int charaCount
		{
			// m_charaBoxPairList is created by Co_Setup, so this is valid only after setup.
			get{ return m_charaBoxPairList.Count; }
		}
		
		/// <summary>
		/// 表示キャラアイテムを取得
		/// </summary>
		public FrmTeamCharaBoxPair GetCharaBoxPair( int _index )
		{
			// An index out of range returns null rather than throwing.
			if( 0 <= _index && _index < m_charaBoxPairList.Count ) {
				return m_charaBoxPairList[_index];
			}
			return null;
		}
		
		/// <summary>
		/// 表示更新
		/// </summary>
		public void UpdateDisplay( int _wallpaperID )
		{
			if( null != m_uiWallpaperImage )
			{
				// A wallpaper ID of 0 or below hides the image, and any other value loads that
				// background.
				if( 0 >= _wallpaperID )
				{
					m_uiWallpaperImage.isVisible = false;
				}
				else
				{
					m_uiWallpaperImage.SetTeamEditBackgroundImage( _wallpaperID );
				}
			}
		}
		
		/// <summary>
		/// 表示キャラアイテム生成
		/// </summary>
		private FrmTeamCharaBoxPair CreateCharaBoxPair( string objName )
		{
			// A RectTransform is added together with the pair component, so the new object can be
			// laid out as UI.
			var objType = new System.Type[]{
				typeof( RectTransform ),
				typeof( FrmTeamCharaBoxPair ),
			};
			var obj = new GameObject( objName, objType );
			return obj.GetComponent<FrmTeamCharaBoxPair>();
		}
	}
}
