//----------------------------------------------------------------------
// 制服図鑑アルバム アイテム
//----------------------------------------------------------------------
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	//----------------------------------------------------------------------
	// 制服図鑑アルバム アイテム
	//----------------------------------------------------------------------
	public class AlbmLstAlbumItem : UIObject
	{
		//-----------------------------------------------------
		// エディタ
		//-----------------------------------------------------
		[SerializeField]
		LoadImageIcon		m_uiImage;
		/// <summary>
		/// Anchor in the layout under which the loaded new-item icon is parented; when it is null
		/// no icon is loaded and m_uiNewIcon stays null.
		/// </summary>
		[SerializeField]
		RectTransform		m_attachNewItem;

		//-----------------------------------------------------
		// メンバー
		//-----------------------------------------------------
		CmnNewItem			m_uiNewIcon;

		//--------------------------------------------------------------
		// プロパティ
		//--------------------------------------------------------------
		public System.Action<int>	onClickMemory { get; set; }	// フレンド思い出確認

		//--------------------------------------------------------------
		// パブリックメソッド
		//--------------------------------------------------------------
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			// The in/out animations of this item are played on the layout view with this ex id,
			// which the restart and clear code reset to the default label.
			m_animInOutAbs = layout.FindViewByExId("root_album_sclobj_list") as AbsoluteLayout;
			return	true;
		}

		public override IEnumerator Co_Restart()
		{
			// The refresh count is raised for the whole restart and lowered only after the icon
			// load and the resets below have finished.
			AddRefreshCount();
			yield return	StartCoroutine( Co_SetupNewIcon() );	// new icon setup
			// After the icon is loaded the item is blanked: image removed and icon hidden until
			// UpdateDisp gets album data.
			m_uiImage.RemoveImage();
			if( m_uiNewIcon != null ){
				m_uiNewIcon.SetEnable( false );
			}
			m_animInOutAbs.StartSiblingAnimGoStop( ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT );
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			// Same bracketing as the restart, so the item counts as refreshing while its icon
			// prefab is being freed.
			AddRefreshCount();

			if( m_uiNewIcon != null ){
				yield return	StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnNewItem, m_uiNewIcon.gameObject ) );
				// Clearing the reference makes the null checks in UpdateDisp and Co_Restart skip
				// the freed icon.
				m_uiNewIcon = null;
			}

			m_uiImage.RemoveImage();
			m_animInOutAbs.StartSiblingAnimGoStop( ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT );
			SubRefreshCount();
		}

		IEnumerator Co_SetupNewIcon()
		{
			if( m_attachNewItem != null ){
				// The callback stores the loaded CmnNewItem component; the object is parented only
				// after this load has finished.
				yield return	StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnNewItem,
					(GameObject loadObj)=>
					{
						m_uiNewIcon = loadObj.GetComponent<CmnNewItem>();
					},
					true
				) );
				// The anchor's layout view is looked up so the icon is attached both to the
				// transform and to that layout.
				AbsoluteLayout	attachAbs = layoutRuntime.FindViewBase( m_attachNewItem ) as AbsoluteLayout;
				DyUtility.SetParent( m_attachNewItem.transform, attachAbs, m_uiNewIcon.transform, false );
			}
		}

		//--------------------------------------------------------------
		// プロパティ
		//--------------------------------------------------------------
		public int							characterID { get; set; }
		public AlbumData					albumData { get; set; }
		public int							index { get; set; }
		/// <summary>
		/// Without album data the item behaves as a Friend album.
		/// </summary>
		public LandeLor.Net.NetAlbumData.Mode	mode { get { return ( albumData != null ) ? albumData.albumMode : LandeLor.Net.NetAlbumData.Mode.Friend; } }
		public int							eventID
		{
			get
			{
				if( albumData != null ){
					// Friend albums show the ID of their front event, or -1 when there is none.
					if( mode == LandeLor.Net.NetAlbumData.Mode.Friend ){
						if( albumData.frontEvent != null ){
							return	albumData.frontEvent.ID;
						}
					} else if( mode == LandeLor.Net.NetAlbumData.Mode.InCharacter ){
						// For InCharacter albums the first episode's event ID is used; the album
						// list build puts the character ID there.
						return	albumData.episodeList[0].eventID;
					}
				}
				return	-1;
			}
		}
		public bool							isNew { get { return ( albumData != null ) ? albumData.isNew : false; } }

		public void UpdateDisp()
		{
			if( m_uiImage != null ){
				//-------------------------------
				// 画像の変更
				//-------------------------------
				if( mode == LandeLor.Net.NetAlbumData.Mode.Friend ){
					// In Friend mode an eventID of -1 hides the image instead of loading one.
					m_uiImage.isVisible = (eventID != -1);
					if( m_uiImage.isVisible ){
						m_uiImage.SetImage( TextureLoader.TextureType.Album, eventID );
					}
				} else if( mode == LandeLor.Net.NetAlbumData.Mode.InCharacter ){
					m_uiImage.isVisible = true;
					// InCharacter albums use the AlbumEntry texture type, keyed by that
					// character-based ID.
					m_uiImage.SetImage( TextureLoader.TextureType.AlbumEntry, eventID );
				}
			}
			if( m_uiNewIcon != null ){
				m_uiNewIcon.SetEnable( isNew );
			}
		}


		//--------------------------------------------------------------
		// クリックイベント
		//--------------------------------------------------------------
		public void OnClick_Memory()
		{
			// Reports the item's list index, not its data, so the receiver has to map it back to
			// an album.
			if( onClickMemory != null ){
				onClickMemory( index );
			}
		}
	}
}
