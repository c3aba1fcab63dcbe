/*
 * Drives a character-select screen: a horizontally scrolling character list, a status panel,
 * new-item marks, and a 3D model of the selected character that a camera renders into a
 * RenderTexture shown on a raw image. Co_Restart builds the texture, camera, marks and status
 * panel, and Co_Clear frees them again. The owner passes in a full list and a filtered, sorted
 * list, then calls Rebuild or RefreshList to size the scroll content. SelectCharacter updates the
 * list items and status at once but only flags the model reload. Update picks up that flag on a
 * frame counter and runs RefreshAll, which cancels pending loads, refreshes the items, then loads
 * and poses the model, while button presses are forwarded to the Action callbacks the owner sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LanbeTix;

// 学園：スカウトメニュー
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Relies on inherited members that are used below but not declared here, such as
	/// AddRefreshCount, SubRefreshCount, layoutRuntime, isRefreshing_, m_animInOutAbs,
	/// Co_LoadUIObjectPref and Co_FreePrefab.
	/// </summary>
	public class StdChrSelView : UIObject
	{
		//===============================================
		//		シリアライズ変数
		//===============================================
		// 立ち絵表示に必要なシリアライズ変数
		[SerializeField] RectTransform		 		m_attachStatus;
		/// <summary>
		/// Its item objects are filled through OnUpdateCharaItem with an index into
		/// m_applyedCharaDataList, and its content width is item width times that list's count.
		/// </summary>
		[SerializeField] UnlimitedScroll			m_scroll;
		/// <summary>
		/// Displays m_modelRenderTexture, whose pixel size is taken from this image's rect size;
		/// the image is disabled while a model loads.
		/// </summary>
		[SerializeField] RawImageEx					m_charaImage;
		
		// 共通ボタンに必要なシリアライズ変数
		[SerializeField] FilterSortButton			m_filterSortBtn;
		/// <summary>
		/// Its currentParam becomes the showMode of every list item.
		/// </summary>
		[SerializeField] ParameterSwitchButton		m_paramSwitchButton;		// キャラごとに切り替える
		/// <summary>
		/// Holds the "position/count" text built by charaCountText.
		/// </summary>
		[SerializeField] Text						m_pageCount;
		
		/// <summary>
		/// Optional; when null, SelectCharacter skips focusing even if asked to.
		/// </summary>
		[SerializeField] ScrollFocus						m_scrollFocus;
		
		// 各種ボタンの参照を持っておく配列
		[SerializeField] List<StdChrSelViewBtnParts> m_btnPartsList;

		/// <summary>
		/// Each anchor receives one loaded mark, and the names of the anchor's ancestors decide
		/// which mark field stores it.
		/// </summary>
		[SerializeField] List<Transform>			m_attachNewMark = null;	

		//===============================================
		//		メンバ変数
		//===============================================
		CmnCharaStatusItem					m_charaStatus;
		// CmnNewItem
		CmnNewItem							m_newItemCrystal;
		CmnNewItem							m_newItemEquip;
		CmnNewItem							m_newItemWear;

		/// <summary>
		/// Full list from SetCharacterDataList; id lookups search this list, so a character hidden
		/// by a filter can still be found.
		/// </summary>
		List<CharacterData>					m_charaDataList			= new List<CharacterData>();
		/// <summary>
		/// Filtered and sorted subset in display order; positions, counts, wrap-around arrows and
		/// the page text all use this list.
		/// </summary>
		List<CharacterData>					m_applyedCharaDataList	= new List<CharacterData>();
		/// <summary>
		/// Set by SelectCharacter to request a model reload and cleared by Update once the reload
		/// starts.
		/// </summary>
		bool								m_doModelRefresh		= false;
		/// <summary>
		/// Update counts this many frames before checking m_doModelRefresh, and SelectCharacter
		/// resets the counter, so several selections within 20 frames of each other start only one
		/// reload, 20 frames after the last.
		/// </summary>
		const int							cMODEL_WAIT_FRAME		= 20;
		/// <summary>
		/// Handles to running coroutines, kept so RefreshAll and ForceKillLoadModelTask can stop
		/// them.
		/// </summary>
		IEnumerator							m_workAllRefresh;
		IEnumerator							m_workRefreshUI;
		IEnumerator							m_workRefreshModel;

		/// <summary>
		/// Created in Co_SetupCharacter and destroyed in Co_Clear or OnDestroy, whichever runs
		/// first.
		/// </summary>
		RenderTexture						m_modelRenderTexture;
		Camera								m_modelCamera;
		int									mWaitFrame				= 0;
	
		//===============================================
		//		添字(プロパティ)
		//===============================================

		public int selectedCharacterID { get; private set; }
		/// <summary>
		/// Formats the message template with the selected character's 1-based position in the
		/// filtered list and that list's count; e.g. the third of 16 passes 3 and 16, and a
		/// selection not in the list passes 0.
		/// </summary>
		public string charaCountText
		{
			get
			{
				if(m_applyedCharaDataList != null)
				{
					var text = LanbeTix.Singleton<MessageManager>.Instance.GetMessage( "common", "num_per_num" );
					return string.Format( text, GetSelectedCharacterIndex() + 1, m_applyedCharaDataList.Count );
				}
				else
				{
					return string.Empty;
				}
			}
		}
		/// <summary>
		/// Looks the selected id up in the full list; an unknown id or -1 gives false.
		/// </summary>
		public bool isNewCrystal
		{
			get
			{
				var _characterData = this.GetCharacterData( selectedCharacterID );
				return _characterData != null ? _characterData.haveNewCrystal : false;
			}
		}
		public bool isNewEquip
		{
			get
			{
				var _characterData = this.GetCharacterData( selectedCharacterID );
				return _characterData != null ? _characterData.haveNewEquip : false;
			}

		}
		
		//===============================================
		//		コールバック関数
		//===============================================
		public Action<int>			onClickSelect { get; set; }			// キャラクターをタッチした時
		public Action<int>			onClickSelectArrow { get; set; }		// 矢印ボタンタッチした時
		public Action				onClickCrystal { get; set; }			// 「クリスタルメニュー」をタッチした時
		public Action				onClickEquip { get; set; }			// 「装備メニュー」をタッチした時
		public Action				onClickClothe { get; set; }			// 「服メニュー」をタッチした時
		public Action				onClickAlbum { get; set; }			// 「記録」をタッチした時
		public Action				onClickProfile { get; set; }			// 「プロフィール」をタッチした時
		public Action				onClickFilterSort { get; set; }		// フィルターソートをタッチした時
		
		
		//===============================================
		//		更新処理(MonoBehaviour)
		//===============================================
		protected override void Update()
		{
			base.Update();
			// The counter climbs every frame and the flag is checked only when it reaches
			// cMODEL_WAIT_FRAME, after which it starts again from zero.
			mWaitFrame++ ;
			
			if( mWaitFrame < cMODEL_WAIT_FRAME )
				return;
			
			mWaitFrame = 0;
			
			if( m_doModelRefresh )
			{
				// RefreshAll only starts a coroutine, so clearing the flag afterwards does not
				// wait for the load.
				RefreshAll();
				m_doModelRefresh	= false;
			}
			
		}
		//===============================================
		//		利用者用処理(MonoBehaviour)
		//===============================================
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Releases the texture here too in case Co_Clear never ran.
			if( m_modelRenderTexture != null )
			{
				UnityEngine.Object.Destroy( m_modelRenderTexture );
				m_modelRenderTexture = null;
			}
		}
		
		//===============================================
		//		外部からの呼び出し用
		//===============================================
#region 外部からの呼び出し
		public override IEnumerator Co_Restart()
		{
			// The setup steps run one after another; the status panel must exist before Reset and
			// UpdateDisplay below, and the marks before they are hidden.
			AddRefreshCount();

			yield return StartCoroutine( Co_SetupCharacter() );
			yield return StartCoroutine( Co_SetupNewMark() );
			yield return StartCoroutine( Co_SetupCommonButton() );
			yield return StartCoroutine( Co_SetupStatus() );

			m_charaStatus.Reset();
			m_charaStatus.UpdateDisplay();

			// All marks start hidden until a character is selected.
			m_newItemEquip.SetEnable( false );
			m_newItemWear.SetEnable( false );
			m_newItemCrystal.SetEnable( false );

			SubRefreshCount();
		}
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			// Model work is stopped first so no coroutine touches the camera or texture that are
			// freed below.
			ForceKillLoadModelTask();
			
			if( m_modelCamera != null )
			{
				// The texture is detached before the camera goes back to the asset manager.
				m_modelCamera.targetTexture	= null;
				m_modelCamera.gameObject.SetActive(false);
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.MenuModelCamera, m_modelCamera.gameObject ) );
				m_modelCamera				= null;
			}
			
			if( m_modelRenderTexture != null )
			{
				UnityEngine.Object.Destroy( m_modelRenderTexture );
				m_modelRenderTexture = null;
			}

			if( m_newItemCrystal != null )
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnNewItem, m_newItemCrystal.gameObject ) );
				m_newItemCrystal = null;
			}

			if( m_newItemEquip != null )
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnNewItem, m_newItemEquip.gameObject ) );
				m_newItemEquip = null;
			}

			if( m_newItemWear != null )
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnNewItem, m_newItemWear.gameObject ) );
				m_newItemWear = null;
			}
			yield return StartCoroutine( m_scroll.Co_Clear() );
			
			if( m_charaStatus != null )
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnCharaStatusItem, m_charaStatus.gameObject ) );
				m_charaStatus = null;
			}
			SubRefreshCount();
		}

		//タスクなどを終了させる
		public void ForceKillLoadModelTask()
		{
			// Clearing the flag keeps Update from starting a new reload after the coroutines below
			// are stopped.
			m_doModelRefresh = false;
			if( m_workAllRefresh != null )
			{
				StopCoroutine(m_workAllRefresh);
				m_workAllRefresh = null;
			}
			if( m_workRefreshUI != null )
			{
				StopCoroutine(m_workRefreshUI);
				m_workRefreshUI = null;
			}
			if( m_workRefreshModel != null )
			{
				StopCoroutine(m_workRefreshModel);
				m_workRefreshModel = null;
			}
		}
		
		

		
		//キャラクターパネル
		private IEnumerator Co_SetupCharacter()
		{
			// The texture takes the raw image's rect size, truncated to ints, with a 24-bit depth
			// buffer; e.g. a 512 by 768 rect gives a 512 by 768 texture.
			m_modelRenderTexture = new RenderTexture( (int)m_charaImage.rectTransform.sizeDelta.x, (int)m_charaImage.rectTransform.sizeDelta.y, 24 );
			m_modelRenderTexture.enableRandomWrite = false;
			m_charaImage.texture = m_modelRenderTexture;

			GameObject go = null;
			// LoadPrefab reports through the callback, and the loop yields one frame at a time
			// until the callback has set go.
			GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.MenuModelCamera, (GameObject loadGo) => { go = loadGo; } );
			while( go == null ) { yield return null; }

			m_modelCamera = go.GetComponent<Camera>();
			// Starting pose; Co_RefreshModel later replaces position, rotation and field of view
			// with values from the school database.
			m_modelCamera.transform.localPosition = new Vector3( 0.0f, 0.6f, -1.6f);
			m_modelCamera.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
			m_modelCamera.fieldOfView = Database.Instance.school.trainingModelCamFov;
			m_modelCamera.targetTexture = m_modelRenderTexture;
			// worldPositionStays is false, so the local pose set above is kept relative to the
			// asset manager.
			m_modelCamera.transform.SetParent( GameManager.Instance.uiAssetManager.transform, false );
		}

		private IEnumerator Co_SetupNewMark()
		{
			for( int loop = 0 ; loop < m_attachNewMark.Count ; loop ++ )
			{
				CmnNewItem	item	= null;
				
				// Each anchor loads its own mark and waits for it before parenting.
				yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnNewItem, ( GameObject loadObj ) =>
				{
					item = loadObj.GetComponent<CmnNewItem>();
				}, true ) );

				// The anchor is treated as a RectTransform, and the layout view that owns it is
				// found so the mark can be parented through it.
				RectTransform			childly		= m_attachNewMark[loop] as RectTransform;
				AbsoluteLayout			abs			= ( layoutRuntime.FindViewBase( childly ) as AbsoluteLayout );
				DyUtility.SetParent( childly, abs, item.transform, false );

				// Walks the anchor's ancestors until the predicate returns true; the first name
				// containing closet1, closet2 or jewel picks the field that stores this mark, and
				// a mark under none of them stays parented but unstored.
				LayoutUGUIUtility.SearchParentGameObject( childly, _parentTrans =>
				{
					if( _parentTrans.name.Contains("closet1") )
					{
						m_newItemEquip = item;
						return true;
					}
					else if( _parentTrans.name.Contains("closet2") )
					{
						m_newItemWear = item;
						return true;
					}
					else if( _parentTrans.name.Contains("jewel") )
					{
						m_newItemCrystal = item;
						return true;
					}
					return false;
				} );
			}
		}
		
		private IEnumerator Co_SetupCommonButton()
		{
			// Both buttons report back to this view's handlers, which forward to the owner's
			// callbacks.
			m_filterSortBtn.onClick		= OnClick_FilterSort;
			m_paramSwitchButton.SetupCharaParameterList();
			m_paramSwitchButton.onClick = OnClick_ParamSwitch;
			
			yield break;
		}

		private IEnumerator Co_SetupScroll()
		{
			yield return StartCoroutine( m_scroll.Co_Initialize() );
		}

		private IEnumerator Co_SetupStatus()
		{
			// Without an attach point no status panel is loaded.
			if( m_attachStatus != null )
			{
				yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnCharaStatusItem, ( GameObject loadObj ) =>
				{
					m_charaStatus = loadObj.GetComponent<CmnCharaStatusItem>();
				}, true ) );

				// Normal mode with next-value previews turned off.
				m_charaStatus.useType			= CmnCharaStatusItem.UseType.Normal;
				m_charaStatus.isVisibleNextValues	= false;
				AbsoluteLayout	attachLayout	= ( layoutRuntime.FindViewBase( m_attachStatus )				as AbsoluteLayout );
				DyUtility.SetParent( m_attachStatus, attachLayout, m_charaStatus.transform, false );
			}
		}

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			//UIに必要なものを用意するだけ。リストに表示するキャラ情報は引数を介して受け取る
			base.InitializeFromLayout( layout, uvMan );

			m_animInOutAbs	= layout.FindViewByExId( "root_1_student_chara_select" ) as AbsoluteLayout;
			
			m_pageCount.text	= string.Empty;
			
			// -1 means nothing is selected; Co_RefreshModel skips loading for it and
			// GetSelectedCharacterIndex returns -1.
			selectedCharacterID = -1;

			return true;
		}

		// キャラクターデータ一覧　GetCharacterDataList（）関数を使用してデータを作成。
		public void SetCharacterDataList( List<CharacterData> _dataList )
		{
			// The elements are copied into this view's own lists, and the filtered list is reset
			// to match the full list.
			m_charaDataList.Clear();
			m_charaDataList.AddRange( _dataList );
			
			m_applyedCharaDataList.Clear();
			m_applyedCharaDataList.AddRange( m_charaDataList );
		}

		/// <summary>
		/// Only the display list changes, while the full list used for id lookups stays as it was;
		/// Rebuild or RefreshList then resizes the scroll to the new count.
		/// </summary>
		public void SetApplyedCharacterDataList( List<CharacterData> _dataList )
		{
			// フィルター、ソートの後のキャラクター一覧を保存
			m_applyedCharaDataList.Clear();
			m_applyedCharaDataList.AddRange( _dataList );
		}
		
		public void SetFilterSortKey( DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder )
		{
			m_filterSortBtn.SetupKey( _sortKey, _sortOrder );
		}

		// 選択されたキャラクターのモデルを再表示	選択したSTUDENTの順番を変えた場合　呼び出し要求
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}

		// キャラクターリストの情報をすべて作り直す
		private IEnumerator Co_Rebuild()
		{
			// The inherited flag marks the rebuild as running until the end of this coroutine.
			isRefreshing_				= true;
			Student			myRoot		= TransitionManager.Get( UIAssetManager.Type.Student ) as Student;
			
			// The scroll is initialized lazily on the first rebuild.
			if( m_scroll.isInitialized == false )
			{
				yield return StartCoroutine( m_scroll.Co_Initialize() );
			}
			
			// Content width is item width times item count; e.g. items 200 wide with 16 characters
			// give a width of 3200.
			Vector2 size = m_scroll.GetItemSize();
			size.x *= m_applyedCharaDataList.Count;
			
			m_scroll.UpdateContentSize( size );

			// One frame passes after resizing before the count is written back.
			yield return null;

			// The Student screen found by asset type gets the new count only when it differs.
			if( myRoot.applyCharacterCount != m_applyedCharaDataList.Count )
			{
				myRoot.applyCharacterCount	= m_applyedCharaDataList.Count;
			}
			
			// Both page arrows are hidden.
			UpdateArrowButton( false, false );
			isRefreshing_				= false;
		}
		
		// キャラクターリストの情報表示を更新する
		
		public void RefreshList()
		{
			StartCoroutine( Co_RefreshList() );
		}

		/// <summary>
		/// Unlike Co_Rebuild this also resets the scroll position and updates the page text,
		/// finishes in one step, and neither initializes the scroll nor touches the Student count.
		/// </summary>
		private IEnumerator Co_RefreshList()
		{
			isRefreshing_ = true;

			m_scroll.ResetPosition();
			
			Vector2 size = m_scroll.GetItemSize();
			size.x *= m_applyedCharaDataList.Count;
			
			m_scroll.UpdateContentSize( size );
			UpdateArrowButton( false, false );
			if(m_pageCount != null)
				m_pageCount.text = charaCountText;

			isRefreshing_ = false;
			yield break;
		}

		// キャラクターを選択した時に呼ぶ
		public void SelectCharacter( int _charaID, bool _isFocus= false )
		{
			// Set first, because SetupCharacterItem and the properties below all read
			// selectedCharacterID.
			selectedCharacterID = _charaID;

			// Only active item objects are updated; inactive ones carry no current data.
			for( int loop = 0 ; loop < m_scroll.GetItemCount() ; ++ loop )
			{
				GameObject item = m_scroll.GetItem( loop );

				if( item.activeSelf == false )
				{
					continue;
				}

				CmnCharaListItem	charaItem = item.GetComponent<CmnCharaListItem>();
				SetupCharacterItem( charaItem, charaItem.characterData );
			}

			CharacterData	charaData = GetCharacterData( selectedCharacterID );

			// Cleared first so an id missing from the full list leaves an empty status.
			m_charaStatus.charaStatus = null;
			if( charaData != null )
			{
				m_charaStatus.charaStatus	= charaData.status;
			}
			m_charaStatus.UpdateDisplay();
			
			m_newItemEquip.SetEnable	( isNewEquip	);
			m_newItemWear.SetEnable	( isNewEquip	);
			m_newItemCrystal.SetEnable	( isNewCrystal	);

			// 全ボーカル数の表示 (1/16)的なやつ
			m_pageCount.text	= charaCountText;
			
			// Focus uses the position in the filtered list, which is -1 when the selection is not
			// in it.
			if( m_scrollFocus != null)
			{
				if(_isFocus)
				{
					int foucusIdx = GetSelectedCharacterIndex();
					m_scrollFocus.SetHorizontalMaxCount(m_applyedCharaDataList.Count);
					m_scrollFocus.SetForcusHorizontal( foucusIdx );
				}
			}
			
			// The model reload waits for Update; see cMODEL_WAIT_FRAME.
			m_doModelRefresh	= true;
			mWaitFrame			= 0;
		}

		//モデル更新

		private void RefreshAll()
		{
			//追加リクエスト
			if( m_workAllRefresh != null )
			{
				// Any earlier run and its child coroutines are stopped so only one reload sequence
				// runs, and the handles are replaced below.
				StopCoroutine(m_workAllRefresh);
			}
			if( m_workRefreshUI != null )
			{
				StopCoroutine(m_workRefreshUI);
				m_workRefreshUI = null;
			}
			if( m_workRefreshModel != null )
			{
				StopCoroutine(m_workRefreshModel);
				m_workRefreshModel = null;
			}
			
			m_workAllRefresh = Co_RefreshAll();
			StartCoroutine( m_workAllRefresh );
			
		}
		
		private IEnumerator Co_RefreshAll()
		{
			DyPlayerManager		dyMan		= DyScene.Instance.PlayerManager;
			TextureLoader		texMan		= SingletonBehaviour<TextureLoader>.Instance;

			//タスクが追加されているならキャンセルを行う
			texMan.Cancel();
			dyMan.LoadCancel();
			
			while( dyMan.IsCanceling )
			{
				yield return null;
			}
			
			//UIだけ更新
			m_workRefreshUI = Co_RefreshUI();
			yield return StartCoroutine( m_workRefreshUI );
			m_workRefreshUI = null;
			//Model更新
			m_workRefreshModel = Co_RefreshModel();
			yield return StartCoroutine( m_workRefreshModel );
			m_workRefreshModel = null;
			
			m_workAllRefresh 	= null;

		}
		
		
		private IEnumerator Co_RefreshUI()
		{
			for( int loop = 0 ; loop < m_scroll.GetItemCount() ; ++ loop )
			{
				GameObject item = m_scroll.GetItem( loop );

				if( item.activeSelf == false )
				{
					continue;
				}

				CmnCharaListItem	charaItem = item.GetComponent<CmnCharaListItem>();
				SetupCharacterItem( charaItem, charaItem.characterData );
			}
			yield break;
		}


		private IEnumerator Co_RefreshModel()
		{
			DyPlayerManager		sdiMan		= DyScene.Instance.PlayerManager;

			// Camera and image stay hidden while loading so a half-loaded model is not shown.
			if( m_modelCamera != null )
			{
				m_modelCamera.gameObject.SetActive( false );
			}
			
			if( m_charaImage != null )
			{
				m_charaImage.enabled = false;
			}
			
			//必要なキャラクターデータ取得
			List<int>			loadCharaList	= new List<int>();
			// At most one id is requested: the selected one.
			if( selectedCharacterID != -1 )
			{
				loadCharaList.Add( selectedCharacterID );
			}

			if( 0 < loadCharaList.Count )
			{
				sdiMan.Load( loadCharaList, 6, 7 );

				while( sdiMan.IsLoading ){ yield return null; }
			}
			
			//必要数じゃなかったら片付ける。
			sdiMan.UnloadWithOut( loadCharaList );
			
			
			//モデル更新
			if( selectedCharacterID != -1 )
			{
				var		sdb			= Database.Instance.school;
				
				//モーションの再生	※待機
				DyPlayer	playScript	= null;

				Debug.LogWarning("refresh model.");
				if( m_modelCamera != null )
				{
					m_modelCamera.gameObject.SetActive( true );
					// Pose and field of view come from the school database, replacing the values
					// set in Co_SetupCharacter.
					m_modelCamera.transform.localPosition = sdb.trainingModelCamPosition;
					m_modelCamera.transform.localRotation = Quaternion.Euler( sdb.trainingModelCamRotation );
					m_modelCamera.fieldOfView = sdb.trainingModelCamFov;
				}
				
				playScript = sdiMan.GetPlayerScript( selectedCharacterID );
				if( null != playScript )
				{
					playScript.SetActive( true );
					playScript.transform.localPosition = sdb.trainingModelPosition;
					playScript.transform.localRotation = Quaternion.Euler( sdb.trainingModelRotation );

					// The id is padded to two digits in the motion name; e.g. id 7 gives idle_07
					// and id 123 gives idle_123.
					playScript.SetMotion( string.Format( "idle_{0:D2}", selectedCharacterID ), 0.0f, true );
					sdb.PlayMenuFacialMotion( playScript );	// 表情の前にモーションをセットしておかないと破綻する
				}

				//フレーム確保
				yield return null;
				yield return null;
				yield return null;
				
				if( m_charaImage != null )
				{
					m_charaImage.enabled = true;
				}
			}
		}

		private void SetupCharacterItem( CmnCharaListItem _item, CharacterData _data )
		{
			_item.useType		= CmnCharaListItem.UseType.Normal;
			_item.showMode		= m_paramSwitchButton.currentParam;
			_item.characterData	= _data;
			// The new badge shows when either new equipment or a new crystal is flagged.
			_item.isShowNew		= _data.haveNewEquip || _data.haveNewCrystal;
			// The selected item is marked and stops taking touches, so tapping it again sends no
			// selection.
			_item.selectType	= selectedCharacterID == _data.id? CmnCharaItem.SelectType.Select: CmnCharaItem.SelectType.None;
			_item.SetEnableTouch( selectedCharacterID != _data.id );

			//上位から設定
			_item.onClickCharacter	= OnClick_Character;

			_item.UpdateDisplay();
		}

		// キャラクターリストの表示パラメータを切り替える
		public void RefreshListDispParam( DyConst.ParamDispMode mode)
		{
						
			// Applies the switch button's current parameter to each active item without redoing
			// the rest of its setup.
			for( int loop = 0 ; loop < m_scroll.GetItemCount() ; ++ loop )
			{
				GameObject item = m_scroll.GetItem( loop );

				if( item.activeSelf == false )
				{
					continue;
				}

				CmnCharaListItem	charaItem = item.GetComponent<CmnCharaListItem>();
				charaItem.showMode	= m_paramSwitchButton.currentParam;
				charaItem.UpdateDisplay();
			}

			
		}
		
		private void UpdateArrowButton( bool _isEnablePrev, bool _isEnableNext )
		{
			// Only page arrow parts change visibility; other part types are left alone.
			for( int i = 0; i < m_btnPartsList.Count; ++i )
			{
				StdChrSelViewBtnParts btn = m_btnPartsList[i];
				if( btn.partsType == StdChrSelViewBtnParts.PartsType.PageLeftArrow )
				{
					btn.SetVisible( _isEnablePrev );
				}
				else if( btn.partsType == StdChrSelViewBtnParts.PartsType.PageRightArrow )
				{
					btn.SetVisible( _isEnableNext );
				}
			}
		}

		private CharacterData	GetCharacterData( int id )
		{
			// Searches the full list, not the filtered one.
			return DyUtility.GetCharacterData( m_charaDataList, id );
		}
		private int			GetSelectedCharacterIndex()
		{
			// Linear search for the selected id in the filtered list; returns -1 when it is absent
			// or nothing is selected.
			for( int i = 0; i < m_applyedCharaDataList.Count; ++i )
			{
				if( m_applyedCharaDataList[i].id == selectedCharacterID )
				{
					return i;
				}
			}
			return -1;
		}

		// スクロールビューの中にUIを展開するタイミングで呼ばれる
		public void OnUpdateCharaItem( int id, int dataIndex, GameObject go )
		{
			// Indexes below zero or past the list end hide the recycled object; e.g. with 5
			// characters, data index 5 is hidden.
			go.SetActive( m_applyedCharaDataList != null && 0 <= dataIndex && dataIndex < m_applyedCharaDataList.Count );
			if( go.activeSelf )
			{
				CharacterData		data		= m_applyedCharaDataList[dataIndex];
				CmnCharaListItem	charaItem	= go.GetComponent<CmnCharaListItem>();

				SetupCharacterItem( charaItem, data );
			}
		}

		public void OnClick_Character( int characterID )
		{
			if( onClickSelect != null )
			{
				onClickSelect.Invoke( characterID );
			}
		}

		// 「クリスタル」をタッチした時
		public void OnClick_Crystal()
		{
			if( onClickCrystal != null )
			{
				onClickCrystal.Invoke();
			}
		}
		
		// 「装備」をタッチした時
		public void OnClick_Equip()
		{
			if( onClickEquip != null )
			{
				onClickEquip.Invoke();
			}
		}
		
		// 服をタッチした時
		public void OnClick_Clothe()
		{
			if( onClickClothe != null )
			{
				onClickClothe.Invoke();
			}
		}
		
		// 記録をタッチした時
		public void OnClick_Album()
		{
			if( onClickAlbum != null )
			{
				onClickAlbum.Invoke();
			}
		}
	
		// プロフィールをタッチした時
		public void OnClick_Profile()
		{
			if( onClickProfile != null )
			{
				onClickProfile.Invoke();
			}
		}
		
		// キャラクター画像左矢印をタッチした時
		public void OnClick_CharaLeftArrow()
		{
			// Wraps around: from index 0 it moves to the last entry, and with no selection -1
			// becomes -2 and also lands on the last; only the id is reported, and the selection is
			// not changed here.
			int	cIndex = GetSelectedCharacterIndex();
			cIndex --;
			if( cIndex < 0 )
			{
				cIndex	= m_applyedCharaDataList.Count - 1;
			}
			if( onClickSelectArrow != null )
			{
				onClickSelectArrow.Invoke( m_applyedCharaDataList[cIndex].id );
			}
		}
		
		// キャラクター画像右矢印をタッチした時
		public void OnClick_CharaRightArrow()
		{
			// From the last index it wraps to 0, and with no selection -1 plus 1 gives 0, the
			// first entry.
			int cIndex = GetSelectedCharacterIndex();
			cIndex ++;
			if( m_applyedCharaDataList.Count <= cIndex )
			{
				cIndex = 0;
			}
			if( onClickSelectArrow != null )
			{
				onClickSelectArrow.Invoke( m_applyedCharaDataList[cIndex].id );
			}
		}

		// ページ送り左矢印をタッチした時
		public void OnClick_PageLeftArrow()
		{
		}
		
		// ページ送り右矢印をタッチした時
		public void OnClick_PageRightArrow()
		{
		}

		// パラメータ切り替えトグルスイッチをタッチした時
		public void OnClick_ParamSwitch( DyConst.ParamDispMode _mode )
		{
			RefreshListDispParam( _mode );	
		}

		// フィルター・ソートをタッチした時
		public void OnClick_FilterSort( DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder )
		{
			if( onClickFilterSort != null )
			{
				onClickFilterSort();
			}
		}
#endregion
	}
}
