/*
 * Builds and runs a gacha top screen: a vertically scrolling list with an optional banner, then
 * one gacha item and one description item per gacha entry, plus tab buttons. Co_Restart creates
 * the first items, the banner, a news-count badge and two camera/render-texture pairs, and
 * Co_Clear tears all of these down. RefreshList fills the list from network data. Item callbacks
 * set m_doRefresh, and Update turns that into one restart of the Co_RefreshAll chain. That chain
 * reloads images, keeps or drops loaded character models and profile images inside a load budget,
 * loads missing ones and draws up to two visible models through the cameras.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Rendering;
	using LanbeTix;
	using LanbeTix.Gfx;
	using LandeLor.Game.Common;
	using Net = LandeLor.Net;

	/// <summary>
	/// Also registers itself as a menu touch object, so touch and scroll can be switched off
	/// through enableLayer and enableTouch.
	/// </summary>
	public class GchTpView : UIObject, IMenuTouchObject
	{
		//------------------------------------------------------------
		// MonoBehaviour

		[SerializeField] private int m_touchLayer = 1;
		/// <summary>
		/// Inspector-tuned value kept within 0 to 20 by its Range attribute.
		/// </summary>
		[SerializeField, Range(0f, 20f)] private float m_transitionItemInterval = 0.05f;
		/// <summary>
		/// Anchor for the ticket news-count badge. When it is left unset, Co_SetupNewsNum creates
		/// no badge.
		/// </summary>
		[SerializeField] private RectTransform m_attachTicketNewNum;

		/// <summary>
		/// Does nothing until Co_Restart has finished setting m_doUpdate. Any number of item
		/// callbacks in one frame therefore cause at most one RefreshAll call.
		/// </summary>
		protected override void Update()
		{
			if(!m_doUpdate){
				return;
			}

			if(m_doRefresh){
				RefreshAll();
				// Cleared after RefreshAll, so a callback raised while the refresh coroutine runs
				// later sets the flag again and triggers another restart on the next frame.
				m_doRefresh = false;
			}
		}

		/// <summary>
		/// Registers only when a MenuTouchManager instance already exists; otherwise the view is
		/// never registered for this enable.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			if( SingletonBehaviour<MenuTouchManager>.HasInstance ){
				SingletonBehaviour<MenuTouchManager>.Instance.RegistTouchObject(this);
			}
		}

		/// <summary>
		/// Mirrors OnEnable, so registration follows the enabled state of the component.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();

			if( SingletonBehaviour<MenuTouchManager>.HasInstance ){
				SingletonBehaviour<MenuTouchManager>.Instance.UnregistTouchObject(this);
			}
		}

		//------------------------------------------------------------
		// プロパティ

		public System.Action<Net.NetEventBannerData> onClickBanner { get; set; }
		/// <summary>
		/// These actions are invoked by the matching OnClick_ methods. When an action is null, the
		/// click is dropped without error.
		/// </summary>
		public System.Action<Mode> onClickTab { get; set; }
		public System.Action<int> onClickDetail { get; set; }
		public System.Action<int, int> onClickFinisherDetail { get; set; }
		public System.Action<int, int> onClickCrystalSkillDetail { get; set; }
		public System.Action<int, int> onClickGacha { get; set; }

		//------------------------------------------------------------
		// 初期化

		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			// The result of the base call is ignored and the method always reports success.
			base.InitializeFromLayout(layout, uvMan);

			// アニメーション用のビュー取得.
			m_animInOutAbs = layout.FindViewByExId("root_1_top_base") as AbsoluteLayout;

			// 初期状態は動作を軽くする.
			SetExecMode(ExecMode.Low);

			return true;
		}

		/// <summary>
		/// 生成.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// AddRefreshCount and SubRefreshCount bracket the whole restart. Every path through
			// this coroutine must reach the closing SubRefreshCount so the pair stays balanced.
			AddRefreshCount();

			{
				// ガチャ情報追加.
				yield return StartCoroutine(Co_AddGacha(1));
				// Exactly one gacha item and one description item are created first, because the
				// render-texture size below is read from m_gachaList[0].
				yield return StartCoroutine(Co_AddDescription(1));

				// バナー初期化.
				yield return StartCoroutine(Co_SetupBanner());

				// チケット完了数初期化.
				yield return StartCoroutine(Co_SetupNewsNum());

				// モデル描画用初期化.
				m_modelDrawInfoList = new List<ModelDrawInfo>(MODEL_DRAW_INFO_COUNT);
				// Relies on Co_AddGacha(1) above having added at least one item.
				GchTpGachaListItem listItem = m_gachaList[0];	// 画像サイズを撮る為にアイテムを使用.
				// Builds MODEL_DRAW_INFO_COUNT (2) pairs of camera and render texture. Each pair
				// can show one visible gacha item's model at a time.
				for(int i=0; i<MODEL_DRAW_INFO_COUNT; ++i){
					var mdi = new ModelDrawInfo();

					// 画像サイズはgachaItemのものと合わせる.
					mdi.modelRenderTex = new RenderTexture((int)listItem.modelImage.rectTransform.sizeDelta.x, (int)listItem.modelImage.rectTransform.sizeDelta.y, 24 );
					// The 24 passed above is the depth-buffer bit count of the render texture.
					mdi.modelRenderTex.enableRandomWrite = false;
				
					// MenuModelCameraをロード.
					GameObject go = null;
					// The prefab arrives through a callback, so the loop below polls once per
					// frame until the callback has stored it.
					GameManager.Instance.uiAssetManager.LoadPrefab( 
						UIAssetManager.Type.MenuModelCamera, 
						(loadGo ) =>{
							go = loadGo;
						});

					while (go == null ) {
						yield return null;
					}

					// From here on, the loaded prefab must carry a Camera component.
					mdi.camera = go.GetComponent<Camera>();

					// カメラ.
					mdi.camera.transform.localPosition = new Vector3( 0f, 0.6f, -1.6f ); // 仮.
					mdi.camera.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f ); // 仮.
					// This field of view is only a starting value; Co_RefreshModel overwrites it
					// with gachaTopModelCamFov whenever the camera draws an item.
					mdi.camera.fieldOfView = SingletonBehaviour<Database>.Instance.school.trainingModelCamFov;

					// TargetTextureを設定.
					mdi.camera.targetTexture = mdi.modelRenderTex;
				
					// 生徒表示用のレイヤーを追加.
					mdi.camera.cullingMask |= 1 << ( LayerMask.NameToLayer( "Default" ) & 31 );
									
					// 親をセット.
					mdi.camera.transform.SetParent( GameManager.Instance.uiAssetManager.transform, false  );

					// Each camera is parented under the asset manager, not under this view, so
					// Co_Clear must hand it back explicitly.
					m_modelDrawInfoList.Add( mdi );
				}
			}

			// Waits until GachaTop has created its effects, which Co_Clear later releases through
			// ReleaseFXEffect.
			yield return GachaTop.instance.CreateFXEffect();

			// Passes an empty list to the same method that Co_RefreshModel later calls with the
			// character IDs still inside the load budget.
			DyScene.Instance.PlayerManager.UnloadWithOut( new List<int>());


			// The Ticket and Pay tabs start hidden; m_currentMode starts as Premium.
			SetEnableTicket(false, Mode.Ticket);
			SetEnableTicket(false, Mode.Pay);
			// From here on Update may start refreshes, which need the model draw list built above.
			m_doUpdate = true;

			SubRefreshCount();
		}

		/// <summary>
		/// 破棄.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// Stops updates first, then kills running load coroutines, then releases models. This
			// order keeps any refresh from writing into items that are being freed.
			AddRefreshCount();

			m_doUpdate = false;
			ForceKillLoadModelTask();
			ReleaseAllLoadedModels();

			//------------------------------------------------------------

			if(m_gachaList != null){
				// Every callback is cleared before the item is handed back, so a reused item
				// cannot call into this view afterwards.
				for( int i = 0; i < m_gachaList.Count; i++ ){
					GchTpGachaListItem item = m_gachaList[i];

					item.gachaSetting = null;
					item.onClickDetail = null;
					item.onClickFinisherDetail = null;
					item.onClickCrystalSkillDetail = null;
					item.onClickGacha = null;
					item.onCallbackChange = null;
					item.onCallbackVisible = null;
					item.onCallbackInvisible = null;
					item.onCallbackRotate = null;
					item.onCallbackModelTouch = null;

					yield return StartCoroutine(Co_FreePrefab( UIAssetManager.Type.GchTpGachaListItem, item.gameObject ));
				}
				// After Clear, Co_Restart can add fresh items in the same way as on the first
				// start.
				m_gachaList.Clear();
			}

			// Description items hold no callbacks set by this view, so they are only handed back.
			if( m_descList != null ){
				for( int i = 0; i < m_descList.Count; i++ ){
					yield return StartCoroutine(Co_FreePrefab( UIAssetManager.Type.GchTpDescriptionListItem, m_descList[i].gameObject ));
				}
				m_descList.Clear();
			}

			// The banner is released directly rather than through Co_FreePrefab.
			if( m_bannerItem != null ){
				m_bannerItem.Release();
				m_bannerItem = null;
			}

			// Null when no attach point was set, in which case there is nothing to free.
			if( m_ticketNewsNum != null ){
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewsNumItem, m_ticketNewsNum.gameObject));
				m_ticketNewsNum = null;
			}

			//------------------------------------------------------------
			// 3Dモデル描画用情報.

			if( m_modelDrawInfoList != null ){
				
				// Undoes, for each camera, what Co_Restart set up: the target texture, which is
				// the pair's modelRenderTex, the culling-mask bit and the active state. The camera
				// is then handed back.
				for(int i=0; i<m_modelDrawInfoList.Count; ++i){
					var mdi = m_modelDrawInfoList[i];
					if( mdi.camera != null ){
						// レンダーテクスチャを解放.
						Destroy( mdi.camera.targetTexture );
						// Clearing the reference keeps the returned camera from pointing at the
						// destroyed texture.
						mdi.camera.targetTexture = null;
						
						// 生徒表示用のレイヤーを削除.
						mdi.camera.cullingMask &= ~( 1 << ( LayerMask.NameToLayer( "Default" ) & 31 ) );
						
						// カメラを非表示.
						mdi.camera.gameObject.SetActive( false );
						
						// カメラを返却.
						yield return StartCoroutine(Co_FreePrefab( UIAssetManager.Type.MenuModelCamera, mdi.camera.gameObject));
						mdi.camera = null;
					}
				}

				// Set to null as well, so code that tests m_modelDrawInfoList for null skips the
				// draw setup until Co_Restart builds it again.
				m_modelDrawInfoList.Clear();
				m_modelDrawInfoList = null;
			}
			
			// Pairs with CreateFXEffect in Co_Restart.
			GachaTop.instance.ReleaseFXEffect();
			SubRefreshCount();
		}
		
		/// <summary>
		/// バナー初期化.
		/// </summary>
		private IEnumerator Co_SetupBanner()
		{
			// The load callback stores the component. The lines after this yield assume the
			// callback has run by the time the coroutine completes.
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.GchTpBannerListItem, (loadObj)=>{
				m_bannerItem = loadObj.GetComponent<GchTpBannerListItem>();
			}, true));

			// コールバック登録.
			m_bannerItem.bannerItem.onClickBanner = OnClick_Banner;

			// 親設定.
			m_bannerItem.transform.SetParent(this.transform, false );
		}

		/// <summary>
		/// チケット完了数/獲得数初期化.
		/// </summary>
		private IEnumerator Co_SetupNewsNum()
		{
			// The badge exists only when the inspector gives an attach point, so m_ticketNewsNum
			// may stay null.
			if(m_attachTicketNewNum != null){
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewsNumItem, (loadObj)=>{
					m_ticketNewsNum = loadObj.GetComponent<CmnNewsNumItem>();
				}, true));

				// 指定部分に配置.
				var attachAbs = layoutRuntime.FindViewBase(m_attachTicketNewNum) as AbsoluteLayout;
				// Places the badge under the layout view that wraps the attach transform, not
				// directly under this view.
				DyUtility.SetParent(m_attachTicketNewNum.transform, attachAbs, m_ticketNewsNum.transform, false);
			}
		}

		//------------------------------------------------------------
		// 表示項目

		private bool m_isEnableTicket;

		/// <summary>
		/// スクロールrect設定.
		/// </summary>
		public ScrollRect scrollRect
		{
			// Looked up once and cached. The search tries the scroll-support object first, then
			// its parents.
			get
			{
				if(m_scrollRect == null){
					m_scrollRect = m_scrolltSp.GetComponent<ScrollRect>();
					if(m_scrollRect == null){
						// 親要素から探す.
						m_scrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>( m_scrolltSp.transform );
					}
				}

				return m_scrollRect;
			}
		}

		/// <summary>
		/// Container that RefreshList clears and refills, and whose ContentSize it sets from the
		/// stacked item heights.
		/// </summary>
		[SerializeField] private LayoutUGUIScrollSupport	m_scrolltSp;

		/// <summary>
		/// Tab buttons are picked out of this list by partsType Tab and matched to a Mode through
		/// tabType.
		/// </summary>
		[SerializeField] private List<GchTpViewBtnParts> 	m_btnParts;

		private CmnNewsNumItem m_ticketNewsNum;
		/// <summary>
		/// Copies of the lists last passed to RefreshList. The gacha data list decides how many
		/// list items are active.
		/// </summary>
		private List<Net.NetEventBannerData> m_bannerList = new List<Net.NetEventBannerData>();
		private List<Net.NetGachaData> m_gachaDataList = new List<Net.NetGachaData>();
		private GchTpBannerListItem m_bannerItem;
		/// <summary>
		/// Both item lists only ever grow, by the same count, so index i in one matches index i in
		/// the other. Surplus items are hidden, not removed.
		/// </summary>
		private List<GchTpGachaListItem> m_gachaList = new List<GchTpGachaListItem>();
		private List<GchTpDescriptionListItem> m_descList = new List<GchTpDescriptionListItem>();

		// 表示済みか.
		private bool m_doneAppear;

		//------------------------------------------------------------
		// 更新.

		private bool m_doUpdate;

		// Rect Transformにアクセスしにくいので保持しておく.
		private ScrollRect m_scrollRect;

		/// <summary>
		/// Scrolling follows both flags together. See UpdateTouch.
		/// </summary>
		private bool m_isEnableLayer = true;

		private bool m_isEnableTouch = true;

		/// <summary>
		/// タッチレイヤー.
		/// </summary>
		public int touchLayer
		{
			// Stored only; nothing in this class reads it back.
			get{ return m_touchLayer; }
			set
			{
				m_touchLayer = value;
			}
		}
		
		// キー入力を受け付けるか否か.
		public virtual bool enableLayer
		{
			get{ return m_isEnableLayer; }
			set
			{
				m_isEnableLayer = value;
				UpdateTouch();
			}
		}

		// タッチを受け付けるか否か.
		public virtual bool enableTouch
		{
			get{ return m_isEnableTouch; }
			set
			{
				m_isEnableTouch = value;
				UpdateTouch();
			}
		}

		/// <summary>
		/// Both flags must be true for scrolling. The non-short-circuit &amp; gives the same result
		/// as &amp;&amp; for bools here.
		/// </summary>
		private void UpdateTouch()
		{
			// スクロールさせるかどうか.
			scrollRect.enabled = m_isEnableLayer & m_isEnableTouch;
		}

		//------------------------------------------------------------
		// ガチャ設定.

		/// <summary>
		/// ガチャ設定プロパティ.
		/// </summary>
		public GachaSetting gachaSetting
		{
			// Handed to every gacha item when it is created and again on each RefreshList. Read
			// for load budgets, motion names, camera placement and touch reactions.
			get; set;
		}

		//------------------------------------------------------------
		// ビューモード取得.

		/// <summary>
		/// ビューモード.
		/// </summary>
		public enum Mode
		{
			/// <summary>
			/// Each value matches a tab button's tabType.
			/// </summary>
			Pay,
			Premium,
			Ticket,
		}

		private Mode m_currentMode = Mode.Premium;

		public Mode currentMode { get{ return m_currentMode; } } 

		/// <summary>
		/// 指定したモードのタブを表示するかどうか.
		/// </summary>
		public void SetEnableTicket( bool _isEnable, Mode _mode ) 
		{ 
			// Holds only the value from the latest call, whatever mode that call named.
			m_isEnableTicket = _isEnable; 

			// Only tab parts whose tabType equals _mode are shown or hidden; other parts are left
			// as they are.
			for( int i = 0; i < m_btnParts.Count; i++ ){
				if( m_btnParts[i].partsType == GchTpViewBtnParts.PartsType.Tab ){
					if( m_btnParts[i].tabType == _mode ){
						m_btnParts[i].SetVisible( m_isEnableTicket );
					}
				}
			}
		}

		/// <summary>
		/// 指定したモードをフォーカスモードにする.
		/// </summary>
		public void SetFocusMode( Mode _mode ) 
		{
			// Exactly one tab, the one for _mode, ends up decided and untouchable. Every other tab
			// is reset to idle and made touchable again.
			for( int i = 0; i < m_btnParts.Count; i++ ){
				GchTpViewBtnParts btnParts = m_btnParts[i];
				if( btnParts.partsType == GchTpViewBtnParts.PartsType.Tab ){
					if( btnParts.tabType == _mode ){
						btnParts.ForceDecideIdle();
						btnParts.SetEnableTouch( false );
					} else {
						btnParts.ForceOffIdle();
						btnParts.SetEnableTouch( true );
					}
				}
			}

			// Stored after the buttons are updated; read back through currentMode.
			m_currentMode = _mode;
		}

		//------------------------------------------------------------

		/// <summary>
		/// モード変更時の更新を行う.
		/// </summary>
		public void Rebuild()
		{
			// Fire-and-forget: the caller does not wait, and isRefreshing_ is set and cleared
			// within the same frame.
			StartCoroutine( Co_Rebuild() );
		}

		/// <summary>
		/// モード変更時の更新を行う.
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			GachaTop.instance.PlayFXEffectGlitter();
			
			isRefreshing_ = false;

			yield break;
		}

		/// <summary>
		/// リスト更新処理.
		/// </summary>
		public void RefreshList( List<Net.NetEventBannerData> _bannerList, List<Net.NetGachaData> _gachaDataList )
		{
			// Fire-and-forget as well. Callers can watch isRefreshing_ to know when the list has
			// been rebuilt.
			StartCoroutine( Co_RefreshList(_bannerList, _gachaDataList) );
		}

		/// <summary>
		/// リスト更新処理.
		/// </summary>
		private IEnumerator Co_RefreshList( List<Net.NetEventBannerData> _bannerList, List<Net.NetGachaData> _gachaDataList )
		{
			// Stays true until all items have been refreshed and laid out at the end.
			isRefreshing_ = true;

			//------------------------------------------------------------
			// 非表示状態にしておく.

			for( int i = 0; i < m_gachaList.Count; i++ ){
				// Assumes m_descList is at least as long as m_gachaList, which holds because both
				// grow together.
				GchTpGachaListItem gachaItem = m_gachaList[i];
				GchTpDescriptionListItem descItem = m_descList[i];

				gachaItem.profileImage.enabled = false;
				gachaItem.gameObject.SetActive( false );
				descItem.gameObject.SetActive( false );
			}

			//------------------------------------------------------------
			// バナー準備.

			// データ反映.
			m_bannerList.Clear();
			// Copied rather than kept by reference, so later changes to the caller's list do not
			// affect this view.
			m_bannerList.AddRange( _bannerList );

			//------------------------------------------------------------
			// ガチャ準備.

			ForceKillLoadModelTask();
			// Loaded models belong to the previous data, so the load coroutines are stopped and
			// every model is released before new data is applied.
			ReleaseAllLoadedModels();

			// データ反映.
			m_gachaDataList.Clear();
			m_gachaDataList.AddRange( _gachaDataList );

			// 必要なオブジェクト数を足す.
			int diffCount = m_gachaDataList.Count - m_gachaList.Count;
			if(0 < diffCount){
				yield return StartCoroutine(Co_AddGacha(diffCount));
				yield return StartCoroutine(Co_AddDescription(diffCount));
			}

			//------------------------------------------------------------
			// ビューに追加.

			m_scrolltSp.RemoveAllView(false);
			// Running layout cursor and total size, both advanced by AddViewToScroll. They start
			// at the top-left, at zero.
			var offset = Vector2.zero;
			var contentSize = Vector2.zero;

			// 要素が無ければ非表示にしておく.
			m_bannerItem.gameObject.SetActive(0 < m_bannerList.Count);
			// With banner data, the banner comes first in the scroll list and pushes the offset
			// down by its height.
			if(m_bannerItem.gameObject.activeSelf){
				
				// データ適用.
				m_bannerItem.bannerItem.Rebuild(m_bannerList);
				// Waits until the banner's rebuild finishes, so that its size is final before it
				// is laid out.
				while(m_bannerItem.bannerItem.isRebuilding){
					yield return null;
				}
				
				// ビューに追加
				AddViewToScroll((UIObject)m_bannerItem, ref offset, ref contentSize);
				
				// オートスクロールを開始.
				m_bannerItem.bannerItem.StartAutoScroll();
			}else{
				// 元の親要素に戻しておく.
				m_bannerItem.transform.SetParent(this.transform, false);
			}

			//------------------------------------------------------------
			// データ適用.

			for( int i = 0; i < m_gachaList.Count; i++ ){
				// Items beyond the data count are switched off in the else branch, so each refresh
				// shows exactly m_gachaDataList.Count pairs.
				GchTpGachaListItem gachaItem = m_gachaList[i];
				GchTpDescriptionListItem descItem = m_descList[i];

				if( i < m_gachaDataList.Count ){
					Net.NetGachaData data = m_gachaDataList[i];
					
					gachaItem.gameObject.SetActive( true );
					descItem.gameObject.SetActive( true );

					// The current setting is handed over again, since it may have changed since
					// the item was created.
					gachaItem.gachaSetting = gachaSetting;
					gachaItem.Refresh( i, data );
					descItem.Refresh( data );					
					
					// Each pair finishes refreshing before it is laid out, because its size is
					// read by AddViewToScroll.
					while( gachaItem.isRefreshing || descItem.isRefreshing ){
						yield return null;
					}

					// ビューに追加.
					AddViewToScroll(gachaItem, ref offset, ref contentSize);
					AddViewToScroll(descItem, ref offset, ref contentSize);

					// 表示状態を知らせる.
					gachaItem.SetAppeared( m_doneAppear );
					// Lets items added after the view appeared take on the appeared state without
					// a separate transition.
					descItem.SetAppeared( m_doneAppear );
				} else {
					gachaItem.gameObject.SetActive( false );
					descItem.gameObject.SetActive( false );
				}
			}
				
			// スクロールの全長を指定.
			m_scrolltSp.ContentSize = contentSize;
			
			// The list is ready. Models are loaded later by the Co_RefreshAll chain, once an item
			// reports entering the view area.
			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// 所持数の表示のみ更新する.
		/// </summary>
		public void RefreshHaveCost()
		{
			// Touches only the cost display of each item, with no rebuild, relayout or model
			// reload.
			if( m_gachaList != null ){
				for( int i = 0; i < m_gachaList.Count; i++ ){
					m_gachaList[i].RefreshHaveCost();
				}
			}
		}

		/// <summary>
		/// チケットの数をセット.
		/// </summary>
		public void SetTicketNewsCount( int _count )
		{
		    _count = 0;
			m_ticketNewsNum.SetNumber( _count );
		}

		//------------------------------------------------------------
		// 表示演出.

		/// <summary>
		///	サブ表示.
		/// </summary>
		protected override IEnumerator Co_AppearSub()
		{
			// Transition counts bracket the animation, so the base class can tell a transition is
			// still running.
			AddTransitionCount();

			yield return StartCoroutine(Co_SubTransition(true));

			// Set after the items start appearing, so lists refreshed from now on call
			// SetAppeared(true).
			m_doneAppear = true;
			
			SubTransitionCount();
		}

		/// <summary>
		/// サブ非表示.
		/// </summary>
		protected override IEnumerator Co_LeaveSub()
		{
			// Mirror of Co_AppearSub: m_doneAppear is cleared only after the leave animations have
			// started.
			AddTransitionCount();

			yield return StartCoroutine(Co_SubTransition(false));

			m_doneAppear = false;

			SubTransitionCount();
		}

		/// <summary>
		/// 表示.
		/// </summary>
		protected override IEnumerator Co_Show()
		{
			// The base show runs first and the item animations follow, so items animate on an
			// already visible view.
			AddTransitionCount();

			yield return StartCoroutine(base.Co_Show());
			yield return StartCoroutine(Co_SubTransition(true));

			SubTransitionCount();
		}

		/// <summary>
		/// 非表示.
		/// </summary>
		protected override IEnumerator Co_Hide()
		{
			// Reverse order to Co_Show: items leave first, then the base hide runs.
			AddTransitionCount();

			yield return StartCoroutine(Co_SubTransition(false));
			yield return StartCoroutine(base.Co_Hide());

			SubTransitionCount();
		}

		/// <summary>
		/// 各種アニメーション開始.
		/// </summary>
		private IEnumerator Co_SubTransition( bool _appear )
		{
			// Only active items animate. Hidden surplus items are skipped.
			for( int i = 0; i < m_gachaList.Count; i++ ){
				GchTpGachaListItem item = m_gachaList[i];
				// Active state is checked per item, so each list is handled on its own.
				if( item.gameObject.activeSelf ){
					if( _appear ){
						item.AppearMain();
					} else {
						item.LeaveMain();
					}
				}
			}

			for( int i = 0; i < m_descList.Count; i++ ){
				GchTpDescriptionListItem item = m_descList[i];
				if( item.gameObject.activeSelf ){
					if( _appear ){
						item.AppearMain();
					} else {
						item.LeaveMain();
					}
				}
			}
			// Ends in the same frame. The item calls are not awaited here.
			yield break;
		}

		/// <summary>
		/// いち要素をスクロールへ追加する.
		/// </summary>
		private void AddViewToScroll(UIObject _obj, ref Vector2 _offset, ref Vector2 _contentSize)
		{
			// The view is added at zero and positioned by hand just below.
			m_scrolltSp.AddView(_obj.gameObject, 0f, 0f);

			// anchoredPosition is the item's centre. Example: a 640x200 banner at offset (0,0)
			// sits at (320,-100); the next 640x500 item then sits at (320,-450).
			_obj.rectTransform.anchoredPosition = new Vector2(_offset.x + _obj.size.x * 0.5f, _offset.y - _obj.size.y * 0.5f);
			// Moves the cursor down by the item's height, so items stack with no gap.
			_offset.y -= _obj.size.y;

			// Height adds up, while width is the widest item so far. The banner and item above
			// give a content size of (640,700).
			_contentSize.y += _obj.size.y;
			if(_contentSize.x < _obj.size.x){
				_contentSize.x = _obj.size.x;
			}
		}

		//------------------------------------------------------------
		// アイテム生成.

		private IEnumerator Co_AddGacha( int _count )
		{
			// Looked up once per batch and shared by every item created in this call.
			Camera uiCam = DyUtility.FindUICamera();
			// This local shadows the scrollRect property and reads the component only from the
			// scroll-support object itself, not its parents.
			ScrollRect scrollRect = m_scrolltSp.GetComponent<ScrollRect>();

			// Items are loaded one after another, each waiting for its prefab.
			for( int i = 0; i < _count; i++ ){
				// アイテム生成.
				GchTpGachaListItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.GchTpGachaListItem, (loadObj)=>{
					item = loadObj.GetComponent<GchTpGachaListItem>();
				}, true));
				
				// ガチャ設定.
				item.gachaSetting = gachaSetting;

				// UICamera記録.
				item.SetUICamera( uiCam );

				// Gives the item the scroll rect, presumably so the item can tell when it enters
				// or leaves the view.
				item.SetScrollRect( scrollRect );
				
				// コールバック登録.
				item.onClickDetail = OnClick_Detail;
				item.onClickFinisherDetail = OnClick_FinisherDetail;
				item.onClickCrystalSkillDetail = OnClick_CrystalSkillDetail;
				item.onClickGacha = OnClick_Gacha;
				item.onCallbackChange = OnCallback_ChangeComeOn;
				item.onCallbackVisible = OnCallback_GachaEnterViewArea;
				item.onCallbackInvisible = OnCallback_GachaLeaveViewArea;
				item.onCallbackRotate = OnCallback_RotateModel;
				item.onCallbackModelTouch = OnCallback_TouchModel;
				
				// 保持して追加.
				m_gachaList.Add( item );
				// New items stay hidden until Co_RefreshList gives them data.
				item.gameObject.SetActive( false );
			}
		}

		private IEnumerator Co_AddDescription( int _count )
		{
			// Must be called with the same count as Co_AddGacha so both lists keep equal length.
			for( int i = 0; i < _count; i++ ){
				// アイテム生成.
				GchTpDescriptionListItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.GchTpDescriptionListItem, (loadObj)=>{
					item = loadObj.GetComponent<GchTpDescriptionListItem>();
				}, true));

				// 保持して追加.
				m_descList.Add( item );
				// Hidden until Co_RefreshList activates it together with its gacha item.
				item.gameObject.SetActive( false );
			}
		}

		private GchTpGachaListItem GetGachaListItem(int _gachaID)
		{
			// Linear search. Returns the first item whose gachaID matches, or null when none does.
			for(int i=0; i<m_gachaList.Count; ++i){
				if(m_gachaList[i].gachaID == _gachaID){
					return m_gachaList[i];
				}
			}

			return null;
		}
		//------------------------------------------------------------
		// 操作.

		public void OnClick_Banner( Net.NetEventBannerData _banner )
		{
			// Banner clicks come from the banner item's callback set in Co_SetupBanner.
			if( onClickBanner != null ){
				onClickBanner( _banner );
			}
		}

		/// <summary>
		/// タブクリック.
		/// </summary>
		public void OnClick_Tab( Mode _mode )
		{
			// Called with the clicked tab's mode. The listener decides whether to switch modes,
			// for example by calling SetFocusMode.
			if( onClickTab != null ){
				onClickTab( _mode );
			}
		}

		/// <summary>
		/// 詳細ボタンクリック.
		/// </summary>
		public void OnClick_Detail( int _gachaID )
		{
			// The same forwarding pattern is used for the detail, finisher, crystal-skill and
			// gacha-pull clicks that follow.
			if( onClickDetail != null ){
				onClickDetail( _gachaID );
			}
		}

		/// <summary>
		/// フィニッシャー詳細ボタンクリック.
		/// </summary>
		public void OnClick_FinisherDetail( int _id, int _lv )
		{
			if( onClickFinisherDetail != null ){
				onClickFinisherDetail( _id, _lv );
			}
		}

		/// <summary>
		/// クリスタルスキル詳細ボタンクリック.
		/// </summary>
		public void OnClick_CrystalSkillDetail( int _id, int _lv )
		{
			if( onClickCrystalSkillDetail != null ){
				onClickCrystalSkillDetail( _id, _lv );
			}
		}
		
		/// <summary>
		/// ガチャを引くボタンクリック.
		/// </summary>
		public void OnClick_Gacha( int _gachaID, int _numberOfTimes )
		{
			// Passes the gacha ID and the pull count from the item unchanged.
			if( onClickGacha != null ){
				onClickGacha( _gachaID, _numberOfTimes );
			}
		}

		//------------------------------------------------------------
		// モデル読込関係.

		/// <summary>
		/// モデル表示用情報.
		/// </summary>
		public class ModelDrawInfo
		{
			/// <summary>
			/// One slot for drawing a model. The camera renders into modelRenderTex, which
			/// Co_RefreshModel shows in a visible item's modelImage.
			/// </summary>
			public Camera camera;
			public RenderTexture modelRenderTex;
		}

		/// <summary>
		/// 実行モード.
		/// </summary>
		public enum ExecMode
		{
			/// <summary>
			/// High allows preloading of each item's next model; Low loads current models only.
			/// </summary>
			High,
			Low,
		}

		/// <summary>
		/// モデル描画用情報の数.
		/// </summary>
		const int MODEL_DRAW_INFO_COUNT = 2;

		/// <summary>
		/// Starts Low, and InitializeFromLayout sets Low again.
		/// </summary>
		private ExecMode m_execMode = ExecMode.Low;
		/// <summary>
		/// Index of the item that most recently entered the view area. Model load order spreads
		/// outward from it.
		/// </summary>
		private int m_startIndex;
		private bool m_doRefresh;
		private List<ModelDrawInfo> m_modelDrawInfoList;
		/// <summary>
		/// Gacha IDs whose shown model is switching. Co_RefreshModel consumes each one, swaps next
		/// into current and plays the appear motion.
		/// </summary>
		private List<int> m_changeComeOnGachaIDs = new List<int>();
		/// <summary>
		/// Gacha IDs of items that just entered view. For these the motion starts with no blend
		/// time.
		/// </summary>
		private List<int> m_appearComeOnGachaIDs = new List<int>();
		/// <summary>
		/// Handles to the refresh coroutines, kept so RefreshAll and ForceKillLoadModelTask can
		/// stop them.
		/// </summary>
		private IEnumerator m_workAllRefresh;
		private IEnumerator m_workRefreshUI;
		private IEnumerator m_workRefreshModel;
		private IEnumerator m_workRefreshModelNext;

		/// <summary>
		/// 実行モードが高負荷状態か.
		/// </summary>
		public bool isHighExec{ get{ return m_execMode == ExecMode.High;} }

		/// <summary>
		/// モデル読み込みを行う最大数.
		/// </summary>
		public int modelLoadMaxNum
		{
			// Budget counted in model slots: each item holds up to two, current and next.
			get{
				if( gachaSetting != null ){
					return isHighExec ? gachaSetting.comeOnModelMaxNumHigh : gachaSetting.comeOnModelMaxNumLow;
				}
				// Falls back to 6 when no gacha setting is assigned.
				return 6;
			}
		}

		/// <summary>
		/// 現在モデル読み込み済みの数.
		/// </summary>
		public int loadedModelCount
		{
			get
			{
				// Counts filled current and next slots, so the result is at most twice the number
				// of data entries.
				int loadedCount = 0;
				if( m_gachaDataList != null ){
					for( int i = 0; i < m_gachaDataList.Count; i++ ){
						// Indexes m_gachaList with the data count, relying on RefreshList having
						// grown the items to at least that count.
						GchTpGachaListItem gachaItem = m_gachaList[i];
						if( gachaItem.crntComeOnObj.modelObj != null ){
							loadedCount++;
						}
						if( gachaItem.nextComeOnObj.modelObj != null ){
							loadedCount++;
						}
					}
				}
				return loadedCount;
			}
		}
		
		/// <summary>
		/// 実行モードのセット.
		/// </summary>
		public void SetExecMode( ExecMode _mode )
		{
			// Stored only. The new mode takes effect on the next refresh.
			m_execMode = _mode;
		}
		
		/// <summary>
		/// 強制的にロード処理を終了させる.
		/// </summary>
		public void ForceKillLoadModelTask()
		{
			// Clearing the flag keeps Update from restarting the chain right after it has been
			// stopped.
			m_doRefresh = false;

			// Each handle is stopped and cleared on its own, since the chain may be between any
			// two of its steps.
			if(m_workAllRefresh != null){
				StopCoroutine(m_workAllRefresh);
				m_workAllRefresh = null;
			}

			if(m_workRefreshUI != null){
				StopCoroutine(m_workRefreshUI);
				m_workRefreshUI = null;
			}

			if(m_workRefreshModel != null){
				StopCoroutine(m_workRefreshModel);
				m_workRefreshModel = null;
			}

			if(m_workRefreshModelNext != null){
				StopCoroutine(m_workRefreshModelNext);
				m_workRefreshModelNext = null;
			}
		}

		/// <summary>
		/// すべてのガチャリストアイテムのモデルの開放を行う.
		/// </summary>
		public void ReleaseAllLoadedModels()
		{
			// Player models are unloaded through the player manager by character ID. Profile
			// images are freed by disposing their texture handle.
			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;
			for( int i = 0; i < m_gachaList.Count; i++ ){
				GchTpGachaListItem gachaItem = m_gachaList[i];
				if( gachaItem.crntComeOnObj.modelObj != null ){
					// The same release is done for the current slot and for the next slot.
					if( gachaItem.crntComeOnObj.isPlayer ){
						playerMgr.Unload( gachaItem.crntComeOnObj.player.CharacterID );
					} else {
						if( gachaItem.crntComeOnObj.texHandle != null ){
							gachaItem.crntComeOnObj.texHandle.Dispose();
						}
					}

					// The slot is emptied even when the handle was null, so loadedModelCount no
					// longer counts it.
					gachaItem.crntComeOnObj.modelObj = null;
				}
				if( gachaItem.nextComeOnObj.modelObj != null ){
					if( gachaItem.nextComeOnObj.isPlayer ){
						playerMgr.Unload( gachaItem.nextComeOnObj.player.CharacterID );
					} else {
						if( gachaItem.nextComeOnObj.texHandle != null ){
							gachaItem.nextComeOnObj.texHandle.Dispose();
						}
					}

					gachaItem.nextComeOnObj.modelObj = null;
				}
			}
		}

		//------------------------------------------------------------
		// 更新処理.

		/// <summary>
		/// 現在画面に表示されているガチャ及び、事前読み込みをするべきガチャを更新する.
		/// </summary>
		private void RefreshAll()
		{
			// This handle is not cleared, since it is replaced just below.
			if(m_workAllRefresh != null){
				StopCoroutine(m_workAllRefresh);
			}
			if(m_workRefreshUI != null){
				StopCoroutine(m_workRefreshUI);
				m_workRefreshUI = null;
			}
			if(m_workRefreshModel != null){
				StopCoroutine(m_workRefreshModel);
				m_workRefreshModel = null;
			}
			if(m_workRefreshModelNext != null){
				StopCoroutine(m_workRefreshModelNext);
				m_workRefreshModelNext = null;
			}
			
			// Always restarts from the beginning, so the newest m_startIndex and change lists are
			// used.
			m_workAllRefresh = Co_RefreshAll();
			StartCoroutine(m_workAllRefresh);
		}

		/// <summary>
		/// 現在画面に表示されているガチャ及び、事前読み込みをするべきガチャを更新する.
		/// </summary>
		private IEnumerator Co_RefreshAll()
		{
			// The three managers whose loads are cancelled below.
			var gmAssetMgr = SingletonBehaviour<GameAssetManager>.Instance;
			var playerMgr = DyScene.Instance.PlayerManager;
			var texLoader = SingletonBehaviour<TextureLoader>.Instance;

			// 更新処理開始するindexを記録しておく.
			int startIndex = m_startIndex;

			// 読込をキャンセル.
			texLoader.Cancel();
			// Pending loads are cancelled, and the chain waits for the cancel and for the asset
			// manager to go idle, so new loads never overlap old ones.
			playerMgr.LoadCancel();

			// 読込キャンセル完了待ち.
			while(playerMgr.IsCanceling){ yield return null; }
			// Without this wait, new loads could start while the asset manager is still busy with
			// old ones.
			while(gmAssetMgr.isLoading){ yield return null; }

			//------------------------------------------------------------
			// 更新処理開始.
			
			// UI更新.
			m_workRefreshUI = Co_RefreshUI();
			// The three steps run in sequence. Each handle is stored while its step runs so it can
			// be stopped.
			yield return StartCoroutine(m_workRefreshUI);
			m_workRefreshUI = null;
			
			// モデル読込.
			m_workRefreshModel = Co_RefreshModel(startIndex);
			// startIndex was captured before the waits, so both model steps use the same centre
			// even if m_startIndex has changed meanwhile.
			yield return StartCoroutine(m_workRefreshModel);
			m_workRefreshModel = null;
			
			// 次のモデルの先読込.
			m_workRefreshModelNext = Co_RefreshModelNext(startIndex);
			// Runs only after the current models are loaded, so preloading never delays what is on
			// screen.
			yield return StartCoroutine(m_workRefreshModelNext);
			m_workRefreshModelNext = null;
			
			// Cleared at the end so RefreshAll finds no running chain.
			m_workAllRefresh = null;
		}

		/// <summary>
		/// UIの更新.
		/// </summary>
		private IEnumerator Co_RefreshUI()
		{
			// Reloads the images of every item, visible or not.
			for(int i=0; i<m_gachaList.Count; ++i){
				var item = m_gachaList[i];
				
				// 画像更新.
				item.ReloadImages();
			}

			// Finishes in one frame. It is still run as a coroutine so it fits the stoppable
			// chain.
			yield break;
		}

		/// <summary>
		/// モデル描画用情報のリロードチェック.
		/// </summary>
		/// <param name="isCurrent">If set to <c>true</c> current.</param>
		/// <param name="_item">Item.</param>
		/// <param name="_loadCount">Load count.</param>
		/// <param name="_withoutIDs">Without IDs.</param>
		/// <param name="_checkSameIDs">Check same IDs.</param>
		private void CheckUnload( bool isCurrent, GchTpGachaListItem _item, ref int _loadCount, List<int> _withoutIDs, List<int> _checkSameIDs )
		{
			// -1 stays only if isCurrent somehow picks neither slot. Both branches overwrite all
			// three values.
			int itemID = -1;
			int charID = -1;
			GchTpGachaListModelInfo info = null;
			// Chooses between the current slot and the next slot of the item.
			if(isCurrent){
				itemID = _item.crntComeOnItemID;
				charID = _item.crntComeOnCharaID;
				info = _item.crntComeOnObj;
			}else{
				itemID = _item.nextComeOnItemID;
				charID = _item.nextComeOnCharaID;
				info = _item.nextComeOnObj;
			}
			
			// プロフィール画像の場合はロードは行わない.
			if(itemID == 99999){
				// Item ID 99999 is the profile-image case, per the code's own comment. Within
				// budget it only counts, since images need no character entry in the keep list.
				if(_loadCount < modelLoadMaxNum ){
					_loadCount++;
				} else {
					// Over budget, a loaded profile image is disposed and the slot emptied.
					if(info.modelObj != null){
						if(info.texHandle != null){
							info.texHandle.Dispose();
						}
						info.modelObj = null;
					}
				}
			} else {
				// Example: with budget 6 and High mode, each item checks two slots, so the first
				// three items in GetIndex order stay loaded and the rest are dropped.
				if( _loadCount < modelLoadMaxNum ){
					// Uses the loaded player's ID when present. Otherwise it asks DyUtility for an
					// ID that is unique against the IDs already claimed.
					int id =(info.player != null) ? info.player.CharacterID : DyUtility.GetUniquePlayerCharaID( charID, _checkSameIDs );
					// IDs added here are passed to UnloadWithOut after the scan.
					_withoutIDs.Add( id );
					if( !_checkSameIDs.Contains( id ) ){
						_checkSameIDs.Add( id );
					}
					_loadCount++;
				} else {
					// Over budget, only the reference is dropped. The model itself is handled by
					// UnloadWithOut after the scan.
					if( info.modelObj != null ){
						info.modelObj = null;
					}
				}
			}
		}

		/// <summary>
		/// モデル更新.
		/// </summary>
		private IEnumerator Co_RefreshModel( int _startIndex )
		{
		    // Never changes, so later the profile image is enabled exactly when isProfile is true.
		    bool isfirst = true;

			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			// 登場モーションを行うガチャIDの配列.
			List<int> appearMotionGachaIDs = new List<int>();

			// Character IDs that stay within the load budget, collected by CheckUnload.
			var withoutIDs = new List<int>();

			// Starts with every character the player manager already holds, so newly derived IDs
			// avoid them.
			var checkSameIDs = new List<int>();
			for(int i=0; i<playerMgr.Count; ++i){
				checkSameIDs.Add( playerMgr.GetPlayerScriptByIndex(i).CharacterID );
			}
			
			// 表示しているもの以外はロードしない（キャラ毎）.
			int index = 0;
			// count tallies only in-range indices, so the loop ends once every item has been
			// visited once.
			int count = 0;
			int loadCount = 0;
			// Ends only when GetIndex covers every item. That requires _startIndex to lie within
			// the list.
			while(count < m_gachaList.Count){
				// Visits items by distance from _startIndex, alternating sides, so the budget goes
				// to the items nearest the view first.
				int idx = GetIndex(_startIndex, index);
				
				if( 0 <= idx && idx < m_gachaList.Count ){
					
					count++;
					
					GchTpGachaListItem item = m_gachaList[idx];
					
					// Switching items are handled once: the ID is removed here and kept locally
					// for the appear motion.
					if( m_changeComeOnGachaIDs.Contains(item.gachaID) ){
						m_changeComeOnGachaIDs.Remove(item.gachaID);
						appearMotionGachaIDs.Add( item.gachaID );

						// 切り替わる場合は、残ってる画像の解放を行っておく.
						if( item.crntComeOnObj.modelObj != null ){
							if( item.crntComeOnObj.isPlayer ){
								// 下で処理済み.
							} else {
								if( item.crntComeOnObj.texHandle != null ){
									item.crntComeOnObj.texHandle.Dispose();
								}
							}
						}

						// 切り替え.
						item.crntComeOnObj.modelObj = item.nextComeOnObj.modelObj;
						// After the swap, the next slot is empty and may be preloaded again by
						// Co_RefreshModelNext.
						item.nextComeOnObj.modelObj = null;
					}

					// 読込済みかチェック.
					if(item.crntComeOnItemID != -1){
						// Items with no come-on model (ID -1) take no budget.
						CheckUnload( true, item, ref loadCount, withoutIDs, checkSameIDs );
					}
					// Next slots count against the budget only in High mode.
					if(isHighExec && item.nextComeOnItemID != -1){
						CheckUnload( false, item, ref loadCount, withoutIDs, checkSameIDs );
					}
				}
				
				index++;
			}

			// Unloads player models left outside the keep list.
			playerMgr.UnloadWithOut( withoutIDs );

			// 読込.
			var _loadInfos = new List<DyPlayerManager.CharaLoadInfo> ();


			// Second pass in the same order, to load and place models.
			index = 0;
			count = 0;
			// Counts visible items that have been given a camera slot.
			int drawIdx = 0;
			// Second pass over the items in the same order as the first.
			while(count < m_gachaList.Count){
				int idx = GetIndex(_startIndex, index);

				Vector3 offset = Vector3.zero;
				// Moves each item's model and camera 10 units along x per index, keeping them
				// apart. Item 3 adds 30.
				offset.x += 10* idx ;

				if( 0 <= idx && idx < m_gachaList.Count ){
					
					count++;
					
					GchTpGachaListItem item = m_gachaList[idx];
					
					// Decided once, before any loading, and used when the images are enabled
					// below.
					bool isProfile = ( item.crntComeOnItemID == 99999 );

					// Both images stay off while loading. The loading indicator shows only for
					// model items.
					item.modelImage.enabled = false;
					item.profileImage.enabled = false;
					if( item.loadingItem != null ){
						// The indicator is shown only for model items, not for profile images.
						item.loadingItem.isEnabled = !isProfile;
					}
					
					// Loads only when the current slot is empty and the total loaded count is
					// still under the budget.
					if(item.crntComeOnItemID != -1 &&
					   item.crntComeOnObj.modelObj == null && loadedModelCount < modelLoadMaxNum ){
						
						// プロフィール画像はモデル作成しない.
						if(item.crntComeOnItemID == 99999){
							// モデル設定してるとこで処理がある.

							// リッチ絵をロードする.
							TexHandle handle = SingletonBehaviour<TextureLoader>.Instance.Load(
								TextureLoader.TextureType.GachaComeOn,
								item.gachaID,
								1 );
							
							// 読込待ち.
							while(!handle.isLoaded){ yield return null; }
							
							// 記録しておく.
							item.crntComeOnObj.modelObj = handle;
						} else {
							
							// 読込情報を作成.
							_loadInfos.Clear ();
							// The character ID is passed twice to CreateLoadInfo, together with
							// the equipment ID.
							int charaID = item.crntComeOnCharaID;
							int equipID = item.crntComeOnItemID;
							// Builds the load entry for this single character.
							DyPlayerManager.CharaLoadInfo loadInfo = DyUtility.CreateLoadInfo( charaID, charaID, equipID );
							_loadInfos.Add (loadInfo);

							// 読込.
							playerMgr.Load( _loadInfos, 8, -1 );
							// Loads happen one item at a time, and each waits until the player
							// manager is idle.
							while(playerMgr.IsLoading){ yield return null; }
							
							// 記録.
							DyPlayer player = playerMgr.GetPlayerScript( loadInfo.charaId );
							// If no player script is found, the slot stays empty and the item
							// shows no model.
							if(player != null) {
								item.crntComeOnObj.modelObj = player.gameObject;
							}
						}
					}

					// The indicator is hidden again whether or not the load filled the slot.
					if( item.loadingItem != null ){
						item.loadingItem.isEnabled = false;
					}
					
					// Visible placement and motion happen only when the slot holds something.
					if(item.crntComeOnObj.modelObj != null){
						
						// 登場時アニメーションをするか確認.
						bool doAppearMotion = appearMotionGachaIDs.Contains( item.gachaID );
						
						// 現在表示中ガチャに入ってきたかの確認.
						bool isEnterArea = m_appearComeOnGachaIDs.Contains( item.gachaID );
						// An entered-area flag is used once and then cleared.
						m_appearComeOnGachaIDs.Remove( item.gachaID );
						
						// Only the first two visible items in visit order are drawn. Any other
						// loaded player is hidden in the else branch.
						if(item.isVisible &&
						   0 <= drawIdx && drawIdx < m_modelDrawInfoList.Count ){

							// Player models get motion and placement; profile images get their
							// textures.
							if(item.crntComeOnObj.isPlayer){
								// モーションを適用する.
								DyConst.EquipmentType equipType = DyUtility.GetEquipType( item.crntComeOnItemID );
								
								DyPlayer player = item.crntComeOnObj.player;
								
								player.SetActive( true );
								// The weapon is shown only for weapon equipment.
								player.SetDisplayWeapon( equipType == DyConst.EquipmentType.Weapon );
								
								// モーション名取得.
								float motionBlendTime = isEnterArea ? 0f : 0.1f;
								// Other equipment types leave the name empty.
								string motionName = string.Empty;
								// Appear state names are used right after a switch, wait state
								// names otherwise.
								switch( equipType ){
								case DyConst.EquipmentType.Weapon:	motionName = doAppearMotion ? gachaSetting.weaponAppearStateNameFormat : gachaSetting.weaponWaitStateNameFormat;
									// The weapon name is a format filled with the last two digits
									// of the character ID; 1203 fills in 3.
									motionName = string.Format( motionName, item.crntComeOnCharaID % 100 );
									break;
								// Costume names are fixed strings, with no formatting.
								case DyConst.EquipmentType.Dress:	motionName = doAppearMotion ? gachaSetting.costumeAppearStateName : gachaSetting.costumeWaitStateName;	break;
								}
								// そのモーションを再生.
								player.SetMotion( motionName, motionBlendTime, true, 0f );
								
								// モデル配置.
								Vector3 modelPos = gachaSetting.gachaTopModelPosition + offset;
								
								// Rotation comes from the item's own value, which
								// OnCallback_RotateModel also applies when the model is turned.
								Vector3 modelRot = item.rotateModel;
								
								Vector3 effectPos = modelPos;
								
								// The position includes the per-index x shift, matching the camera
								// placed below.
								player.transform.localPosition = modelPos;
								player.transform.localRotation = Quaternion.Euler( modelRot );
								
								// 登場モーションしたなら、パーティクルを生成して再生.
								if( doAppearMotion && item.isVisible ){
									// The appear effect plays only when the motion switched and
									// the item is visible.
									GachaTop.instance.PlayFXEffectCharaAppear( effectPos );
								}
							} else { 
								LanbeTix.Gfx.RawImageEx image = item.profileImage;
								// Profile images take the base texture, the alpha mask and both
								// materials from the loaded handle, and use the multiply material.
								image.texture = item.crntComeOnObj.texHandle.resInfo.textureBsse;
								image.alphaTexture = item.crntComeOnObj.texHandle.resInfo.textureMask;
								image.MaterialAdd = item.crntComeOnObj.texHandle.resInfo.matAdd;
								image.MaterialMul = item.crntComeOnObj.texHandle.resInfo.matMul;
								// The multiply material is the one applied by default.
								image.material = image.MaterialMul;
							}

							// 登場モーションしたならSE.
							if( doAppearMotion && item.isVisible && gachaSetting.comeOnChangeSE != GameSound.SeID.None ){
								// A sound plays only when the setting names one.
								GameSound.PlaySE( gachaSetting.comeOnChangeSE, -1 );
							}
						} else if( item.crntComeOnObj.isPlayer ){
							// Loaded players that get no camera are hidden, not unloaded.
							item.crntComeOnObj.player.SetActive( false );
						}
					}

					// モデル画像反映.
					if( item.isVisible &&
					   0 <= drawIdx && drawIdx < m_modelDrawInfoList.Count ){
						// Pairs this visible item with the next free camera slot.
						ModelDrawInfo mdi = m_modelDrawInfoList[drawIdx];
						
						// The render texture is assigned even for profile items. modelImage is
						// enabled only when the item is not a profile.
						item.modelImage.texture = mdi.modelRenderTex;
						item.modelImage.enabled = !isProfile;
						// Because isfirst is always true, this enables the profile image exactly
						// for profile items.
						item.profileImage.enabled = (isProfile == isfirst);
						
						// The camera matches the model's x shift, so each camera frames its own
						// item.
						Camera cam = mdi.camera;
						
						// カメラ表示.
						cam.gameObject.SetActive( true );
						
						// 座標の調整.
						cam.transform.localPosition = gachaSetting.gachaTopModelCamPosition + offset;
						cam.transform.localRotation = Quaternion.Euler( gachaSetting.gachaTopModelCamRotation );
						
						// FoVの調整.
						cam.fieldOfView = gachaSetting.gachaTopModelCamFov;
						
						// Once drawIdx reaches 2, later visible items get no model image.
						drawIdx++;
					}
				}
				
				// Every index advances, including out-of-range ones.
				index++;
			}
		}

		/// <summary>
		/// 次に登場するモデルの先読込.
		/// </summary>
		private IEnumerator Co_RefreshModelNext( int _startIndex )
		{
			// Preloads next slots, visiting items in the same order as Co_RefreshModel.
			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			// ロード数が最大数以上、または低モードの場合は読込しない.
			if(modelLoadMaxNum <= loadedModelCount || !isHighExec){
				// Skipped in Low mode, or when the budget is already used up.
				yield break;
			}

			// 読込.
			var _loadInfos = new List<DyPlayerManager.CharaLoadInfo> ();
			
			// 表示しているもの以外はロードしない（キャラ毎）.
			int index = 0;
			// Same counting scheme as Co_RefreshModel.
			int count = 0;
			// Visits every item once, or stops early once the budget is full.
			while(count < m_gachaList.Count){
				int idx = GetIndex(_startIndex, index);
				
				if( 0 <= idx && idx < m_gachaList.Count ){
					
					count++;
					
					GchTpGachaListItem item = m_gachaList[idx];
					
					// Only empty next slots are filled; items without a next model (-1) are
					// skipped.
					if(item.nextComeOnItemID != -1 &&
					   item.nextComeOnObj.modelObj == null ){
						
						// プロフィール画像はモデル作成しない.
						if(item.nextComeOnItemID == 99999){
							// モデル設定してるとこで処理がある.
							
							// リッチ絵をロードする.
							TexHandle handle = SingletonBehaviour<TextureLoader>.Instance.Load(
								TextureLoader.TextureType.GachaComeOn,
								item.gachaID,
								1 );
							
							// 読込待ち.
							while(!handle.isLoaded){ yield return null; }
							
							// 記録しておく.
							item.nextComeOnObj.modelObj = handle;
						} else {
							// 読込情報を作成.
							_loadInfos.Clear ();
							// Same load path as for current models, but the result goes into the
							// next slot.
							int charaID = item.nextComeOnCharaID;
							int equipID = item.nextComeOnItemID;
							DyPlayerManager.CharaLoadInfo loadInfo = DyUtility.CreateLoadInfo( charaID, charaID, equipID );
							_loadInfos.Add (loadInfo);
							
							// 読込.
							playerMgr.Load( _loadInfos, 8, -1 );
							// Waits for this single load before moving on.
							while(playerMgr.IsLoading){ yield return null; }
							
							// 記録.
							DyPlayer player = playerMgr.GetPlayerScript( loadInfo.charaId );
							// If no player script is found, the next slot stays empty.
							if(player != null) {
								item.nextComeOnObj.modelObj = player.gameObject;
							}
						}
					}
				}
				
				// The budget is checked after each index, so at most one load overshoots it.
				index++;
				
				// Ends preloading once the loaded slots reach the budget.
				if(modelLoadMaxNum <= loadedModelCount){
					break;
				}
			}
		}

		/// <summary>
		/// 指定したindexに合わせて、順番を動かす.
		/// </summary>
		private int GetIndex(int _startIndex, int _index)
		{
			// Maps a step number to an index that moves outward from _startIndex. Example: start 3
			// gives 3, 4, 2, 5, 1, 6, 0, 7, -1.
			int result = 0;
			// Even steps move backward by step/2, so step 2 with start 3 gives 2.
			if(_index % 2 == 0){
				result = _startIndex - (_index / 2);
			}else{
				// Odd steps move forward by step/2 + 1, so step 3 with start 3 gives 5. Callers
				// skip results outside the list.
				result = _startIndex + ((_index / 2) + 1);
			}

			// Can be negative or past the end. Callers check the range.
			return result;
		}

		//------------------------------------------------------------

		public void OnCallback_ChangeComeOn(GchTpGachaListItem _item)
		{
			// チェックしておく.
			if(_item.crntComeOnItemID == -1){
				// Items without a current come-on model are ignored.
				return;
			}

			// The check avoids duplicate IDs. The ID is consumed on the next Co_RefreshModel.
			if(!m_changeComeOnGachaIDs.Contains(_item.gachaID)){
				m_changeComeOnGachaIDs.Add(_item.gachaID);
			}
			
			// Update starts the refresh on the next frame.
			m_doRefresh = true;
		}

		public void OnCallback_GachaEnterViewArea(GchTpGachaListItem _item)
		{
			// チェックしておく.
			if(_item.crntComeOnItemID == -1){
				// Items without a current model are ignored, so they never move the load centre.
				return;
			}

			if(!m_appearComeOnGachaIDs.Contains(_item.gachaID)){
				m_appearComeOnGachaIDs.Add(_item.gachaID);
			}

			// The newest item to enter the view becomes the centre of load order.
			m_startIndex = _item.index;
			// Each entry triggers a full refresh on the next frame.
			m_doRefresh = true;
		}

		public void OnCallback_GachaLeaveViewArea(GchTpGachaListItem _item)
		{
		}

		/// <summary>
		/// モデルへの反映.
		/// </summary>
		public void OnCallback_RotateModel( GchTpGachaListItem _item )
		{
			// Only loaded player models are turned. Profile images are left alone.
			if(_item.crntComeOnObj.modelObj == null){
				return;
			}

			// Applies the item's rotation directly, with no reload.
			if(_item.crntComeOnObj.isPlayer){
				DyConst.EquipmentType type = DyUtility.GetEquipType( _item.crntComeOnItemID );
				// 向きを変更するだけ.
				_item.crntComeOnObj.player.transform.localRotation = Quaternion.Euler( _item.rotateModel );
			}
		}

		/// <summary>
		/// モデルへの反映.
		/// </summary>
		public void OnCallback_TouchModel( GchTpGachaListItem _item )
		{
			// Each guard returns early, so only a loaded player model in the costume wait state
			// reacts.
			if(gachaSetting == null){
				return;
			}

			// An empty slot cannot react.
			if(_item.crntComeOnObj.modelObj == null){
				return;
			}

			// A profile image cannot react to a touch.
			if(!_item.crntComeOnObj.isPlayer){
				// モデルに対するタッチではない.
				return;
			}

			// The player's animator layer 0 is inspected.
			DyPlayer player = _item.crntComeOnObj.player;
			// The animator is reached through the player's model controller.
			Animator animator = player.ModelController.animator;

			// 待機モーション以外タッチに反応しない.
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			// Compares short-name hashes, so the wait state is matched by name without its layer
			// path.
			if(info.shortNameHash == Animator.StringToHash(gachaSetting.costumeWaitStateName)){
				
				// 変化中はなにもしない.
				AnimatorStateInfo next = animator.GetNextAnimatorStateInfo(0);
				// If a transition into any reaction state is under way, the touch is ignored, so
				// reactions do not stack.
				for(int i=0; i<gachaSetting.touchReactionStateNameList.Count; ++i){
					string name = gachaSetting.touchReactionStateNameList[i];
					// Compared by hash against each reaction name in the setting's list.
					if(next.shortNameHash == Animator.StringToHash(name)){
						return;
					}
				}

				// タッチに対するリアクション.
				int reactior = UnityEngine.Random.Range( 0, gachaSetting.touchReactionStateNameList.Count );
				// The integer Range excludes its upper bound, so the index is 0 to Count-1.
				string stateName = gachaSetting.touchReactionStateNameList[reactior];
				// The reaction starts with a blend time of 0.1.
				player.SetMotion( stateName, 0.1f, true, 0f );
			}
		}
	}
}
