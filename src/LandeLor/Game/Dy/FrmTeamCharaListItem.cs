/*
 * Shows one character slot in a team formation list and reports taps on it. InitializeFromLayout
 * first resolves view handles from the layout. Co_Setup then loads the parameter, loading and
 * friendship sub-objects one after another and attaches each under its tag transform.
 * UpdateDisplay pushes charaData, leader, gray-out and arousal state into whichever of those views
 * exist; any that are still null are skipped. A button part forwards a completed press to its root
 * item, which raises onClickPosition, and the select guide uses m_updater, run each frame from
 * Update, to switch from its intro animation to a loop.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System.Collections;
using System.Collections.Generic;
using System;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ボタンパーツ
	/// </summary>
	public class FrmTeamCharaListItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// Picks which root handler a completed press calls; only Select has a handler, so an
		/// Illegal part does nothing when pressed.
		/// </summary>
		public enum PartsType
		{
			Illegal,
			Select,
		}

		[UnityEngine.SerializeField] FrmTeamCharaListItemBtnParts.PartsType m_partsType;
		[UnityEngine.SerializeField] FrmTeamCharaListItem m_root;

		public PartsType partsType
		{
			get { return m_partsType; }
		}

		/// <summary>
		/// 状態変更
		/// </summary>
		protected override void CallbackChangeState( AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState )
		{
			// The base handler runs first, then the transition is inspected.
			base.CallbackChangeState( preState, nextState );
			
			// Only the Off to OffIdle transition counts as a finished press, so other state
			// changes never reach CallbackDecide.
			if( preState == State.Off && nextState == State.OffIdle ) {
				// 完全にボタンが押された
				CallbackDecide();
			}
		}
		
		/// <summary>
		/// ボタンが押されたときの処理
		/// </summary>
		private void CallbackDecide()
		{
			// A part with no root assigned ignores presses.
			if( m_root == null ) {
				return;
			}
			// Types without a case, such as Illegal, fall through silently.
			switch( partsType ) {
			case PartsType.Select: m_root.OnClick_Chara(); break;
			}
		}
	}

	/// <summary>
	/// キャラクター
	/// </summary>
	public class FrmTeamCharaListItem : UIObject
	{
		//-------------------------------------------------------------------------------------------------------
		#region レイアウト内必須設定

		[SerializeField] RectTransform m_attachLoading;	// ローディング追加タグ
		[SerializeField] RectTransform m_attachLeaderMark;	// リーダーマーク追加タグ
		[SerializeField] RectTransform m_attachLove;	// 親愛度追加タグ
		[SerializeField] RectTransform m_attachParam;	// ステータス追加タグ
		[SerializeField] RectTransform m_friendMark;	// フレンドマーク
		[SerializeField] RectTransform m_hitArea;	// タッチ領域
		[SerializeField] RawImageEx m_charaImage;	// キャラクターイメージ
		[SerializeField] RectTransform m_selectGuide;
		[SerializeField] RectTransform m_supporterGuide;
		[SerializeField] RectTransform m_arousal;
		[SerializeField] RawImageEx m_leaderMark;
		[SerializeField] List<FrmTeamCharaListItemBtnParts> m_btnList;

		#endregion

		//-------------------------------------------------------------------------------------------------------
		#region メンバ
		
		private CmnCharaFriendshipItem m_love;
		private CmnLoadingItem m_loadItem;	// ローディング
		private CmnCharaListItem m_charaParam;	// パラメータ
		private ViewBase m_charaImageView;	// キャラクターイメージ
		private AbsoluteLayout m_animSelectGuideAbs;	// ガイドアニメ
		private AbsoluteLayout m_animSupporterGuideAbs;	// サポーターガイドアニメ
		private AbsoluteLayout m_attachLeaderMarkAbs;	// リーダー張り付け
		private ViewBase m_leaderMarkView;	// リーダーマーク
		private ViewBase m_arousalView;
		private List<ViewBase> m_childView;	// 子Viewリスト
		private System.Action m_updater;	// 更新

		public int eventID = 0;	// 確認ダイアログ、キャラストーリーに行くときに必要なイベントID、ただのデータ受け渡し、インターフェースなし定義
		private DyConst.ParamDispMode	m_showMode;

		#endregion

		//-------------------------------------------------------------------------------------------------------
		// タッチ時処理
		public System.Action<int> onClickCure { get; set; }
		/// <summary>
		/// Receives (position, charaID); charaID is -1 when charaData is null.
		/// </summary>
		public System.Action<int, int> onClickPosition { get; set; }

		/// <summary>
		/// 更新
		/// </summary>
		protected override void Update()
		{
			base.Update();
			
			// m_updater is set only while the select guide waits for its intro animation, and is
			// cleared once the loop starts or the guide is disabled.
			if( m_updater != null ) {
				m_updater();
			}
		}

		#region レイアウト関連処理

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The base call comes first; the lookups below use layoutRuntime.
			base.InitializeFromLayout( layout, uvMan );

			// リーダーマーク
			if( m_leaderMark != null ) {
				RectTransform rectTrans = m_leaderMark.transform as RectTransform;
				m_leaderMarkView = layoutRuntime.FindViewBase( rectTrans );
			}

			// キャラクターイメージ
			if( m_charaImage != null ) {
				RectTransform rectTrans = m_charaImage.transform as RectTransform;
				m_charaImageView = layoutRuntime.FindViewBase( rectTrans );
			}

			// 追加位置
			if( m_attachLeaderMark != null ) {
				RectTransform attachTrans = m_attachLeaderMark.transform as RectTransform;
				// The as cast leaves the field null if the found view is not an AbsoluteLayout.
				m_attachLeaderMarkAbs = layoutRuntime.FindViewBase( attachTrans ) as AbsoluteLayout;
			}
			// Either result may be null; SetEnableSelectGuide and SetEnableSupporterGuide check
			// for that before animating.
			m_animSelectGuideAbs = layoutRuntime.FindViewBase( m_selectGuide ) as AbsoluteLayout;
			m_animSupporterGuideAbs = layoutRuntime.FindViewBase( m_supporterGuide ) as AbsoluteLayout;
			
			// リスト構造にして表示/非表示ができるように調整
			m_arousalView = layoutRuntime.FindViewBase( m_arousal );
			// One entry per direct child, in child order, so SetEnableDisplay can toggle the whole
			// item; deeper descendants are not listed.
			m_childView = new List<ViewBase>( transform.childCount );
			for( int i = 0; i < transform.childCount; ++i )
			{
				RectTransform child = transform.GetChild( i ) as RectTransform;
				
				m_childView.Add( layoutRuntime.FindViewBase( child ) );
			}
			
			// Returns true whether or not the lookups found their views.
			return true;
		}
		#endregion

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_Setup( UnityEngine.GameObject src )
		{
			// パラメータ生成
			yield return this.StartCoroutine( Co_SetupParam() );
			
			// ローディング生成
			yield return this.StartCoroutine( Co_SetupLoading() );
			
			// 親愛度生成
			yield return this.StartCoroutine( Co_SetupLove() );

			// The arousal marker starts hidden until UpdateDisplay sets it from isArousal.
			m_charaImage.enabled = false;
			if( m_arousalView != null ) {
				m_arousalView.enabled = false;
			}
		}
		
		/// <summary>
		/// パラメータ生成
		/// </summary>
		System.Collections.IEnumerator Co_SetupParam()
		{
			// Unity's bool conversion is false when the tag is unassigned; then nothing loads,
			// m_charaParam stays null and UpdateDisplay skips it.
			if( m_attachParam )
			{
				yield return this.StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnCharaListItemL, ( loadObj )=> {
					m_charaParam = loadObj.GetComponent<CmnCharaListItem>();
				}, true ) );
				// Cure taps from the loaded list item are routed through OnClick_Cure to this
				// item's onClickCure.
				m_charaParam.onClickCure = OnClick_Cure;
				
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachParam ) as AbsoluteLayout;
				// Reparents the loaded object under the tag so it appears at that position in the
				// layout.
				DyUtility.SetParent( m_attachParam, attachAbs, m_charaParam.transform, false );
			}
		}
		
		/// <summary>
		/// ローディング生成
		/// </summary>
		System.Collections.IEnumerator Co_SetupLoading()
		{
			if( m_attachLoading )
			{
				yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnLoadingItem, ( loadObj )=> {
					m_loadItem = loadObj.GetComponent<CmnLoadingItem>();
				}, true ) );
				// The loading indicator starts disabled; callers reach it through loadItem to show
				// it.
				m_loadItem.isEnabled = false;
				
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachLoading ) as AbsoluteLayout;
				DyUtility.SetParent( m_attachLoading, attachAbs, m_loadItem.transform, false );
			}
		}
		
		/// <summary>
		/// 親愛度生成
		/// </summary>
		System.Collections.IEnumerator Co_SetupLove()
		{
			if( m_attachLove )
			{
				yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnFriendshipItem, ( loadObj )=> {
					m_love = loadObj.GetComponent<CmnCharaFriendshipItem>();
				}, true ) );
				
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachLove ) as AbsoluteLayout;
				DyUtility.SetParent( m_attachLove, attachAbs, m_love.transform, false );
			}
		}



		//-------------------------------------------------------------------------------------------------------
		#region アクセサ
		public RawImageEx modelImage{ get { return m_charaImage; } }
		public RectTransform hitArea{ get { return m_hitArea; } }
		public CmnLoadingItem loadItem{ get { return m_loadItem; } }
		public RectTransform attachLeaderMark{ get { return m_attachLeaderMark; } }
		public AbsoluteLayout attachLeaderMarkAbs{ get { return m_attachLeaderMarkAbs; } }
		public CharacterData charaData{ get; set; }				// キャラクターデータ
		public CharacterData friendshipBaseCharacterData { get; set; } // 親愛度比較用キャラクターデータ
		public DyConst.ParamDispMode showMode{ get { return m_showMode;} set { m_showMode = value; } }
		public bool isGrayOut{ get; set; }							// 押せないグレーアウト
		public int position{ get; set; }							// 編成位置
		/// <summary>
		/// -1 when no character is assigned.
		/// </summary>
		public int charaID { get { if( charaData != null ) { return charaData.id; } return -1; }}		// キャラクターID
		public bool isLeader { get; set; }							// 編成リーダー
		/// <summary>
		/// False when charaData is null.
		/// </summary>
		public bool isArousal { get { return charaData != null && charaData.status.isArousal; } }		// 真・妃使用感知
		#endregion

		/// <summary>
		/// 有効表示
		/// </summary>
		public void SetEnableDisplay( bool isEnable )
		{
			// Before InitializeFromLayout has run, m_childView is null and the call does nothing.
			if( m_childView == null ) {
				return;
			}
			for( int i = 0; i < m_childView.Count; i++ ) {
				m_childView[i].enabled = isEnable;
			}
		}

		/// <summary>
		/// 表示表示更新
		/// </summary>
		public void UpdateDisplay()
		{
			if( m_charaParam != null ) {
				m_charaParam.useType = CmnCharaListItem.UseType.Formation;
				m_charaParam.isForceShowCondition = true;
				m_charaParam.showMode = this.showMode;
				// The parameter view gets the event ID from the database, not from this item's
				// eventID field.
				m_charaParam.eventID = SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID;
				m_charaParam.characterData = this.charaData;
				m_charaParam.UpdateDisplay();
			}

			if( m_leaderMarkView != null ) {
				// リーダー表記
				m_leaderMarkView.enabled = isLeader;
			}
			
			if( m_love != null )
			{
				// キャラクター親愛度
				var isVisible = this.friendshipBaseCharacterData != null && this.friendshipBaseCharacterData != this.charaData;
				m_love.characterData = this.charaData;
				m_love.friendshipBaseCharacterData = this.friendshipBaseCharacterData;
				m_love.SetEnable( isVisible );
				m_love.UpdateDisp();
			}
			
			if( m_charaImageView != null ) {
				var colTable = SingletonBehaviour<Database>.Instance.school;
				// グレーアウト
				if( this.isGrayOut ) {
					// Gray-out only tints the image; touch is controlled separately by
					// SetEnableTouch.
					m_charaImageView.Col = colTable.dimmedColor;
				// 通常
				} else {
					m_charaImageView.Col = colTable.selectableColor;
				}
			}
			
			if( m_arousalView != null ) {
				m_arousalView.enabled = isArousal;
			}
		}

		/// <summary>
		/// 選択中のガイド用レイアウト更新
		/// </summary>
		public void SetEnableSelectGuide( bool _isEnable )
		{
			if( m_animSelectGuideAbs != null ) {
				// Disabling resets the guide to its default animation and drops any pending switch
				// to the loop.
				if( !_isEnable ) {
					m_animSelectGuideAbs.StartSiblingAnimDefault();
					m_updater = null;
				} else {
					m_animSelectGuideAbs.StartSiblingAnimIn();
					// Starts the intro and polls each frame through Update until it finishes.
					m_updater = UpdateWaitSelectGuideAnim;
				}
			}
		}
		private void UpdateWaitSelectGuideAnim()
		{
			// Keeps waiting while the intro animation is still playing.
			if( true == m_animSelectGuideAbs.IsPlaying() )
			{
				return;
			}
			// Starts the looping animation selected by the "logo_" name prefix.
			m_animSelectGuideAbs.StartSiblingAnimLoop( "logo_" );
			// Clears itself so the loop is started only once.
			m_updater = null;
		}

		/// <summary>
		/// サポーター用ガイド用レイアウト更新
		/// </summary>
		public void SetEnableSupporterGuide( bool _isEnable )
		{
			// Unlike the select guide, the supporter guide has no follow-up loop phase.
			if( m_animSupporterGuideAbs != null ) {
				if( !_isEnable ) {
					m_animSupporterGuideAbs.StartSiblingAnimDefault();
				} else {
					m_animSupporterGuideAbs.StartSiblingAnimIn();
				}
			}
		}

		/// <summary>
		/// 好感度表示の有効・無効を切り替える
		/// </summary>
		public void SetVisibleLove( bool _isEnable )
		{
			if( m_love != null )
			{
				// Overrides the visibility UpdateDisplay computed, until the next UpdateDisplay
				// call recomputes it.
				m_love.SetEnable( _isEnable );
			}
		}

		/// <summary>
		/// タッチ処理有効無効
		/// </summary>
		public void SetEnableTouch( bool _isEnable )
		{
			if( m_btnList != null ) {
				for( int i = 0 ; i < m_btnList.Count ; i++ ) {
					// Each button part gets the same touch state.
					m_btnList[i].SetEnableTouch( _isEnable );
				}
			}
		}
		
		/// <summary>
		/// 回復ボタン操作
		/// </summary>
		public void OnClick_Cure( int _charaID )
		{
			// With no handler set, the cure tap is ignored.
			if( this.onClickCure != null ) {
				this.onClickCure( _charaID );
			}
		}

		public void OnClick_Chara()
		{
			if ( this.onClickPosition != null ) {
				// Reports the slot's formation position together with its character ID, or -1 when
				// the slot is empty.
				this.onClickPosition.Invoke( this.position, this.charaID );
			}
		}
	}
}
