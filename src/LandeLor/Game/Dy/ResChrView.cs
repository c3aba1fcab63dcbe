/*
 * Shows the result screen's character slots and action buttons after a battle. Co_Restart loads
 * one ResChrListItem per attach point. After SetSortieData and SetResultData, Rebuild fills each
 * item from the battle result and picks which buttons to show. StartDemo then plays the title
 * animations and each item's demo, and any touch that ends during it skips the demo through
 * Update. ResChrViewBtnParts report presses back through OnClick_Execute and OnClick_Home, which
 * forward them to the caller's callbacks, and Co_Clear frees the loaded items, so Co_Restart must
 * run again before the next Rebuild or StartDemo.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace LandeLor.Game.Dy
{
	/// <summary>
	/// リザルトキャラビュー
	/// </summary>
	public class ResChrView : UIObject
	{
		#region Define
		private const float RENTRY_DEMO_INTERVAL_SEC = 0.2f;
		#endregion
		#region Serialize

		/// <summary>
		/// キャラアイテムの親となるRectTransformのリスト
		/// </summary>
		[SerializeField]
		private List<RectTransform>		m_attachCharacterList;

		/// <summary>
		/// ボタンパーツのリスト
		/// </summary>
		[SerializeField]
		private List<ResChrViewBtnParts> m_btnPartsList;
		#endregion

		#region Member

		/// <summary>
		/// キャラアイテムのリスト
		/// </summary>
		private List<ResChrListItem> m_charaItemList;

		/// <summary>
		/// 出撃データ
		/// </summary>
		private Common.SortieData m_sortieData;

		/// <summary>
		/// 戦闘結果データ
		/// </summary>
		private Net.INetBattleResult	m_resutlData;

		/// <summary>
		/// デモをスキップするか
		/// </summary>
		private bool	m_isSkipDemo;

		/// <summary>
		/// リフレッシュ中か
		/// </summary>
		private bool	m_isRegreshing;

		/// <summary>
		/// デモの再生中か
		/// </summary>
		private bool	m_isPlayingDemo;

		#endregion

		#region Public method.

		/// <summary>
		/// 次へボタンを押した時のコールバック
		/// </summary>
		public System.Action	onClickNext
		{
			get;
			set;
		}
		/// <summary>
		/// ホームに戻るボタンを押した時のコールバック
		/// </summary>
		public System.Action onClickHome
		{
			get;
			set;
		}

		/// <summary>
		/// もう一度挑戦するボタンを押した時のコールバック
		/// </summary>
		public System.Action	onClickRestart
		{
			get;
			set;
		}
		/// <summary>
		/// 探索を続けるボタンを押した時のコールバック
		/// </summary>
		public System.Action	onClickContinueSearch
		{
			get;
			set;
		}
		/// <summary>
		/// 探索を終えるボタンを押した時のコールバック
		/// </summary>
		public System.Action	onClickCompleteSearch
		{
			get;
			set;
		}
		/// <summary>
		/// 予選メニューに戻るボタンを押した時のコールバック
		/// </summary>
		public System.Action onClickReturnReserveMenu
		{
			get;
			set;
		}

		#endregion
		#region Unity lifecycle method

		/// <summary>
		/// 更新
		/// </summary>
		protected void Update()
		{
			// Once a skip has been requested it stays set until Co_Rebuild or Co_StartDemo clears
			// it, so touches are no longer polled.
			if( m_isSkipDemo ){
				return;
			}

			if( !isPlayingDemo ){
				return;
			}

			// Any touch that ended this frame requests a skip; touches still held down do not.
			// Co_StartDemo and Co_WaitAnim read the flag every frame.
			if( 0 < LanbeTix.InputManager.Instance.TouchCount ){
				for( int i = 0; i < LanbeTix.InputManager.Instance.TouchCount; i++ ){
					LanbeTix.TouchInfo touch = LanbeTix.InputManager.Instance.GetTouchInfo( i );
					if( touch.isEnded ){
						m_isSkipDemo	= true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// The title layout found here is what Co_Clear, Co_LeaveMain and Co_StartDemo animate;
			// only Co_LeaveMain checks it for null, so the other two rely on this having run and
			// found the view.
			m_animInOutAbs	= layout.FindViewByExId( "root_result_title" ) as LanbeTix.Gfx.AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 再構築
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// The refresh count stays raised for the whole load, including every item's prefab
			// load in Co_SetupCharaItem.
			AddRefreshCount();

			yield return StartCoroutine( Co_SetupCharaItem() );

			SubRefreshCount();
		}

		/// <summary>
		/// 解放
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Items are freed one at a time, waiting on each free; the list is then dropped, so
			// Co_Rebuild and Co_StartDemo need a fresh Co_Restart before they are used again.
			if( m_charaItemList != null ){
				for( int i = 0; i < m_charaItemList.Count; i++ ){
					yield return StartCoroutine( Co_FreePrefab( Common.UIAssetManager.Type.ResCharaItem, m_charaItemList[i].gameObject ) );
				}
				m_charaItemList.Clear();
				m_charaItemList = null;
			}

			// Puts the title layout back on its default go and stop labels, leaving the
			// in-animations played by Co_StartDemo.
			m_animInOutAbs.StartSiblingAnimGoStop( LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT );

			SubRefreshCount();
		}

		/// <summary>
		/// キャラアイテムのセットアップ
		/// </summary>
		IEnumerator Co_SetupCharaItem()
		{
			// Builds one item per attach RectTransform, in the same order, so item i later shows
			// retCharaDataList entry i.
			m_charaItemList	= new List<ResChrListItem>( m_attachCharacterList.Count );

			for( int i = 0; i < m_attachCharacterList.Count; i++ ){
				ResChrListItem item	= null;
				// The callback captures the ResChrListItem from the loaded object; the load is
				// awaited, so item is set before it is added and parented below.
				yield return StartCoroutine( Co_LoadUIObjectPref( Common.UIAssetManager.Type.ResCharaItem, delegate( GameObject loadObj ) {
					item	= loadObj.GetComponent<ResChrListItem>();
				}, true ) );
				m_charaItemList.Add( item );

				//	セットアップ
				RectTransform	attachRT	= m_attachCharacterList[ i ];
				// The attach point's layout view is looked up so the item is parented under both
				// the RectTransform and its layout node.
				LanbeTix.Gfx.AbsoluteLayout	attachAbs	= layoutRuntime.FindViewBase( attachRT ) as LanbeTix.Gfx.AbsoluteLayout;
				DyUtility.SetParent( attachRT, attachAbs, item.transform, false );
			}
		}
		#endregion
		#region Interface method.

		/// <summary>
		/// リフレッシュ中であるか
		/// </summary>
		public bool isRegreshing
		{
			get{
				return m_isRegreshing;
			}
		}

		/// <summary>
		/// デモの再生中であるか
		/// </summary>
		public bool isPlayingDemo
		{
			get{
				return m_isPlayingDemo;
			}
		}

		/// <summary>
		/// 出撃情報のセットアップ
		/// </summary>
		public void SetSortieData( Common.SortieData _sortieData )
		{
			m_sortieData	= _sortieData;
		}

		/// <summary>
		/// 戦闘結果のセットアップ
		/// </summary>
		public void SetResultData( Net.INetBattleResult _resultData )
		{
			m_resutlData	= _resultData;
		}

		/// <summary>
		/// 結果の反映
		/// </summary>
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}
		/// <summary>
		/// Precondition: SetSortieData, SetResultData and Co_Restart have all run, since the sortie
		/// data, the result lists and m_charaItemList are used without null checks. isRegreshing
		/// reads true until every item and the buttons are rebuilt.
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			m_isRegreshing	= true;
			m_isSkipDemo	= false; //	結果の再構築前にフラグをクリア

			//	リーダーの取得
			Int32	leaderCharaID	= m_sortieData.sortieCharaList[ m_sortieData.leaderPositionIndex ];

			//	アイテム毎のセットアップ
			for( int i = 0; i < m_charaItemList.Count; i++ ){
				ResChrListItem item	= m_charaItemList[ i ];

				// Items pair with result entries by index: with 4 slots and 3 results, items 0 to
				// 2 are shown and item 3 is hidden.
				if( i < m_resutlData.retCharaDataList.Count ){
					Net.INetBattleResult.CharaResultData	data	= m_resutlData.retCharaDataList[ i ];

					//	生存フラグの取得
					bool	isAlive	= false;
					// Alive state comes from the first reqCharaRetList entry with the same
					// character ID; a character with no entry counts as not alive.
					for( int findIndex = 0; findIndex < m_resutlData.reqCharaRetList.Count; findIndex++ ){
						Common.CharacterBattleResult	cbr	= m_resutlData.reqCharaRetList[ findIndex ];
						if( cbr.characterID == data.charaID ){
							isAlive	= cbr.isAlive;
							break;
						}
					}

					//	再構築
					item.gameObject.SetActive( true );
					item.isLeader		= (leaderCharaID == data.charaID);
					item.resultData		= data;
					item.isAlive		= isAlive;
					// Items rebuild one after another, each waiting for the previous one to
					// finish.
					yield return StartCoroutine( item.Co_Rebuild() );
				}else{
					item.gameObject.SetActive( false );
				}
			}

			//	ボタンの再構築
			if( m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.BigEvent ){
				RefreshButtonBigEvent();
			}else if( m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.PickUp ){
				RefreshButtonPickUpEvent();
			}else {
				RefreshButton();
			}

			m_isRegreshing	= false;
		}

		/// <summary>
		/// メインからの退出
		/// </summary>
		protected override IEnumerator	Co_LeaveMain()
		{
			// The transition count stays raised until the show animation stops; with no title
			// layout the method only raises and drops the count.
			AddTransitionCount();

			//	出演モーションを再生
			if( m_animInOutAbs != null ){
				m_animInOutAbs.StartSiblingAnimGoStop( ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL );
				while( m_animInOutAbs.IsPlaying() ){
					yield return null;
				}
			}

			SubTransitionCount();
		}

		/// <summary>
		/// デモ開始
		/// </summary>
		public void	StartDemo()
		{
			StartCoroutine( Co_StartDemo() );
		}
		/// <summary>
		/// デモ開始(コルーチン)
		/// </summary>
		IEnumerator Co_StartDemo()
		{
			// Clears any skip left from an earlier run, so only touches made during this demo cut
			// it short.
			m_isPlayingDemo	= true;
			m_isSkipDemo	= false;

			m_animInOutAbs.StartSiblingAnimGoStop( "go_in_07", "st_in_07" );
			// Co_WaitAnim returns as soon as a skip is requested, so a skipped demo moves on
			// without waiting for the animation to end.
			yield return StartCoroutine( Co_WaitAnim( m_animInOutAbs ) );

			//	キャラの再生開始
			for( int i = 0; i < m_charaItemList.Count; i++ ){
				ResChrListItem item	= m_charaItemList[ i ];
				if( item.gameObject.activeSelf ){
					item.StartDemo();
				}
			}

			//	キャラの再生完了を待つ
			for( int i = 0; i < m_charaItemList.Count; i++ ){
				ResChrListItem item	= m_charaItemList[ i ];
				if( item.gameObject.activeSelf ){
					// The skip flag is copied before and after each frame of waiting, so a touch
					// during the wait also skips this item; later items already get the set flag
					// before their first check.
					item.isSkipDemo	= m_isSkipDemo;
					while( item.isPlayingDemo ){
						yield return null;
						item.isSkipDemo	= m_isSkipDemo;
					}
				}
			}

			// The closing animation still starts after a skip, but Co_WaitAnim then returns at
			// once.
			m_animInOutAbs.StartSiblingAnimGoStop( "go_in_08", "st_in_08" );
			yield return StartCoroutine( Co_WaitAnim( m_animInOutAbs ) );

			//	再生完了
			m_isPlayingDemo		= false;
		}
		/// <summary>
		/// Waits until the given layout stops playing or a skip is requested, whichever comes
		/// first.
		/// </summary>
		private IEnumerator Co_WaitAnim( LanbeTix.Gfx.AbsoluteLayout _abs )
		{
			while( !m_isSkipDemo && _abs.IsPlaying() ){
				yield return null;
			}
		}

		/// <summary>
		/// 実行ボタン押下通知
		/// </summary>
		/// <param name="_type">押下したボタンのタイプ</param>
		public void	OnClick_Execute( ResChrViewBtnParts.ExecuteType _type )
		{
			// Each execute type maps to its own callback, and an unset callback is ignored.
			if( _type == ResChrViewBtnParts.ExecuteType.NextQuest ){
				if( onClickNext != null ){
					onClickNext();
				}
			}else if( _type == ResChrViewBtnParts.ExecuteType.RestartQuest ){
				if( onClickRestart != null ){
					onClickRestart();
				}
			}else if( _type == ResChrViewBtnParts.ExecuteType.ContinueSearch ){
				if( onClickContinueSearch != null ){
					onClickContinueSearch();
				}
			}else if( _type == ResChrViewBtnParts.ExecuteType.CompleteSearch ){
				if( onClickCompleteSearch != null ){
					onClickCompleteSearch();
				}
			}
		}

		/// <summary>
		/// ホームに戻るボタン押下通知
		/// </summary>
		public void	OnClick_Home()
		{
			if( onClickHome != null ){
				onClickHome();
			}
		}
		#endregion

		#region Private method.

		/// <summary>
		/// ボタンの再構築
		/// </summary>
		private void RefreshButton()
		{
			// Every execute part is hidden and counted, and every home part shown, before any
			// button is assigned; parts of any other type are left as they are.
			int	execButtonCount	= 0;
			for( int i = 0; i < m_btnPartsList.Count; i++ ){
				ResChrViewBtnParts	parts	= m_btnPartsList[ i ];
				if( parts.partsType == ResChrViewBtnParts.PartsType.Execute ){
					parts.SetVisible( false );
					execButtonCount++;
				}else if( parts.partsType == ResChrViewBtnParts.PartsType.Home ){
					parts.SetVisible( true );
				}
			}

			// Buttons fill from the highest index down: with two execute parts, NextQuest takes
			// index 1 and RestartQuest index 0; if NextQuest does not qualify, RestartQuest takes
			// index 1 and index 0 stays hidden.
			int	execButtonIndex	= execButtonCount - 1;
			// NextQuest appears only when a play area ID is set, the cleared stage is the stage
			// being played, endEventID is zero or less and the quest is not of type Event.
			if( m_sortieData.playAreaID.areaID != string.Empty &&
				m_sortieData.latestClearAreaID.stageIndex == m_sortieData.playAreaID.stageIndex &&
				m_sortieData.endEventID <= 0 &&
				m_sortieData.latestClearAreaID.questType != ( int )DyConst.QuestType.Event
			){
				SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.NextQuest );
				execButtonIndex--;
			}
			// RestartQuest needs endEventID zero or less and one of the five listed quest types;
			// otherwise only the home button remains.
			if( m_sortieData.endEventID <= 0 ){
				if( m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.Normal ||
					m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.Daily ||
					m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.VS ||
					m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.Event ||
					m_sortieData.latestClearAreaID.questType == ( int )DyConst.QuestType.PickUp
				){
					SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.RestartQuest );
					execButtonIndex--;
				}
			}
		}

		/// <summary>
		/// ボタンの再構築( ビッグイベント用 )
		/// </summary>
		private void RefreshButtonBigEvent()
		{
			// Uses the same reset and highest-index-first fill as RefreshButton, but chooses the
			// buttons by the joined open event's ID.
			Common.SchoolDatabase	school	= LanbeTix.SingletonBehaviour<Common.Database>.Instance.school;

			//	変数初期化
			int	execButtonCount	= 0;
			for( int i = 0; i < m_btnPartsList.Count; i++ ){
				ResChrViewBtnParts	parts	= m_btnPartsList[ i ];
				if( parts.partsType == ResChrViewBtnParts.PartsType.Execute ){
					parts.SetVisible( false );
					execButtonCount++;
				}else if( parts.partsType == ResChrViewBtnParts.PartsType.Home ){
					parts.SetVisible( true );
				}
			}

			//	ボタン生成
			int	execButtonIndex	= execButtonCount - 1;
			int	bigEventId		= LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.joinOpenEventData.EventID;

			//	強制戦闘を確認
			Boolean isForceBattle	= false;
			// A battle counts as forced only when eventGenerate is positive and the looked-up
			// event data exists with isForce set; for the event IDs that check it, a forced battle
			// leaves only the home button with its callback unchanged.
			if( school.eventGenerate > 0 ){
				Common.SchoolEventData	eventData	= Common.SchoolDatabase.GetEventData( school.specialEventData, school.eventGenerate );
				if( eventData != null ){
					if( eventData.isForce == true ){
						isForceBattle	= true;
					}
				}
			}

			// A bigEventId with no case here leaves only the home button, with its callback
			// unchanged.
			switch( bigEventId )
			{
				case 1001:
				{
					// The buttons here depend on the explore result; if the result is not a
					// NetExploreBattleResult, no execute button is shown.
					Net.NetExploreBattleResult	resultData	= m_resutlData as Net.NetExploreBattleResult;

					//	選択肢によっても変わる
					if( resultData != null ){
						// On a boss encounter the only way on is CompleteSearch, as the home
						// button is hidden; any other result offers ContinueSearch with home still
						// shown.
						if( resultData.retExploreResult == Net.NetExploreExecute.eExploreResult.EncountBoss ){
							//	探索を終えるボタンを表示
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.CompleteSearch );
							execButtonIndex--;

							//	ホームボタンを非表示にする
							SetupHomeButton( false );
						}else{
							//	探索を続けるボタンを表示
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.ContinueSearch );
							execButtonIndex--;
						}
					}
				}
				break;

				// Only the home button shows, and pressing it now runs the continue-search
				// callback; the reassignment stays on this view until a caller sets onClickHome
				// again.
				case 1011:
					onClickHome	= onClickContinueSearch;	//	ホームに戻るボタンと探索を続けるボタンが処理が同じ
					break;

				// Unless the battle is forced, RestartQuest is always offered, with NextQuest
				// ahead of it on RefreshButton's next-stage test minus the quest type check.
				case 1021:
				{
					//	追加強制戦闘のときは強襲
					if( isForceBattle == false ){
						//	次のステージがあるならば「次のクエスト」を有効
						if( m_sortieData.playAreaID.areaID != string.Empty &&
							m_sortieData.latestClearAreaID.stageIndex == m_sortieData.playAreaID.stageIndex &&
							m_sortieData.endEventID <= 0
						){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.NextQuest );
							execButtonIndex--;
						}
						SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.RestartQuest );
						execButtonIndex--;
						onClickHome	= onClickContinueSearch;	//	ホームに戻るボタンと探索を続けるボタンが処理が同じ
					}
				}
				break;

				case 1041:
				case 1051:
				case 1081:
				case 1101:
				case 1121:
				case 1141:
				case 1161:
				{
					//	追加強制戦闘のときは強襲
					if( isForceBattle == false && m_sortieData.endEventID <= 0 ){
						bool	existRestartButton	= false;
						bool	existNextButton		= false;

						// Which buttons appear depends on the event the cleared area belongs to:
						// IDs in this group give RestartQuest plus NextQuest on the next-stage
						// test, 1042 gives RestartQuest only, and any other ID gives no execute
						// button, though home is still redirected.
						switch( m_sortieData.latestClearAreaID.eventID ){
						case 1041:
						case 1051:
						case 1081:
						case 1101:
						case 1121:
						case 1141:
						case 1161:
							existRestartButton	= true;
							//	次へ進むことが可能か
							if( m_sortieData.playAreaID.areaID != string.Empty && m_sortieData.latestClearAreaID.stageIndex == m_sortieData.playAreaID.stageIndex ){
								existNextButton		= true;
							}
							break;

						case 1042:
							existRestartButton	= true;
							break;
						}

						// NextQuest is set first so it takes the higher index, as in
						// RefreshButton.
						if( existNextButton ){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.NextQuest );
							execButtonIndex--;
						}
						if( existRestartButton ){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.RestartQuest );
							execButtonIndex--;
						}
						onClickHome	= onClickContinueSearch;	//	ホームに戻るボタンと探索を続けるボタンが処理が同じ
					}
				}
				break;

				case 1061:
				case 1091:
				case 1111:
				case 1131:
				case 1151:
				{
					//	追加強制戦闘のときは強襲
					if( isForceBattle == false && m_sortieData.endEventID <= 0 ){
						// RestartQuest is always offered here and NextQuest is added on the
						// next-stage test, whatever event the cleared area belongs to.
						bool	existRestartButton	= true;
						bool	existNextButton		= false;

						//	次へ進むことが可能か
						if( m_sortieData.playAreaID.areaID != string.Empty && m_sortieData.latestClearAreaID.stageIndex == m_sortieData.playAreaID.stageIndex ){
							existNextButton		= true;
						}

						if( existNextButton ){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.NextQuest );
							execButtonIndex--;
						}
						if( existRestartButton ){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.RestartQuest );
							execButtonIndex--;
						}
						onClickHome	= onClickContinueSearch;	//	ホームに戻るボタンと探索を続けるボタンが処理が同じ
					}
				}
				break;

				case 1071:
				{
					//	追加強制戦闘のときは強襲
					if( isForceBattle == false && m_sortieData.endEventID <= 0 ){
						bool	existRestartButton	= false;
						bool	existNextButton		= false;

						// Buttons appear only when the cleared area belongs to event 1071 itself:
						// RestartQuest only for stage index 1, NextQuest on the next-stage test.
						if( m_sortieData.latestClearAreaID.eventID == 1071 ){
							if( m_sortieData.latestClearAreaID.stageIndex == 1 ){
								existRestartButton	= true;
							}

							//	次へ進むことが可能か
							if( m_sortieData.playAreaID.areaID != string.Empty && m_sortieData.latestClearAreaID.stageIndex == m_sortieData.playAreaID.stageIndex ){
								existNextButton		= true;
							}
						}

						if( existNextButton ){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.NextQuest );
							execButtonIndex--;
						}
						if( existRestartButton ){
							SetupExecuteButton( execButtonIndex, ResChrViewBtnParts.ExecuteType.RestartQuest );
							execButtonIndex--;
						}
						onClickHome	= onClickContinueSearch;	//	ホームに戻るボタンと探索を続けるボタンが処理が同じ
					}
				}
				break;
			}
		}
		/// <summary>
		/// ボタン再構築
		/// </summary>
		private void RefreshButtonPickUpEvent()
		{
			// 現行データが、ピックアップイベント
			Int32	bigEventId				= LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.joinOpenEventData.EventID;

			// The switch has only a default, so every event ID gets the RefreshButton layout with
			// home redirected to the continue-search callback.
			switch( bigEventId )
			{
				default:
					//	やることを反映
					RefreshButton();

					//	ホームに戻るボタンと探索を続けるボタンが処理が同じ
					onClickHome	= onClickContinueSearch;
					break;
			}
		}

		/// <summary>
		/// 実行ボタンのセットアップ
		/// </summary>
		private void SetupExecuteButton( int _index, ResChrViewBtnParts.ExecuteType _type )
		{
			// Every execute part whose execIndex equals the index is shown with the new type; an
			// index no part has, such as -1 once all parts are used, shows nothing.
			for( int i = 0; i < m_btnPartsList.Count; i++ ){
				ResChrViewBtnParts	parts	= m_btnPartsList[ i ];
				if( parts.partsType == ResChrViewBtnParts.PartsType.Execute &&
					parts.execIndex == _index )
				{
					parts.SetVisible( true );
					parts.SetExecuteType( _type );
				}
			}
		}

		/// <summary>
		/// ホームボタンのセットアップ
		/// </summary>
		private void SetupHomeButton( bool _isEnable )
		{
			// Applies to every home part, so a layout with several home buttons toggles them
			// together.
			for( int i = 0; i < m_btnPartsList.Count; i++ ){
				ResChrViewBtnParts	parts	= m_btnPartsList[ i ];
				if( parts.partsType == ResChrViewBtnParts.PartsType.Home ){
					parts.SetVisible( _isEnable );
				}
			}
		}
		#endregion
	}
}
