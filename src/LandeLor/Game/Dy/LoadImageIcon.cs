/*
 * Loads an image through TextureLoader into a RawImageEx and shows a loading indicator while the
 * texture is arriving. The Set* methods convert characters, items, quests, titles and similar
 * requests into a texture type, a main and sub index and an optional UV key; each of them ends in
 * the four-argument SetImage. That overload stores the request and installs Update_Load as
 * m_updater, which Update calls every frame. Update_Load requests a handle and switches to
 * Update_WaitLoaded, which polls until the texture is loaded, then applies textures, materials and
 * UV rect and clears the updater. RemoveImage, Co_Clear and OnDestroy release the handle, and
 * Co_Restart builds the loading prefab and resets the image.
 */
using UnityEngine;
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 画像アイコン
	/// </summary>
	public class LoadImageIcon : UIObject
	{
		#region 定数・列挙型
		#endregion

		#region クラス定義
		#endregion

		#region メンバ変数
		/// <summary>予約ローディング画像を貼り付けるレイアウト座標</summary>
		[SerializeField] RectTransform	m_attachLoading	= null;
		/// <summary>対象の画像</summary>
		[SerializeField] protected RawImageEx 	m_uiImage 		= null;			// エディタ参照
		/// <summary>読み込み用の画像</summary>
		CmnLoadingItem					m_uiLoadingIcon	= null;

		/// <summary>画像ハンドル</summary>
		protected TexHandle 			m_imageHandle	= null;
		/// <summary>再構築用コールバック</summary>
		System.Action					m_updater		= null;

		/// <summary>
		/// These four fields hold the request stored by SetImage and read by Update_Load and
		/// Update_WaitLoaded.
		/// </summary>
		int								m_mainIndex		= 0;
		int								m_subIndex		= 0;
		TextureLoader.TextureType		m_texType		= TextureLoader.TextureType.Illegal;
		string							m_uvKey			= null;

		bool							m_isVisible			= true;
		bool							m_isLoading			= false;
		/// <summary>
		/// When true, Update_WaitLoaded leaves the image disabled and the loading icon showing
		/// after the load, so the caller has to reveal it, for example through isVisible.
		/// </summary>
		bool							m_isVisibleWait		= false;		// 読み込みが終わるまで非表示
		#endregion

		#region プロパティ
		#endregion

		#region メンバ関数
		protected override void Update()
		{
			base.Update();

			// m_updater is the current loading step; null means no load is in progress.
			if( m_updater != null )
			{
				m_updater();
			}
		}

		/// <summary>
		/// 破棄する時に呼ばれる
		/// </summary>
		protected override void OnDestroy()
		{
			// テクスチャハンドル解放を明示的に解放する
			if( m_imageHandle != null )
			{
				m_imageHandle.Dispose() ;
				m_imageHandle = null ;
			}
		}

		/// <summary>
		/// 構築プロパティを適用する
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			// 基底処理
			base.InitializeFromLayout( layout, uvMan );

			// テクスチャを空にする
			m_uiImage.alphaTexture	= null;
			// The textures and materials assigned by the layout are cleared, so nothing from the
			// layout is drawn before a loaded image replaces them.
			m_uiImage.MaterialMul	= null;
			m_uiImage.MaterialAdd	= null;
			m_uiImage.TextureName	= null;

			// 処理成功
			return true;
		}

		/// <summary>
		/// 再描画処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// 再構築中
			AddRefreshCount();

			// 構築
			yield return StartCoroutine( Co_SetupLoading() );

			// ローディング非表示
			if( m_uiLoadingIcon != null )
			{
				// The loading item is hidden right after it is created; Update_Load shows it again
				// when a load starts.
				m_uiLoadingIcon.isEnabled = false;
			}

			// 画像解放
			RemoveImage();

			// 構築された
			SubRefreshCount();
		}

		/// <summary>
		/// 破棄処理
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// 破棄中
			AddRefreshCount();

			// 画像解放
			RemoveImage();

			// ローディング解放
			if( m_uiLoadingIcon != null )
			{
				// The loading prefab is returned through Co_FreePrefab and the reference is
				// dropped, so isVisible and Update_Load skip it from then on.
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CmnLoadingItem, m_uiLoadingIcon.gameObject ) );
				m_uiLoadingIcon = null;
			}

			// 破棄された
			SubRefreshCount();
		}

		/// <summary>
		/// ローディング画像を構築する
		/// </summary>
		IEnumerator Co_SetupLoading()
		{
			if( m_attachLoading != null )
			{
				yield return StartCoroutine(
					Co_LoadUIObjectPref(
						UIAssetManager.Type.CmnLoadingItem,
						(loadObj) => m_uiLoadingIcon = loadObj.GetComponent<CmnLoadingItem>(),
						true	// クローンにする
					)
				);

				// 親を決める
				LanbeTix.Gfx.AbsoluteLayout attachAbs	= (layoutRuntime.FindViewBase(m_attachLoading) as LanbeTix.Gfx.AbsoluteLayout);
				// The cloned loading item is reparented under m_attachLoading and its layout view
				// so that it appears at that position.
				DyUtility.SetParent(
						m_attachLoading.transform,
						attachAbs,
						m_uiLoadingIcon.transform,
						false );
			}
		}

		/// <summary>
		/// 読み込み中か.
		/// </summary>
		public bool isLoading
		{
			get{ return m_isLoading; }
		}
		/// <summary>
		/// 表示ON/OFF
		/// </summary>
		public bool isVisible
		{
			get{ return m_isVisible; }
			set
			{
				const bool		IsEnable			= true;
				m_isVisible				= value;
				// The image shows only when visible and not loading, and the loading icon only
				// when visible and loading, so at most one of the two is on.
				m_uiImage.enabled		= (!m_isLoading && m_isVisible == IsEnable);
				if( m_uiLoadingIcon != null )
				{
					m_uiLoadingIcon.isEnabled = (m_isLoading && m_isVisible == IsEnable);
				}
			}
		}
		/// <summary>
		/// ローディングが終わるまで非表示か.
		/// </summary>
		public bool isVisibleWait
		{
			get{ return m_isVisibleWait; }
			set
			{
				m_isVisibleWait			= value;
			}
		}


		/// <summary>
		/// キャラクター画像の設定
		/// </summary>
		public void SetCharacterImage( TextureLoader.CharaPackType _pack, int _charaID )
		{
			// An ID of -1 means no character, and the current image is left unchanged.
			if( _charaID != -1 )
			{
				// パック名の判別
				string packKey = string.Empty;
				// The pack choice becomes the UV key; the character ID is the main index and the
				// sub index is 0, with the texture type left as Illegal.
				switch( _pack )
				{
				case TextureLoader.CharaPackType.Icon:		packKey = "chara_icon_01";		break;	// キャラアイコン[NO]
				case TextureLoader.CharaPackType.IDIcon:	packKey = "chara_icon_05";		break;	// キャラアイコン[ID]
				case TextureLoader.CharaPackType.IconMini:	packKey = "chara_icon_04";		break;	// キャラアイコンミニ (40x40)
				case TextureLoader.CharaPackType.IconMiniOn:packKey = "chara_icon_03";		break;	// キャラアイコンミニ(On)
				case TextureLoader.CharaPackType.IconMiniOff:packKey = "chara_icon_02";		break;	// キャラアイコンミニ(Off)
				}

				// キャラアイコン
				SetImage(
					TextureLoader.TextureType.Illegal,
					_charaID,
					0 , packKey );
			}
		}

		/// <summary>
		/// アイテム画像の設定
		/// </summary>
		public void SetItemImage( int _itemID, int _version = 1 )
		{
			if( _itemID != -1 )
			{
				// The item category is derived from the ID; a category not listed here leaves the
				// current image unchanged.
				DyConst.ItemType itemType = DyConst.GetItemType( _itemID );
				switch ( itemType )
				{
				case DyConst.ItemType.PvpItem:
				case DyConst.ItemType.EventPoint:
				case DyConst.ItemType.Ticket:
				case DyConst.ItemType.SpecialItem:
				case DyConst.ItemType.Coin:
				case DyConst.ItemType.TrainingPoint:
				case DyConst.ItemType.MC:
				case DyConst.ItemType.ExchangeItem:
				case DyConst.ItemType.StoreItem:
					SetImage( TextureLoader.TextureType.Item, _itemID );
					break;
				case DyConst.ItemType.Crystal:
					SetImage( TextureLoader.TextureType.Crystal, _itemID );
					break;
				case DyConst.ItemType.Title:
					// Titles go through SetTitleImage with the L pack instead of loading by item
					// ID.
					SetTitleImage( _itemID, TextureLoader.PachType.L );
					break;
				case DyConst.ItemType.Weapon:
					// For equipment-like types, _version is passed as the sub index; the other
					// types always use sub index 0.
					SetImage( TextureLoader.TextureType.Weapon, _itemID, _version );
					break;
				case DyConst.ItemType.Dress:
					SetImage( TextureLoader.TextureType.Costume, _itemID, _version );
					break;
				case DyConst.ItemType.Accessory:
					SetImage( TextureLoader.TextureType.Accesory, _itemID, _version );
					break;
				case DyConst.ItemType.Wing:
					SetImage( TextureLoader.TextureType.Wing, _itemID, _version );
					break;
				case DyConst.ItemType.Motion:
					SetImage( TextureLoader.TextureType.Motion, _itemID );
					break;
				case DyConst.ItemType.Wallpaper:
					SetImage( TextureLoader.TextureType.Wallpaper, _itemID );
					break;
				case DyConst.ItemType.Material:
					SetImage( TextureLoader.TextureType.Material, _itemID );
					break;
				}
			}
		}

		/// <summary>
		/// クローゼットアイテム画像の設定
		/// </summary>
		public void SetClosetItemImage( int _itemID, int _version = 1 )
		{
			if( _itemID != -1 )
			{
				DyConst.ItemType itemType = DyConst.GetItemType( _itemID );
				// Only Dress and Accessory have closet textures; other item types are ignored.
				switch ( itemType )
				{
				case DyConst.ItemType.Dress:
					SetImage( TextureLoader.TextureType.ClosetCostume, _itemID, _version );
					break;
				case DyConst.ItemType.Accessory:
					SetImage( TextureLoader.TextureType.ClosetAccessory, _itemID, _version );
					break;
				}
			}
		}

		/// <summary>
		/// クエストボタンのIMG差し替え
		/// </summary>
		public void SetQuestButtonImage( DyConst.QuestType _questType, int _eventId, bool _enable = true )
		{			
			// The quest type is the main index, and the resource number from the quest type, event
			// and enabled flag is the sub index.
			int resNo = DyUtility.GetQuestButtonResNo( _questType, _eventId, _enable );
			
			SetImage( TextureLoader.TextureType.QuestButton, (int)_questType, resNo );
		}		

		/// <summary>
		/// イベント詳細画面イメージを取得
		/// </summary>
		public void SetEventDetailImage( LandeLor.Game.Common.TextureLoader.TextureType _texType, DyConst.QuestType _questType, int _eventId )
		{
			// Only the event detail background and title types load an image; any other type is
			// ignored.
			switch ( _texType )
			{
			case LandeLor.Game.Common.TextureLoader.TextureType.EventDetailBG:
			case LandeLor.Game.Common.TextureLoader.TextureType.EventDetailTitle:
				SetImage( _texType, _eventId );
				break;
			}
		}
		
		/// <summary>
		/// 称号画像の設定
		/// </summary>
		public void SetTitleImage( int _id, LandeLor.Game.Common.TextureLoader.PachType _type )
		{
			int mainIndex = 0;
			int itemIndex = DyConst.GetItemIndex( _id );
			// The main index stays 0 and the pack type is the sub index; the value from
			// DyConst.GetItemIndex, formatted to four digits, is the UV key, so a value of 12
			// gives "0012".
			string uvKey = DyConst.GetItemIndex( itemIndex ).ToString( "D4" );
			SetImage( LandeLor.Game.Common.TextureLoader.TextureType.Title, mainIndex, (int)_type, uvKey );
		}

		/// <summary>
		/// PVPランク画像の設定
		/// </summary>
		public void SetPvpClassImage( int _id, LandeLor.Game.Common.TextureLoader.PachType _type )
		{
			int mainIndex = 0;
			// idからindex算出。（アイテムと同様の方法）
			int itemIndex = DyConst.GetItemIndex( _id );
			// The key is built the same way as in SetTitleImage, but loaded from the PvpClass
			// texture type.
			string uvKey = DyConst.GetItemIndex( itemIndex ).ToString( "D4" );
			SetImage( LandeLor.Game.Common.TextureLoader.TextureType.PvpClass, mainIndex, (int)_type, uvKey );
		}
		
		/// <summary>
		/// チーム編成背景画像の設定
		/// </summary>
		public void SetTeamEditBackgroundImage( int _id )
		{
			SetImage( LandeLor.Game.Common.TextureLoader.TextureType.TeamEditBG, _id );
		}

		/// <summary>
		/// チーム編成背景ボタン画像の設定
		/// </summary>
		public void SetTeamEditBackgroundButtonImage( int _id )
		{
			SetImage( LandeLor.Game.Common.TextureLoader.TextureType.TeamEditBGButton, _id );
		}

		/// <summary>
		/// TextureLoaderを使いIMGを差し替える
		/// </summary>
		public void SetImage( TextureLoader.TextureType _texType, int _mainIndex )
		{
			// The shorter overloads fill in sub index 0 and a null UV key; a null key makes
			// Update_WaitLoaded use the whole texture.
			SetImage( _texType, _mainIndex, 0, null );
		}
		/// <summary>
		/// TextureLoaderを使いIMGを差し替える
		/// </summary>
		public void SetImage( TextureLoader.TextureType _texType, int _mainIndex, string _uvKey )
		{
			SetImage( _texType, _mainIndex, 0, _uvKey );
		}
		/// <summary>
		/// TextureLoaderを使いIMGを差し替える
		/// </summary>
		public void SetImage( TextureLoader.TextureType _texType, int _mainIndex, int _subIndex )
		{
			SetImage( _texType, _mainIndex, _subIndex, null );
		}
		/// <summary>
		/// TextureLoaderを使いIMGを差し替える
		/// </summary>
		public void SetImage( TextureLoader.TextureType _texType, int _mainIndex, int _subIndex, string _uvKey )
		{
			// NOTE : Updateで更新する
			//        画像更新確認処理では多く使用するとWebGLで動かないことがあるため
			m_texType			= _texType;
			m_mainIndex			= _mainIndex;
			m_subIndex			= _subIndex;
			m_uvKey				= _uvKey;
			m_updater			= Update_Load;
			// Calling the new step at once starts the load in this call instead of waiting for the
			// next Update.
			m_updater();
		}
		/// <summary>
		/// 画像を解放する.
		/// </summary>
		public void RemoveImage()
		{
			// The loading flag and the updater are cleared before the handle is released, so a
			// pending load cannot apply its texture later.
			m_isLoading			= false;

			// コールバック
			m_updater			= null;

			// Layoutの情報に差し替え
			m_uiImage.texture			= null;
			m_uiImage.alphaTexture		= null;
			m_uiImage.MaterialAdd		= null;
			m_uiImage.MaterialMul		= null;
			m_uiImage.material			= null;

			// テクスチャハンドル解放
			if( m_imageHandle != null )
			{
				m_imageHandle.Dispose() ;
				m_imageHandle = null ;
			}

			// Through the isVisible setter, this hides both the image and the loading icon,
			// because m_isVisible is now false.
			isVisible			= false;
			isVisibleWait		= false;
		}

		/// <summary>
		/// 読み込みする
		/// </summary>
		void Update_Load()
		{
			m_isLoading				= true;
			if( m_uiLoadingIcon != null )
			{
				m_uiLoadingIcon.isEnabled = true;
			}
			m_uiImage.enabled		= false;
			// 取ってくる際に開放忘れ防止
			TexHandle oldHandle		= m_imageHandle;
			// Load returns a handle right away; whether the texture has arrived is read later from
			// isLoaded.
			m_imageHandle			= SingletonBehaviour< TextureLoader >.Instance.Load( m_texType, m_mainIndex, m_subIndex );
			// 新に取って来るのに開放
			if( oldHandle != null )
			{
				oldHandle.Dispose();
			}

			m_updater				= Update_WaitLoaded;
			// Running the wait step at once means a texture that is already loaded is applied
			// within this same SetImage call.
			m_updater();
		}
		/// <summary>
		/// 読み込み完了待ち
		/// </summary>
		void Update_WaitLoaded()
		{
			// If the texture is not ready yet, the method returns and retries on the next Update.
			if( m_imageHandle.isLoaded == false )
			{
				return;
			}

			// Layoutの情報に差し替え
			m_uiImage.texture			= m_imageHandle.resInfo.textureBsse ;
			m_uiImage.alphaTexture		= m_imageHandle.resInfo.textureMask;
			m_uiImage.MaterialAdd		= m_imageHandle.resInfo.matAdd;
			m_uiImage.MaterialMul		= m_imageHandle.resInfo.matMul;
			// The drawn material is the multiply material; the add material is only stored on the
			// image.
			m_uiImage.material			= m_uiImage.MaterialMul;

			// UVKEY仕様
			if( ( m_uvKey != null ) &&
				(m_imageHandle.resInfo.uvMgr != null ) )
			{
				LanbeTix.Gfx.TexUVData uvData	= m_imageHandle.resInfo.uvMgr.GetUVData( m_uvKey );
				if( uvData != null )
				{
					// The UV key picks a region inside the loaded texture; if the key is missing,
					// an empty rect is set, so nothing is drawn.
					m_uiImage.uvRect		= LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
				}
				else
				{
					Debug.LogWarning( "not exist download pack texture uv key. key = " + m_uvKey );
					m_uiImage.uvRect		= new Rect();
				}
			}
			else
			{
				// With no key or no UV manager, the full texture is shown.
				m_uiImage.uvRect			= new Rect( 0, 0, 1f, 1f );
			}

			// ロード待ち非表示オプションが入ってなければ
			if( !isVisibleWait )
			{
				m_uiImage.enabled			= true;
				if( m_uiLoadingIcon != null )
				{
					m_uiLoadingIcon.isEnabled	= false;
				}
			}

			// コールバック
			m_updater				= null;
			m_isLoading				= false;
		}
		#endregion
	}
}
