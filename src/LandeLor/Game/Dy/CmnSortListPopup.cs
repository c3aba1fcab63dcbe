/*
 * Runs a pop-up that lets the player pick a filter key, a sort key with ascending or descending
 * order, or an auto key, and hands the choices back on OK. CmnSortListPopupMenu copies the static
 * ConfigStatus into the CmnSortListPopup view on entry, starts Rebuild, and waits on isRefreshing_
 * before playing the appear animations. The view switches its layout to one of four UseType pages,
 * initialises the matching UnlimitedScroll lists, sizes their content from the key counts and
 * marks the current keys; the scrolls call the OnUpdateItem methods to fill each row. Row taps
 * come back through OnClick_Key, and order and OK taps through CmnSortListPopupBtnParts; OK then
 * flows from the view to the menu and on to the ConfigStatus callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 共通ソートリスト.
	/// </summary>
	public class CmnSortListPopup : UIObject
	{
		/// <summary>
		/// 使用タイプ.
		/// </summary>
		public enum UseType
		{
			/// <summary>
			/// Each entry's integer is passed as-is to the switch animation in Co_Rebuild, so
			/// FilterSort plays index 0 and Sort2 plays index 3.
			/// </summary>
			FilterSort,	// フィルタ＋ソート.
			Auto,		// オート設定.
			Sort1,		// ソート1列.
			Sort2,		// ソート2列.
		}
		
		/// <summary>
		/// OKボタンの押下コールバック.
		/// </summary>
		public System.Action<DataConst.FilterKey, DataConst.SortKey, DataConst.SortOrder, DataConst.AutoKey> onClickOK { get; set; }
		
		/// <summary>
		/// フィルタ＋ソートスクロール.
		/// </summary>
		[SerializeField] private UnlimitedScroll	m_scrollFSFilter = null;
		
		/// <summary>
		/// フィルタ＋ソートスクロール.
		/// </summary>
		[SerializeField] private UnlimitedScroll	m_scrollFSSort = null;

		/// <summary>
		/// オート設定スクロール.
		/// </summary>
		[SerializeField] private UnlimitedScroll	m_scrollAuto = null;

		/// <summary>
		/// ソートスクロール1列.
		/// </summary>
		[SerializeField] private UnlimitedScroll	m_scrollSort1 = null;

		/// <summary>
		/// ソートスクロール2列.
		/// </summary>
		[SerializeField] private UnlimitedScroll	m_scrollSort2 = null;

		/// <summary>
		/// ボタンパーツのリスト.
		/// </summary>
		[SerializeField] private List<CmnSortListPopupBtnParts> m_buttonPartsList = null;
		
		/// <summary>
		/// 使用タイプ.
		/// </summary>
		private UseType		m_useType = UseType.FilterSort;
		
		/// <summary>
		/// フィルタキーリスト.
		/// </summary>
		private List<DataConst.FilterKey>	m_filterKeyList = new List<DataConst.FilterKey>();
		
		/// <summary>
		/// 選択したフィルタキー.
		/// </summary>
		private DataConst.FilterKey	m_currentFilterKey = DataConst.FilterKey.None;

		/// <summary>
		/// ソートキーリスト.
		/// </summary>
		private List<DataConst.SortKey>	m_sortKeyList = new List<DataConst.SortKey>();

		/// <summary>
		/// オートキーリスト.
		/// </summary>
		private List<DataConst.AutoKey>	m_autoKeyList = new List<DataConst.AutoKey>();
		
		/// <summary>
		/// 選択したソートキー.
		/// </summary>
		private DataConst.SortKey	m_currentSortKey = DataConst.SortKey.Level;
		
		/// <summary>
		/// 選択したソート順.
		/// </summary>
		private DataConst.SortOrder	m_currentSortOrder = DataConst.SortOrder.Asc;

		/// <summary>
		/// 選択したオートキー.
		/// </summary>
		private DataConst.AutoKey	m_currentAutoKey = DataConst.AutoKey.HP;
		
		/// <summary>
		/// ソート切り替えアニメ.
		/// </summary>
		private AbsoluteLayout	m_animSwitchAbs = null;

		/// <summary>
		/// レイアウトを設定してUVテーブルからUVデータを構築する.
		/// </summary>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">UV manager.</param>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// Both layout views are found by their ex-id strings, and Co_Clear and Co_Rebuild rely
			// on both lookups having succeeded.
			m_animInOutAbs = layout.FindViewByExId( "root_1_sortlist_pop_auto_pop" ) as AbsoluteLayout;
			m_animSwitchAbs = layout.FindViewByExId( "swtbl_sortlist_pop_pop_1" ) as AbsoluteLayout;

			return true;
		}
		
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			
			// アンチエイリアス対策.
			// AutoとSort系は描画が時間とともにぶれるので、苦肉の策として、
			// 座標を0.5px変更して強制的に再描画を促す.

			var scrollRect = LayoutUGUIUtility.GetParentComponent<UnityEngine.UI.ScrollRect>( m_scrollAuto.transform );
			// Each scroll's parent ScrollRect is re-centred on its pivot; the Auto list sits at
			// the origin, while both Sort lists are placed 36 units higher.
			RectTransform rt = scrollRect.transform as RectTransform;
			rt.pivot = new Vector2( 0.5f, 0.5f );
			rt.anchoredPosition = new Vector2( 0.0f, 0.0f );

			scrollRect = LayoutUGUIUtility.GetParentComponent<UnityEngine.UI.ScrollRect>( m_scrollSort1.transform );
			rt = scrollRect.transform as RectTransform;
			rt.pivot = new Vector2( 0.5f, 0.5f );
			rt.anchoredPosition = new Vector2( 0.0f, 36.0f );

			scrollRect = LayoutUGUIUtility.GetParentComponent<UnityEngine.UI.ScrollRect>( m_scrollSort2.transform );
			rt = scrollRect.transform as RectTransform;
			rt.pivot = new Vector2( 0.5f, 0.5f );
			rt.anchoredPosition = new Vector2( 0.0f, 36.0f );

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			
			// Break ownership between the scrolls and items because scroll will automatically recreate items when layout is changed.
			yield return StartCoroutine(m_scrollFSFilter.Co_Clear());
			yield return StartCoroutine(m_scrollFSSort.Co_Clear());
			yield return StartCoroutine(m_scrollAuto.Co_Clear());
			yield return StartCoroutine(m_scrollSort1.Co_Clear());
			yield return StartCoroutine(m_scrollSort2.Co_Clear());
			
			// Stop In/Out animation.
			m_animInOutAbs.StartSiblingAnimGoStop( ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT );
			
			// Stop switch animation.
			m_animSwitchAbs.StartSiblingAnimGoStop( ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT );

			SubRefreshCount();
		}

		/// <summary>
		/// 使用タイプの設定.
		/// </summary>
		/// <param name="_useType"></param>
		public void SetUseType( UseType _useType )
		{
			// Takes effect on the next Rebuild, which reads it to pick the page and the scroll.
			m_useType = _useType;
		}

		/// <summary>
		/// ソートデータの設定.
		/// </summary>
		/// <param name="_sortKeys"></param>
		/// <param name="_defaultSortKey"></param>
		/// <param name="_defaultSortOrder"></param>
		public void SetSortData( DataConst.SortKey[] _sortKeys, DataConst.SortKey _defaultSortKey, DataConst.SortOrder _defaultSortOrder )
		{
			// Replaces the list rather than appending to it, so keys from an earlier popup do not
			// carry over, and a null array leaves the list empty. The defaults become the current
			// selection that Rebuild highlights.
			m_sortKeyList.Clear();
			if ( _sortKeys != null ) m_sortKeyList.AddRange( _sortKeys );
			m_currentSortKey = _defaultSortKey;
			m_currentSortOrder = _defaultSortOrder;
		}
		
		/// <summary>
		/// フィルタデータの設定.
		/// </summary>
		/// <param name="_filterKeys"></param>
		/// <param name="_defaultFilterKey"></param>
		public void SetFilterData( DataConst.FilterKey[] _filterKeys, DataConst.FilterKey _defaultFilterKey )
		{
			m_filterKeyList.Clear();
			if ( _filterKeys != null ) m_filterKeyList.AddRange( _filterKeys );
			m_currentFilterKey = _defaultFilterKey;
		}

		/// <summary>
		/// オートデータの設定.
		/// </summary>
		/// <param name="_autoKeys"></param>
		public void SetAutoData( DataConst.AutoKey[] _autoKeys )
		{
			m_autoKeyList.Clear();
			// The current auto key is not set here; Co_Rebuild selects the key with value 0 when
			// it builds the Auto page.
			if ( _autoKeys != null ) m_autoKeyList.AddRange( _autoKeys );
		}

		/// <summary>
		/// 再構築.
		/// </summary>
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}

		/// <summary>
		/// 再構築.
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			// Set before the first yield, and StartCoroutine runs the body up to that yield
			// immediately, so a caller that checks isRefreshing_ right after Rebuild already sees
			// true.
			isRefreshing_ = true;
			
			// Plays the page for m_useType, passing the enum's integer as both animation indexes.
			m_animSwitchAbs.StartSiblingAnimGoStop( (int)m_useType, (int)m_useType );

			if ( m_useType == UseType.FilterSort )
			{
				yield return StartCoroutine( m_scrollFSFilter.Co_Initialize() );
				yield return StartCoroutine( m_scrollFSSort.Co_Initialize() );

				// スクロールの設定.
				Vector2 size = m_scrollFSSort.GetItemSize();
				// Content height is item height times key count, one row per key; for example, 6
				// sort keys with 40-unit rows give content 240 high.
				size.y *= m_sortKeyList.Count;
				m_scrollFSSort.UpdateContentSize( size );
				
				// スクロールの設定.
				size = m_scrollFSFilter.GetItemSize();
				size.y *= m_filterKeyList.Count;
				m_scrollFSFilter.UpdateContentSize( size );
				
				// 選択状態の設定.
				OnClick_Key( CmnSortListButtonItem.UseType.Filter, (int)m_currentFilterKey );
				OnClick_Key( CmnSortListButtonItem.UseType.Sort, (int)m_currentSortKey );
				OnClick_SortOrder( (int)m_currentSortOrder );
			}
			else if( m_useType == UseType.Auto )
			{
				yield return StartCoroutine( m_scrollAuto.Co_Initialize() );

				// スクロールの設定.
				Vector2 size = m_scrollAuto.GetItemSize();
				// Two keys share a row, so the row count rounds up: 5 auto keys give
				// CeilToInt(2.5) = 3 rows, and the content is three item heights tall.
				size.y *= Mathf.CeilToInt( m_autoKeyList.Count / 2.0f );
				m_scrollAuto.UpdateContentSize( size );

				// 選択状態の設定.
				OnClick_Key( CmnSortListButtonItem.UseType.Auto, (int)0 );
			}
			else if ( m_useType == UseType.Sort1 )
			{
				yield return StartCoroutine( m_scrollSort1.Co_Initialize() );

				// スクロールの設定.
				Vector2 size = m_scrollSort1.GetItemSize();
				size.y *= m_sortKeyList.Count;
				m_scrollSort1.UpdateContentSize( size );

				// 選択状態の初期設定.
				OnClick_Key( CmnSortListButtonItem.UseType.Sort, (int)m_currentSortKey );
				OnClick_SortOrder( (int)m_currentSortOrder );
			}
			else if ( m_useType == UseType.Sort2 )
			{
				yield return StartCoroutine( m_scrollSort2.Co_Initialize() );
				
				// スクロールの設定.
				Vector2 size = m_scrollSort2.GetItemSize();
				// Sort2 lays the sort keys out two per row, sized the same way as the Auto page.
				size.y *= Mathf.CeilToInt( m_sortKeyList.Count / 2.0f );
				m_scrollSort2.UpdateContentSize( size );

				// 選択状態の初期設定.
				OnClick_Key( CmnSortListButtonItem.UseType.Sort, (int)m_currentSortKey );
				OnClick_SortOrder( (int)m_currentSortOrder );
			}

			isRefreshing_ = false;
		}
		
		/// <summary>
		/// ソートスクロールのUpdateItem.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="index"></param>
		/// <param name="go"></param>
		public void OnUpdateItemSort( int id, int index, GameObject go )
		{
			// Rows at or past the end of the list are hidden rather than filled; for example,
			// index 3 with three keys hides the row.
			go.SetActive( m_sortKeyList != null && 0 <= index && index < m_sortKeyList.Count );
			if ( ! go.activeSelf ) return;

			var item = go.GetComponent<CmnSortListButtonItem>();
			item.useType = CmnSortListButtonItem.UseType.Sort;
			item.key = (int)m_sortKeyList[index];
			item.UpdateDisplay();
			// The highlight follows the stored current key, so rows scrolled back into view keep
			// the selection made earlier.
			if ( item.key == (int)m_currentSortKey ) item.Select();
			else item.Restore();

			// Reassigned each time the row is filled, so the row reports its taps back to this
			// popup.
			item.onClickKey = OnClick_Key;
		}

		/// <summary>
		/// フィルタスクロールのUpdateItem.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="index"></param>
		/// <param name="go"></param>
		public void OnUpdateItemFilter( int id, int index, GameObject go )
		{
			// Filter rows follow the same pattern, using m_filterKeyList and m_currentFilterKey.
			go.SetActive( m_filterKeyList != null && 0 <= index && index < m_filterKeyList.Count );
			if ( ! go.activeSelf ) return;

			var item = go.GetComponent<CmnSortListButtonItem>();
			item.useType = CmnSortListButtonItem.UseType.Filter;
			item.key = (int)m_filterKeyList[index];
			item.UpdateDisplay();
			if ( item.key == (int)m_currentFilterKey ) item.Select();
			else item.Restore();

			item.onClickKey = OnClick_Key;
		}
		
		/// <summary>
		/// オートスクロールのUpdateItem.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="index"></param>
		/// <param name="go"></param>
		public void OnUpdateItemAuto( int id, int index, GameObject go )
		{
			// Auto rows follow the same pattern, using m_autoKeyList and m_currentAutoKey.
			go.SetActive( m_autoKeyList != null && 0 <= index && index < m_autoKeyList.Count );
			if ( ! go.activeSelf ) return;
			
			var item = go.GetComponent<CmnSortListButtonItem>();
			item.useType = CmnSortListButtonItem.UseType.Auto;
			item.key = (int)m_autoKeyList[index];
			item.UpdateDisplay();
			if ( item.key == (int)m_currentAutoKey ) item.Select();
			else item.Restore();
			
			item.onClickKey = OnClick_Key;
		}

		/// <summary>
		/// ボタン押下時のコールバック.
		/// </summary>
		/// <param name="_useType"></param>
		/// <param name="_key"></param>
		public void OnClick_Key( CmnSortListButtonItem.UseType _useType, int _key )
		{
			// The scroll to refresh is chosen by key kind and, for sort keys, by the page in use:
			// FilterSort uses its sort column, while Sort1 and Sort2 use their own lists.
			UnlimitedScroll scroll = null;

			if ( _useType == CmnSortListButtonItem.UseType.Sort )
			{
				m_currentSortKey = (DataConst.SortKey)_key;
				if ( m_useType == UseType.FilterSort ) scroll = m_scrollFSSort;
				else if ( m_useType == UseType.Sort1 ) scroll = m_scrollSort1;
				else if ( m_useType == UseType.Sort2 ) scroll = m_scrollSort2;
			}
			else if ( _useType == CmnSortListButtonItem.UseType.Filter )
			{
				m_currentFilterKey = (DataConst.FilterKey)_key;
				scroll = m_scrollFSFilter;
			}
			else if ( _useType == CmnSortListButtonItem.UseType.Auto )
			{
				m_currentAutoKey = (DataConst.AutoKey)_key;
				scroll = m_scrollAuto;
			}
			
			// Only rows the scroll currently holds and that are active get re-marked; rows not yet
			// shown pick up the selection in OnUpdateItem from the stored key.
			for( var i = 0; i < scroll.GetItemCount(); i++ )
			{
				var go = scroll.GetItem( i );
				if ( go != null && go.activeSelf )
				{
					var item = go.GetComponent<CmnSortListButtonItem>();
					if ( item.key != _key ) item.Restore();
					else item.Select();
				}
			}
		}
		
		/// <summary>
		/// 昇順/降順押下時のコールバック.
		/// </summary>
		/// <param name="_order"></param>
		public void OnClick_SortOrder( int _order )
		{
			// The button for the chosen order is shown decided and made untouchable, while the
			// other button is shown off and stays touchable; choosing Asc decides OrderAsc and
			// frees OrderDesc.
			m_currentSortOrder = (DataConst.SortOrder)_order;

			for( var i = 0; i < m_buttonPartsList.Count; i++ )
			{
				// OK buttons are skipped, so their state does not depend on the order choice.
				if ( m_buttonPartsList[i].partsType == CmnSortListPopupBtnParts.PartsType.OK ) continue;

				var item = m_buttonPartsList[i];
				switch( item.partsType )
				{
					case CmnSortListPopupBtnParts.PartsType.OrderAsc:
						if ( _order == (int)DataConst.SortOrder.Desc ) { item.ForceOffIdle(); item.SetEnableTouch( true ); }
						else { item.ForceDecideIdle(); item.SetEnableTouch( false ); }
						break;
					case CmnSortListPopupBtnParts.PartsType.OrderDesc:
						if ( _order == (int)DataConst.SortOrder.Asc ) { item.ForceOffIdle(); item.SetEnableTouch( true ); }
						else { item.ForceDecideIdle(); item.SetEnableTouch( false ); }
						break;
				}
			}
		}
		
		/// <summary>
		/// OK押下時のコールバック.
		/// </summary>
		public void OnClick_OK()
		{
			// Sends all four current keys whatever the page, so keys the page did not use still
			// carry their defaults or earlier values.
			if ( onClickOK != null ) onClickOK( m_currentFilterKey, m_currentSortKey, m_currentSortOrder, m_currentAutoKey );
		}
	}

	/// <summary>
	/// ボタンパーツ.
	/// </summary>
	public class CmnSortListPopupBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツの種類.
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// Illegal is the serialized default, and CallbackDecide does nothing for it.
			/// </summary>
			Illegal = 0,
			OrderAsc, // 昇順ボタン.
			OrderDesc, // 降順ボタン.
			OK,      // OKボタン.
		}

		/// <summary>
		/// パーツの種類.
		/// </summary>
		public PartsType partsType { get { return m_partsType; } }

		/// <summary>
		/// パーツの種類.
		/// </summary>
		[SerializeField] private PartsType	m_partsType = PartsType.Illegal;

		/// <summary>
		/// ルートのコンポーネント.
		/// </summary>
		[SerializeField] private CmnSortListPopup	m_root = null;
		
		/// <summary>
		/// 選択状態にする.
		/// </summary>
		public void Select()
		{
			// Plays the decide animation on the layout only when a layout is present.
			if ( absLyt != null ) absLyt.StartSiblingAnimGoStop( "st_bot_decide" );
		}

		/// <summary>
		/// 状態変化時のコールバック.
		/// </summary>
		/// <param name="preState">Pre state.</param>
		/// <param name="nextState">Next state.</param>
		protected override void CallbackChangeState( AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState )
		{
			// The Off to OffIdle transition is taken as the decide moment and is routed by part
			// type.
			if ( preState == State.Off && nextState == State.OffIdle )
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時のコールバック.
		/// </summary>
		private void CallbackDecide()
		{
			if ( m_root == null ) return;

			// Order buttons pass their order to the root, which updates both order buttons; OK
			// makes the root send its current keys on through onClickOK.
			switch( m_partsType )
			{
				case PartsType.OrderAsc:
					m_root.OnClick_SortOrder( (int)DataConst.SortOrder.Asc );
					break;
				case PartsType.OrderDesc:
					m_root.OnClick_SortOrder( (int)DataConst.SortOrder.Desc );
					break;
				case PartsType.OK:
					m_root.OnClick_OK();
					break;
			}
		}
	}

	/// <summary>
	/// 共通ソートリストのメニュー.
	/// </summary>
	public class CmnSortListPopupMenu : WindowMenuBase
	{
		/// <summary>
		/// 設定値管理クラス.
		/// </summary>
		public class ConfigStatus
		{
			/// <summary>
			/// 使用タイプ.
			/// </summary>
			public CmnSortListPopup.UseType			useType;
			
			/// <summary>
			/// ソートキーリスト.
			/// </summary>
			public List<DataConst.SortKey>		sortKeys;
			
			/// <summary>
			/// 選択済みのソートキー.
			/// </summary>
			public DataConst.SortKey			defaultSortKey;
			
			/// <summary>
			/// 選択済みのソート順.
			/// </summary>
			public DataConst.SortOrder			defaultSortOrder;
			
			/// <summary>
			/// フィルタキーリスト.
			/// </summary>
			public List<DataConst.FilterKey>	filterKeys;
			
			/// <summary>
			/// 選択済みのフィルタキー.
			/// </summary>
			public DataConst.FilterKey			defaultFilterKey;

			/// <summary>
			/// オートキーリスト.
			/// </summary>
			public List<DataConst.AutoKey>		autoKeys;

			/// <summary>
			/// OK押下時のコールバック.
			/// </summary>
			public Action<CmnSortListPopupMenu>	onClickOk  { get; set; }

			/// <summary>
			/// Starts on the FilterSort page with empty key lists, no default sort or filter key,
			/// and ascending order.
			/// </summary>
			public ConfigStatus()
			{
				useType			= CmnSortListPopup.UseType.FilterSort;
				sortKeys		= new List<DataConst.SortKey>();
				defaultSortKey	= DataConst.SortKey.None;
				defaultSortOrder= DataConst.SortOrder.Asc;
				filterKeys		= new List<DataConst.FilterKey>();
				defaultFilterKey= DataConst.FilterKey.None;
				autoKeys		= new List<DataConst.AutoKey>();
				onClickOk = null;
			}
			/// <summary>
			/// 表示条件のクリア.
			/// </summary>
			public void Clear()
			{
				// Empties the existing lists in place instead of replacing them, so any holder of
				// a list reference sees it emptied.
				useType			= CmnSortListPopup.UseType.FilterSort;
				sortKeys.Clear();
				defaultSortKey	= DataConst.SortKey.None;
				defaultSortOrder= DataConst.SortOrder.Asc;
				filterKeys.Clear();
				defaultFilterKey= DataConst.FilterKey.None;
				autoKeys.Clear();
				onClickOk = null;
			}
		}

		/// <summary>
		/// 設定ステータス.
		/// </summary>
		public static ConfigStatus	configStatus = new ConfigStatus();

		/// <summary>
		/// ビューオブジェクト.
		/// </summary>
		private CmnSortListPopup	m_myView = null;

		/// <summary>
		/// ビューオブジェクト.
		/// </summary>
		private CmnSortListPopup	myView
		{
			get
			{
				// Cast from m_menuView on first use and then cached; if the view is not a
				// CmnSortListPopup, it stays null and the cast is retried on the next access.
				if ( m_myView == null ) m_myView = m_menuView as CmnSortListPopup;
				return m_myView;
			}
		}
		
		/// <summary>
		/// 選択したフィルタキー.
		/// </summary>
		public DataConst.FilterKey	selectedFilterKey { get; private set; }

		/// <summary>
		/// 選択したソートキー.
		/// </summary>
		public DataConst.SortKey	selectedSortKey { get; private set; }

		/// <summary>
		/// 選択したソート順.
		/// </summary>
		public DataConst.SortOrder	selectedSortOrder { get; private set; }
		
		/// <summary>
		/// 選択したオートキー.
		/// </summary>
		public DataConst.AutoKey	selectedAutoKey { get; private set; }

		/// <summary>
		/// メニューの準備を行います.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// スーパークラスの準備.
			yield return StartCoroutine( base.ExecuteSetup() );

			// ビューのコールバック設定.
			myView.onClickOK = OnClick_OK;
		}

		/// <summary>
		/// メニューの遷移処理を行います.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// インジケータの表示.
			IndicatorController.Instance.Show();
			
			// ToArray hands the view copies, and the view copies them again into its own lists, so
			// later edits to configStatus do not change what the open popup shows.
			myView.SetUseType( configStatus.useType );
			myView.SetSortData( configStatus.sortKeys.ToArray(), configStatus.defaultSortKey, configStatus.defaultSortOrder );
			myView.SetFilterData( configStatus.filterKeys.ToArray(), configStatus.defaultFilterKey );
			myView.SetAutoData( configStatus.autoKeys.ToArray() );
			// Rebuild runs as a coroutine on the view; the loop below waits for it and relies on
			// isRefreshing_ being set before Rebuild returns.
			myView.Rebuild();
			
			// 構築待ち.
			while( myView.isRefreshing_ ) yield return null;

			// インジケータの非表示.
			IndicatorController.Instance.Hide();
			
			// アニメ再生.
			myView.AppearMain();
			while( myView.isPlayTransition ) yield return null;

			// The sub appear animation starts only after the main one has finished, and
			// onCallbackAppeared fires only after both.
			myView.AppearSub();
			while( myView.isPlayTransition ) yield return null;
			
			// アニメコールバック.
			if ( onCallbackAppeared != null ) onCallbackAppeared();
		}
		
		/// <summary>
		/// OK押下時のコールバック.
		/// </summary>
		/// <param name="_filterKey"></param>
		/// <param name="_sortKey"></param>
		/// <param name="_sortOrder"></param>
		/// <param name="_autoKey"></param>
		public void OnClick_OK( DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder, DataConst.AutoKey _autoKey )
		{
			// The choices are stored before the callback runs, so the handler can read them from
			// the menu it receives; the menu then calls TransitionRoot.PrevTransition.
			selectedFilterKey = _filterKey;
			selectedSortKey = _sortKey;
			selectedSortOrder = _sortOrder;
			selectedAutoKey = _autoKey;
			if ( configStatus.onClickOk != null ) configStatus.onClickOk( this );
			TransitionRoot.PrevTransition( false );
		}
	}
}
