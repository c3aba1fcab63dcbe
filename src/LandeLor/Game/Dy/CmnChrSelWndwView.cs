/*
 * Shows every given character in a horizontally scrolling UnlimitedScroll list and reports taps.
 * Co_Rebuild sets the content width to one item width per character and arms a focus request.
 * OnUpdateItem fills each unit's CmnCharaListItem from m_charaDataList by data index, marking the
 * stored selected ID and disabling touch for characters that are not Career or are in apraxia
 * condition. LateUpdate then scrolls so the selected character sits in the centre. Item taps go to
 * onClickSelect and the filter-sort button goes to onClickFilterSort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class CmnChrSelWndwView : UIObject
	{
		#region Serialize

		// スクロールバー
		[SerializeField] private UnlimitedScroll m_scroll;

		// フィルター・ソートボタン
		[SerializeField] private FilterSortButton m_filterSortBtn;

		/// <summary>
		/// ボタンパーツリスト
		/// </summary>
		[SerializeField] List<CmnChrSelWndwViewBtnParts> m_btnPartsList;

		#endregion

		#region Fields

		/// <summary>
		/// 対象キャラクターを新規に表示させた時点で
		/// 選択状態にするか
		/// </summary>
		private bool	m_doForceFocus;
		/// <summary>
		/// Counts LateUpdate frames since Co_Rebuild armed m_doForceFocus; the scroll is moved once
		/// the count exceeds 1.
		/// </summary>
		private int		m_doForceFocusCount;

		/// <summary>
		/// 選択中のキャラID
		/// </summary>
		private int m_selectedCharacterID = -1;

		/// <summary>
		/// キャラクタ情報群
		/// </summary>
		private List<CharacterData>	m_charaDataList = new List<CharacterData>();

		/// <summary>
		/// キャラ選択時のコールバック
		/// </summary>
		public Action<int>	onClickSelect { get; set; }

		/// <summary>
		/// フィルターソート押下時のコールバック
		/// </summary>
		public Action	onClickFilterSort { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// 初期化します
		/// </summary>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			// 画面演出の親
			m_animInOutAbs= layout.FindViewById( "chara_select") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// Frames only count while the scroll object is active in the hierarchy, so a focus request
		/// made while it is hidden waits until it is shown. On the second counted frame the request
		/// is cleared, whether or not the selected ID is found.
		/// </summary>
		void LateUpdate()
		{
			if( m_doForceFocus && m_scroll.gameObject.activeInHierarchy) {
				m_doForceFocusCount++;
				if( m_doForceFocusCount > 1 ) {
					// スクロールを止めるには描画が終わってからじゃないとダメっぽい
					m_doForceFocus	= false;
					m_doForceFocusCount	= 0;

					for(int i=0;i<m_charaDataList.Count;i++) {
						if( m_charaDataList[i].id == m_selectedCharacterID) {
							// 対象スクロール位置にフォーカスを当てる
							RectTransform rectTransform	= m_scroll.scrollRect.transform as RectTransform;
							float scrollW	= rectTransform.sizeDelta.x;
							float contentW	= m_scroll.scrollRect.content.sizeDelta.x;
							// When the content fits in the view there is nothing to scroll. This
							// check also keeps 1 - scrollW/contentW from being 0 in the division
							// below.
							if( contentW > scrollW ) {
								int charaCount	= m_charaDataList.Count;
								// Example: 10 characters, selected i = 4, view 400 wide, content
								// 1000 wide. barRate = 4.5/10 = 0.45, barOfs = 0.45 - 0.2 = 0.25,
								// and the position is 0.25/0.6 ≈ 0.417. That puts the content's
								// left edge at 250 and the item's centre at 450, the middle of the
								// view.
								float barRate	= (i+0.5f) / charaCount;
								float barOfs	= barRate - 0.5f * scrollW/contentW;
								// 中央
								float scrollNormalPos	= barOfs / (1f - scrollW/contentW);
								// Items near either end ask for positions outside 0 to 1. With i =
								// 0 in the example above, barOfs is -0.15, and the position clamps
								// to 0.
								m_scroll.scrollRect.horizontalNormalizedPosition	= Mathf.Clamp01( scrollNormalPos );
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// リスタート処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			// Restart only rewires the filter-sort button; the assignment replaces any earlier
			// handler, so repeated restarts don't stack handlers.
			yield return StartCoroutine( Co_CommonButton());

			SubRefreshCount();
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			yield return StartCoroutine( m_scroll.Co_Clear());
			SubRefreshCount();
		}

		#region ボタンの一括設定

		/// <summary>
		/// 親がopen状態になると呼びださせる
		/// </summary>
		private IEnumerator Co_CommonButton()
		{
			// フィルター・ソートボタン
			if (m_filterSortBtn != null)
			{
				m_filterSortBtn.onClick = OnClick_FilterSort;
			}

			yield break;
		}

		#endregion
		#region セッター・ゲッター

		/// <summary>
		/// 選択中のキャラIDを返します
		/// </summary>
		public int selectedCharacterID
		{
			get{ return m_selectedCharacterID; }
		}

		/// <summary>
		/// 選択中のキャラIDを設定
		/// </summary>
		public void SetSelectCharacterID(int _charaID)
		{
			m_selectedCharacterID	= _charaID;
		}

		/// <summary>
		/// 表示するキャラ情報を構築
		/// </summary>
		public void SetCharacterData(List<CharacterData> _dataList)
		{
			m_charaDataList.Clear();
			m_charaDataList.AddRange(_dataList);
		}

		/// <summary>
		/// フィルターソートキーを設定
		/// </summary>
		public void SetFilterSortKey(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			if (m_filterSortBtn != null)
			{
				m_filterSortBtn.SetupKey(_sortKey, _sortOrder);
			}
		}

		#endregion

		#region 表示更新

		/// <summary>
		/// 表示するキャラ情報を再構築
		/// </summary>
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild());
		}

		/// <summary>
		/// 再構築
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_	= true;

			// The scroll is initialized lazily on the first rebuild. This is the only place the
			// coroutine can yield, which is why callers wait on isRefreshing_.
			if( !m_scroll.isInitialized)
				yield return StartCoroutine( m_scroll.Co_Initialize() );

			// スクロールビューの表示初期化
			Vector2 size	= m_scroll.GetItemSize();
			// Content width is the item width times the count, and the height stays the item's
			// own; 8 items 120 wide give 960.
			size.x		*= m_charaDataList.Count;
			m_scroll.UpdateContentSize( size );

			m_doForceFocus	= true;
			m_doForceFocusCount	= 0;

			// ボタンの有効、無効判定
			UpdateArrowButton(false, false);
			
			isRefreshing_	= false;
		}

		/// <summary>
		/// 左右の矢印ボタンの表示判定
		/// </summary>
		private void UpdateArrowButton(bool _isEnablePrev, bool _isEnableNext)
		{
			// Rebuild passes false for both, so both arrows are hidden after each rebuild; parts
			// of type Illegal are left as they are.
			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				CmnChrSelWndwViewBtnParts btnParts = m_btnPartsList[i];

				if (btnParts.partsType == CmnChrSelWndwViewBtnParts.PartsType.LeftArrow)
				{
					btnParts.SetVisible(_isEnablePrev);
				}
				else if (btnParts.partsType == CmnChrSelWndwViewBtnParts.PartsType.RightArrow)
				{
					btnParts.SetVisible(_isEnableNext);
				}
			}
		}
		#endregion
		#region Event

		/// <summary>
		/// ユニットの表示を更新する時に呼ばれるイベント.
		/// このイベントが来たタイミングでユニットの内容を更新する.
		/// </summary>
		/// <param name='id'>
		/// stationVSScroll上で生成時に振られるユニットの識別コード.
		/// </param>
		/// <param name='dataIndex'>
		/// 何番目のリストデータと対応しているかを示す値.
		/// </param>
		/// <param name='go'>
		/// 更新対象ユニットのゲームオブジェクト.
		/// </param>
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Units whose data index is outside the list are hidden and not filled.
			go.SetActive(m_charaDataList != null && 0 <= dataIndex && dataIndex < m_charaDataList.Count);

			if (go.activeSelf)
			{
				// キャラクタ情報を取得 //
				CharacterData data = m_charaDataList[dataIndex];
				CmnCharaListItem item = go.GetComponent<CmnCharaListItem>();
				// キャラ情報表示モードの設定 //
				item.selectType = CmnCharaItem.SelectType.None;
				// Selection is marked by character ID, not by the unit's index.
				if (m_selectedCharacterID == data.id)
				{
					item.selectType = CmnCharaItem.SelectType.Select;
				}
				item.useType = CmnCharaListItem.UseType.Normal;
				item.showMode = DyConst.ParamDispMode.Condition;
				// キャラ情報の設定 //
				item.characterData = data;
				// グレーアウト判定
				item.SetEnableTouch(!item.isApraxiaCondition && item.attendance == DyConst.AttendanceType.Career);
				// タッチイベント設定
				item.onClickCharacter = OnClick_Character;

				// Characters that fail the touch check stay in the list, greyed out, whereas
				// CmnCharaSelectWindow2View leaves them out entirely.
				item.UpdateDisplay();
			}
		}

		/// <summary>
		/// キャラクタ決定
		/// </summary>
		public void OnClick_Character(int _charaID)
		{
			// Only forwards the ID. The window closes itself in its own handler, and no cursor is
			// moved here.
			if (onClickSelect != null)
			{
				onClickSelect(_charaID);
			}
		}

		/// <summary>
		/// フィルター・ソート
		/// </summary>
		public void OnClick_FilterSort(DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			if (onClickFilterSort != null)
			{
				onClickFilterSort();
			}
		}
		#endregion
		#endregion

	}


	/// <summary>
	/// ボタンパーツ共通部分
	/// </summary>
	public class CmnChrSelWndwViewBtnParts : AnimButtonBaseEx
	{
		#region Enum

		/// <summary>
		/// 各パーツのタイプ
		/// </summary>
		public enum PartsType
		{
			Illegal = 0,	// なし
			LeftArrow,		// 左矢印
			RightArrow,		// 右矢印
		}
		#endregion

		#region Field & Property

		/// <summary>
		/// 種類
		/// </summary>
		[SerializeField] private PartsType m_partsType;

		/// <summary>
		/// 親
		/// </summary>
		[SerializeField] private CmnChrSelWndwView m_root;
		#endregion

		#region Methods

		/// <summary>
		/// 種類を返す
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

		#region 初期化

		/// <summary>
		/// 初期化します
		/// </summary>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			return true;
		}
		#endregion

		#region アニメ
		/// <summary>
		/// 状態変更コールバック
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// オンオフ状態からオフアイドル状態に遷移した
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定
		/// </summary>
		private void CallbackDecide()
		{
			if (m_root == null) return;

			switch (m_partsType)
			{
				case PartsType.LeftArrow: break;
				case PartsType.RightArrow: break;
			}
		}
		#endregion

		#endregion

	}
}
