/*
 * Drives a two-level stage selection screen: a scrollable list of worlds, then a list of stages in
 * which each stage can open a list of its areas beneath it. The rebuild coroutines copy the
 * server's world or stage data and filter it. They load more pooled item prefabs when the pool is
 * too small, then register the active items under list roots held by a SlideListController that is
 * created on first use. Items that are in no list stay parented to this view and inactive, and the
 * area code uses that parent to tell free pool items from used ones. The appear, leave, show and
 * hide coroutines play a layout animation before or after staggered per-item transitions, and the
 * m_isRebuilding and m_isOpenOrCloseArea flags report when such work is still running. Button
 * clicks update the view's own state first and then pass IDs on through the public Action
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LanbeTix;
using LanbeTix.Gfx;
using static LanbeTix.Math;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

using DyConst = LandeLor.Game.Dy.DyConst;

namespace LandeLor.Game.Dy {
	//===================================================================================
	// ■ ステージ選択
	//===================================================================================
	public class StgSelView : UIObject {
		
		//=======================================================================
		// 値
		//=======================================================================
		[SerializeField] private List<StgSelViewBtnParts> m_btnParts = null;		// ボタンパーツ
		/// <summary>
		/// Scroll view host; its GameObject also carries the SlideListController, and every list
		/// root created here is added to it as a view.
		/// </summary>
		[SerializeField] private LayoutUGUIScrollSupport m_stageListSp = null;		// ステージリスト
		/// <summary>
		/// May be null; Co_AppearStageSelect then skips the title UV update.
		/// </summary>
		[SerializeField] private RawImageEx m_imgStageSelectTitle = null;	// ステージ選択タイトル背景画像
		/// <summary>
		/// Seconds waited after starting one item's transition before starting the next, passed to
		/// WaitForSeconds in both list transition coroutines.
		/// </summary>
		[SerializeField, Range(0f, 20f)] private float m_transitionItemInterval = 0.05f;	// 項目トランジションの間隔
		
		/// <summary>
		/// Set to WorldSelect or StageSelect at the start of the matching rebuild coroutine.
		/// </summary>
		StgSelConst.Mode m_currentMode = StgSelConst.Mode.WorldSelect;		// 現在のモード

		DyConst.DifficultyType m_currentDifficulty = DyConst.DifficultyType.Normal;		// 現在の難易度タイプ

		/// <summary>
		/// Stays -1 until OnClick_Stage records a stage; OnClick_Area uses it to find the area
		/// item.
		/// </summary>
		int m_selectStageID = -1;		// 選択済みのステージID
		int m_selectAreaID = -1;		// 選択済みのエリアID

		/// <summary>
		/// Ten entries indexed by quest type value, filled in InitializeFromLayout and read in
		/// Co_AppearStageSelect.
		/// </summary>
		Rect[] m_uvStageSelectTitles;	// ステージ選択タイトルのuvテーブル

		/// <summary>
		/// Pools of loaded item prefabs. Rebuilds only add to them, and Co_Clear or OnDestroy frees
		/// them. Co_Restart must create them before any rebuild or transition reads them.
		/// </summary>
		List<StgSelWorldItem> m_worldItemList;			// ワールド項目リスト
		List<StgSelStageItem> m_stageItemList;			// ステージ項目リスト
		List<StgSelAreaItem> m_areaItemList;			// エリア項目リスト
		/// <summary>
		/// Copies of the last server lists, so the caller's own list is not held; GetStageData and
		/// RemoveAreaAll search the stage copy.
		/// </summary>
		List<NetBattleGetWorld.WorldData> m_worldDataList;	// ワールドデータリスト
		List<NetBattleGetStage.StageData> m_stageDataList;	// ステージデータリスト

		/// <summary>
		/// Backing field for listCtrl, filled on first access.
		/// </summary>
		SlideListController m_listCtrl;		// 表示リスト
		/// <summary>
		/// Written by OnClick_Stage and OnClick_Area from the clicked item's TransmitRoot; null
		/// when the item was not found.
		/// </summary>
		TransmitRoot m_selectedItem = null;	// 選択項目

		/// <summary>
		/// True from the start to the end of a rebuild coroutine, which spans at least one frame,
		/// so callers poll isRebuilding to know when the list is ready.
		/// </summary>
		bool m_isRebuilding = false;		// 再構築中か

		/// <summary>
		/// Show mode handed to each area item; changed by OnClick_ShowMode.
		/// </summary>
		StgSelConst.ShowMode m_currentShowMode = StgSelConst.ShowMode.Basic;

		//=======================================================================
		// プロパティ
		//=======================================================================
		SlideListController listCtrl {
			// Looks up the SlideListController on the scroll host once, adds one if the GameObject
			// has none, and caches it.
			get {
				if (m_listCtrl == null)
				{
					m_listCtrl = m_stageListSp.gameObject.GetComponent<SlideListController> ();
					if (m_listCtrl == null)
					{
						m_listCtrl = m_stageListSp.gameObject.AddComponent<SlideListController>();
					}
				}
				return m_listCtrl;
			}
		}

		// 再構築中か
		public bool isRebuilding {
			get { return m_isRebuilding; }
		}
		
		// 現在のモード
		public StgSelConst.Mode currentMode {
			get { return m_currentMode; }
		}

		// 現在の難易度タイプ
		public DyConst.DifficultyType currentDifficulty {
			get { return m_currentDifficulty; }
		}

		public StgSelConst.ShowMode currentShowMode{ get{ return m_currentShowMode; } }

		// 選択済みのステージID
		public int selectStageID {
			get { return m_selectStageID; }
		}

		// 選択済みのエリアID
		public int selectAreaID {
			get { return m_selectAreaID; }
		}

		//=======================================================================
		// デリゲート
		//=======================================================================
		public Action<int> onClickDifficulty { get; set; }		// 難易度ボタン押下時
		public Action<int> onClickShowMode{ get; set; }

		/// <summary>
		/// The OnClick_ methods call these only when they are non-null, so a callback left unset
		/// drops that click after the view's own state has been updated.
		/// </summary>
		public Action<int> onClickRanking { get; set; }			// ランキングボタン押下時
		public Action<int> onClickReward { get; set; }			// 報酬ボタン押下時
		public Action<int> onClickWorld { get; set; }			// ワールドボタン押下時
		public Action<int> onClickStage { get; set; }			// ステージボタン押下時
		public Action<int> onClickArea { get; set; }			// エリアボタン押下時
		public Action onClickBackWorldSelect { get; set; }	// ワールド選択に戻るボタン押下時

		/// <summary>
		/// Ranking event data read by IsRankingTarget; Co_Restart clears it, and while it is null
		/// no area counts as a ranking target.
		/// </summary>
		public NetEventGetRanking NetEventRanking = null;

		//=======================================================================
		// オーバーライド
		//=======================================================================
		protected override void OnDestroy () {
			base.OnDestroy ();

			// Unlike Co_Clear, this frees items synchronously and null-checks each entry and its
			// GameObject; the casts to UnityEngine.Object make the comparison use Unity's
			// destroyed-object equality.
			if (m_worldItemList != null) {
				for (int i = 0; i < m_worldItemList.Count; i++)
				{
					if (m_worldItemList[i] != (UnityEngine.Object)null)
					{
						GameObject item = m_worldItemList[i].gameObject;
						if (item != (UnityEngine.Object)null)
						{
							// 項目解放
							GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.StgSelWorldItem, item);
						}
					}
				}

				// Lists are emptied but left non-null.
				m_worldItemList.Clear ();
			}

			if (m_stageItemList != null) {
				for (int i = 0; i < m_stageItemList.Count; i++)
				{
					if (m_stageItemList[i] != (UnityEngine.Object)null)
					{
						GameObject item = m_stageItemList[i].gameObject;
						if (item != (UnityEngine.Object)null)
						{
							// 項目解放
							GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.StgSelStageItem, item);
						}
					}
				}
				
				m_stageItemList.Clear ();
			}

			if (m_areaItemList != null) {
				for (int i = 0; i < m_areaItemList.Count; i++)
				{
					if (m_areaItemList[i] != (UnityEngine.Object)null)
					{
						GameObject item = m_areaItemList[i].gameObject;
						if (item != (UnityEngine.Object)null)
						{
							// 項目解放
							GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.StgSelAreaItem, item);
						}
					}
				}
				
				m_areaItemList.Clear ();
			}
		}
		
		// レイアウトから初期化
		public override bool InitializeFromLayout (Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout (layout, uvMan);
			
			// ステージ選択タイトル画像のUV取得
			m_uvStageSelectTitles = new Rect[ 10 ];
			// Only the indices equal to the Normal and Event quest type values get a texture name;
			// every other index is looked up with an empty name, and any lookup that returns null
			// leaves a zero-size rect.
			for (int i = 0; i < m_uvStageSelectTitles.Length; i++) {

				// クエストタイプに対するデータ名生成
				string DATA_NAME = string.Empty;

				switch (i) {
					case (int)(DyConst.QuestType.Normal): DATA_NAME = "stg_sel_title"; break;
					case (int)(DyConst.QuestType.Event): DATA_NAME = "stg_sel_title_event"; break;
				}

				TexUVData uvData = uvMan.GetUVData( DATA_NAME );
				if(uvData != null) {
					// Converts the texture UV entry into a Unity UV rect for RawImage.uvRect.
					m_uvStageSelectTitles[i] = LayoutUGUIUtility.MakeUnityUVRect( uvData );
				} else {
					m_uvStageSelectTitles[i] = new Rect(0.0f,0.0f,0.0f,0.0f);
				}
			}
			
			return true;
		}

		//================================================================
		// 再構築
		//================================================================
		public override IEnumerator Co_Restart () {
			AddRefreshCount ();
			// Fresh empty pools, bracketed by the base class refresh counter; the rebuild,
			// transition and area code read these lists without null checks, so this must run
			// first.
			m_worldItemList = new List<StgSelWorldItem> ();
			m_stageItemList = new List<StgSelStageItem> ();
			m_areaItemList = new List<StgSelAreaItem> ();
			NetEventRanking = null;
			SubRefreshCount ();
			yield break;
		}

		//================================================================
		// 破棄
		//================================================================
		public override IEnumerator Co_Clear () {
			AddRefreshCount ();
			
			// Items are freed one after another through a coroutine, and each list is then set to
			// null, so Co_Restart has to run again before the view can be rebuilt.
			if (m_worldItemList != null) {
				for (int i = 0; i < m_worldItemList.Count; i++)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.StgSelWorldItem, m_worldItemList[i].gameObject));
				}

				m_worldItemList.Clear ();
				m_worldItemList = null;
			}

			if (m_stageItemList != null) {
				for (int i = 0; i < m_stageItemList.Count; i++)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.StgSelStageItem, m_stageItemList[i].gameObject));
				}

				m_stageItemList.Clear ();
				m_stageItemList = null;
			}

			if (m_areaItemList != null) {
				for (int i = 0; i < m_areaItemList.Count; i++)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.StgSelAreaItem, m_areaItemList[i].gameObject));
				}
				
				m_areaItemList.Clear ();
				m_areaItemList = null;
			}

			SubRefreshCount ();
		}

		//================================================================
		// ワールド選択画面 - 再構築
		//================================================================
		public void RebuildWorldSelect (int _eventID, List<NetBattleGetWorld.WorldData> _worldDataList) {
			// Starts the coroutine and returns at once; isRebuilding tells when it has finished.
			StartCoroutine(Co_RebuildWorldSelect (_eventID, _worldDataList));
		}

		public IEnumerator Co_RebuildWorldSelect (int _eventID, List<NetBattleGetWorld.WorldData> _worldDataList) {
			// Raised before any yield and cleared only after the scroll reset at the end.
			m_isRebuilding = true;
			m_currentMode = StgSelConst.Mode.WorldSelect;
			
			// Copies the incoming list into the held list instead of keeping the caller's
			// reference; a null argument gives an empty list.
			if (m_worldDataList == null) {
				m_worldDataList = new List<NetBattleGetWorld.WorldData> ();
			}
			
			m_worldDataList.Clear ();
			if (_worldDataList != null) {
				m_worldDataList.AddRange (_worldDataList);
			}
			
			// スクロール位置リセット
			ResetScrollPosition ();
			
			// 解放中に操作できないようにしておく
			RemoveWorldAll ();
			// Every item, including area items for the stages in the held stage data, is taken out
			// of its list root and parented back to this view, which puts it back in the pool
			// state the rebuild and area code expect.
			RemoveStageAll ();
			RemoveAreaAll ();
			
			// 有効なワールドデータのリスト作成
			List<NetBattleGetWorld.WorldData> netValidWorldDataList = new List<NetBattleGetWorld.WorldData> ();
			// Only unlocked worlds are shown; locked ones leave no gap in the list.
			for (int i = 0; i < m_worldDataList.Count; i++)
			{
				NetBattleGetWorld.WorldData worldData = m_worldDataList [i];
				if (worldData.isUnlocked)
				{
					netValidWorldDataList.Add (worldData);
				}
			}

			// ワールドデータ数と表示用のリストの差のだけ追加する
			int diffCount = netValidWorldDataList.Count - m_worldItemList.Count;
			// The pool grows only by the shortfall. For example, 5 unlocked worlds and 3 pooled
			// items load 2 more. With 2 worlds and 3 items nothing is loaded, and the loop below
			// leaves the third item inactive.
			if (0 < diffCount)
			{
				yield return StartCoroutine (Co_AddWorldItem (diffCount));
			}

			// 全項目をリストへ登録
			QuestListRoot listRoot = GetWorldListRoot ();
			// Each item is activated only if its index is below the filtered count, so extra pool
			// items stay hidden.
			for (int i = 0; i < m_worldItemList.Count; i++)
			{
				StgSelWorldItem item = m_worldItemList[i];
				
				// リストにないものは非アクティブ化するだけ
				item.gameObject.SetActive(i < netValidWorldDataList.Count);
				// Item i shows world i of the filtered list, so the display keeps the server order
				// of the unlocked worlds.
				if (item.gameObject.activeSelf)
				{
					// データ作る
					NetBattleGetWorld.WorldData data = netValidWorldDataList[i];
					
					// アイテム設定
					item.eventID = _eventID;
					item.worldData = data;
					item.ResetButton ();
					item.UpdateDisplay ();
					
					// リストに追加
					listRoot.childSize = item.size;
					listRoot.AddChild (item.transform as RectTransform);
				}
			}

			// The controller update and the scroll snap to the top (normalized y of 1) run one
			// frame after the items were registered.
			yield return null;

			// 最初の更新
			listCtrl.Update ();
			var sr = listCtrl.scrollSp.GetComponent<UnityEngine.UI.ScrollRect> ();
			sr.normalizedPosition = new Vector2 (0.0f, 1.0f);

			m_isRebuilding = false;
		}

		//================================================================
		// ステージ選択画面 - 再構築
		//================================================================
		public void RebuildStageSelect (int _worldID, DyConst.DifficultyType _difficulty, List<NetBattleGetStage.StageData> _stageDataList) {
			StartCoroutine (Co_RebuildStageSelect(_worldID,_difficulty,_stageDataList));
		}

		public IEnumerator Co_RebuildStageSelect (int _worldID, DyConst.DifficultyType _difficulty, List<NetBattleGetStage.StageData> _stageDataList) {
			m_isRebuilding = true;
			m_currentMode = StgSelConst.Mode.StageSelect;
			
			if (m_stageDataList == null) {
				m_stageDataList = new List<NetBattleGetStage.StageData> ();
			}
			
			m_stageDataList.Clear ();
			if (_stageDataList != null) {
				m_stageDataList.AddRange (_stageDataList);
			}
			
			// スクロール位置リセット
			ResetScrollPosition ();
			
			// 解放中に操作できないようにしておく
			RemoveWorldAll ();
			RemoveStageAll ();
			RemoveAreaAll ();
			
			// 有効なステージデータのリスト作成
			List<NetBattleGetStage.StageData> netValidStageDataList = new List<NetBattleGetStage.StageData> ();
			// Stages are taken in order up to and including the first uncleared one. For example,
			// cleared, cleared, uncleared, uncleared gives three visible stages, and if every
			// stage is cleared all of them are shown.
			for (int i = 0; i < m_stageDataList.Count; i++)
			{
				NetBattleGetStage.StageData stageData = m_stageDataList [i];
				netValidStageDataList.Add (stageData);
				if (!stageData.IsCleared ())
				{
					// 最新のクリアしてないステージまで
					break;
				}
			}
			
			// ステージデータ数と表示用のリストの差のだけ追加する
			int diffCount = netValidStageDataList.Count - m_stageItemList.Count;
			// Same pool growth as for worlds: only the shortfall between visible stages and pooled
			// stage items is loaded.
			if (0 < diffCount)
			{
				yield return StartCoroutine (Co_AddStageItem (diffCount));
			}

			// 親のTransformセットを解除する
			for (int iQLR = 0; iQLR < listCtrl.rootCount; iQLR++)
			{
				// Every root the controller holds has its base offset reset to zero and is updated
				// before the stage items are registered.
				QuestListRoot QLR = listCtrl.GetRoot(iQLR);
				if((UnityEngine.Object)null != QLR)
				{
					QLR.baseOffset = Vector2.zero;
					QLR.DoUpdate();
				}
			}

			// 全ステージリストの登録
			QuestListRoot listRoot = GetStageListRoot ();
			for (int i = 0; i < m_stageItemList.Count; i++)
			{
				StgSelStageItem item = m_stageItemList [i];
				
				// リストにないものは非アクティブ化するだけ
				item.gameObject.SetActive(i < netValidStageDataList.Count);
				if (item.gameObject.activeSelf)
				{
					// データ作る
					NetBattleGetStage.StageData data = netValidStageDataList[i];
					
					// アイテム設定
					item.diffType = _difficulty;
					item.worldID = _worldID;
					item.stageData = data;
					item.UpdateDisplay ();
					// Items are set up with the new difficulty argument, while m_currentDifficulty
					// is stored only after the one-frame wait below.
					item.ForceOffIdle ();	// 強制的に非点灯
					
					// リストに追加
					listRoot.childSize = item.size;
					listRoot.AddChild (item.transform as RectTransform);
				}
			}

			yield return null;

			// 最初の更新
			listCtrl.Update ();

			// 難易度データの特定(CONTENT_ID1 と CONTENT_ID2 の要素)
			m_currentDifficulty = _difficulty;

			// 難易度ボタンの更新
			UpdateDifficultyButtons ();

			// スクロールを最上に
			var sr = listCtrl.scrollSp.GetComponent<UnityEngine.UI.ScrollRect>();
			sr.normalizedPosition = new Vector2(0.0f,1.0f);

			// 難易度ボタンすべてを見えないようにしておく
			for (int i = 0; i < m_btnParts.Count; i++) {
				var btn = m_btnParts[i];
				if( btn.partsType == StgSelViewBtnParts.PartsType.Difficulty ) {
					btn.SetVisible( false );
				}
			}
			
			// Difficulty buttons come back only when the first stage offers more than one
			// difficulty, and then only those whose difficulty is a key in that stage's
			// dictionary. For example, the keys Normal and Hard show those two buttons, while a
			// single key or an empty stage list leaves all of them hidden.
			if( 0 < m_stageDataList.Count ) {
				var stageData = m_stageDataList[0];
				if( 1 < stageData.diffStageDic.Count ) {
					foreach(var difType in stageData.diffStageDic.Keys ) {
						for (int i = 0; i < m_btnParts.Count; i++) {
							var btn = m_btnParts[i];
							if( btn.partsType == StgSelViewBtnParts.PartsType.Difficulty
							&& btn.difficulty == difType ) {
								btn.SetVisible( true );
							}
						}
					}
				}
			}

			m_isRebuilding = false;
		}

		// ワールド項目を追加する
		IEnumerator Co_AddWorldItem (int count) {

			// Loads count prefabs one at a time; the code relies on the load callback having set
			// item by the time the yield returns, then wires the click handler and the parent
			// before adding the item to the pool.
			for (int i = 0; i < count; i++)
			{
				// プレハブ取得する
				StgSelWorldItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref (UIAssetManager.Type.StgSelWorldItem, delegate (GameObject loadObj) 
				{
					item = loadObj.GetComponent< StgSelWorldItem > (); 
				}, true));

				// 必要な情報を登録
				item.OnClickWorld = OnClick_World;

				// 親を登録
				item.transform.SetParent (this.transform, false);

				// リストに保持しておく
				m_worldItemList.Add (item);
			}
		}

		// ステージ項目を追加する
		IEnumerator Co_AddStageItem (int count) {
			
			// Stage items get both the stage click and the ranking click wired to this view's
			// handlers.
			for (int i = 0; i < count; i++)
			{
				// プレハブ取得する
				StgSelStageItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref (UIAssetManager.Type.StgSelStageItem, delegate (GameObject loadObj) 
				{
					item = loadObj.GetComponent< StgSelStageItem > (); 
				}, true));
				
				// 必要な情報を登録
				item.OnClickStage = OnClick_Stage;
				item.OnClickRank = OnClick_Ranking;
				
				// 親を登録
				item.transform.SetParent (this.transform, false);
				
				// リストに保持しておく
				m_stageItemList.Add (item);
			}
		}

		// エリア項目を追加する
		IEnumerator Co_AddAreaItem (int count) {
			
			// Area items pass both area clicks and reward clicks to this view.
			for (int i = 0; i < count; i++)
			{
				// プレハブ取得する
				StgSelAreaItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref (UIAssetManager.Type.StgSelAreaItem, delegate (GameObject loadObj) 
				                                                 { 	item = loadObj.GetComponent< StgSelAreaItem > (); }, true));
				
				// 必要な情報を登録
				item.OnClickArea = OnClick_Area;
				item.OnClickReward = OnClick_Reward;
				
				// 親を登録
				item.transform.SetParent (this.transform, false);
				
				// リストに保持しておく
				m_areaItemList.Add (item);
			}
		}

		// 有効なワールドを全て削除する
		void RemoveWorldAll () {
			// Detaches every pooled world item from the world root, parents it to this view and
			// deactivates it, whether or not it was in the list.
			var listRoot = GetWorldListRoot ();
			for (int i = 0; i < m_worldItemList.Count; i++)
			{
				var item = m_worldItemList[i];
				listRoot.RemoveChild (item.transform as RectTransform);
				// なくなってしまったら解放中に可視状態で残ってしまうので解除
				item.transform.SetParent (this.transform, false);
				item.gameObject.SetActive (false);
				listRoot.childSize = item.size;
			}
		}
		// 有効なステージを全て削除する
		void RemoveStageAll () {
			var listRoot = GetStageListRoot ();
			for (int i = 0; i < m_stageItemList.Count; i++)
			{
				var item = m_stageItemList[i];
				listRoot.RemoveChild (item.transform as RectTransform);
				// なくなってしまったら解放中に可視状態で残ってしまうので解除
				item.transform.SetParent (this.transform, false);
				item.gameObject.SetActive (false);
				listRoot.childSize = item.size;
			}
		}
		// 有効なエリアを全て削除する
		void RemoveAreaAll () {
			// Area roots are looked up by the stage indices in the stage data held at the time of
			// the call, and only roots that already exist are reset and emptied; before any stage
			// data arrives this does nothing.
			if (m_stageDataList != null) {
				for (int i = 0; i < m_stageDataList.Count; ++i)
				{
					var stageData = m_stageDataList[i];
					int stageList = StgSelConst.GetAreaListRootID (stageData.index);
					var listRoot = listCtrl.GetRootByID (stageList) as SlideListRoot;
					if (listRoot != null) {
						listRoot.Reset();
						for (int j = 0; j < m_areaItemList.Count; j++)
						{
							var item = m_areaItemList[j];
							listRoot.RemoveChild (m_areaItemList[j].transform as RectTransform);
							// なくなってしまったら解放中に可視状態で残ってしまうので解除
							item.transform.SetParent (this.transform, false);
							item.gameObject.SetActive (false);
							listRoot.childSize = item.size;
						}
					}
				}
			}
		}

		// ワールドリストのルートを取得する
		QuestListRoot GetWorldListRoot () {
			// Returns the world root, creating a top-level (hierarchy 0) QuestListRoot and adding
			// it as a scroll view the first time.
			int worldListId = StgSelConst.GetWorldListRootID ();
			var root = listCtrl.GetRootByID (worldListId);
			if (root == null) {
				// ワールドリストがないので作る
				root = CreateMainListRoot ();
				root.id = worldListId;
				root.hierarchy = 0;
				m_stageListSp.AddView (root.gameObject);
			}
			return root;
		}
		// ステージリストのルートを取得する
		QuestListRoot GetStageListRoot () {
			// Same as GetWorldListRoot but under the stage list ID, so world and stage lists keep
			// separate roots.
			int worldListId = StgSelConst.GetStageListRootID();
			var root = listCtrl.GetRootByID (worldListId);
			if (root == null) {
				// ステージリストがないので作る
				root = CreateMainListRoot ();
				root.id = worldListId;
				root.hierarchy = 0;
				m_stageListSp.AddView (root.gameObject);
			}
			return root;
		}
		// エリアリストのルートを取得する
		SlideListRoot GetAreaListRoot (int stageID) {
			// Area roots exist per stage: the ID comes from the stage number, and a missing root
			// is created as a hierarchy 1 SlideListRoot that the open code later anchors to a
			// stage item through baseParent.
			int areaListId = StgSelConst.GetAreaListRootID (stageID);
			var root = listCtrl.GetRootByID (areaListId) as SlideListRoot;
			if (root == null) {
				// エリアリストがないので作る
				root = CreateSubListRoot ();
				root.id = areaListId;
				root.hierarchy = 1;
				m_stageListSp.AddView (root.gameObject);
			}
			return root;
		}

		//================================================================
		// ワールド選択画面(トランジション)
		//================================================================

		// 非表示の状態から表示状態へ - 出現アニメ
		public void AppearWorldSelect (bool _isFromStageSelect) {
			StartCoroutine (Co_AppearWorldSelect (_isFromStageSelect));
		}

		private IEnumerator Co_AppearWorldSelect (bool _isFromStageSelect) {
			// The transition counter goes up for the whole coroutine and comes down only after the
			// layout animation and every item transition have finished.
			AddTransitionCount ();
			
			// 共通アニメ再生
			if(_isFromStageSelect) {
				// The entry animation differs when coming back from stage select.
				m_animInOutAbs.StartSiblingAnimGoStop("go_in_07", "st_in_07");
			}else{
				m_animInOutAbs.StartSiblingAnimGoStop("go_in", "st_in");
			}
			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null; 
			}
			
			// ワールド一覧登場
			yield return StartCoroutine (Co_TransitionWorldList (true));

			SubTransitionCount ();
			yield break;
		}

		// 表示状態から非表示状態へ - 退場アニメ
		public void LeaveWorldSelect (bool _isToStageSelect, CommonMenu2 _comMenu = null) {
			StartCoroutine (Co_LeaveWorldSelect (_isToStageSelect, _comMenu));
		}
		
		private IEnumerator Co_LeaveWorldSelect (bool _isToStageSelect, CommonMenu2 _comMenu) {
			AddTransitionCount ();
			
			// ワールド一覧退場
			yield return StartCoroutine (Co_TransitionWorldList (false));
			
			// コモンメニュー挿げ替え要求
			if(_comMenu != null){
				// The common menu is asked to leave before the animation and awaited only after
				// it, so both slide out at the same time.
				_comMenu.slideMgr.Leave (null);
			}
			
			// 共通アニメ再生
			if(_isToStageSelect) {
				// Going on to stage select uses the plain out pair; any other destination uses the
				// out_05 pair.
				m_animInOutAbs.StartSiblingAnimGoStop("go_out", "st_out");
			}else{
				m_animInOutAbs.StartSiblingAnimGoStop("go_out_05", "st_out_05");
			}
			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}	
			
			// コモンメニュー挿げ替え
			if(_comMenu != null){
				while(_comMenu.slideMgr.isShow) { 
					yield return null;	//コモンメニューが挿げ替えられるのを待つ
				}
			}

			SubTransitionCount ();
			yield break;
		}
		
		//================================================================
		// ステージ選択画面(トランジション)
		//================================================================
		
		// 非表示の状態から表示状態へ - 出現アニメ
		public void AppearStageSelect (bool _isFromWorldSelect) {
			StartCoroutine (Co_AppearStageSelect (_isFromWorldSelect));
		}

		private IEnumerator Co_AppearStageSelect (bool _isFromWorldSelect) {
			AddTransitionCount ();

			// ステージ一覧ラベルの更新
			Database db = LanbeTix.SingletonBehaviour<Database>.Instance;
			if (null != m_imgStageSelectTitle) {
				// Picks the title UV by the quest type of the current sortie's play area; that
				// value must fall within the ten table entries.
				m_imgStageSelectTitle.uvRect = m_uvStageSelectTitles[ (int)db.school.sortieData.playAreaID.questType ];
			}

			// 共通アニメ再生
			if(_isFromWorldSelect) {
				m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_in_02");
			}else{
				m_animInOutAbs.StartSiblingAnimGoStop("go_in_04", "st_in_04");
			}
			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null; 
			}

			// ステージ一覧登場
			yield return StartCoroutine (Co_TransitionStageList (true));

			SubTransitionCount ();
			yield break;
		}
		
		// 表示状態から非表示状態へ - 退場アニメ
		public void LeaveStageSelect (bool _isToWorldSelect, CommonMenu2 _comMenu = null) {
			StartCoroutine (Co_LeaveStageSelect (_isToWorldSelect, _comMenu));
		}

		private IEnumerator Co_LeaveStageSelect (bool _isToWorldSelect, CommonMenu2 _comMenu) {
			AddTransitionCount ();
			
			// ステージ一覧退場
			yield return StartCoroutine (Co_TransitionStageList (false));
			
			// コモンメニュー挿げ替え要求
			if(_comMenu != null){
				_comMenu.slideMgr.Leave (null);
			}
			
			// 共通アニメ再生
			if(_isToWorldSelect) {
				// Going back to world select uses the out_06 pair; any other destination uses the
				// out_02 pair.
				m_animInOutAbs.StartSiblingAnimGoStop("go_out_06", "st_out_06");
			}else{
				m_animInOutAbs.StartSiblingAnimGoStop("go_out_02", "st_out_02");
			}
			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}	
			
			// コモンメニュー挿げ替え
			if(_comMenu != null){
				while(_comMenu.slideMgr.isShow) { 
					yield return null;	//コモンメニューが挿げ替えられるのを待つ
				}
			}

			SubTransitionCount ();
			yield break;
		}

		//================================================================
		// ワールド選択画面(トランジション)
		//================================================================
		
		// 非表示の状態から表示状態へ - 出現アニメ
		public void ShowWorldSelect () {
			StartCoroutine (Co_ShowWorldSelect ());
		}
		
		private IEnumerator Co_ShowWorldSelect () {
			// Unlike AppearWorldSelect, the labels here come from constants and do not depend on
			// where the screen came from.
			AddTransitionCount ();

			// 共通アニメ再生
			m_animInOutAbs.StartSiblingAnimGoStop (ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying()) {
				yield return null; 
			}
			
			// ワールド一覧登場
			yield return StartCoroutine (Co_TransitionWorldList (true));
			
			SubTransitionCount ();
			yield break;
		}
		
		// 表示状態から非表示状態へ - 退場アニメ
		public void HideWorldSelect () {
			StartCoroutine (Co_HideWorldSelect ());
		}
		
		private IEnumerator Co_HideWorldSelect () {
			AddTransitionCount ();
			
			// ワールド一覧退場
			yield return StartCoroutine (Co_TransitionWorldList (false));

			// 共通アニメ再生
			m_animInOutAbs.StartSiblingAnimGoStop (ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			
			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying()) {
				yield return null;
			}	
			
			SubTransitionCount ();
			yield break;
		}

		//================================================================
		// ステージ選択画面(トランジション)
		//================================================================
		
		// 非表示の状態から表示状態へ - 出現アニメ
		public void ShowStageSelect () {
			StartCoroutine (Co_ShowStageSelect ());
		}
		
		private IEnumerator Co_ShowStageSelect () {
			// Show plays the out_03 pair, and HideStageSelect plays the matching in_03 pair after
			// the items have left.
			AddTransitionCount ();
			
			// 共通アニメ再生
			m_animInOutAbs.StartSiblingAnimGoStop("go_out_03", "st_out_03");

			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying()) {
				yield return null; 
			}

			// ステージ一覧登場
			yield return StartCoroutine (Co_TransitionStageList (true));

			SubTransitionCount ();
			yield break;
		}
		
		// 表示状態から非表示状態へ - 退場アニメ
		public void HideStageSelect () {
			StartCoroutine (Co_HideStageSelect ());
		}
		
		private IEnumerator Co_HideStageSelect () {
			AddTransitionCount ();
			
			// ステージ一覧退場
			yield return StartCoroutine (Co_TransitionStageList (false));

			// 共通アニメ再生
			m_animInOutAbs.StartSiblingAnimGoStop("go_in_03", "st_in_03");

			// アニメ終了待ち
			while (m_animInOutAbs.IsPlaying()) {
				yield return null;
			}

			SubTransitionCount ();
			yield break;
		}
		 
		//================================================================
		// トランジション処理
		//================================================================
		// ワールド項目登場退場
		IEnumerator Co_TransitionWorldList (bool isAppear) {

			List<StgSelWorldItem> transitionItems = new List<StgSelWorldItem> ();

			for (int i = 0; i < m_worldItemList.Count; i++)
			{
				StgSelWorldItem item = m_worldItemList [i];
				// Only active items that still have a parent are animated, and each start is
				// followed by a wait of m_transitionItemInterval seconds. For example, 4 items at
				// 0.05 start at 0, 0.05, 0.1 and 0.15 s, with a last 0.05 s wait before the finish
				// check.
				if (item.gameObject.activeSelf && item.transform.parent != null)
				{
					// トランジション開始
					if (isAppear)
					{
						item.AppearMain ();
					} else
					{
						item.LeaveMain ();
					}

					transitionItems.Add (item);
					yield return new WaitForSeconds (m_transitionItemInterval);
				}
			}
			
			// 全項目トランジション終了待ち
			for (int i = 0; i < transitionItems.Count; i++)
			{
				// Waits on the started items one at a time; since all of them are already running,
				// the wait ends when the slowest one finishes.
				while (transitionItems [i].isPlayTransition)
				{
					yield return null;
				}
			}
		}
		// ステージ項目登場退場
		IEnumerator Co_TransitionStageList (bool isAppear) {
			
			List<StgSelStageItem> transitionItems = new List<StgSelStageItem> ();
			
			for (int i = 0; i < m_stageItemList.Count; i++)
			{
				StgSelStageItem stageItem = m_stageItemList [i];
				if (stageItem.gameObject.activeSelf && stageItem.transform.parent != null)
				{
					// トランジション開始
					if (isAppear)
					{
						stageItem.AppearMain ();
						// Area items whose stageID matches this stage are animated together with
						// it, but only stage items are added to the wait list below.
						for (int j = 0; j < m_areaItemList.Count; j++)
						{
							StgSelAreaItem areaItem = m_areaItemList [j];
							if(areaItem.gameObject.activeSelf && stageItem.stageID == areaItem.stageID)
							{
								areaItem.AppearMain ();
							}
						}
					} else
					{
						stageItem.LeaveMain ();
						for (int j = 0; j < m_areaItemList.Count; j++)
						{
							StgSelAreaItem areaItem = m_areaItemList [j];
							if(areaItem.gameObject.activeSelf && stageItem.stageID == areaItem.stageID)
							{
								areaItem.LeaveMain ();
							}
						}
					}
					
					transitionItems.Add (stageItem);
					yield return new WaitForSeconds (m_transitionItemInterval);
				}
			}
			
			// 全項目トランジション終了待ち
			for (int i = 0; i < transitionItems.Count; i++)
			{
				while (transitionItems [i].isPlayTransition)
				{
					yield return null;
				}
			}

		}

		//================================================================
		// オーバーライド
		//================================================================
		
		// アニメーションターゲットとなるレイアウトをを見つける
		protected override void FindAppearLeaveAnimAbsolute () {
			// Every appear, leave, show and hide coroutine plays its labels on this layout and
			// polls IsPlaying on it.
			this.m_animInOutAbs = layoutRuntime.Layout.FindViewByExId( "root_1_stage_select_base" ) as AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimGoStop("go_in","go_in");	// オブジェクトの初期状態表示
		}
		
		// サイズを計算
		protected override void CalcSize () {
			// ダミー
		}

		//================================================================
		// データ取得
		//================================================================
		public NetBattleGetStage.StageData GetStageData (int stageID) {
			// Linear search by stage index; returns null if no stage data has been received or no
			// entry matches.
			if (m_stageDataList != null)
			{
				for (int i = 0; i < m_stageDataList.Count; i++)
				{
					var stageData = m_stageDataList[i];
					if (stageData.index == stageID)
					{
						return stageData;
					}
				}
			}
			return null;
		}

		// エリアデータ取得
		// 難易度から → EASY_CONTENT_ID1 or EASY_CONTENT_ID2 → エリアデータにアクセスする
		public NetBattleGetStage.AreaData GetAreaData (DyConst.DifficultyType difficulty, int stageID, int areaID)
		{
			// ステージ難易度データの特定
			NetBattleGetStage.StageDifficultyData stageDifficutyData = GetStageDifficultyData(difficulty, stageID);

			// エリアデータのリストから対象のエリアデータを探す
			if (stageDifficutyData != null)
			{
				// Searches the area list of the chosen difficulty, which GetStageDifficultyData
				// replaces with Normal when the stage lacks it; null when the stage or the area
				// index is not found.
				List<NetBattleGetStage.AreaData> netAreaDataList = stageDifficutyData.areaList;
				for (int i = 0; i < netAreaDataList.Count; i++)
				{
					NetBattleGetStage.AreaData netAreaData = netAreaDataList[i];
					if (netAreaData.index == areaID)
					{
						// 見つかったら返す
						return netAreaData;
					}
				}
			}
			return null;
		}

		public bool IsRankingTarget( int _areaID )
		{
			// With no ranking event loaded, no area is a target.
			if( NetEventRanking == null ) return false;
			// タイプ1		1:射撃。2:格闘。
			// タイプ2		3：レンティス中央校舎。4：レンティス南地区。
			int typeID = NetEventRanking.retRankingGroupID;
			// Group 1 matches areas 1 and 2; group 2 and every other group value match areas 3 and
			// 4. For example, group 7 with area 3 returns true, and group 1 with area 3 returns
			// false.
			switch ( typeID ) {
			case 1:	// タイプ1
				switch (_areaID) {
				case 1:// 射撃。
				case 2:// 格闘。
					return true;
				default:return false;
				}
			case 2:	// タイプ2
			default:
				switch (_areaID) {
				case 3:	// レンティス中央校舎。
				case 4:	// レンティス南地区。
					return true;
				default:return false;
				}
			}
		}

		public void SetEnableBackWorldSelect(bool _isEnable) {
			// Shows or hides every button part of the back-to-world-select type; a null parts list
			// is ignored.
			if( m_btnParts != null ) {
				for (int i = 0; i < m_btnParts.Count; i++) {
					var btn = m_btnParts[i];
					if( btn.partsType == StgSelViewBtnParts.PartsType.BackWorldSelect ) {
						btn.SetVisible(_isEnable);
					}
				}
			}
		}

		// エリアリストを開く、エリアリストを閉じるが同時に実行されているか。
		public bool m_isOpenOrCloseArea = false;
		/// <summary>
		/// Shared by the three area coroutines; each sets it at the start and clears it on every
		/// exit path.
		/// </summary>
		public bool isOpenOrCloseArea{ get{ return m_isOpenOrCloseArea; } }
	
		/// <summary>
		/// Target anchored position for co_easing_scroll_anchoredPos, set just before that
		/// coroutine starts.
		/// </summary>
		private Vector2 m_easing_target_scroll_anchored = Vector2.zero;
		
		//--------------------------------------------------------
		// 指定されたステージをオープン、もう一方をクローズ
		public void OpenCloseAreaList(int _openStage, int _closeStage)
		{
			StartCoroutine(co_openclose_arealsit(_openStage, _closeStage));
		}

		// ステージ難易度データの特定
		NetBattleGetStage.StageDifficultyData GetStageDifficultyData(DyConst.DifficultyType _difficulty, int _stageID)
		{
			// Gives the stage's entry for the requested difficulty, or its Normal entry when that
			// difficulty is missing; null only when the stage itself is not found.
			var stageData = GetStageData (_stageID);
			if( stageData != null ) {
				NetBattleGetStage.StageDifficultyData stageDifficutyData = null;
				if( !stageData.diffStageDic.TryGetValue ( _difficulty, out stageDifficutyData) 	) {
					stageDifficutyData = stageData.diffStageDic[ DyConst.DifficultyType.Normal ];
				}

				return stageDifficutyData;
			}
			return null;
		}

		private IEnumerator co_easing_scroll_anchoredPos(float _duration, UnityEngine.Events.UnityAction _end_call)
		{
			var scrollRect = listCtrl.scrollSp.GetComponent<UnityEngine.UI.ScrollRect>();

			// The start position is captured once, so each frame interpolates from it to the
			// target rather than from the last frame's position.
			Vector2 vPreAnchoredPos = scrollRect.content.anchoredPosition;
			float deltaTime = 0.0f;
			bool bEndEasing = false;
			while( !bEndEasing ) {

				// t is elapsed time over duration, clamped to 1; for example, a duration of 0.4
				// with 0.1 s elapsed gives 0.25. The pass with t clamped writes the target and
				// ends without another yield.
				float easingT = deltaTime / _duration;
				if( 1.0f <= easingT ) {
					easingT = 1.0f;
					bEndEasing = true;
				}

				float nx = Tween.EasingInOutSine(vPreAnchoredPos.x, m_easing_target_scroll_anchored.x, easingT);
				float ny = Tween.EasingInOutSine(vPreAnchoredPos.y, m_easing_target_scroll_anchored.y, easingT);

				scrollRect.content.anchoredPosition = new Vector2(nx, ny);

				if( !bEndEasing ) {
					yield return null;
					// Time is added after the yield, so the first pass uses t = 0 and writes the
					// start position.
					deltaTime += Time.deltaTime;
				}
			}

			// The end callback runs once the content has reached the target.
			if( _end_call != null ) { _end_call(); }
		}

		// エリアリストを開く
		private IEnumerator co_openclose_arealsit(int _openStage, int _closeStage)
		{
			m_isOpenOrCloseArea = true;

			NetBattleGetStage.StageData netStageData = null;
			List<NetBattleGetStage.AreaData> netValidAreaDataList = null;
			SlideListRoot closeAreaListRoot = null;
			SlideListRoot openAreaListRoot = null;

			var scrollRect = listCtrl.scrollSp.GetComponent<UnityEngine.UI.ScrollRect>();
			Vector2 vPreAnchoredPos = scrollRect.content.anchoredPosition;

			RectTransform baseTrfClose = null;
			RectTransform baseTrfOpen = null;
			// A negative stage number means nothing to close or nothing to open; unless at least
			// one of the two matches a stage item in the list, the coroutine ends at once.
			if( 0 <= _closeStage ) {
				// コースを閉じるのが指定されている
				baseTrfClose = GetStageTransform(_closeStage);
			}
			if( 0 <= _openStage ) {
				// コースを開くのが指定されている
				baseTrfOpen = GetStageTransform(_openStage);
				netStageData = GetStageData(_openStage);
				var stageDifficutyData = GetStageDifficultyData(m_currentDifficulty, _openStage);
				
				List<NetBattleGetStage.AreaData> netAreaDataList = stageDifficutyData.areaList;
				// Only unlocked areas of the current difficulty are shown.
				netValidAreaDataList = netAreaDataList.FindAll ( dat => {return dat.isUnlocked;} );
			}

			if( null == baseTrfClose && null == baseTrfOpen ) {
				// ダメ
				m_isOpenOrCloseArea = false;
				yield break;
			}

			// 使用済みでないリストを抜き出す
			List<StgSelAreaItem> unusedItemList = m_areaItemList.FindAll(itm => { return itm.transform.parent == this.transform; });
			int unusedItemCount = unusedItemList.Count;

			List<StgSelAreaItem> closingItemList = null;
			bool bEndClose = false;
			if( 0 <= _closeStage ) {
				// コースを閉じるのが指定されている
				closingItemList = new List<StgSelAreaItem>();
				// If the closing stage had no area root, an empty one is created here and then
				// left and removed like any other.
				closeAreaListRoot = GetAreaList(_closeStage);

				// リストを退場する
				closeAreaListRoot.Leave();

				for (int i = 0; i < m_areaItemList.Count; i++)
				{
					var item = m_areaItemList[i];
					if (item.stageID == _closeStage)
					{
						closingItemList.Add(item);
					}
				}

				var rectTrf = closeAreaListRoot.baseParent;

				// 少なくてもリストのスライド時間の間は待つ
				bool bEndEasing = false;
				// Closing scrolls the content back to anchored zero over the list's slide time,
				// and the loop waits until both the slide and the easing are done.
				m_easing_target_scroll_anchored = Vector2.zero;
				StartCoroutine(co_easing_scroll_anchoredPos(closeAreaListRoot.SlideTime, delegate(){ bEndEasing = true; }));

				while( closeAreaListRoot.isSliding || !bEndEasing) {
					yield return null;
				}

				// リストを削除
				listCtrl.Remove(closeAreaListRoot, true);
			}

			if( 0 <= _openStage ) {
				// コースを開くのが指定されている

				// データ数と表示用のリストの差の分追加
				int diffCount = netValidAreaDataList.Count - unusedItemCount;
				if (0 < diffCount)
				{
					yield return StartCoroutine (Co_AddAreaItem (diffCount));
				}

				// 使用済みでないリストを抜き出す
				unusedItemList = m_areaItemList.FindAll(itm => { return itm.transform.parent == this.transform; });
				
				// 対象リストから取得
				openAreaListRoot = GetAreaList(_openStage);
				// 親のRecttransformを変更する
				openAreaListRoot.baseParent = baseTrfOpen;
				
				// リスト操作とデータ登録
				for (int i = 0; i < netValidAreaDataList.Count; i++)
				{
					NetBattleGetStage.AreaData data = netValidAreaDataList[i];
					// The i-th free item takes the i-th area, so after the pool has grown the free
					// list must hold at least as many items as there are areas.
					StgSelAreaItem item = unusedItemList[i];
					item.gameObject.SetActive(true);
					// アイテム設定
					item.difficulty = m_currentDifficulty;
					item.showMode = m_currentShowMode;
					item.stageID = _openStage;	// 項目のステージIDを記録しておく
					item.areaData = data;
					// Marks the item as a ranking target when IsRankingTarget accepts its area
					// index for the loaded ranking group.
					item.FlagRankingTarget = IsRankingTarget( data.index );
					item.UpdateDisplay ();
					item.AppearMain();
					
					// リストに追加
					openAreaListRoot.childSize = item.size;
					openAreaListRoot.AddChild (item.transform as RectTransform);
				}

				// 最後にリストを出現させる
				openAreaListRoot.Appear ();
				// The list is told to appear only after all its items have been added.
				openAreaListRoot.DoUpdate ();
			}

			yield return null;

			// スライド待ち
			bool bEndSlide = false;
			// Waits for the opening list to stop sliding; when nothing was opened, the check
			// passes at once.
			do {
				bEndSlide = true;	// 終わっているか
				if( null != openAreaListRoot && openAreaListRoot.isSliding ) { bEndSlide = false; }
				if( !bEndSlide ) {
					yield return null;
				}
			} while (!bEndSlide);

			// 指定されているならクローズ側のリスト項目削除
			if( null!= closeAreaListRoot ) {
				// 登録しているリスト項目を削除
				for (int i = 0; i < m_areaItemList.Count; i++)
				{
					// The closing items stay in their list until the open slide is done; only then
					// do they go back to the pool with stageID -1, so they match no stage.
					var item = m_areaItemList[i];
					if (item.stageID == _closeStage)
					{
						closeAreaListRoot.RemoveChild (item.transform as RectTransform);
						// なくなってしまったら解放中に可視状態で残ってしまうので解除
						item.transform.SetParent (this.transform, false);
						item.gameObject.SetActive (false);
						item.stageID = -1;
					}
				}
				// リスト削除
				Destroy (closeAreaListRoot.gameObject);
			}

			m_isOpenOrCloseArea = false;
		}

		// エリアリストを開く
		public void OpenAreaList (int stage) {
			StartCoroutine (CoroutineOpenAreaList(stage));
		}

		// エリアリストを開く
		private IEnumerator CoroutineOpenAreaList (int stageID) {
			m_isOpenOrCloseArea = true;

			// 対象ステージの位置取得
			RectTransform baseRectTransform = GetStageTransform(stageID);
			// Nothing happens when the stage has no item in the stage list.
			if (baseRectTransform == null)
			{
				m_isOpenOrCloseArea = false;
				yield break;
			}

			// ステージデータ取得する
			NetBattleGetStage.StageData netStageData = GetStageData (stageID);
			
			// ステージ難易度データの特定
			var stageDifficutyData = GetStageDifficultyData(m_currentDifficulty, stageID);

			// 有効なエリアデータのリスト作成
			List<NetBattleGetStage.AreaData> netAreaDataList = stageDifficutyData.areaList;
			List<NetBattleGetStage.AreaData> netValidAreaDataList = new List<NetBattleGetStage.AreaData> ();
			for (int i = 0; i < netAreaDataList.Count; i++)
			{
				NetBattleGetStage.AreaData areaData = netAreaDataList[i];
				if (areaData.isUnlocked)
				{
					netValidAreaDataList.Add (areaData);
				}
			}

			// 使用済みでないリストを抜き出す
			int unusedItemCount = 0;
			// Counts pool items parented to this view, that is, items not attached to any list.
			for (int i = 0; i < m_areaItemList.Count; i++)
			{
				var item = m_areaItemList[i];
				if (item.transform.parent == this.transform)
				{
					unusedItemCount++;
				}
			}

			// データ数と表示用のリストの差の分追加
			int diffCount = netValidAreaDataList.Count - unusedItemCount;
			if (0 < diffCount)
			{
				yield return StartCoroutine (Co_AddAreaItem (diffCount));
			}

			// 親のRecttransformを変更する
			var listRoot = GetAreaListRoot(stageID);
			// The area root is anchored to the stage item found above through baseParent.
			listRoot.baseParent = baseRectTransform;

			// リスト操作とデータ登録
			listCtrl.Sort ();
			// itemIndex moves on only past items not parented to this view. After a match it stays
			// put, so the next area's scan checks that item again, and the item must by then fail
			// the parent check after AddChild.
			int itemIndex = 0;
			for (int i = 0; i < netValidAreaDataList.Count; i++)
			{
				NetBattleGetStage.AreaData data = netValidAreaDataList[i];
				
				while (itemIndex < m_areaItemList.Count) {

					var item = m_areaItemList[itemIndex];

					if (item.transform.parent == this.transform)
					{
						item.gameObject.SetActive(true);
						// アイテム設定
						item.difficulty = m_currentDifficulty;
						item.showMode = m_currentShowMode;
						item.stageID = stageID;	// 項目のステージIDを記録しておく
						item.areaData = data;
						item.FlagRankingTarget = IsRankingTarget( data.index );
						item.UpdateDisplay ();
						item.AppearMain();
						
						// リストに追加
						listRoot.childSize = item.size;
						listRoot.AddChild (item.transform as RectTransform);
						break;
					}
					itemIndex++;
				}
			}
			
			// 使用されていない項目は無効化する
			for (int i = 0; i < m_areaItemList.Count; i++)
			{
				// Any free item left over is deactivated, so surplus pool items stay hidden.
				var item = m_areaItemList[i];
				if (item.transform.parent == this.transform)
				{
					item.gameObject.SetActive (false);
				}
			}
			
			// 最後にリストを出現させる
			listRoot.Appear ();
			// Appears only after all items are added, and the coroutine then waits for the slide
			// to end.
			listRoot.DoUpdate ();

			// スライド待ち
			while (listRoot.isSliding)
			{
				yield return null;
			}

			m_isOpenOrCloseArea = false;
		}
		
		// エリアリストを閉じる
		public void CloseAreaList (int stage) {
			StartCoroutine (CoroutineCloseAreaList(stage));
		}

		// エリアリストを閉じる
		private IEnumerator CoroutineCloseAreaList (int stageID) {
			m_isOpenOrCloseArea = true;
			// GetAreaList returns the stage's area root, creating an empty one if the stage had
			// none open.
			SlideListRoot targetListRoot = GetAreaList(stageID);
			if (targetListRoot == null) {
				m_isOpenOrCloseArea = false;
				yield break;
			}

			// リストを退場する
			targetListRoot.Leave ();
			
			// スライド待ち
			while (targetListRoot.isSliding) { yield return null; }

			// 登録しているリスト項目を削除
			for (int i = 0; i < m_areaItemList.Count; i++)
			{
				var item = m_areaItemList[i];
				// Items of this stage go back to the pool, with stageID reset to -1, only after
				// the leave slide has ended.
				if (item.stageID == stageID)
				{
					targetListRoot.RemoveChild (item.transform as RectTransform);
					// なくなってしまったら解放中に可視状態で残ってしまうので解除
					item.transform.SetParent (this.transform, false);
					item.gameObject.SetActive (false);
					item.stageID = -1;
				}
			}

			// リスト削除
			listCtrl.Remove (targetListRoot, true);
			// The root is removed from the controller before its GameObject is destroyed.
			Destroy (targetListRoot.gameObject);

			m_isOpenOrCloseArea = false;
		}

		// メインリストを作る
		QuestListRoot CreateMainListRoot () {
			// リストのGO生成
			GameObject go = new GameObject ();
			// Creates a bare GameObject with a RectTransform and a list root component and
			// registers it with the controller; the caller sets its id and hierarchy and adds it
			// to the scroll view.
			RectTransform rect = go.AddComponent <RectTransform> (); 
			QuestListRoot listRoot = go.AddComponent < QuestListRoot > (); 

			// 各種設定
			rect.sizeDelta = Vector2.zero; // フィットさせてスクロールで切れないようにする

			// リストとして登録
			listCtrl.Add(listRoot);
			
			return listRoot;
		}
		// サブリストを作る
		SlideListRoot CreateSubListRoot () {
			// リストのGO生成
			GameObject go = new GameObject ();
			// Same as CreateMainListRoot but with a SlideListRoot, which the area lists need for
			// Appear, Leave and isSliding.
			RectTransform rect = go.AddComponent <RectTransform> (); 
			SlideListRoot listRoot = go.AddComponent < SlideListRoot > (); 
			
			// 各種設定
			rect.sizeDelta = Vector2.zero; // フィットさせてスクロールで切れないようにする
			
			// リストとして登録
			listCtrl.Add(listRoot);

			return listRoot;
		}
		
		// ステージの位置を取得する
		RectTransform GetStageTransform (int stageID) {
			var listRoot = GetStageListRoot ();
			// Scans the stage root's children for the stage item with this stageID; null if the
			// stage is not listed.
			for (int i = 0; i < listRoot.childCount; i++)
			{
				Transform child = listRoot.GetChild (i);
				StgSelStageItem item = child.GetComponent<StgSelStageItem> ();
				if (item != null && item.stageID == stageID) {
					
					return child as RectTransform;
				}
			}
			return null;
		}
		
		// エリアの位置を取得する
		RectTransform GetAreaTransform (int stageID, int areaID) {
			// 対象ステージの位置を求める
			RectTransform baseRectTransform = GetStageTransform (stageID);
			if (baseRectTransform != null)
			{
				// 適したものであるか
				var listRoot = GetStageListRoot ();
				if (listRoot.hierarchy <= 0 && listRoot.baseParent == baseRectTransform)
				{
					for (int i = 0; i < listRoot.childCount; i++)
					{
						RectTransform child = listRoot.GetChild (i);
						StgSelAreaItem item = child.GetComponent<StgSelAreaItem> ();
						if (item.areaID == areaID) {
							return child;
						}
					}
				}
			}
			return null;
		}

		// エリアリストを取得する
		SlideListRoot GetAreaList (int stage) {
			return GetAreaListRoot (stage);
		}

		//================================================================
		// ボタン押下説明 
		//================================================================		
		
		// 難易度ボタン表示設定
		void UpdateDifficultyButtons () {
			
			// 全難易度ボタン走査
			for (int i = 0; i < m_btnParts.Count; i++) {
				
				StgSelViewBtnParts btn = m_btnParts[i];
				// The button for the current difficulty is made untouchable and shown as decided;
				// every other difficulty button stays touchable and is shown off.
				if (btn.partsType == StgSelViewBtnParts.PartsType.Difficulty)
				{
					// 設定難易度に合わせて表示設定
					btn.SetEnableTouch (btn.difficulty != m_currentDifficulty);

					// 現在選択済か解除済かの判定
					if (btn.difficulty != m_currentDifficulty)
					{
						btn.ForceOffIdle ();
					} else
					{
						btn.ForceDecideIdle ();
					}
				}
			}
		}

		// スクロール位置をリセットする
		void ResetScrollPosition () {
			// Jumps to the top (normalized y of 1) and stops any inertia, so a rebuild does not
			// carry over the old scroll motion.
			if (listCtrl != null)
			{
				var sr = listCtrl.scrollSp.GetComponent< UnityEngine.UI.ScrollRect> ();
				if (sr != null)
				{
					sr.normalizedPosition = new Vector2(0.0f,1.0f);
					sr.StopMovement();
				}
			}
		}

		// 選択テーブルを表示タイプによって切り替える
		public void OnClick_ShowMode( StgSelConst.ShowMode _showMode ) {
			// 表示方法の更新
			m_currentShowMode = _showMode;

			// リスト項目更新
			for (int i = 0; i < m_areaItemList.Count; i++)
			{
				// Only active area items are refreshed, and each reads its area data again for the
				// current difficulty, so the new show mode draws up-to-date data.
				StgSelAreaItem item = m_areaItemList[i];
				if (item.gameObject.activeSelf)
				{
					item.showMode = m_currentShowMode;
					item.areaData = GetAreaData(m_currentDifficulty, item.stageID, item.areaID);
					item.UpdateDisplay ();
				}
			}
		}

		// ボタン - 難易度変更時
		public void OnClick_Difficulty (int difficulty) {
			
			// 現在の設定を変更する
			m_currentDifficulty = (DyConst.DifficultyType)difficulty;
			
			// 難易度ボタンの更新
			UpdateDifficultyButtons ();
			
			// リスト項目更新
			for (int i = 0; i < m_stageItemList.Count; i++)
			{
				// Active stage items and active area items switch to the new difficulty. Area data
				// is looked up again, using Normal for stages without that difficulty, and is null
				// if the area index is missing there.
				StgSelStageItem item = m_stageItemList [i];
				if (item.gameObject.activeSelf)
				{
					item.diffType = m_currentDifficulty;
					item.UpdateDisplay ();
				}
			}
			
			// リスト項目更新
			for (int i = 0; i < m_areaItemList.Count; i++)
			{
				StgSelAreaItem item = m_areaItemList[i];
				if (item.gameObject.activeSelf)
				{
					item.difficulty = m_currentDifficulty;
					item.areaData = GetAreaData(m_currentDifficulty, item.stageID, item.areaID);
					item.UpdateDisplay ();
				}
			}

			// The outside callback runs last, after the view already shows the new difficulty.
			if (onClickDifficulty != null)
			{
				onClickDifficulty (difficulty);
			}
		}

		// ボタン - ランキングボタン押下時
		public void OnClick_Ranking (int stageID) {
			if (onClickRanking != null) {
				onClickRanking (stageID);
			}
		}

		// ボタン - 報酬ボタン押下時
		public void OnClick_Reward (int areaID) {
			if (onClickReward != null) {
				onClickReward (areaID);
			}
		}

		// ボタン - ワールドボタン押下時
		public void OnClick_World (int worldID) {
			if (onClickWorld != null)
			{
				onClickWorld (worldID);
			}
		}

		// ボタン - ステージボタン押下時
		public void OnClick_Stage (int stageID) {

			// m_selectedItem is cleared first, so a stage missing from the list leaves it null
			// instead of keeping the previous item.
			m_selectedItem = null;

			// 対象項目の位置取得
			RectTransform tr = GetStageTransform (stageID);
			if (tr != null) {
				m_selectedItem = tr.GetComponent< TransmitRoot > ();
			}
			
			// The stage ID is recorded even when its item was not found; OnClick_Area later uses
			// it to find areas.
			m_selectStageID = stageID;
			if (onClickStage != null) {
				onClickStage (m_selectStageID);
			}
		}
		
		// ボタン - エリアボタン押下時
		public void OnClick_Area (int areaID) {

			// As with stages, clearing first means an area that is not found leaves the selection
			// null.
			m_selectedItem = null;

			// 対象項目の位置取得
			RectTransform tr = GetAreaTransform (m_selectStageID, areaID);
			if (tr != null) {
				m_selectedItem = tr.GetComponent< TransmitRoot > ();
			}

			// The area ID is recorded and passed on whether or not its item was found.
			m_selectAreaID = areaID;
			if (onClickArea != null) {
				onClickArea (m_selectAreaID);
			}
		}

		// ボタン - ワールド選択に戻るボタン押下時
		public void OnClick_BackWorldSelect () {
			if (onClickBackWorldSelect != null)
			{
				onClickBackWorldSelect ();
			}
		}
	}
}
