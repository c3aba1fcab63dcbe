/*
 * Drives a crystal-equip screen for one character. It shows a scrollable list of owned crystals, a
 * ring of equipped-crystal slots around a 3D model rendered into a RenderTexture, and drop boxes
 * for removing and recycling crystals. The view never edits the equip plan itself. Drags and
 * clicks are turned into CrystalChange.EditData or plain actions and handed to the public
 * callbacks. The listener then pushes new data back through the Set methods and calls Rebuild, a
 * Refresh method or an Apply method. Co_Restart loads helper objects and nulls all data, Rebuild
 * builds slots and the model from that data, and Co_Clear frees everything. Drag state lives in
 * m_dragObjID, an encoded drop-box ID, and Update resolves the drop when the touch ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// <para>クリスタル着せ替え画面 の View</para>
	/// </summary>
	public class CryChngView : UIObject
	{
		/// <summary>
		/// Duration handed to each slot pair's StartTransition in Co_AppearCrystal and
		/// Co_LeaveCrystal, so every slot crystal flies in or out over the same time.
		/// </summary>
		private const float CRYSTAL_TRANSITION_TIME = 0.8f;	//クリスタルの生成時間

		/// <summary>propertys</summary>
		public System.Action onClickRecycle { get; set; }
		/// <summary>
		/// Receives the selected crystal's data ID from ExecClickCrystal; raised only when that ID
		/// is not -1.
		/// </summary>
		public System.Action<long> onClickCrystal { get; set; }
		public System.Action onClickChangeSkill { get; set; }
		public System.Action onClickReset { get; set; }
		public System.Action<int, int> onClickSkillDetail { get; set; }
		public System.Action onClickFilterSort { get; set; }
		public System.Action onClickAuto { get; set; }
		public System.Action onClickChangeChara { get; set; }
		public System.Action onClickChangeCharaPrev { get; set; }
		public System.Action onClickChangeCharaNext { get; set; }
		/// <summary>
		/// The four edit callbacks are raised from OnDrop with an EditData describing the move; the
		/// view does not change m_nextRegistCrystalDic itself, so the listener must update its data
		/// and refresh the view.
		/// </summary>
		public System.Action<CrystalChange.EditData> onCallbackEditListToSlot { get; set; }
		public System.Action<CrystalChange.EditData> onCallbackEditSlotToSlot { get; set; }
		public System.Action<CrystalChange.EditData> onCallbackEditRemove { get; set; }
		public System.Action<CrystalChange.EditData> onCallbackEditRecycle { get; set; }

		/// <summary>所持クリスタルデータ</summary>
		private List<LandeLor.Net.NetCrystalData> m_dataList = new List<LandeLor.Net.NetCrystalData>();
		/// <summary>所持クリスタルデータ(keyでソートされたもの)</summary>
		private List<LandeLor.Net.NetCrystalData> m_appliedDataList = new List<LandeLor.Net.NetCrystalData>();
		/// <summary>ユーザーが選択しているクリスタルのデータID</summary>
		private long m_selectedCrystalDataID = -1;

		/// <summary>キャラクタマテリアル配置場所</summary>
		[SerializeField]
		private RectTransform m_attachCharaStatus = null;
		/// <summary>結晶スロット配置場所</summary>
		[SerializeField]
		private RectTransform m_attachCrystalSlot = null;
		/// <summary>回収のドロップ場所配置場所</summary>
		[SerializeField]
		private RectTransform m_attachRecycle = null;
		/// <summary>クリスタルスクロールオブジェクト</summary>
		[SerializeField]
		private UnlimitedScroll m_scroll = null;
		/// <summary>キャラクターモデル</summary>
		[SerializeField]
		private LanbeTix.Gfx.RawImageEx m_charaIamge = null;
		/// <summary>結晶配置数</summary>
		[SerializeField]
		private List<UnityEngine.UI.Text> m_uiRegistCountList = null;
		/// <summary>結晶スロット最（次）大配置数</summary>
		[SerializeField]
		private UnityEngine.UI.Text m_uiNextUnlockSlot = null;
		/// <summary>スキルのステータス</summary>
		[SerializeField]
		private CryChngCharacterParamView m_skillStatus = null;
		/// <summary>リストページ数</summary>
		[SerializeField]
		private UnityEngine.UI.Text m_listPageCount = null;
		/// <summary>キャラLv</summary>
		[SerializeField]
		private UnityEngine.UI.Text m_charaLv = null;
		/// <summary>キャラ名</summary>
		[SerializeField]
		private UnityEngine.UI.Text m_charaName = null;
		/// <summary>パラメーター切替</summary>
		[SerializeField]
		private ParameterSwitchButton m_paramSwitchButton = null;
		/// <summary>フィルタ・ソートボタン</summary>
		[SerializeField]
		private FilterSortButton m_filterSortButton = null;
		/// <summary>ボタンパーツ</summary>
		[SerializeField]
		private List<CryChngViewBtnParts> m_btnPartsList = null;

		/// <summary>スキルポップアップ</summary>
		private CrystlSkillUpPopup m_skillPopup = null;
		/// <summary>クリスタルステータスポップアップ</summary>
		private CrystlStatusPopup m_crystalStatusPopup = null;
		/// <summary>キャラクターのステータスパーツ</summary>
		private CmnCharaStatusItem m_charaStatus = null;
		/// <summary>クリスタル配置スロット 一覧</summary>
		private List<CryChngCrystalBoxPair> m_crystalSlotList = null;

		/// <summary>ドラッグしているクリスタル</summary>
		private CmnListCrystalItem m_dragCrystalItem = null;
		/// <summary>クリスタル回収スロット</summary>
		private DragDropBox m_recycleDropObj = null;
		/// <summary>クリスタル解除スロット</summary>
		private DragDropBox m_removeDropObj = null;
		/// <summary>UIカメラ</summary>
		private UnityEngine.Camera m_uiCamera = null;
		/// <summary>結晶配置数のレイアウト制御</summary>
		private LanbeTix.Gfx.AbsoluteLayout m_animRegistAbs = null;
		/// <summary>次の状態で配置済みの結晶リスト</summary>
		private Dictionary<int, long> m_nextRegistCrystalDic = null;
		/// <summary>次の状態で配置されているスキル一覧</summary>
		private List<LandeLor.Game.Common.SkillData> m_nextRegistSkillIDList = null;
		/// <summary>キャラデータ</summary>
		private LandeLor.Game.Common.CharacterData m_characterData = null;
		/// <summary>キャラクタークリスタル情報データ</summary>
		private LandeLor.Net.NetClosetGetCharacterCrystals m_charaCrystalData = null;
		/// <summary>ドラッグIDを保持。値の構造は CryChngConst.GetDragDropAreaID(...) で作成した値</summary>
		private int m_dragObjID = 0;
		/// <summary>モデル描画用テクスチャ</summary>
		private UnityEngine.RenderTexture m_modelRenderTexture = null;
		/// <summary>キャラクターモデル描写用カメラ</summary>
		private UnityEngine.Camera m_modelCamera = null;
		/// <summary>インスタンスモデル</summary>
		private DyPlayer m_model = null;

		/// <summary>結晶遷移時間</summary>
		[Range(0.0f, 20.0f)]
		[SerializeField]
		private float m_transitionItemInterval = 0.05f;

		/// <summary>キャラクターモデル当たり判定</summary>
		private Rect m_modelAtariBounding = new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
		/// <summary>スロットにあるクリスタルのサイズ</summary>
		private Vector2 m_slotCrystalSize = new Vector2( 50f, 50f );

		/// <summary>更新処理</summary>
		protected override void Update()
		{
			// Drops are resolved here by hit-testing on touch end rather than by a drop event, and
			// only while a drag started in OnBeginDrag is in progress.
			if( !isDraggingCrystal ) return;
			if( LanbeTix.InputManager.Instance.TouchCount <= 0 ) return;

			// Only the first touch is considered; other fingers are ignored.
			LanbeTix.TouchInfo _touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo( 0 );
			// On release, a circle around the touch point is tested against each active drop box's
			// screen rect, and the box with the smallest reported squared distance wins.
			if( _touchInfo.state == LanbeTix.TouchState.ENDED ) {
				// The pointer radius comes from the database and is scaled by the system scale
				// factor, so the tolerance grows with screen scale.
				float _dragPointerSize = LandeLor.Game.Common.Database.Instance.school.dragPonterSize * LanbeTix.SystemManager.AdjustScaleValue;
				Vector2 _dragPoint = (Vector2)( _touchInfo.nativePosition );

				Vector3[] _corners = new Vector3[ 4 ];
				// Starts far above any expected distance so the first hit always wins; the strict
				// less-than below means ties go to the box tested first: remove box, then recycle
				// box, then slots in index order.
				float _minDistSq = 100000000f;	//初期値は大きくする
				DragDropBox _bestMatchDDbox = null;

				LandeLor.Game.Common.Circle _circle = new LandeLor.Game.Common.Circle();
				_circle.c = _dragPoint;
				_circle.radiu = _dragPointerSize;

				//クリスタル解除スロット
				if( m_removeDropObj.gameObject.activeInHierarchy ) {
					m_removeDropObj.rectTransform.GetWorldCorners( _corners );
					Rect _rect;
					CalcScreenRect( _corners, out _rect );

					float _distSq = 0f;
					// RectVsCircle fills _distSq only as a ranking value; a box that does not
					// touch the circle is never a candidate, whatever its distance.
					if( LandeLor.Game.Common.CollisionUtility.RectVsCircle( _rect, _circle, ref _distSq ) ) {
						if( _distSq < _minDistSq ) {
							_minDistSq = _distSq;
							_bestMatchDDbox = m_removeDropObj;
						}
					}
				}

				//クリスタル回収スロット
				if( m_recycleDropObj.gameObject.activeInHierarchy ) {
					m_recycleDropObj.rectTransform.GetWorldCorners( _corners );
					Rect _rect;
					CalcScreenRect( _corners, out _rect );

					float _distSq = 0f;
					if( LandeLor.Game.Common.CollisionUtility.RectVsCircle( _rect, _circle, ref _distSq ) ) {
						if( _distSq < _minDistSq ) {
							_minDistSq = _distSq;
							_bestMatchDDbox = m_recycleDropObj;
						}
					}
				}

				//装着したクリスタルのスロット
				for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
					CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
					if( _pair.gameObject.activeInHierarchy ) {
						_pair.dragDropBox.rectTransform.GetWorldCorners( _corners );
						Rect _rect;
						CalcScreenRect( _corners, out _rect );

						float _distSq = 0f;
						if( LandeLor.Game.Common.CollisionUtility.RectVsCircle( _rect, _circle, ref _distSq ) ) {
							if( _distSq < _minDistSq ) {
								_minDistSq = _distSq;
								_bestMatchDDbox = _pair.dragDropBox;
							}
						}
					}
				}

				// The pointer data passed as null is not read by OnDrop; if nothing was hit,
				// OnEndDrag clears the drag ID and hides the ghost crystal and the remove box.
				if( _bestMatchDDbox != null ) {
					OnDrop( _bestMatchDDbox.id, _bestMatchDDbox, null );
				}
				else {
					OnEndDrag( 0, null, null );
				}
			}
		}

		/// <summary>
		/// RectTransformからスクリーン座標系のRectを計算する
		/// </summary>
		/// <param name="_rectTrans">計算対象にするRectTransform</param>
		private void CalcScreenRectFromRectTransform( RectTransform _rectTrans, out Rect _rect )
		{
			// Allocates its own corner array per call, whereas Update reuses one array for all
			// boxes in a frame.
			Vector3[] _corners = new Vector3[ 4 ];
			_rectTrans.GetWorldCorners( _corners );

			CalcScreenRect( _corners, out _rect );
		}

		/// <summary>
		/// ワールドコーナーからスクリーン空間のRectを計算を計算する
		/// </summary>
		/// <param name="_corners">ワールドコーナー</param>
		/// <param name="_rect">スクリーン座標系のRect</param>
		private void CalcScreenRect( Vector3[] _corners, out Rect _rect )
		{
			// Unity's GetWorldCorners orders corners bottom-left, top-left, top-right,
			// bottom-right, so corners 0 and 2 are opposite; projecting them through the UI camera
			// gives the box's screen span, e.g. (100,200) and (150,260) give x 100..150, y
			// 200..260.
			_rect = new Rect();
			Vector2 _a = Vector2.zero;
			GetScreenPointFromWorld( _corners[ 0 ], out _a );
			Vector2 _c = Vector2.zero;
			GetScreenPointFromWorld( _corners[ 2 ], out _c );

			_rect.xMin = _a.x;
			_rect.yMin = _a.y;
			_rect.xMax = _c.x;
			_rect.yMax = _c.y;
		}

		/// <summary>破棄時</summary>
		protected override void OnDestroy()
		{
			// The render texture is created with new in Co_SetupModelRendering and is not a scene
			// object, so it has to be destroyed explicitly here.
			base.OnDestroy();

			// Co_Clear also destroys it and nulls the field; the null check keeps the two paths
			// from destroying it twice.
			if( m_modelRenderTexture != null ) {
				Destroy( m_modelRenderTexture );
				m_modelRenderTexture = null;
			}

			return;
		}

		/// <summary>
		/// レイアウトからの初期化
		/// </summary>
		/// <param name="layout">レイアウトデータ</param>
		/// <param name="uvMan">UVデータマネージャ</param>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			// m_animInOutAbs is declared outside this file and drives the in/out animations in
			// Co_AppearMain and Co_LeaveMain.
			base.InitializeFromLayout( layout, uvMan );

			// アニメーションの制御を取得。
			m_animInOutAbs = layout.FindViewByExId( "root_1_student_pop_skill" ) as LanbeTix.Gfx.AbsoluteLayout;

			// Stays null if the layout lacks that view; RefreshRegistCrystalInfo checks for null
			// before using it.
			m_animRegistAbs = layout.FindViewByExId( "sw_jewel_set_num_num1" ) as LanbeTix.Gfx.AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// State : 表示開始
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// The refresh count is raised for the whole setup and lowered at the end, and each
			// step is awaited before the next, so later steps can rely on objects created earlier.
			AddRefreshCount();

			//ドラッグ・ドロップ描画用オブジェクトのコンポーネントを初期化
			yield return StartCoroutine( Co_SetupDragDropObjects() );

			//モデル描画用コンポーネントを初期化
			yield return StartCoroutine( Co_SetupModelRendering() );

			//汎用ボタンの初期化
			yield return StartCoroutine( Co_CommonButton() );

			//キャラクターのステータスの初期化
			yield return StartCoroutine( Co_SetupCharaStatus() );

			//スキルのステータスの初期化
			yield return StartCoroutine( Co_SetupSkillStatus() );

			//スキルポップアップの初期化
			yield return StartCoroutine( Co_SetupSkillPopup() );

			//クリスタルステータスポップアップの初期化
			yield return StartCoroutine( Co_SetupCrystalStatusPopup() );

			// Name, level and model image stay blank until Rebuild fills them from character data.
			m_charaLv.text = string.Empty;
			m_charaName.text = string.Empty;
			m_charaIamge.enabled = false;

			//スキル詳細ボタンを非表示に
			for( int i = 0; i < m_btnPartsList.Count; i++ ) {
				CryChngViewBtnParts _btn = m_btnPartsList[ i ];
				if( _btn.partsType == CryChngViewBtnParts.PartsType.SkillDetail ) {
					_btn.SetVisible( false );
				}
			}

			// The page-count text is optional in the prefab, so it is only cleared when assigned.
			if( m_listPageCount != null ) {
				m_listPageCount.text = string.Empty;
			}

			// All data references are dropped here, so SetCharacterCrystalData,
			// SetCrystalDataList, SetRegistCrystalDataDic and SetRegistSkillDataList must be
			// called before Rebuild, whose steps dereference every one of them.
			m_characterData = null;
			m_charaCrystalData = null;
			m_dataList = null;
			m_appliedDataList = null;
			m_nextRegistCrystalDic = null;
			m_nextRegistSkillIDList = null;

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// State : 枠クリア（リソースリリース等）
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// Frees objects created during Restart and Rebuild, awaiting each release before the
			// next; the serialized m_skillStatus is only cleared, not freed.
			AddRefreshCount();


			// Slot pairs are recreated by every Rebuild, so they may or may not exist here; the
			// list is nulled so a later Rebuild starts fresh.
			if( m_crystalSlotList != null ) {
				for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
					yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CryChngCrystalBoxPair, m_crystalSlotList[ i ].gameObject ) );
				}
				m_crystalSlotList.Clear();
				m_crystalSlotList = null;
			}

			// Turns the raycast targets that Co_SetupDragDropObjects switched off back on before
			// the drag item goes back to the asset manager.
			if( m_dragCrystalItem != null ) {
				//CmnListCrystalItemを一回同フレーム内で表示にしてしまうと以後常にCanvas.Rebuildのネイティブ関数が呼ばれてしまうため対策を取る
				NotifyButton[] _nb = m_dragCrystalItem.GetComponentsInChildren<NotifyButton>( true );
				int _count = _nb.Length;
				for( int i = 0 ; i < _count ; i++ ) {
					LanbeTix.Gfx.LayoutUGUIUtility.SetImageRaycastTarget( _nb[i].gameObject, true );
				}
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CmnListCrystalItem, m_dragCrystalItem.gameObject ) );
				m_dragCrystalItem = null;
			}

			if( m_recycleDropObj != null ) {
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, m_recycleDropObj.gameObject ) );
				m_recycleDropObj = null;
			}

			if( m_removeDropObj != null ) {
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, m_removeDropObj.gameObject ) );
				m_removeDropObj = null;
			}

			// The camera is detached from the texture before the texture is destroyed below, so it
			// is never left pointing at a destroyed target.
			if( m_modelCamera != null ) {
				m_modelCamera.targetTexture = null;
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.MenuModelCamera, m_modelCamera.gameObject ) );
				m_modelCamera = null;
			}

			if( m_modelRenderTexture != null ) {
				Destroy( m_modelRenderTexture );
				m_modelRenderTexture = null;
			}

			if( m_charaStatus != null ) {
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CmnCharaStatusItem, m_charaStatus.gameObject ) );
				m_charaStatus = null;
			}

			//スキルステータスのクリア
			m_skillStatus.Clear();
			while( m_skillStatus.doRefreshing ) {
				yield return null;
			}

			if( m_skillPopup != null ) {
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CrystlSkillUpPopup, m_skillPopup.gameObject ) );
				m_skillPopup = null;
			}

			if( m_crystalStatusPopup != null ) {
				yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CrystlStatusPopup, m_crystalStatusPopup.gameObject ) );
				m_crystalStatusPopup = null;
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// スロットのクリスタルを生成（クリスタル着せ替えの必要データが換わっていれば実行）
		/// </summary>
		private IEnumerator Co_SetupSlot()
		{
			// One slot pair is built for each unlocked slot reported by the crystal data, so
			// m_charaCrystalData must be set first.
			m_crystalSlotList = new List<CryChngCrystalBoxPair>( m_charaCrystalData.retCrystalSlotCount );
			for( int i = 0; i < m_charaCrystalData.retCrystalSlotCount; i++ ) {
				CryChngCrystalBoxPair _pair = null;
				// The pair is taken from the load callback; it is used right after the awaited
				// load.
				yield return StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CryChngCrystalBoxPair, ( GameObject loadObj ) => { _pair = loadObj.GetComponent<CryChngCrystalBoxPair>(); } ) );
				m_crystalSlotList.Add( _pair );

				_pair.crystalItem.SetEnableSelect( false );
				_pair.crystalItem.SetEnableTouch( true );
				// A tap on a slot crystal goes through OnClick_Crystal(CrystalItem), which selects
				// it and scrolls the list to it.
				_pair.crystalItem.onClickSelect = ( CrystalItem _item ) => { OnClick_Crystal( _item ); };

				// The data part starts at 0, meaning empty; RefreshSlot later rewrites the ID with
				// the equipped crystal's 1-based position in m_dataList.
				_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Slot, i, 0 );
				// The 50x50 box offset by (-25,25) matches m_slotCrystalSize, which
				// GetSlotPosition uses when spacing crystals.
				_pair.dragDropBox.rectTransform.anchoredPosition = new Vector2( -25f, 25f );
				_pair.dragDropBox.rectTransform.sizeDelta = new Vector2( 50f, 50f );

				// Lets the drop box play the crystal button's press animation when it is touched.
				_pair.dragDropBox.syncAnimButton = _pair.crystalItem.button;

				// Slot boxes get the same handlers as the list and drop boxes; each handler tells
				// them apart by decoding the box ID.
				_pair.dragDropBox.onBeginDrag = OnBeginDrag;
				_pair.dragDropBox.onDrag = OnDrag;
				_pair.dragDropBox.onDown = OnDown;
				_pair.dragDropBox.onTapSelect = OnTapSelect;
				_pair.dragDropBox.onPressSelect = OnPressSelect;
				_pair.dragDropBox.onOutFocus = OnOutFocus;

				// Slots live under m_attachCrystalSlot, and GetSlotPosition's coordinates are
				// local to that parent.
				DyUtility.SetParent( m_attachCrystalSlot, _pair.transform, false );

				// Waits a frame after each slot so creation of many slots is spread over frames.
				yield return null;
			}

			yield break;
		}

		/// <summary>ドラッグ・ドロップ描画用オブジェクトのコンポーネントを初期化</summary>
		private IEnumerator Co_SetupDragDropObjects()
		{
			//ドラッグ用結晶オブジェクトを生成
			yield return StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CmnListCrystalItem, ( GameObject loadObj ) => { m_dragCrystalItem = loadObj.GetComponent<CmnListCrystalItem>(); } ) );
			// A single ghost crystal is reused for every drag; it is parented to the view and
			// hidden until OnBeginDrag shows it.
			DyUtility.SetParent( base.transform, m_dragCrystalItem.transform, false );
			m_dragCrystalItem.gameObject.SetActive( false );
			//CmnListCrystalItemを一回同フレーム内で表示にしてしまうと以後常にCanvas.Rebuildのネイティブ関数が呼ばれてしまうため対策を取る
			NotifyButton[] _nb = m_dragCrystalItem.GetComponentsInChildren<NotifyButton>(true);
			int _count = _nb.Length;
			for( int i = 0 ; i < _count ; i++ ) {
				// Raycast targets stay off while the ghost lives and are turned back on in
				// Co_Clear.
				LanbeTix.Gfx.LayoutUGUIUtility.SetImageRaycastTarget( _nb[i].gameObject, false );
			}

			//ドロップイベント用ボックス
			// [ Recycle ]
			m_recycleDropObj = null;
			// The recycle box fills m_attachRecycle exactly, so its hit area matches the recycle
			// art.
			yield return StartCoroutine( CreateDragDropBox( ( DragDropBox _ddBox ) => { m_recycleDropObj = _ddBox; } ) );
			DyUtility.SetParent( m_attachRecycle, m_recycleDropObj.transform, false );
			// The recycle and remove IDs carry area index 0 and data part 0, so OnBeginDrag
			// refuses to start a drag from them even without isLockDrag.
			m_recycleDropObj.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Recycle, 0, 0 );
			m_recycleDropObj.isLockDrag = true;
			m_recycleDropObj.rectTransform.anchoredPosition = Vector2.zero;
			m_recycleDropObj.rectTransform.sizeDelta = m_attachRecycle.sizeDelta;

			//スクロールビューのRectTransform
			//※スクリーンに配置したドロップ位置にContentが移動してしまうためScrollRectが持つRectTransform(Contentの親)を親にする
			var scrollRect = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<UnityEngine.UI.ScrollRect>( m_scroll.transform );
			var charaScrollRT = scrollRect.transform as RectTransform;

			// [ Remove ]
			m_removeDropObj = null;
			// The remove box is parented to the scroll view's RectTransform and sized to it, so
			// dropping a slot crystal anywhere over the list unequips it.
			yield return StartCoroutine( CreateDragDropBox( ( DragDropBox _ddBox ) => { m_removeDropObj = _ddBox; } ) );
			DyUtility.SetParent( charaScrollRT, m_removeDropObj.transform, false );
			m_removeDropObj.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Remove, 0, 0 );
			m_removeDropObj.isLockDrag = true;
			m_removeDropObj.rectTransform.sizeDelta = charaScrollRT.sizeDelta;
			m_removeDropObj.rectTransform.anchoredPosition = Vector2.zero;

			// Hidden until a drag from a slot begins; OnEndDrag and OnDrop hide it again.
			m_removeDropObj.gameObject.SetActive( false );

			yield break;
		}

		/// <summary>モデル描画用コンポーネントを初期化</summary>
		private IEnumerator Co_SetupModelRendering()
		{
			//RenderTextureを作成して、キャラの描画先テクスチャに変更する
			m_modelRenderTexture = new RenderTexture((int)( m_charaIamge.rectTransform.sizeDelta.x ), (int)( m_charaIamge.rectTransform.sizeDelta.y ), 24 );
			m_modelRenderTexture.enableRandomWrite = false;
			m_charaIamge.texture = m_modelRenderTexture;

			// Builds a rect of the image's size centred on the origin, e.g. a 400x600 image gives
			// x -200..200, y -300..300.
			Rect _rect = new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
			_rect.xMin = (float)m_charaIamge.rectTransform.sizeDelta.x * -0.5f;
			_rect.xMax = _rect.xMin + (float)m_modelRenderTexture.width;
			_rect.yMin = (float)m_charaIamge.rectTransform.sizeDelta.y * -0.5f;
			_rect.yMax = _rect.yMin + (float)m_modelRenderTexture.height;
			// The model hit box keeps the full height but only 30% of the width: the example
			// becomes x -60..60, y -300..300. GetSlotPosition keeps crystals behind the model out
			// of it.
			m_modelAtariBounding.xMin = _rect.center.x - _rect.width * 0.5f * 0.3f;
			m_modelAtariBounding.xMax = _rect.center.x + _rect.width * 0.5f * 0.3f;
			m_modelAtariBounding.yMin = _rect.center.y - _rect.height * 0.5f;
			m_modelAtariBounding.yMax = _rect.center.y + _rect.height * 0.5f;

			GameObject goCamera = null;
			// The load result arrives through the callback; the coroutine polls each frame until
			// the camera object exists.
			GameManager.Instance.uiAssetManager.LoadPrefab( LandeLor.Game.Common.UIAssetManager.Type.MenuModelCamera, ( GameObject loadGo ) => { goCamera = loadGo; } );
			while( goCamera == null ) {
				yield return null;
			}

			m_modelCamera = goCamera.GetComponent<Camera>();
			// Fixed pose in front of the model, whose own position and rotation are set in
			// Co_SetupModel.
			m_modelCamera.transform.localPosition = new Vector3( 0f, 0.6f, -1.4f );
			m_modelCamera.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
			m_modelCamera.fieldOfView = LandeLor.Game.Common.Database.Instance.school.trainingModelCamFov;
			m_modelCamera.targetTexture = m_modelRenderTexture;

			// The camera is parented under the asset manager, not this view, so Co_Clear must
			// release it explicitly.
			m_modelCamera.transform.SetParent( GameManager.Instance.uiAssetManager.transform, false );
		}

		/// <summary>汎用ボタンの名称変更＆操作通知追加等</summary>
		private IEnumerator Co_CommonButton()
		{
			// フィルタ・ソートボタン
			m_filterSortButton.onClick = OnClick_FilterSort;

			// パラメータ切り替えボタン
			m_paramSwitchButton.SetupParameterList( new DyConst.ParamDispMode[] { DyConst.ParamDispMode.Attack, DyConst.ParamDispMode.Defense, DyConst.ParamDispMode.Evasion, DyConst.ParamDispMode.Precision } );
			// Four display modes are offered; a switch calls OnClick_ParamSwitch, which repaints
			// list and slots with the button's currentParam.
			m_paramSwitchButton.onClick = OnClick_ParamSwitch;

			yield break;
		}

		/// <summary>キャラクターのステータスの初期化</summary>
		private IEnumerator Co_SetupCharaStatus()
		{
			yield return StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CmnCharaStatusItem, ( GameObject loadObj ) => { m_charaStatus = loadObj.GetComponent<CmnCharaStatusItem>(); } ) );
			m_charaStatus.useType = CmnCharaStatusItem.UseType.Normal;
			m_charaStatus.isVisibleName = false;
			// Parenting uses both the RectTransform and its layout view so the status item joins
			// the runtime layout.
			var attachAbs = layoutRuntime.FindViewBase( m_attachCharaStatus ) as LanbeTix.Gfx.AbsoluteLayout;
			DyUtility.SetParent( m_attachCharaStatus, attachAbs, m_charaStatus.transform, false );
		}

		/// <summary>スキルのステータスの初期化</summary>
		private IEnumerator Co_SetupSkillStatus()
		{
			// Setup and Restart are asynchronous on the component's side; each is awaited by
			// polling its flag.
			m_skillStatus.Setup( null );
			while( m_skillStatus.isReady == false ) yield return null;
			m_skillStatus.Restart();
			while( m_skillStatus.doRefreshing ) yield return null;
			yield break;
		}

		/// <summary>スキルポップアップの初期化</summary>
		private IEnumerator Co_SetupSkillPopup()
		{
			yield return StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CrystlSkillUpPopup, ( GameObject loadObj ) => { m_skillPopup = loadObj.GetComponent<CrystlSkillUpPopup>(); } ) );
			DyUtility.SetParent( base.transform, m_skillPopup.transform, false );
		}

		/// <summary>クリスタルステータスポップアップの初期化</summary>
		private IEnumerator Co_SetupCrystalStatusPopup()
		{
			yield return StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CrystlStatusPopup, ( GameObject loadObj ) => { m_crystalStatusPopup = loadObj.GetComponent<CrystlStatusPopup>(); } ) );
			DyUtility.SetParent( base.transform, m_crystalStatusPopup.transform, false );
		}

		/// <summary>Canvas</summary>
		private Canvas m_rootCanvas = null;
		/// <summary>親Canvas</summary>
		private Canvas rootCanvas
		{
			get {
				// Looked up lazily on first use and cached; GetLocalPointFromScreenPoint converts
				// drag positions into this canvas's space.
				if( m_rootCanvas == null ) {
					m_rootCanvas = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<Canvas>( this.transform );
				}
				return m_rootCanvas;
			}
		}

		/// <summary>スキルポップアップ</summary>
		public CrystlSkillUpPopup skillPopup
		{
			get { return m_skillPopup; }
		}

		/// <summary>クリスタルステータスポップアップ</summary>
		public CrystlStatusPopup crystalStatusPopup
		{
			get { return m_crystalStatusPopup; }
		}

		/// <summary>キャラクターのID</summary>
		private int characterID
		{
			get {
				if( m_charaCrystalData != null ) {
					// Returns -1 when no crystal data is set; Co_SetupModel passes this ID to the
					// player manager.
					return m_charaCrystalData.reqCharacterID;
				}
				return -1;
			}
		}

		/// <summary>キャラのレベル</summary>
		private int charaLv
		{
			get {
				if( m_characterData != null ) {
					return m_characterData.level;
				}
				return 0;
			}
		}

		/// <summary>キャラのレベル表記された文字列</summary>
		private string charaLvText
		{
			get {
				if( m_characterData != null ) {
					return DyUtility.GetLevelText( m_characterData.level );
				}
				return string.Empty;
			}
		}

		/// <summary>キャラの名前表記された文字列</summary>
		private string charaName
		{
			get {
				if( m_characterData != null ) {
					return LandeLor.Game.Common.Database.Instance.chara.GetFullName( m_characterData.id );
				}
				return string.Empty;
			}
		}

		/// <summary>キャラクタークリスタル情報データ</summary>
		public LandeLor.Net.NetClosetGetCharacterCrystals charaCrystalData
		{
			get { return m_charaCrystalData; }
		}

		/// <summary>表示されているクリスタルの数</summary>
		public int registCrystalCount
		{
			get {
				int _num = 0;
				// Counts entries in the planned slot-to-crystal map, so SetRegistCrystalDataDic
				// must have been called or Count throws.
				_num = m_nextRegistCrystalDic.Count;
				return _num;
			}
		}

		/// <summary>表示されるクリスタルの最大数</summary>
		public int registCrystalMaxCount
		{
			get {
				if( m_charaCrystalData != null ) {
					return m_charaCrystalData.retCrystalSlotCount;
				}
				return 0;
			}
		}

		/// <summary>次に解放する枠のキャラクターレベル</summary>
		public int nextUnlockSlotLevel
		{
			get {
				if( m_charaCrystalData != null ) {
					return m_charaCrystalData.retCrystalSlotUnlockNextLv;
				}
				return 0;
			}
		}

		/// <summary>解放できる最大の枠数</summary>
		public int nextUnlockSlotMaxCount
		{
			get {
				if( m_charaCrystalData != null ) {
					return m_charaCrystalData.retCrystalSlotMaxCount;
				}
				return 0;
			}
		}

		/// <summary>UIカメラをセット</summary>
		public void SetUICamera( Camera _camera )
		{
			// Needed before any drag: screen rects for hit tests and drag positions are all
			// computed with this camera.
			m_uiCamera = _camera;
		}

		/// <summary>結晶IDデータリストをセット</summary>
		public void SetRegistCrystalDataDic( Dictionary<int, long> _dic )
		{
			// Keys are slot indices and values are crystal data IDs; the dictionary is kept by
			// reference, so the caller's later edits appear on the next refresh.
			m_nextRegistCrystalDic = _dic;
		}

		/// <summary>配置スキルデータリストをセット</summary>
		public void SetRegistSkillDataList( List<LandeLor.Game.Common.SkillData> _list )
		{
			m_nextRegistSkillIDList = _list;
		}

		/// <summary>クリスタル情報をセット</summary>
		public void SetCrystalDataList( List<LandeLor.Net.NetCrystalData> _list, List<LandeLor.Net.NetCrystalData> _fsList )
		{
			// _list is the full owned list used to resolve slot crystals; _fsList is the filtered
			// and sorted list that drives the scroll. Data indices in list IDs point into _fsList,
			// those in slot IDs into _list.
			m_dataList = _list;
			m_appliedDataList = _fsList;
		}

		/// <summary>キャラクター・クリスタル情報をセット</summary>
		public void SetCharacterCrystalData( LandeLor.Game.Common.CharacterData _charaData, LandeLor.Net.NetClosetGetCharacterCrystals _charaCryData )
		{
			m_characterData = _charaData;
			m_charaCrystalData = _charaCryData;
		}

		/// <summary>フィルタ・ソートキーをセット</summary>
		public void SetFilterSortKey( LandeLor.Game.Common.DataConst.FilterKey _filterKey, LandeLor.Game.Common.DataConst.SortKey _sortKey, LandeLor.Game.Common.DataConst.SortOrder _sortOrder )
		{
			// Only the sort key and order are shown on the button.
			m_filterSortButton.SetupKey( _sortKey, _sortOrder );
		}

		/// <summary>画面の更新</summary>
		public void Rebuild()
		{
			// Starts the rebuild and returns at once; isRefreshing_ stays true until it finishes.
			StartCoroutine( Co_Rebuild() );
		}

		/// <summary>画面の更新</summary>
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// The scroll view is initialized once; later rebuilds reuse it.
			if( !m_scroll.isInitialized ) {
				yield return StartCoroutine( m_scroll.Co_Initialize() );
			}

			//クリスタルスロットの生成
			if( m_crystalSlotList != null ) {
				for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
					yield return StartCoroutine( Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CryChngCrystalBoxPair, m_crystalSlotList[ i ].gameObject ) );
				}
				m_crystalSlotList.Clear();
				m_crystalSlotList = null;
			}
			yield return StartCoroutine( Co_SetupSlot() );

			// Content width is item width times the filtered crystal count, e.g. 120 x 15 = 1800.
			Vector2 _size = m_scroll.GetItemSize();
			_size.x *= m_appliedDataList.Count;
			m_scroll.UpdateContentSize( _size );

			// The model is loaded before the panels are refreshed, so the image only shows once
			// the model is placed.
			yield return StartCoroutine( Co_SetupModel() );

			// Slots, skill status, character status and slot counts are repainted from the data
			// set before Rebuild.
			RefreshSlot();
			RefreshSkillStatus();
			RefreshCharaStatus();
			RefreshRegistCrystalInfo();

			m_charaLv.text = charaLvText;
			m_charaName.text = charaName;

			isRefreshing_ = false;
		}

		/// <summary>モデルの設定</summary>
		private IEnumerator Co_SetupModel()
		{
			// The image is hidden while the model loads so a stale or empty texture is not shown.
			m_charaIamge.enabled = false;

			DyPlayerManager _playerMgr = DyScene.Instance.PlayerManager;
			List<int> _characterList = new List<int>();
			_characterList.Add( characterID );

			//モデルの生成
			_playerMgr.SetActive( false );
			_playerMgr.Load( _characterList, 2, -1 );
			do {
				yield return null;
			} while( _playerMgr.IsLoading );

			//一時的な処置
			_playerMgr.UnloadWithOut( _characterList );

			//モデル情報を取得
			var _dyPlayer = _playerMgr.GetPlayerScript( characterID );
			_dyPlayer.SetActive( true );

			Vector3 pos = Vector3.zero;
			// The model is turned 180 degrees about Y to face the camera placed at negative Z in
			// Co_SetupModelRendering.
			Vector3 rot = new Vector3( 0.0f, 180.0f, 0.0f );
			_dyPlayer.transform.localPosition = pos;
			_dyPlayer.transform.localRotation = Quaternion.Euler( rot );
			_dyPlayer.ClearAction();

			//モデルを表示
			m_modelCamera.gameObject.SetActive( true );
			m_charaIamge.enabled = true;
		}

		/// <summary>スロットにあるクリスタルの表示を更新</summary>
		private void UpdateDisplaySlotCrystal()
		{
			// Repaints slot crystals like RefreshSlot but leaves their select and touch states as
			// they are.
			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];

				long _crystalID = 0;
				//結果から装着済みのクリスタルIDを取得して、セットできるかを調べる
				if( m_nextRegistCrystalDic.TryGetValue( i, out _crystalID ) ) {
					int _dataIndex = 0;
					// Slot IDs store the crystal's position in m_dataList plus one: a crystal at
					// position 4 gives data part 5, while a missing crystal gives -1 + 1 = 0, the
					// same as an empty slot.
					LandeLor.Net.NetCrystalData _crystalData = GetCrystalData( _crystalID, out _dataIndex );
					_dataIndex += 1;	//0は無効に使いたいため1足す

					_pair.crystalItem.crystalData = _crystalData;
					_pair.crystalItem.dispMode = m_paramSwitchButton.currentParam;

					_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Slot, i, _dataIndex );
					_pair.crystalItem.UpdateDisplay();
				}
				else {
					_pair.crystalItem.crystalData = null;
					_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Slot, i, 0 );
					_pair.crystalItem.UpdateDisplay();
				}
			}
		}

		/// <summary>
		/// State : 開始演出
		/// </summary>
		protected override IEnumerator Co_AppearMain()
		{
			// Transition count brackets the whole in-animation so the state machine waits for it.
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimGoStop( "go_in", "st_stop" );
			while( m_animInOutAbs.IsPlaying() )  yield return null;

			SubTransitionCount();
		}

		/// <summary>
		/// State : 開始演出
		/// </summary>
		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();

			// Starts each visible list item's appear effect with a gap of
			// m_transitionItemInterval, e.g. 8 visible items at 0.05 s means the last one starts
			// 0.35 s after the first.
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					_pair.crystalItem.AppearMain();
					yield return new WaitForSeconds( m_transitionItemInterval );
				}
			}

			// Second pass waits until every visible item has finished, so the transition count
			// drops only after the slowest one.
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					while( _pair.crystalItem.isPlayTransition ) yield return null;
				}
			}

			SubTransitionCount();
		}

		/// <summary>
		/// State : 終了演出
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimGoStop( "go_out", "st_out" );
			while( m_animInOutAbs.IsPlaying() ) yield return null;

			SubTransitionCount();
		}

		/// <summary>
		/// State : 終了演出
		/// </summary>
		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();

			// Same staggered pattern as Co_AppearSub, running each item's leave effect.
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					_pair.crystalItem.LeaveMain();
					yield return new WaitForSeconds( m_transitionItemInterval );
				}
			}

			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					while( _pair.crystalItem.isPlayTransition ) yield return null;
				}
			}

			SubTransitionCount();
		}

		/// <summary>
		/// クリスタルの登場演出
		/// </summary>
		public void AppearCrystal()
		{
			StartCoroutine( Co_AppearCrystal() );
		}

		/// <summary>
		/// State : 登場演出
		/// </summary>
		private IEnumerator Co_AppearCrystal()
		{
			AddTransitionCount();

			// All slot crystals start from the slot parent's origin at once and move to their ring
			// positions over CRYSTAL_TRANSITION_TIME.
			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				Vector3 _start = Vector3.zero;
				Vector3 _target = GetSlotPosition( i );

				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
				_pair.StartTransition( _start, _target, CRYSTAL_TRANSITION_TIME );
			}

			// Waits for every pair in turn; since all started together, the total wait is about
			// the longest transition.
			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
				while( _pair.isTransition ) yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// クリスタルの退場演出
		/// </summary>
		public void LeaveCrystal()
		{
			StartCoroutine( Co_LeaveCrystal() );
		}

		/// <summary>
		/// State : 退場演出
		/// </summary>
		private IEnumerator Co_LeaveCrystal()
		{
			AddTransitionCount();

			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				// Reverse of Co_AppearCrystal: each crystal moves from its ring position back to
				// the origin.
				Vector3 _start = GetSlotPosition( i );
				Vector3 _target = Vector3.zero;

				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
				_pair.StartTransition( _start, _target, CRYSTAL_TRANSITION_TIME );
			}

			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
				while( _pair.isTransition ) yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// スロット内でクリスタルを表示する座標を返す
		/// </summary>
		private Vector3 GetSlotPosition( int _index )
		{
			// Recomputes the whole ring layout and returns the position of slot _index;
			// Vector3.zero comes back if the index is never reached, e.g. when it is out of range.
			Quaternion _rot = Quaternion.Euler( -25f, 60f, -20f );
			// Angular step as a fraction of a turn, at least 0.1: 5 slots give 0.2 (72 degrees),
			// 20 slots give 0.05, raised to 0.1 (36 degrees).
			float _add = 1f / m_crystalSlotList.Count;
			_add = Mathf.Max( _add, 0.1f );	//0.1f以下は指定できないようにする(空間に配置しなければならなくなるため)
			int _totalCrystalCount = 0;

			// Angle nudge in degrees when a spot is rejected, radius growth per extra ring,
			// starting radius and starting angle.
			float _addArg = 10f;
			float _addHeight = 120f;
			float _length = 130f;
			float _height = 0f;
			Rect _crysatalRect = new Rect();
			List<Rect> _usingRect = new List<Rect>( m_crystalSlotList.Count );

			List<Vector3> _placedPos = new List<Vector3>( m_crystalSlotList.Count );

			Vector3 _crystalOffsetPos = new Vector3( 0f, 0f );
			for( int i = 0; i < m_crystalSlotList.Count; ) {
				// Point on a horizontal circle of radius _length at angle _height, negated: angle
				// 0 gives (-130, 0, 0) before rotation.
				Vector3 _pos = new Vector3( Mathf.Cos( Mathf.Deg2Rad * _height ) * _length, 0f, Mathf.Sin( Mathf.Deg2Rad * _height ) * _length );
				_pos *= -1f;
				//Quaternionで回転すると、回転中心点も回転してしまうため、オブジェクトのオフセット位置を加味して回転させる
				Vector3 _tempPos = _rot * _pos + _crystalOffsetPos;
				_crysatalRect.xMin = _tempPos.x;
				_crysatalRect.xMin -= m_slotCrystalSize.x * 0.5f;
				_crysatalRect.xMax = _crysatalRect.xMin + m_slotCrystalSize.x;
				_crysatalRect.yMin = _tempPos.y;
				_crysatalRect.yMin -= m_slotCrystalSize.y * 0.5f;
				_crysatalRect.yMax = _crysatalRect.yMin + m_slotCrystalSize.y;

				//if クリスタルがカメラ向こう側に表示される座標
				if( _tempPos.z > 0f ) {
					if( Mathf.Abs( m_modelAtariBounding.center.x - _crysatalRect.center.x ) < ( _crysatalRect.width * 0.5f + m_modelAtariBounding.width * 0.5f ) ) {
						if( Mathf.Abs( m_modelAtariBounding.center.y - _crysatalRect.center.y ) < ( _crysatalRect.height * 0.5f + m_modelAtariBounding.height * 0.5f ) ) {
							// A rejected spot moves the angle by _addArg; after a full turn the
							// search moves to a ring 120 units wider, quarters the nudge, forgets
							// placed rects and spreads the remaining crystals evenly.
							_height += _addArg;
							if( 360f <= _height ) {
								_height = 0f;
								_length += _addHeight;

								_usingRect.Clear();
								_addArg /= 4f;
								_add = 1f / ( m_crystalSlotList.Count - _totalCrystalCount );
							}
							// Retries with the same i, so the loop ends only once every slot up to
							// the wanted one has a place.
							continue;
						}
					}
				}

				//if クリスタル同士が被る位置
				bool isExecNext = false;
				for( int j = 0; j < _usingRect.Count; j++ ) {
					// Overlap test with a 10% margin: two 50-wide rects clash unless their centres
					// are at least 55 apart in x or in y.
					if( Mathf.Abs( _usingRect[ j ].center.x - _crysatalRect.center.x ) < ( _crysatalRect.width * 0.55f + _usingRect[ j ].width * 0.55f ) ) {
						if( Mathf.Abs( _usingRect[ j ].center.y - _crysatalRect.center.y ) < ( _crysatalRect.height * 0.55f + _usingRect[ j ].height * 0.55f ) ) {
							isExecNext = true;
							_height += _addArg;
							if( 360f <= _height ) {
								_height = 0f;
								_length += _addHeight;

								_usingRect.Clear();
								_addArg /= 4f;
								_add = 1f / ( m_crystalSlotList.Count - _totalCrystalCount );
							}
							break;
						}
					}
				}
				if( isExecNext ) continue;

				// Accepted: the rect is kept for later overlap tests and z is flattened so the
				// returned point lies in the slot parent's plane.
				_usingRect.Add( _crysatalRect );
				_tempPos.z = 0f;
				_totalCrystalCount += 1;

				if( _index == i ) {
					return _tempPos;
				}

				// The next crystal starts one step further round, e.g. 72 degrees later for 5
				// slots.
				_height += 360f * _add;
				i++;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// ドラッグ・ドロップイベント用コンポーネントを生成
		/// </summary>
		private IEnumerator CreateDragDropBox( System.Action<DragDropBox> callback )
		{
			//ドラッグ・ドロップ用オブジェクト生成
			GameObject go = null;
			// Polls each frame until the load callback delivers the box object.
			GameManager.Instance.uiAssetManager.LoadPrefab( LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, ( GameObject loadGo ) => { go = loadGo; } );
			while( go == null ) {
				yield return null;
			}

			//ドラッグ・ドロップイベント発生時のコールバック登録
			DragDropBox comp = go.GetComponent<DragDropBox>();
			// The box is reset before handlers are set so no earlier ID or lock flags carry over.
			comp.Reset();
			comp.onBeginDrag = OnBeginDrag;
			comp.onDrag = OnDrag;
			comp.onDown = OnDown;
			comp.onTapSelect = OnTapSelect;
			comp.onPressSelect = OnPressSelect;
			comp.onOutFocus = OnOutFocus;

			// The box is handed back through the callback because a coroutine cannot return a
			// value.
			if( callback != null ) {
				callback( comp );
			}
		}

		/// <summary>ドラッグ中か</summary>
		private bool isDraggingCrystal
		{
			// OnBeginDrag sets the ID only for boxes with a non-zero data part, and OnEndDrag and
			// OnDrop set it back to 0.
			get { return ( 0 < m_dragObjID ); }
		}

		/// <summary>スクリーン空間の座標系からローカル空間に変換する</summary>
		private void GetLocalPointFromScreenPoint( Vector2 screenPoint, out Vector2 localPoint )
		{
			// Converts into the root canvas's local space using the UI camera; the ghost crystal
			// is placed from this point.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rootCanvas.GetComponent<RectTransform>(), screenPoint, m_uiCamera, out localPoint);
		}

		/// <summary>
		/// ワールドからスクリーン座標系を取得する
		/// </summary>
		private void GetScreenPointFromWorld( Vector3 _world, out Vector2 _screen )
		{
			// Projects with m_uiCamera, so SetUICamera must have been called.
			_screen = RectTransformUtility.WorldToScreenPoint( m_uiCamera, _world );
		}

		/// <summary>
		/// クリスタルデータからクリスタルIDをキーにして取得
		/// </summary>
		public LandeLor.Net.NetCrystalData GetCrystalData( long _id )
		{
			int _index = 0;
			return GetCrystalData( _id, out _index );
		}

		/// <summary>
		/// クリスタルデータからクリスタルIDをキーにして取得
		/// </summary>
		private LandeLor.Net.NetCrystalData GetCrystalData( long id, out int index )
		{
			// Linear search of the full owned list by data ID; index is -1 and the result null
			// when the ID is absent or the list is not set.
			index = -1;
			if( m_dataList != null ) {
				for( int i = 0; i < m_dataList.Count; i++ ) {
					if( m_dataList[ i ].dataID == id ) {
						index = i;
						return m_dataList[ i ];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// ソート済みクリスタルデータからクリスタルIDをキーにして取得
		/// </summary>
		private LandeLor.Net.NetCrystalData GetAppliedCrystalData( long id, out int index )
		{
			// Same search over the filtered list; RefreshList and OnUpdateItem use the found
			// index, plus one, as the list box's data part.
			index = -1;
			if( m_appliedDataList != null ) {
				for( int i = 0; i < m_appliedDataList.Count; i++ ) {
					if( m_appliedDataList[ i ].dataID == id ) {
						index = i;
						return m_appliedDataList[ i ];
					}
				}
			}
			return null;
		}

		/// <summary>リストの表示を更新</summary>
		public void RefreshListDispParam( DyConst.ParamDispMode mode )
		{
			// The new mode is read back through m_paramSwitchButton.currentParam inside both
			// refreshes.
			RefreshList();
			RefreshSlot();
		}

		/// <summary>結晶配置数を更新</summary>
		public void RefreshRegistCrystalInfo()
		{
			if( m_animRegistAbs != null ) {
				// Picks child animation 0 while the character level is below the next unlock
				// level, else 1, e.g. level 18 with next unlock 20 gives 0.
				int _nextUnlockIndex = ( charaLv < nextUnlockSlotLevel ) ? ( 0 ) : ( 1 );
				m_animRegistAbs.StartSiblingAnimGoStop( _nextUnlockIndex, _nextUnlockIndex );
			}

			if( m_uiRegistCountList != null ) {
				// The count format takes placed and maximum counts, e.g. 3 crystals in 5 slots,
				// and the same text goes to every count label.
				string _formatString = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "num_per_num" );	//X/X
				_formatString = string.Format( _formatString, registCrystalCount, registCrystalMaxCount );

				for( int i = 0; i < m_uiRegistCountList.Count; i++ ) {
					m_uiRegistCountList[ i ].text = _formatString;
				}
			}

			if( m_uiNextUnlockSlot != null ) {
				// Filled with the next unlock level and the maximum slot count.
				string _formatString = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "crystal_change_next_unlock_slot" );
				m_uiNextUnlockSlot.text = string.Format( _formatString, nextUnlockSlotLevel, nextUnlockSlotMaxCount );
			}
		}

		/// <summary>スキルステータスの更新</summary>
		public void RefreshSkillStatus()
		{
			// Hands the current references to the skill panel, then repaints it; nothing is
			// copied.
			m_skillStatus.SetCharacterData( m_characterData );
			m_skillStatus.SetCharacterNetData( m_charaCrystalData );
			m_skillStatus.SetRegistSkills( m_nextRegistSkillIDList );
			m_skillStatus.SetRegistCrystals( m_nextRegistCrystalDic );
			m_skillStatus.UpdateDisplay();
		}

		/// <summary>キャラクターステータスの更新</summary>
		public void RefreshCharaStatus()
		{
			// Each preview value starts as the net total minus the current boost, then gains the
			// boosts of every planned crystal found in m_dataList: e.g. attack 500 - 80 = 420,
			// plus planned 30 and 40 gives 490.
			m_charaStatus.charaStatus = m_characterData.status;
			m_charaStatus.isVisibleName = false;
			m_charaStatus.addHp = (int)( m_characterData.status.netTotalHP - m_characterData.status.boostHP );
			m_charaStatus.addAttack = (int)( m_characterData.status.netTotalAttack - m_characterData.status.boostAttack );
			m_charaStatus.addDefense = (int)( m_characterData.status.netTotalDefense - m_characterData.status.boostDefense );
			m_charaStatus.addEvasion = (int)( m_characterData.status.netTotalEvasion - m_characterData.status.boostEvasion );
			m_charaStatus.addPrecision = (int)( m_characterData.status.netTotalPrecision - m_characterData.status.boostPrecision );
			foreach( var _place in m_nextRegistCrystalDic ) {
				int _dataIndex = 0;
				var _crystalData = GetCrystalData( _place.Value, out _dataIndex );
				if( _crystalData != null ) {
					m_charaStatus.addHp += (int)_crystalData.boostHP;
					m_charaStatus.addAttack += (int)_crystalData.boostAttack;
					m_charaStatus.addDefense += (int)_crystalData.boostDefense;
					m_charaStatus.addEvasion += (int)_crystalData.boostEvasion;
					m_charaStatus.addPrecision += (int)_crystalData.boostPrecision;
				}
			}
			// Next values are shown only when at least one preview value differs from the item's
			// current value.
			if( m_charaStatus.hp != m_charaStatus.addHp ||
				m_charaStatus.attack != m_charaStatus.addAttack ||
				m_charaStatus.defense != m_charaStatus.addDefense ||
				m_charaStatus.evasion != m_charaStatus.addEvasion ||
				m_charaStatus.precision != m_charaStatus.addPrecision )
			{
				m_charaStatus.isVisibleNextValues = true;
			}
			else {
				m_charaStatus.isVisibleNextValues = false;
			}

			// A preview below the net total is stored negated, so the example 490 < 500 becomes
			// -490 while 520 stays positive.
			if( m_charaStatus.addHp < (int)m_characterData.status.netTotalHP ) {
				m_charaStatus.addHp *= -1;
			}
			if( m_charaStatus.addAttack < (int)m_characterData.status.netTotalAttack ) {
				m_charaStatus.addAttack *= -1;
			}
			if( m_charaStatus.addDefense < (int)m_characterData.status.netTotalDefense ) {
				m_charaStatus.addDefense *= -1;
			}
			if( m_charaStatus.addEvasion < (int)m_characterData.status.netTotalEvasion ) {
				m_charaStatus.addEvasion *= -1;
			}
			if( m_charaStatus.addPrecision < (int)m_characterData.status.netTotalPrecision ) {
				m_charaStatus.addPrecision *= -1;
			}
			m_charaStatus.UpdateDisplay();
		}

		/// <summary>クリスタルスロットのパネルの表示を更新</summary>
		public void RefreshSlot()
		{
			// Same ID and display work as UpdateDisplaySlotCrystal, but only filled slots stay
			// touchable; empty slots show nothing and take no taps.
			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];

				long _crystalID = 0;
				//結果から装着済みのクリスタルIDを取得して、セットできるかを調べる
				if( m_nextRegistCrystalDic.TryGetValue( i, out _crystalID ) ) {
					int _dataIndex = 0;
					LandeLor.Net.NetCrystalData _crystalData = GetCrystalData( _crystalID, out _dataIndex );
					_dataIndex += 1;	//0は無効に使いたいため1足す

					_pair.crystalItem.crystalData = _crystalData;
					_pair.crystalItem.dispMode = m_paramSwitchButton.currentParam;

					_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Slot, i, _dataIndex );
					_pair.crystalItem.UpdateDisplay();

					_pair.crystalItem.SetEnableSelect( false );
					_pair.crystalItem.SetEnableTouch( true );
				}
				else {
					_pair.crystalItem.crystalData = null;
					_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.Slot, i, 0 );
					_pair.crystalItem.UpdateDisplay();

					_pair.crystalItem.SetEnableSelect( false );
					_pair.crystalItem.SetEnableTouch( false );
				}
			}
		}

		/// <summary>リストの表示を更新</summary>
		public void RefreshList()
		{
			// Repaints visible scroll cells from their current IDs, so cells must already have
			// been filled by OnUpdateItem.
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					// A list ID's data part is the applied-list position plus one; subtracting one
					// gives that position back, e.g. data part 4 means entry 3.
					int _areaIndex = CryChngConst.GetDragDropAreaIndex( _pair.dragDropBox.id );
					int _dataIndex = CryChngConst.GetDragDropDataIndex( _pair.dragDropBox.id );
					--_dataIndex;	// 0は無効として扱いので1減らしてインデックスにする
					int _checkIndex = 0;
					LandeLor.Net.NetCrystalData _crystalData = GetAppliedCrystalData( m_appliedDataList[ _dataIndex ].dataID, out _checkIndex );
					_checkIndex += 1;	//0は無効に使いたいため1足す
					// Equipped state is recomputed from the planned map, and equipped entries are
					// locked so they can be neither dragged nor dropped on.
					_crystalData.isEquip = m_nextRegistCrystalDic.ContainsValue( _crystalData.dataID );

					_pair.gameObject.SetActive( true );
					_pair.crystalItem.crystalData = _crystalData;
					_pair.crystalItem.dispMode = m_paramSwitchButton.currentParam;
					_pair.crystalItem.UpdateDisplay();

					_pair.dragDropBox.isLockDrag = _crystalData.isEquip;
					_pair.dragDropBox.isLockDrop = _crystalData.isEquip;
					_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.List, _dataIndex, _checkIndex );
				}
			}
		}

		/// <summary>フィルタ・ソートキーを適用</summary>
		public void ApplyFilterSort()
		{
			// Content width is resized for the new filtered count, e.g. 10 entries of width 120
			// give 1200, and the scroll is moved back to its start.
			Vector2 _size = m_scroll.GetItemSize();
			_size.x *= m_appliedDataList.Count;
			m_scroll.UpdateContentSize( _size );

			m_scroll.ResetPosition();
		}

		/// <summary>リセットボタン押下時にクリスタルのリストとスロットを更新する</summary>
		public void ApplyReset()
		{
			// Slots go first and the list after, so both read the same planned map before the
			// status panels repaint.
			RefreshSlot();
			RefreshList();
			RefreshCharaStatus();
			RefreshSkillStatus();
		}

		/// <summary>クリスタル回収時のリストとスロットを更新する</summary>
		public void ApplyRecycle()
		{
			// Only the content size and status panels are updated; slots keep their current
			// display.
			Vector2 _size = m_scroll.GetItemSize();
			_size.x *= m_appliedDataList.Count;
			m_scroll.UpdateContentSize( _size );

			RefreshCharaStatus();
			RefreshSkillStatus();
		}

		/// <summary>リスト上の要素のペアを返す</summary>
		private CryChngCmnCrystalBoxPair GetListPair( int _areaIndex )
		{
			// Matches on area index, which for list boxes equals the applied-list position;
			// returns null if that entry has no visible cell.
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					int _indexStoreKey = CryChngConst.GetDragDropAreaIndex( _pair.dragDropBox.id );
					if( _indexStoreKey == _areaIndex ) {
						return _pair;
					}
				}
			}
			return null;
		}

		/// <summary>リスト上の要素のペアを返す</summary>
		private CryChngCrystalBoxPair GetSlotPair( int _areaIndex )
		{
			// Returns null for indices outside the slot list instead of throwing.
			if( 0 <= _areaIndex && _areaIndex < m_crystalSlotList.Count ) {
				return m_crystalSlotList[ _areaIndex ];
			}
			return null;
		}

		/// <summary>
		/// 配置するクリスタルリストからスキルの重複したものを抽出して配置済みスキルリストからは削除
		/// </summary>
		private void UpdateNextSkills()
		{
			// Every skill starts as a removal candidate; its level is reset and recounted as the
			// number of planned crystals carrying that skill, so a skill on two crystals ends at
			// level 2 and is kept.
			List<LandeLor.Game.Common.SkillData> _removeSkillList = new List<LandeLor.Game.Common.SkillData>( m_nextRegistSkillIDList );
			for( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
				LandeLor.Game.Common.SkillData _skillData = m_nextRegistSkillIDList[ i ];
				_skillData.level = 0;
				//配置するクリスタルリストに、配置済みのスキルを持っていたらスキルの配置済の数をインクリメント
				foreach( var _place in m_nextRegistCrystalDic ) {
					LandeLor.Net.NetCrystalData _crystalData = null;
					// Each planned crystal ID is resolved in m_dataList, so every planned ID must
					// exist there.
					for( int j = 0; j < m_dataList.Count; j++ ) {
						if( m_dataList[ j ].dataID == _place.Value ) {
							_crystalData = m_dataList[ j ];
							break;
						}
					}
					if( _crystalData.skillID == _skillData.id ) {
						_skillData.level += 1;
					}
				}
				//配置されているスキルは削除対象から外す
				if( 0 < _skillData.level ) {
					_removeSkillList.Remove( _skillData );
				}
			}
			//skill !level 0 remove
			for( int i = 0; i < _removeSkillList.Count; i++ ) {
				m_nextRegistSkillIDList.Remove( _removeSkillList[ i ] );
			}
			_removeSkillList.Clear();
			_removeSkillList = null;
		}

		/// <summary>
		/// スロットとクリスタルリスト内のクリスタルの選択状態を全て解除(強調表示を外す)
		/// </summary>
		private void UnselectAll()
		{
			// Clears highlights on visible list cells and slots, but m_selectedCrystalDataID is
			// kept, so OnUpdateItem will highlight that crystal again when its cell is refilled.
			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					_pair.crystalItem.SetSelect( false );
				}
			}
			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
				_pair.crystalItem.SetEnableSelect( false );
			}
		}

		/// <summary>リストの内容更新</summary>
		public void OnUpdateItem( int _id, int _dataIndex, GameObject _go )
		{
			// The scroll calls this per cell; cells whose index is outside the filtered list, or
			// when no list is set, are deactivated and skipped.
			_go.SetActive( m_appliedDataList != null && ( 0 <= _dataIndex && _dataIndex < m_appliedDataList.Count ) );
			if( _go.activeSelf ) {
				CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
				int _checkIndex = 0;
				// _checkIndex is the first position holding this data ID, normally equal to
				// _dataIndex; plus one it becomes the ID's data part, e.g. entry 0 gets (List, 0,
				// 1).
				LandeLor.Net.NetCrystalData _crystalData = GetAppliedCrystalData( m_appliedDataList[ _dataIndex ].dataID, out _checkIndex );
				_checkIndex += 1;	//0は無効に使いたいため1足す
				_crystalData.isEquip = m_nextRegistCrystalDic.ContainsValue( _crystalData.dataID );

				_pair.gameObject.SetActive( true );
				_pair.crystalItem.crystalData = _crystalData;
				_pair.crystalItem.dispMode = m_paramSwitchButton.currentParam;
				_pair.crystalItem.UpdateDisplay();
				_pair.crystalItem.onClickCrystal = OnClick_Crystal;

				// 選択状態でなければ強調表示を外す
				if( _pair.crystalItem.dataID != -1 && m_selectedCrystalDataID != -1 && _pair.crystalItem.dataID == m_selectedCrystalDataID ) {
					_pair.crystalItem.SetSelect( true );
					_pair.crystalItem.SetEnableTouch( false );
				}
				else {
					_pair.crystalItem.SetSelect( false );
					_pair.crystalItem.SetEnableTouch( true );
				}

				_pair.dragDropBox.syncAnimButton = _pair.crystalItem.button;

				// Equipped crystals cannot be dragged again or dropped on.
				_pair.dragDropBox.isLockDrag = _crystalData.isEquip;
				_pair.dragDropBox.isLockDrop = _crystalData.isEquip;
				_pair.dragDropBox.id = CryChngConst.GetDragDropAreaID( CryChngConst.DragDropArea.List, _dataIndex, _checkIndex );

				// Handlers are set on each fill because cells are reused for different entries.
				_pair.dragDropBox.onBeginDrag = OnBeginDrag;
				_pair.dragDropBox.onDrag = OnDrag;
				_pair.dragDropBox.onDown = OnDown;
				_pair.dragDropBox.onTapSelect = OnTapSelect;
				_pair.dragDropBox.onPressSelect = OnPressSelect;
				_pair.dragDropBox.onOutFocus = OnOutFocus;
			}
		}

		/// <summary>ボタンを押している</summary>
		public void OnDown( int id, DragDropBox ddBox )
		{
			// Every handler decodes the box ID into area, area index and 1-based data part;
			// subtracting one gives -1 for empty slots and drop boxes.
			CryChngConst.DragDropArea _area = CryChngConst.GetDragDropArea( id );
			int _indexStoreKey = CryChngConst.GetDragDropAreaIndex( id );
			int _dataIndex = CryChngConst.GetDragDropDataIndex( id );
			--_dataIndex;	// 0は無効として扱いので1減らしてインデックスにする
			if( _dataIndex < 0 ) {
				return;
			}
		}

		/// <summary>ボタンを押して離した(タップした)</summary>
		public void OnTapSelect( int id, DragDropBox ddBox )
		{
			// Taps on list and slot crystals are handled by the crystal items' own click
			// callbacks; here only a tap on the recycle box is forwarded.
			CryChngConst.DragDropArea _area = CryChngConst.GetDragDropArea( id );
			int _indexStoreKey = CryChngConst.GetDragDropAreaIndex( id );
			int _dataIndex = CryChngConst.GetDragDropDataIndex( id );
			--_dataIndex;	// 0は無効として扱いので1減らしてインデックスにする

			//リスト上の項目を選択した時
			if( _area == CryChngConst.DragDropArea.List ) {
			}
			//スロット上の項目を選択した時
			else if( _area == CryChngConst.DragDropArea.Slot ) {
			}
			//クリスタル回収スロット上の項目を選択した時
			else if( _area == CryChngConst.DragDropArea.Recycle ) {
				if( onClickRecycle != null ) {
					onClickRecycle.Invoke();
				}
			}
		}

		/// <summary>ボタンを長押しした</summary>
		public void OnPressSelect( int id, DragDropBox ddBox )
		{
			CryChngConst.DragDropArea _area = CryChngConst.GetDragDropArea( id );
			int _indexStoreKey = CryChngConst.GetDragDropAreaIndex( id );
			int _dataIndex = CryChngConst.GetDragDropDataIndex( id );
			--_dataIndex;	// 0は無効として扱いので1減らしてインデックスにする
			if( _dataIndex < 0 ) {
				return;
			}
		}

		/// <summary>ボタンから離れてタップを中止した</summary>
		public void OnOutFocus( int id, DragDropBox ddBox )
		{
			CryChngConst.DragDropArea _area = CryChngConst.GetDragDropArea( id );
			int _indexStoreKey = CryChngConst.GetDragDropAreaIndex( id );
			int _dataIndex = CryChngConst.GetDragDropDataIndex( id );
			--_dataIndex;	// 0は無効として扱いので1減らしてインデックスにする
			if( _dataIndex < 0 ) {
				return;
			}
		}

		/// <summary>ドラッグ開始</summary>
		public void OnBeginDrag( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			CryChngConst.DragDropArea _area = CryChngConst.GetDragDropArea( id );
			int _indexStoreKey = CryChngConst.GetDragDropAreaIndex( id );
			int _dataIndex = CryChngConst.GetDragDropDataIndex( id );
			--_dataIndex;	// 0は無効として扱いので1減らしてインデックスにする

			UnityEngine.Debug.Log( "[Begin Drag] Area : " + _area + ", Index : " + _indexStoreKey );

			// Boxes whose data part is 0, such as empty slots and the recycle and remove boxes,
			// never start a drag.
			if( CryChngConst.GetDragDropDataIndex( id ) <= 0 ) {	//0は妥当じゃないので0以下は弾く
				return;
			}

			//ドラッグ時の処理ID決定
			m_dragObjID = id;

			LandeLor.Net.NetCrystalData _crystalData = null;
			// A list ID indexes the filtered list directly, while a slot crystal is found through
			// the planned map by slot index and then in m_dataList.
			if( _area == CryChngConst.DragDropArea.List ) {
				_crystalData = m_appliedDataList[ _dataIndex ];
			}
			else if( _area == CryChngConst.DragDropArea.Slot ) {
				CryChngCrystalBoxPair _pair = GetSlotPair( _indexStoreKey );
				long _crystalID = 0;
				if( m_nextRegistCrystalDic.TryGetValue( _indexStoreKey, out _crystalID ) ) {
					int _retIndex = 0;
					_crystalData = GetCrystalData( _crystalID, out _retIndex );
				}
			}

			// The ghost is drawn 20 units above the finger so it is not hidden under it.
			Vector2 _pos = Vector2.zero;
			GetLocalPointFromScreenPoint( pointerEventData.position, out _pos );
			_pos.y += 20f;
			m_dragCrystalItem.gameObject.SetActive( true );
			m_dragCrystalItem.useType = CmnListCrystalItem.UseType.Icon;
			m_dragCrystalItem.crystalData = _crystalData;
			m_dragCrystalItem.dispMode = m_paramSwitchButton.currentParam;
			m_dragCrystalItem.UpdateDisplay();
			m_dragCrystalItem.transform.localPosition = _pos;

			// The remove box appears only for drags from a slot.
			m_removeDropObj.gameObject.SetActive( _area == CryChngConst.DragDropArea.Slot );
		}

		/// <summary>ドラッグ</summary>
		public void OnDrag( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			// Moves the ghost with the pointer using the same 20-unit lift as OnBeginDrag.
			Vector2 _pos = Vector2.zero;
			GetLocalPointFromScreenPoint( pointerEventData.position, out _pos );
			_pos.y += 20f;
			m_dragCrystalItem.transform.localPosition = _pos;
		}

		/// <summary>ドラッグ終了</summary>
		public void OnEndDrag( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			// Resets the drag state so Update stops hit testing.
			m_dragObjID = 0;

			m_dragCrystalItem.gameObject.SetActive( false );
			m_removeDropObj.gameObject.SetActive( false );
		}

		/// <summary>ドロップ</summary>
		public void OnDrop( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			// Ignores drops when no drag is active.
			if( !isDraggingCrystal ) {
				return;
			}

			// Source comes from the stored drag ID and target from the dropped box's ID; both data
			// parts become 0-based, with -1 meaning no crystal.
			CryChngConst.DragDropArea _fromArea = CryChngConst.GetDragDropArea( m_dragObjID );
			int _fromIndex = CryChngConst.GetDragDropAreaIndex( m_dragObjID );
			int _fromDataIndex = CryChngConst.GetDragDropDataIndex( m_dragObjID );
			--_fromDataIndex;	// 0は無効として扱いので1減らしてインデックスにする
			CryChngConst.DragDropArea _toArea = CryChngConst.GetDragDropArea( id );
			int _toIndex = CryChngConst.GetDragDropAreaIndex( id );
			int _toDataIndex = CryChngConst.GetDragDropDataIndex( id );
			--_toDataIndex;	// 0は無効として扱いので1減らしてインデックスにする

			UnityEngine.Debug.Log( "[Drop] Area : " + _toArea + ", Index : " + _toIndex );

			//一覧リストからスロットへドロップ
			if( _fromArea == CryChngConst.DragDropArea.List && _toArea == CryChngConst.DragDropArea.Slot ) {
				UnselectAll();
				if( onCallbackEditListToSlot != null ) {
					LandeLor.Net.NetCrystalData _crystalData = m_appliedDataList[ _fromDataIndex ];

					CrystalChange.EditData _data = new CrystalChange.EditData();
					_data.fromPos = _fromIndex;
					_data.fromDataID = _crystalData.dataID;
					_data.toPos = _toIndex;
					onCallbackEditListToSlot.Invoke( _data );
				}
			}
			//スロットからスロットへドロップ
			else if( _fromArea == CryChngConst.DragDropArea.Slot && _toArea == CryChngConst.DragDropArea.Slot ) {
				if( onCallbackEditSlotToSlot != null ) {
					UnselectAll();

					CrystalChange.EditData _data = new CrystalChange.EditData();
					//ドラッグしたアイテム
					LandeLor.Net.NetCrystalData _crystalData = m_dataList[ _fromDataIndex ];
					_data.fromPos = _fromIndex;
					_data.fromDataID = _crystalData.dataID;
					_data.toPos = _toIndex;
					//ドロップしたアイテム(スロットにセットしていない場合は-1)
					if( 0 <= _toDataIndex ) {
						LandeLor.Net.NetCrystalData _crystalData2 = m_dataList[ _toDataIndex ];
						_data.toDataID = _crystalData2.dataID;
					}

					onCallbackEditSlotToSlot.Invoke( _data );
				}
			}
			//スロットから解除ボックスへドロップ
			else if( _fromArea == CryChngConst.DragDropArea.Slot && _toArea == CryChngConst.DragDropArea.Remove ) {
				UnselectAll();
				if( onCallbackEditRemove != null ) {
					CrystalChange.EditData _data = new CrystalChange.EditData();
					// Only the source slot is sent; the listener clears that slot.
					_data.fromPos = _fromIndex;
					onCallbackEditRemove.Invoke( _data );
				}
			}
			//一覧リスト又はスロットから回収スロットへドロップ
			else if( _fromArea == CryChngConst.DragDropArea.Slot || _fromArea == CryChngConst.DragDropArea.List ) {
				if( _toArea == CryChngConst.DragDropArea.Recycle ) {
					LandeLor.Net.NetCrystalData _crystalData = null;
					// A list crystal sent to recycle has its cell unselected and turned off right
					// away; a slot crystal is resolved from the full list.
					if( _fromArea == CryChngConst.DragDropArea.List ) {
						_crystalData = m_appliedDataList[ _fromDataIndex ];
						CryChngCmnCrystalBoxPair _fromPair = GetListPair( _fromIndex );
						_fromPair.crystalItem.SetSelect( false );
						_fromPair.crystalItem.Off();
					}
					else {
						_crystalData = m_dataList[ _fromDataIndex ];
					}

					UnselectAll();
					if( onCallbackEditRecycle != null ) {
						CrystalChange.EditData _data = new CrystalChange.EditData();
						_data.fromPos = _fromIndex;
						_data.fromDataID = _crystalData.dataID;
						onCallbackEditRecycle.Invoke( _data );
					}
				}
			}

			// Drag state and ghost are cleared on every path, including drop pairs that match no
			// case above.
			m_dragObjID = 0;

			m_dragCrystalItem.gameObject.SetActive( false );
			m_removeDropObj.gameObject.SetActive( false );
		}

		/// <summary>汎用ボタン押下＞リセットボタン</summary>
		public void OnClick_Reset()
		{
			// Forwards the reset press; the listener is expected to restore data and call
			// ApplyReset.
			if( onClickReset != null ) {
				onClickReset.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞クリスタルの着せ替えボタン</summary>
		public void OnClick_SkillChange()
		{
			// Forwards the press to the listener with no arguments.
			if( onClickChangeSkill != null ) {
				onClickChangeSkill.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞自動で配置するボタン</summary>
		public void OnClick_Auto()
		{
			// Forwards the auto-place press to the listener.
			if( onClickAuto != null ) {
				onClickAuto.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞前のクリスタルにスロット位置を変更するボタン</summary>
		public void OnClick_ArrowLeft()
		{
		}

		/// <summary>汎用ボタン押下＞後ろのクリスタルにスロット位置を変更するボタン</summary>
		public void OnClick_ArrowRight()
		{
		}

		/// <summary>汎用ボタン押下＞キャラクター選択ボタン</summary>
		public void OnClick_ChangeChara()
		{
			// Forwards the character-select press.
			if( onClickChangeChara != null ) {
				onClickChangeChara.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞キャラクター選択＞左矢印ボタン</summary>
		public void OnClick_ChangeCharaArrowLeft()
		{
			// Forwards the previous-character arrow press.
			if( onClickChangeCharaPrev != null ) {
				onClickChangeCharaPrev.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞キャラクター選択＞右矢印ボタン</summary>
		public void OnClick_ChangeCharaArrowRight()
		{
			// Forwards the next-character arrow press.
			if( onClickChangeCharaNext != null ) {
				onClickChangeCharaNext.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞スキル詳細ボタン</summary>
		public void OnClick_SkillDetail()
		{
		}

		/// <summary>「結晶リストのクリスタル」(ペアになっているクリスタルオブジェクト)押下</summary>
		public void OnClick_Crystal( CmnListCrystalItem _item )
		{
			if( _item != null ) {
				// List taps select without scrolling, since the cell is already on screen.
				ExecClickCrystal( _item.dataID, false );
			}
		}

		/// <summary>「装着したスロットのクリスタル」(ペアになっているクリスタルオブジェクト)押下</summary>
		public void OnClick_Crystal( CrystalItem _item )
		{
			if( _item != null ) {
				// Slot taps also scroll the list to the same crystal.
				ExecClickCrystal( _item.dataID, true );
			}
		}

		/// <summary>クリスタル押下処理、リストから変更を加えた時も呼ぶ</summary>
		private void ExecClickCrystal( long _dataID, bool _doFocus )
		{
			// The selection is stored so cells refilled later by OnUpdateItem keep the highlight.
			m_selectedCrystalDataID = _dataID;

			for( int i = 0; i < m_scroll.GetItemCount(); i++ ) {
				GameObject _go = m_scroll.GetItem( i );
				if( _go.activeSelf ) {
					CryChngCmnCrystalBoxPair _pair = _go.GetComponent<CryChngCmnCrystalBoxPair>();
					// 選択状態でなければ強調表示を外す
					if( _pair.crystalItem.dataID != -1 && m_selectedCrystalDataID != -1 && _pair.crystalItem.dataID == m_selectedCrystalDataID ) {
						_pair.crystalItem.SetSelect( true );
						_pair.crystalItem.SetEnableTouch( false );
					}
					else {
						_pair.crystalItem.SetSelect( false );
						_pair.crystalItem.SetEnableTouch( true );
					}
				}
			}

			for( int i = 0; i < m_crystalSlotList.Count; i++ ) {
				CryChngCrystalBoxPair _pair = m_crystalSlotList[ i ];
				// 選択状態でなければ強調表示を外す
				if( _pair.crystalItem.dataID != -1 && m_selectedCrystalDataID != -1 && _pair.crystalItem.dataID == m_selectedCrystalDataID ) {
					_pair.crystalItem.SetEnableSelect( true );
					_pair.crystalItem.SetEnableTouch( false );
				}
				else {
					_pair.crystalItem.SetEnableSelect( false );
					// Non-selected slots stay touchable only when they hold a crystal (dataID not
					// -1).
					_pair.crystalItem.SetEnableTouch( _pair.crystalItem.dataID != -1 );
				}
			}

			if( _doFocus && m_selectedCrystalDataID != -1 ) {
				Vector2 _vec = m_scroll.GetItemSize();
				//キー適応済みのリスト(List<NetCrystalData>)から対象のデータの場所(移動距離に使用する)を走査
				for( int i = 0; i < m_appliedDataList.Count; i++ ) {
					if( m_appliedDataList[ i ].dataID == m_selectedCrystalDataID ) {
						RectTransform _widget = ( m_scroll.scrollRect.transform as RectTransform );
						float _width = _widget.sizeDelta.x;
						float _contentWidth = m_scroll.scrollRect.content.sizeDelta.x;
						//スクロールビューに掲載されているクリスタルが、スクロールビュー枠に収まってしまう場合はスクロールしない
						if( _contentWidth <= _width ) {
							break;
						}
						int _totalIndex = m_appliedDataList.Count;
						// Centres the item: with 20 items, i = 5, view 400 and content 2000, 5.5 /
						// 20 = 0.275, minus 0.5 x 0.2 = 0.175, divided by 0.8 = 0.21875. That
						// scrolls 350 units, putting the view centre at 550, the item's centre.
						float _normalize = ( i + 0.5f ) / _totalIndex;
						float _pos = _normalize - 0.5f * _width / _contentWidth;
						float _adjust = _pos / ( 1 - _width / _contentWidth );
						m_scroll.scrollRect.horizontalNormalizedPosition = Mathf.Clamp01( _adjust );
						break;
					}
				}
			}

			// Listeners are told only about a real selection.
			if( m_selectedCrystalDataID != -1 ) {
				if( onClickCrystal != null ) {
					onClickCrystal.Invoke( _dataID );
				}
			}
		}

		/// <summary>汎用ボタン押下＞フィルターボタン</summary>
		public void OnClick_FilterSort( LandeLor.Game.Common.DataConst.SortKey sortKey, LandeLor.Game.Common.DataConst.SortOrder sortOrder )
		{
			// Forwards the filter/sort press; the listener is expected to apply keys and call
			// ApplyFilterSort.
			if( onClickFilterSort != null ) {
				onClickFilterSort.Invoke();
			}
		}

		/// <summary>汎用ボタン押下＞パラメーター切替ボタン</summary>
		public void OnClick_ParamSwitch( DyConst.ParamDispMode _mode )
		{
			// The button already holds the new mode, which the refreshes read back.
			RefreshListDispParam( _mode );
		}
	}
}
