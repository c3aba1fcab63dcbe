/*
 * Runs a five-slot team formation editor. Each slot's character model is filmed by its own camera
 * into a RenderTexture, which a UI image then shows; popups edit the team name, each slot's motion
 * and the background. Co_Restart builds the loading indicators, the cameras and textures, the
 * popup and the mask in that order, and Co_Clear frees them again. SetTeamData fills a request
 * dictionary keyed by character ID and starts Co_RefreshAll, so the cameras and a player manager
 * must already be in place. Co_RefreshAll cancels pending loads, refreshes the UI, then runs
 * Co_RefreshModel, which compares requested models with loaded ones, loads only the new ones and
 * places each model and camera 10 units apart on x. Touches and popup results replay a slot's
 * motion through PlayModelSelectAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LanbeTix;
using System;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Registered with UITouchManager in OnEnable and unregistered only in OnDestroy, so
	/// CallbackTouch keeps receiving touches between those two points.
	/// </summary>
	public class FormationEditView : UIObject, LandeLor.Game.Common.IUITouchListener
	{
		//--------------------------------------------
		// シリアライズ変数
		//--------------------------------------------
		[SerializeField]
		private Text				m_uiTeamName;
		[SerializeField]
		private LoadImageIcon		m_uiBGImage;
		/// <summary>
		/// One loading indicator is created per entry. Co_RefreshModel indexes the resulting list
		/// by team position, so the entries are expected in slot order.
		/// </summary>
		[SerializeField]
		private List<RectTransform>	m_attachLoaingList;
		/// <summary>
		/// An entry's index in this list is taken as the team position when a tap on it ends in
		/// CallbackTouch.
		/// </summary>
		[SerializeField]
		private List<RectTransform>	m_hitAreaList;
		/// <summary>
		/// Co_SetupRenderingData reads the first five entries to size the render textures.
		/// Co_RefreshUI gives image i the texture i, so each image needs a texture at the same
		/// index.
		/// </summary>
		[SerializeField]
		private List<RawImageEx>	m_uiCharaImageList;
		[SerializeField]
		private RectTransform		m_attachWindow;
		[SerializeField]
		private RectTransform		m_attachStatusWindow;
		/// <summary>
		/// Only parts whose type lies from ChangeMotion1 to ChangeMotion5 are shown or hidden by
		/// Co_RefreshUI; other types are left alone.
		/// </summary>
		[SerializeField]
		private List<FormationEditViewBtnParts>		m_btnParts;
		[SerializeField]
		private FormationEditViewPreviewBtnParts	m_previewBtn;
		[SerializeField]
		private FormationEdit		m_Root;
		/// <summary>
		/// The five "charaN_atari" views found in InitializeFromLayout; SetCharaImageEnabled
		/// recolours them to mark the slot being edited.
		/// </summary>
		private List<ViewBase>		m_vbCharaList;

		//--------------------------------------------
		// メンバ変数
		//--------------------------------------------
		private FormationEditPopupView	m_PopupView;
		private List<CmnLoadingItem>	m_loadItemList;
		/// <summary>
		/// Models the current team wants, keyed by character ID; rebuilt by SetTeamData.
		/// </summary>
		private Dictionary<int, FormationEdit.ModelLoadInfo> m_requestLoadDic = new Dictionary<int, FormationEdit.ModelLoadInfo>();
		/// <summary>
		/// Models as of the last completed load. Co_RefreshModel compares it with the request
		/// dictionary to find characters that are new or have moved.
		/// </summary>
		private Dictionary<int, FormationEdit.ModelLoadInfo> m_loadedLoadDic = new Dictionary<int, FormationEdit.ModelLoadInfo>();
		private TeamData			m_teamData;
		private List<Camera>		m_modelCameraList;
		private List<RenderTexture>	m_modelRenderTextureList;
		private DyPlayerManager		m_dyPlayerMgr;
		private CmnMenuMask			mUIMask = null;
		private AbsoluteLayout		mUIMaskLayout;
		/// <summary>
		/// Holds the running Co_RefreshModel enumerator so ForceKillLoadModelTask can stop it.
		/// </summary>
		private IEnumerator			m_loadTask;
		private bool				m_bgImageRefresh = true;
		/// <summary>
		/// Together with m_isTouchOn, carries the slot hit at touch start over to touch end.
		/// </summary>
		private int					m_hitObjectIndex = -1;
		private bool				m_isTouchOn = false;
		public Action				cbClickClose { get; set; }
		public Action				cbClickCancel{ get; set; }

		//--------------------------------------------
		// 生成と破棄
		//--------------------------------------------

		/// <summary>
		/// 有効
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			if( null != SingletonBehaviour<UITouchManager>.Instance )
			{
				SingletonBehaviour<UITouchManager>.Instance.RegistListener( this );
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if( null != SingletonBehaviour<UITouchManager>.Instance )
			{
				SingletonBehaviour<UITouchManager>.Instance.UnregistListener( this );
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override bool InitializeFromLayout( Layout _layout, TexUVListManager _texUVListManager )
		{
			base.InitializeFromLayout( _layout, _texUVListManager );
			// m_animInOutAbs drives the in, out, hide and show animations of the main view used
			// below.
			m_animInOutAbs = _layout.FindViewById( "view" ) as AbsoluteLayout;
			if( null == m_vbCharaList )
			{
				m_vbCharaList = new List<ViewBase>();
			}
			m_vbCharaList.Clear();
			// The slot count is fixed at five; the views are named chara1_atari to chara5_atari.
			for( int i = 0; i < 5; ++i )
			{
				m_vbCharaList.Add( _layout.FindViewById( "chara" + ( i + 1 ) + "_atari" ) );
			}
			// Co_SetupMask uses this layout's RectTransform to decide where the mask is inserted
			// in the hierarchy.
			mUIMaskLayout = _layout.FindViewByExId( "root_1_form_edit_top_view" ) as AbsoluteLayout;

			return true;
		}

		//--------------------------------------------
		// 有効ウィンドウ再生成処理
		//--------------------------------------------

		/// <summary>
		/// 状態を作り直す処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Order matters: Co_SetupRenderingData creates the render textures and cameras that
			// Co_RefreshUI and Co_RefreshModel later index by slot.
			yield return StartCoroutine( Co_SetupLoading() );
			yield return StartCoroutine( Co_SetupRenderingData() );
			yield return StartCoroutine( Co_SetupPopupWindow() );
			yield return StartCoroutine( Co_SetupMask() );

			SubRefreshCount();
		}

		/// <summary>
		/// 作り直した状態の後始末処理
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// The model task is stopped before the dictionaries are cleared; otherwise a running
			// Co_RefreshModel could refill m_loadedLoadDic from the request after the clear.
			ForceKillLoadModelTask();
			// With both dictionaries empty, the next SetTeamData treats every character as new, so
			// all of them are loaded again and play their select motion.
			m_requestLoadDic.Clear();
			m_loadedLoadDic.Clear();

			yield return StartCoroutine( Co_ClearLoading() );
			yield return StartCoroutine( Co_ClearRenderingData() );
			yield return StartCoroutine( Co_ClearPopupWindow() );
			yield return StartCoroutine( Co_ClearMask() );

			if( null != m_uiBGImage )
			{
				m_uiBGImage.RemoveImage();
			}

			SubRefreshCount();
		}

		/// <summary>
		/// 演出：イン
		/// </summary>
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			if( null != mUIMask )
			{
				mUIMask.AppearMain();
			}

			m_animInOutAbs.StartSiblingAnimIn();

			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// 演出：アウト
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimOut();

			if( null != mUIMask )
			{
				mUIMask.LeaveMain();
				// The loop yields at least one frame and then waits until the mask's leave
				// transition has finished before the count is released.
				do { yield return null; } while( mUIMask.isPlayTransition );
			}

			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// 表示
		/// </summary>
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			SubTransitionCount();
			yield return null;
		}

		/// <summary>
		/// 非表示
		/// </summary>
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			SubTransitionCount();
			yield return null;
		}

		public IEnumerator Co_StartWindowEditAnime()
		{
			// Hides the main view while a popup or the edit state is active, and returns only
			// after the animation stops.
			m_animInOutAbs.StartSiblingAnimGoStop( ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL );
			while( m_animInOutAbs.IsPlaying() )
			{
				yield return null;
			}
		}

		public IEnumerator Co_ExitWindowEditAnime()
		{
			// Reverse of Co_StartWindowEditAnime: plays the show labels and waits for them to
			// finish.
			m_animInOutAbs.StartSiblingAnimGoStop( ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL );
			while( m_animInOutAbs.IsPlaying() )
			{
				yield return null;
			}
		}

		/// <summary>
		/// アタッチ表示にする
		/// </summary>
		private void SetAttach( Transform _itemTF, RectTransform _attachRT )
		{
			// Attaches only an item that has no parent, so calling it again does nothing.
			// RemoveAttach is the mirror and acts only when a parent exists.
			if( null == _itemTF.parent )
			{
				// Looks for the layout runtime on this object first and falls back to a parent,
				// because the attach point is resolved through it.
				LayoutUGUIRuntime parentRun = base.GetComponent<LayoutUGUIRuntime>();
				if( null == parentRun )
				{
					parentRun = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>( base.transform );
				}
				AbsoluteLayout attachAbs = parentRun.FindViewBase( _attachRT ) as AbsoluteLayout;
				DyUtility.SetParent( _attachRT.transform, attachAbs, _itemTF );
			}
		}

		/// <summary>
		/// アタッチ非表示にする
		/// </summary>
		private void RemoveAttach( Transform _itemTF, RectTransform _attachRT )
		{
			if( null != _itemTF.parent )
			{
				LayoutUGUIRuntime parentRun = base.GetComponent<LayoutUGUIRuntime>();
				if( null == parentRun )
				{
					parentRun = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>( base.transform );
				}
				AbsoluteLayout attachAbs = parentRun.FindViewBase( _attachRT ) as AbsoluteLayout;

				DyUtility.RemoveParent( _attachRT.transform, attachAbs, _itemTF );
			}
		}

		//--------------------------------------------
		// 有効ウィンドウ再生成コルーチン
		//--------------------------------------------

		/// <summary>
		/// Loading表示セットアップ
		/// </summary>
		private IEnumerator Co_SetupLoading()
		{
			// With no attach list, m_loadItemList is left as it was, which may be null.
			if( null == m_attachLoaingList )
			{
				yield break;
			}

			if( null == m_loadItemList )
			{
				m_loadItemList = new List<CmnLoadingItem>();
			}
			m_loadItemList.Clear();

			if( null != m_attachLoaingList )
			{
				for( int i = 0; i < m_attachLoaingList.Count; ++i )
				{
					CmnLoadingItem loadItem = null;
					// The prefab loader is awaited, and loadItem is set in its callback before the
					// next line reads it.
					yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnLoadingItem,
						delegate( GameObject loadObj )
						{
							loadItem = loadObj.GetComponent<CmnLoadingItem>();
						},
						true
					));
					// Indicators start hidden; Co_RefreshModel shows them only at positions whose
					// model is being loaded.
					loadItem.isEnabled = false;
					AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachLoaingList[i] ) as AbsoluteLayout;
					DyUtility.SetParent( m_attachLoaingList[i], attachAbs, loadItem.transform );
					m_loadItemList.Add( loadItem );
				}
			}
		}

		/// <summary>
		/// 描画データセットアップ
		/// </summary>
		private IEnumerator Co_SetupRenderingData()
		{
			if( null == m_uiCharaImageList )
			{
				yield break;
			}
			if( null == m_modelCameraList )
			{
				m_modelCameraList = new List<Camera>( 5 );
			}
			if( null == m_modelRenderTextureList )
			{
				m_modelRenderTextureList = new List<RenderTexture>( 5 );
			}

			SchoolDatabase sdb = Database.Instance.school;
			Vector3 offset = Vector3.zero;
			// Exactly five cameras and textures are created, whatever the image list holds, so the
			// image list needs at least five entries.
			for( int i = 0; i < 5; ++i )
			{
				// モデルを描画するカメラの用意
				Vector2 texSize = m_uiCharaImageList[i].rectTransform.sizeDelta;
				// Texture size is the image rect truncated to integers; for example, a sizeDelta
				// of 256.7 by 300 gives a 256 by 300 texture with a 24-bit depth buffer.
				RenderTexture renderTex = new RenderTexture( (int)texSize.x, (int)texSize.y, 24 );	// メニューキャラ画像用
				renderTex.enableRandomWrite = false;

				GameObject go = null;
				GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.MenuModelCamera,
					delegate( GameObject loadGo )
					{
						go = loadGo;
					}
				);
				// LoadPrefab reports through its callback, so the loop polls each frame until the
				// camera object arrives.
				while( null == go )
				{
					yield return null;
				}

				Camera cam = go.GetComponent<Camera>();
				cam.targetTexture = renderTex;
				// Each camera is shifted 10 units further on x (slot 0 at +0, slot 4 at +40). This
				// is the same offset Co_RefreshModel adds to the models, so camera i frames model
				// i.
				cam.transform.localPosition = sdb.formationModelCamPosition + offset;
				cam.transform.localRotation = Quaternion.Euler( sdb.formationModelCamRotation );
				cam.fieldOfView = sdb.formationModelCamFov;
				offset.x += 10f;
				// Parenting with worldPositionStays false keeps the local position and rotation
				// set above relative to the new parent.
				cam.transform.SetParent( GameManager.Instance.uiAssetManager.transform, false );

				m_modelCameraList.Add( cam );
				m_modelRenderTextureList.Add( renderTex );
			}
		}

		/// <summary>
		/// ポップアップウィンドウセットアップ
		/// </summary>
		private IEnumerator Co_SetupPopupWindow()
		{
			if( null != m_attachWindow )
			{
				yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.FormationEditWindow,
					delegate( GameObject loadObj )
					{
						m_PopupView = loadObj.GetComponent<FormationEditPopupView>();
					}
				));
				// Waits for the load callback to fill m_PopupView before touching it.
				while( null == m_PopupView )
				{
					yield return null;
				}
				// Setup is run only on a popup that is not yet ready, and the method waits until
				// it reports ready before attaching it.
				if( false == m_PopupView.isReady )
				{
					m_PopupView.Setup();
					while( false == m_PopupView.isReady )
					{
						yield return null;
					}
				}
				SetAttach( m_PopupView.transform, m_attachWindow );
			}
		}

		/// <summary>
		/// マスク処理のセットアップ
		/// </summary>
		private IEnumerator Co_SetupMask()
		{
			GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.CmnMenuMask, _loadGO => mUIMask = _loadGO.GetComponent< CmnMenuMask >() );
			while( mUIMask == null ) yield return null;

			// The mask takes the sibling index of this view's layout under the same parent, which
			// pushes the layout one index later, so the mask is drawn just behind it.
			RectTransform	canvasRtTrf	= layoutRuntime.FindRectTransform( mUIMaskLayout );
			int				index		= canvasRtTrf.GetSiblingIndex();

			if( null != mUIMask )
			{
				mUIMask.transform.SetParent( canvasRtTrf.transform.parent, false );
				mUIMask.transform.SetSiblingIndex( index );
			}
		}

		/// <summary>
		/// Loading用アイテムをクリア
		/// </summary>
		private IEnumerator Co_ClearLoading()
		{
			// The list is set to null after freeing, so Co_SetupLoading builds a fresh one next
			// time.
			if( null != m_loadItemList )
			{
				for( int i = 0; i < m_loadItemList.Count; ++i )
				{
					yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnLoadingItem, m_loadItemList[i].gameObject ) );
				}
				m_loadItemList.Clear();
				m_loadItemList = null;
			}
		}

		/// <summary>
		/// 描画データ削除処理
		/// </summary>
		private IEnumerator Co_ClearRenderingData()
		{
			if( null != m_modelCameraList )
			{
				for( int i = 0; i < m_modelCameraList.Count; ++i )
				{
					// The texture is detached before the camera is deactivated and freed, so the
					// pooled camera no longer points at a texture destroyed further down.
					m_modelCameraList[i].targetTexture = null;
					m_modelCameraList[i].gameObject.SetActive( false );
					yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.MenuModelCamera, m_modelCameraList[i].gameObject ) );
				}
				m_modelCameraList.Clear();
				m_modelCameraList = null;
			}
			if( null != m_modelRenderTextureList )
			{
				for( int i = 0; i < m_modelRenderTextureList.Count; ++i )
				{
					// These textures were created with new in Co_SetupRenderingData, so they are
					// destroyed here explicitly.
					UnityEngine.Object.Destroy( m_modelRenderTextureList[i] );
				}
				m_modelRenderTextureList.Clear();
				m_modelRenderTextureList = null;
			}
		}

		/// <summary>
		/// ポップアップウィンドウクリア
		/// </summary>
		private IEnumerator Co_ClearPopupWindow()
		{
			if( null != m_PopupView )
			{
				// The popup is detached from the attach window before being freed, undoing
				// SetAttach.
				RemoveAttach( m_PopupView.transform, m_attachWindow );
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.FormationEditWindow, m_PopupView.gameObject ) );
				m_PopupView = null;
			}
		}

		/// <summary>
		/// マスク関連のクリア
		/// </summary>
		private IEnumerator Co_ClearMask()
		{
			if( null != mUIMask )
			{
				GameManager.Instance.uiAssetManager.FreePrefab( UIAssetManager.Type.CmnMenuMask, mUIMask.gameObject );
			}
			yield break;
		}

		//--------------------------------------------
		// データメンテナンス
		//--------------------------------------------

		/// <summary>
		/// DyPlayerManagerのセット処理
		/// </summary>
		public void SetPlayerManager( DyPlayerManager _dyPlayerMgr )
		{
			m_dyPlayerMgr = _dyPlayerMgr;

			if( null == m_dyPlayerMgr )
			{
				return;
			}
		}

		//--------------------------------------------
		// 指定データに戻す処理
		//--------------------------------------------

		/// <summary>
		/// UIのデータ・モデルを共にリフレッシュ
		/// </summary>
		public void RefreshAll()
		{
			StartCoroutine( Co_RefreshAll() );
		}

		/// <summary>
		/// UIのデータ・モデルを共にリフレッシュ
		/// </summary>
		private IEnumerator Co_RefreshAll()
		{
			// Pending texture and model loads are cancelled, and the method waits for the model
			// cancel to finish before refreshing, so the new load does not overlap the old one.
			TextureLoader texLoader = SingletonBehaviour<TextureLoader>.Instance;
			texLoader.Cancel();
			m_dyPlayerMgr.LoadCancel();
			while( m_dyPlayerMgr.IsCanceling )
			{
				yield return null;
			}
			yield return StartCoroutine( Co_RefreshUI() );
			// The enumerator is kept before it starts so ForceKillLoadModelTask can stop this
			// exact run.
			m_loadTask = Co_RefreshModel();
			yield return StartCoroutine( m_loadTask );
		}

		/// <summary>
		/// UIのデータをリフレッシュ
		/// </summary>
		private IEnumerator Co_RefreshUI()
		{
			if( null != m_uiCharaImageList )
			{
				for( int i = 0; i < m_uiCharaImageList.Count; ++i )
				{
					m_uiCharaImageList[i].enabled = true;
					m_uiCharaImageList[i].texture = m_modelRenderTextureList[i];	// RenderTextureを表示
				}
			}
			// Passing -1 shows every slot in the selectable colour.
			SetCharaImageEnabled( -1 );

			if( null != m_previewBtn )
			{
				m_previewBtn.isPreviewShow = false;
				m_previewBtn.ForceOffIdle();
			}
			if( null != m_btnParts )
			{
				for( int i = 0; i < m_btnParts.Count; ++i )
				{
					FormationEditViewBtnParts btn = m_btnParts[i];
					if( btn.partsType < FormationEditViewBtnParts.PartsType.ChangeMotion1 ||
						btn.partsType > FormationEditViewBtnParts.PartsType.ChangeMotion5 )
					{
						continue;
					}
					// The position is the enum value minus one, so the ChangeMotion values'
					// integers serve as slot numbers counted from one.
					int btnIndex = (int)btn.partsType - 1;
					int charaID = m_teamData.GetCharacterID( btnIndex );
					// A character ID of -1 marks an empty slot, whose motion button is hidden.
					if( -1 == charaID )
					{
						btn.SetVisible( false );
					}
					else
					{
						btn.SetVisible( true );
					}
				}
			}

			m_bgImageRefresh = true;

			UpdateDisplay();
			yield break;
		}

		/// <summary>
		/// A negative position colours all slots as selectable; otherwise only that slot is. For
		/// example, position 2 leaves slot 2 selectable and dims slots 0, 1, 3 and 4.
		/// </summary>
		private void SetCharaImageEnabled( int _position )
		{
			if( null == m_vbCharaList ) return;
			if( 0 >= m_vbCharaList.Count ) return;

			SchoolDatabase sdb = Database.Instance.school;
			for( int i = 0; i < m_vbCharaList.Count; ++i )
			{
				if( null == m_vbCharaList[i] ) continue;

				if( i == _position ||
					0 > _position )
				{
					m_vbCharaList[i].Col = sdb.selectableColor;
				}
				else
				{
					m_vbCharaList[i].Col = sdb.dimmedColor;
				}
			}
		}

		/// <summary>
		/// モデルの再ロード処理
		/// </summary>
		private IEnumerator Co_RefreshModel()
		{
			if( null == m_teamData )
			{
				yield break;
			}

			List<FormationEdit.ModelLoadInfo> loadInfoList = new List<FormationEdit.ModelLoadInfo>();
			List<int> teamCharaIDList = new List<int>();
			List<int> diffCharaIDList = new List<int>();
			// A character missing from the loaded dictionary is both loaded and marked changed. A
			// loaded character at a new position is only marked changed: it is not reloaded, but
			// it replays its select motion below.
			foreach( var kvp in m_requestLoadDic )
			{
				teamCharaIDList.Add( kvp.Key );
				FormationEdit.ModelLoadInfo loadedKvp = null;
				if( false == m_loadedLoadDic.TryGetValue( kvp.Key, out loadedKvp ) )
				{
					loadInfoList.Add( kvp.Value );
					diffCharaIDList.Add( kvp.Key );
				}
				else
				{
					if( kvp.Value.positionNo != loadedKvp.positionNo )
					{
						diffCharaIDList.Add( kvp.Key );
					}
				}
			}
			// Turns on the loading indicator at each position whose model is about to be loaded.
			if( null != m_loadItemList )
			{
				for( int i = 0; i < loadInfoList.Count; ++i )
				{
					int position = loadInfoList[i].positionNo;
					m_loadItemList[position].isEnabled = true;
				}
			}

			{
				// Loaded entries that the current team no longer requests are removed from the
				// loaded dictionary.
				List<int> unloadCharaIDList = new List<int>();
				foreach( var kvp in m_loadedLoadDic )
				{
					FormationEdit.ModelLoadInfo requestKvp = null;
					if( false == m_requestLoadDic.TryGetValue( kvp.Key, out requestKvp ) )
					{
						unloadCharaIDList.Add( kvp.Key );
					}
				}
				for( int i = 0; i < unloadCharaIDList.Count; ++i )
				{
					m_loadedLoadDic.Remove( unloadCharaIDList[i] );
				}
			}

			// DyPlayerManager receives every requested character ID, not only the new ones.
			m_dyPlayerMgr.UnloadWithOut( teamCharaIDList );

			List<DyPlayerManager.CharaLoadInfo> dyLoadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
			for( int i = 0; i < loadInfoList.Count; ++i )
			{
				dyLoadInfoList.Add( loadInfoList[i] as DyPlayerManager.CharaLoadInfo );
			}

			m_dyPlayerMgr.Load( dyLoadInfoList, 12, -1 );
			// Waits until the manager finishes loading before placing models.
			while( m_dyPlayerMgr.IsLoading )
			{
				yield return null;
			}

			// After the load, the loaded dictionary mirrors the request, so the next refresh
			// compares against this team.
			m_loadedLoadDic.Clear();
			foreach( var kvp in m_requestLoadDic )
			{
				m_loadedLoadDic.Add( kvp.Key, kvp.Value );
			}

			SchoolDatabase sdb = Database.Instance.school;
			Vector3 offset = Vector3.zero;
			// Model position is the database base position plus this slot's adjustment plus the
			// same x offset as its camera. An empty slot, or a missing player, leaves the camera
			// as it was.
			for( int i = 0; i < m_teamData.GetPositionNum(); ++i )
			{
				Camera cam = m_modelCameraList[i];
				DyPlayer dyPlayer = null;
				int charaID = m_teamData.GetCharacterID( i );
				if( charaID != -1 )
				{
					dyPlayer = m_dyPlayerMgr.GetPlayerScript( charaID );
				}
				if( null != dyPlayer )
				{
					cam.gameObject.SetActive( true );
					cam.transform.localPosition = sdb.formationModelCamPosition + offset;
					cam.transform.localRotation = Quaternion.Euler( sdb.formationModelCamRotation );
					cam.fieldOfView = sdb.formationModelCamFov;

					dyPlayer.SetActive( true );
					int motionID = m_teamData.GetMotionID( i );
					bool isWeapon = IsWeaponMotion( motionID );
					dyPlayer.SetDisplayWeapon( isWeapon );
					dyPlayer.transform.localPosition = sdb.formationModelPosition + sdb.formationModelAdjustPosition[i] + offset;
					dyPlayer.transform.localRotation = Quaternion.Euler( sdb.formationModelRotation );
					if( diffCharaIDList.Contains( charaID ) )
					{
						// Only characters that are new or have moved get their select motion
						// replayed; the others keep their current motion.
						PlayModelSelectAnim( charaID, motionID );
					}
				}
				// The slot's indicator is turned off whether or not a model was found there.
				m_loadItemList[i].isEnabled = false;
				offset.x += 10f;
			}
		}

		/// <summary>
		/// モーションデータ取得
		/// </summary>
		public DbMotion GetMotionData( int _motionID )
		{
			// A linear search that returns the first entry with a matching motion_id, or null if
			// none matches.
			MotionDatabase	motiondb	= SingletonBehaviour< Database >.Instance.motion;

			// モーション情報一覧
			for( int j = 0; j < motiondb.motionDatabase.Count; ++j )
			{
				DbMotion motionData = motiondb.motionDatabase[j];
				if( _motionID == motionData.motion_id )
				{
					return motionData;
				}
			}
			return null;
		}

		/// <summary>
		/// 指定したモーションにより武器を持たせるかどうかを判定する
		/// </summary>
		private bool IsWeaponMotion( int _motionID )
		{
			DbMotion motionData = GetMotionData( _motionID );
			if( null != motionData )
			{
				// A weapon_flag of 1 shows the weapon. An unknown motion ID falls through to
				// showing it.
				return ( motionData.weapon_flag == 1 ) ? true : false;
			}
			return true;	// 武器を持たせる
		}

		/// <summary>
		/// モデルにモーションを適用する
		/// </summary>
		private void PlayModelSelectAnim( int _charaID, int _motionID )
		{
			// Skipped while a load is running; Co_RefreshModel applies the motion once loading
			// completes.
			if( m_dyPlayerMgr.IsLoading )
			{
				return;
			}
			DyPlayer dyPlayer = m_dyPlayerMgr.GetPlayerScript( _charaID );
			if( null != dyPlayer )
			{
				string animName = string.Empty;
				// A motion ID of zero or less plays the character's ready clip, for example
				// character 5 gives "ready_00_05". A positive ID such as 12 gives "cm_12".
				if( 0 >= _motionID )
				{
					animName = String.Format( "ready_00_{0:D2}", _charaID );
				}
				else
				{
					animName = String.Format( "cm_{0}", _motionID );
				}
				bool isWeapon = IsWeaponMotion( _motionID );
				dyPlayer.SetDisplayWeapon( isWeapon );
				dyPlayer.SetMotion( animName, 0.1f, true, 0f );
			}
		}

		/// <summary>
		/// モデルに対してモーションを全適用する
		/// </summary>
		private void PlayModelAnimAll()
		{
			if( null != m_teamData )
			{
				// Replays the current motion for every position.
				for( int i = 0; i < m_teamData.GetPositionNum(); ++i )
				{
					int charaID = m_teamData.GetCharacterID( i );
					PlayModelSelectAnim( charaID, m_teamData.GetMotionID( i ) );
				}
			}
		}

		/// <summary>
		/// モデルロードタスクの強制停止処理
		/// </summary>
		public void ForceKillLoadModelTask()
		{
			// Stops the refresh coroutine and forgets it, so a second call does nothing.
			if( null != m_loadTask )
			{
				StopCoroutine( m_loadTask );
				m_loadTask = null;
			}
		}

		/// <summary>
		/// キャラクター取得
		/// </summary>
		private CharacterData GetCharaData( int _charaID )
		{
			CharacterDatabase	charaDb		= SingletonBehaviour< Database >.Instance.chara;
			// A linear search by id that returns the first match, or null if none matches.
			for( int i = 0; i < charaDb.GetDataNum_(); ++i )
			{
				if( charaDb.GetDataByIndex_( i ).id == _charaID )
				{
					return charaDb.GetDataByIndex_( i );
				}
			}
			return null;
		}

		/// <summary>
		/// チームデータをセット
		/// </summary>
		public void SetTeamData( TeamData _teamData, bool _forcePlayVoice = false )
		{
			m_teamData = _teamData;

			m_requestLoadDic.Clear();
			for( int i = 0; i < m_teamData.GetPositionNum(); ++i )
			{
				int charaID = m_teamData.GetCharacterID( i );
				// Positions whose ID is -1 get no load entry.
				if( charaID != -1 )
				{
					CharacterData charaData = GetCharaData( charaID );
					FormationEdit.ModelLoadInfo info = new FormationEdit.ModelLoadInfo();
					// The dictionary key is the ID from the character's status, not the team's ID.
					info.charaId = charaData.status.characterID;
					info.ownerId = charaData.status.wearDressOwnerID;
					info.weaponId = charaData.status.equipWeaponID;
					info.weaponLv = charaData.status.equipWeaponLv;
					info.costumeId = charaData.status.wearDressID;
					info.costumeLv = charaData.status.wearDressLv;
					info.positionNo = i;
					// If the same character sits at two positions, an error is logged and only the
					// first position is kept.
					if( m_requestLoadDic.ContainsKey( info.charaId ) )
					{
						Debug.LogError( string.Empty );
					}
					else
					{
						m_requestLoadDic.Add( info.charaId, info );
					}
				}
			}
			// Each call starts a full refresh: loads are cancelled, the UI is refreshed and models
			// are reloaded.
			RefreshAll();
		}

		/// <summary>
		/// 背景IDをセット
		/// </summary>
		private void SetBgID( int _bgID )
		{
			// The refresh flag is set only when the ID really changes, and then the old image is
			// removed; for example, passing the current ID keeps the image as it is.
			m_bgImageRefresh = (_bgID != m_teamData.backgroundID ) ? true : false;
			m_teamData.backgroundID = _bgID;
			if( m_bgImageRefresh )
			{
				if( null != m_uiBGImage )
				{
					m_uiBGImage.RemoveImage();
				}
			}
		}

		/// <summary>
		/// モーションIDをセット
		/// </summary>
		private void SetMotionID( int _charaID, int _motionID, int _position )
		{
			m_teamData.SetMotionID( _position, _motionID );
		}

		/// <summary>
		/// UI表示更新
		/// </summary>
		private void UpdateDisplay()
		{
			if( null != m_uiTeamName )
			{
				m_uiTeamName.text = m_teamData.teamName;
			}
			if( null != m_uiBGImage )
			{
				// A background ID of zero or less hides the image; any other ID loads that
				// background.
				if( 0 >= m_teamData.backgroundID )
				{
					m_uiBGImage.isVisible = false;
				}
				else
				{
					m_uiBGImage.SetTeamEditBackgroundImage( m_teamData.backgroundID );
				}
				m_bgImageRefresh = false;
			}
		}

		//--------------------------------------------
		// 決定時の反応
		//--------------------------------------------

		/// <summary>
		/// 名前変更確定時
		/// </summary>
		private void DecideTeamName()
		{
			// Popups exchange values through the static FormationEditPopupView.config. Each
			// Co_*Change seeds it and the Decide* methods read the result back.
			m_teamData.teamName = FormationEditPopupView.config.teamName;
		}

		/// <summary>
		/// モーション変更確定時
		/// </summary>
		private void DecideMotion()
		{
			int charaID = FormationEditPopupView.config.motionCharaID;
			int motionID = FormationEditPopupView.config.motionID;
			int position = FormationEditPopupView.config.motionPosition;
			SetMotionID( charaID, motionID, position );
			PlayModelSelectAnim( charaID, motionID );
		}

		/// <summary>
		/// 背景変更確定時
		/// </summary>
		private void DecideBG()
		{
			SetBgID( FormationEditPopupView.config.backgroundID );
		}

		/// <summary>
		/// ポップアップウィンドウ起動
		/// </summary>
		/// <param name="_windowType">Window type.</param>
		private IEnumerator Co_Popup( FormationEditPopupView.WindowType _windowType )
		{
			// Without a popup, nothing happens.
			if( null == m_PopupView ) yield break;

			// The main view is hidden before the popup runs and shown again at the end.
			yield return StartCoroutine( Co_StartWindowEditAnime() );

			m_PopupView.parentView = this;
			m_PopupView.StartPopupWindow( _windowType );
			// Waits until the popup finishes running before reading its result.
			while( m_PopupView.isRun )
			{
				yield return null;
			}
			// Only these three window types apply a result; any other type applies nothing.
			switch( _windowType )
			{
				case FormationEditPopupView.WindowType.TeamName:	DecideTeamName();	break;
				case FormationEditPopupView.WindowType.Motion:		DecideMotion();		break;
				case FormationEditPopupView.WindowType.BackGround:	DecideBG();			break;
			}

			// Restores every slot's colour, since Co_MotionChange dimmed all slots but the edited
			// one.
			SetCharaImageEnabled( -1 );

			UpdateDisplay();

			yield return StartCoroutine( Co_ExitWindowEditAnime() );
		}

		//--------------------------------------------
		// 変更時の処理
		//--------------------------------------------

		/// <summary>
		/// 名前を変える
		/// </summary>
		private IEnumerator Co_NameChange()
		{
			FormationEditPopupView.config.teamName = m_teamData.teamName;

			yield return StartCoroutine( Co_Popup( FormationEditPopupView.WindowType.TeamName ) );
		}

		/// <summary>
		/// モーション指定時
		/// </summary>
		/// <param name="_index">Index.</param>
		private IEnumerator Co_MotionChange( int _index )
		{
			// Seeds the shared config so the popup opens with this slot's motion, position and
			// character, and dims the other slots while it is open.
			FormationEditPopupView.config.motionID = m_teamData.GetMotionID( _index );
			FormationEditPopupView.config.motionPosition = _index;
			FormationEditPopupView.config.motionCharaID = m_teamData.GetCharacterID( _index );
			SetCharaImageEnabled( _index );

			yield return StartCoroutine( Co_Popup( FormationEditPopupView.WindowType.Motion ) );
		}

		/// <summary>
		/// 背景を変更する
		/// </summary>
		private IEnumerator Co_BackgroudChange()
		{
			FormationEditPopupView.config.backgroundID = m_teamData.backgroundID;

			yield return StartCoroutine( Co_Popup( FormationEditPopupView.WindowType.BackGround ) );
		}

		/// <summary>
		/// プレビュー状態の開始・終了処理
		/// </summary>
		private IEnumerator Co_PreviewOn( bool _isPreview )
		{
			// True plays the show animation. False plays the hide animation and then replays each
			// slot's motion.
			if( _isPreview )
			{
				yield return StartCoroutine( Co_ExitWindowEditAnime() );
			}
			else
			{
				yield return StartCoroutine( Co_StartWindowEditAnime() );
				PlayModelAnimAll();
			}
		}

		//--------------------------------------------
		// クリックリスナー
		//--------------------------------------------

		/// <summary>
		/// モーションを変えるのをタッチした時の処理
		/// </summary>
		public void OnClick_ChangeMotion( int _index )
		{
			// Each click runs the popup flow as its own coroutine.
			StartCoroutine( Co_MotionChange( _index ) );
		}

		/// <summary>
		/// チーム名を変えるのをタッチした時の処理
		/// </summary>
		public void OnClick_ChangeTeamName()
		{
			StartCoroutine( Co_NameChange() );
		}

		/// <summary>
		/// 背景を変えるのをタッチした時の処理
		/// </summary>
		public void OnClick_ChangeBG()
		{
			StartCoroutine( Co_BackgroudChange() );
		}

		/// <summary>
		/// プレビュー状態のフラッグをトグルする処理
		/// </summary>
		public void OnClick_Preview( bool _isPreview )
		{
			StartCoroutine( Co_PreviewOn( _isPreview ) );
		}

		/// <summary>
		/// 閉じるときの処理
		/// </summary>
		public void OnClick_Close()
		{
			// Closing and cancelling are left to the owner's callbacks; if none is set, nothing
			// happens.
			if( null != cbClickClose )
			{
				cbClickClose();
			}
		}

		/// <summary>
		/// キャンセルするときの処理
		/// </summary>
		public void OnClick_Cancel()
		{
			if( null != cbClickCancel )
			{
				cbClickCancel();
			}
		}

		//--------------------------------------------
		// コールバック
		//--------------------------------------------

		/// <summary>
		/// モーションの変更
		/// </summary>
		public void OnClickMotion( int _charaID, int _motionID, int _position )
		{
			// Applies a motion at once, with the same steps as DecideMotion but taking its values
			// from the arguments instead of the shared config.
			SetMotionID( _charaID, _motionID, _position );
			PlayModelSelectAnim( _charaID, _motionID );
		}

		/// <summary>
		/// 背景の変更
		/// </summary>
		public void OnClickBackground( int _bgID )
		{
			// Applies the background and redraws the team name and background straight away.
			SetBgID( _bgID );
			UpdateDisplay();
		}

		/// <summary>
		/// A touch start records the first hit area that contains the first begun object. For
		/// example, a press on a child of entry 2 sets index 2, and on release position 2 replays
		/// its motion if 2 is below the team's position count. Move events are ignored.
		/// </summary>
		public void CallbackTouch( UITouchManager.State _state, TouchInfo _touchInfo, List<GameObject> _results )
		{
			// Without hit areas, all touches are ignored.
			if( null != m_hitAreaList )
			{
				switch( _state )
				{
				case UITouchManager.State.On:
					{
						// State is reset on every new touch, so a press outside all hit areas
						// leaves nothing to play on release.
						m_isTouchOn = false;
						m_hitObjectIndex = -1;
						if( 0 < SingletonBehaviour<UITouchManager>.Instance.latestBeginList.Count )
						{
							Transform tf = SingletonBehaviour<UITouchManager>.Instance.latestBeginList[0].transform;
							for( int i = 0; i < m_hitAreaList.Count; ++i )
							{
								if( DyUtility.IsExistHierarchy( m_hitAreaList[i].transform, tf ) )
								{
									m_hitObjectIndex = i;
									m_isTouchOn = true;
									break;
								}
							}
						}
					}
					break;
				case UITouchManager.State.End:
					{
						if( m_isTouchOn )
						{
							if( 0 <= m_hitObjectIndex &&
								m_teamData.GetPositionNum() > m_hitObjectIndex )
							{
								int charaID = m_teamData.GetCharacterID( m_hitObjectIndex );
								PlayModelSelectAnim( charaID, m_teamData.GetMotionID( m_hitObjectIndex ) );
							}
							m_isTouchOn = false;
						}
					}
					break;
				case UITouchManager.State.Move:
					break;
				}
			}
		}
	}
}
