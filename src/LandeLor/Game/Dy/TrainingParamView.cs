/*
 * Two screen classes for character training share this file. TrnTrainingParamView fills one
 * parameter panel from three data properties set by its owner. It shows the training/character
 * affinity icon, the skill name, the total and next skill chance, per-skill history slots and the
 * status item with stored and next values. TrainingResult runs a training round on entry: it
 * blocks input, fades out, sends the result request and then the condition-list request, and
 * stores the result. It then rebuilds and plays the view and wires the view's buttons to exit,
 * continue, crystal, cure and support-item handlers. Those handlers also reshape TransitionRoot's
 * history stack before changing menus.
 */
using UnityEngine ;
using UnityEngine .UI ;
using System . Collections ;
using System . Collections . Generic ;
using LanbeTix ;
using LanbeTix . Gfx ;
using LandeLor . Game ;
using LandeLor . Game . Menu ;
using LandeLor . Game . Common ;
using LandeLor . Net ;

namespace LandeLor . Game . Dy
{
	/// <summary>
	/// 育成画面用、パラメータビュー.
	/// </summary>
	public class TrnTrainingParamView : UIObject
	{
		#region Class variable
		/// <summary>
		/// キャラステータスの付与先.
		/// </summary>
		[SerializeField]
		private RectTransform m_attachStatus = null ;
		/// <summary>
		/// エキスパートアイコン.
		/// </summary>
		[SerializeField]
		private TrnExpertIcon m_uiExpertIcon = null ;
		/// <summary>
		/// テキスト：スキル名.
		/// </summary>
		[SerializeField]
		private Text m_uiSkillName = null ;
		/// <summary>
		/// 数値：累計スキル確率.
		/// </summary>
		[SerializeField]
		private ManualNumberDigit m_uiSkillProbTotal = null ;
		/// <summary>
		/// 数値：加算スキル確率.
		/// </summary>
		[SerializeField]
		private ManualNumberDigit m_uiSkillProbAdd = null ;
		/// <summary>
		/// スキル取得履歴リスト.
		/// </summary>
		[SerializeField]
		private List<TrnTrainingParamSkillHistory> m_uiSkillHistoryList = null ;
		/// <summary>
		/// アニメーション：パラメータ文字数毎に変化する帯.
		/// </summary>
		private AbsoluteLayout m_animPerAbs = null ;

		/// <summary>
		/// ステータス.
		/// </summary>
		private CmnTrainingStatusItem m_uiStatus = null ;

		/// <summary>
		/// スキルID毎の確率取得データ.
		/// <para>再利用することでGC対策.</para>
		/// </summary>
		private Dictionary<int, int> m_tempSkillHistory = new Dictionary<int, int>() ;
		#endregion
		#region UIMonoBehaviour
		/// <summary>
		/// アセットデータから生成するためのセットアップ。指定するデータはビュー表記名と一致しているかIDが設定されている必要がある.
		/// </summary>
		/// <param name="layout">LanbeTix.Gfx.Xmlから取得します.</param>
		/// <param name="uvMan">UVアニメを使用するなら作成してnullを避けます.</param>
		/// <returns>初期化に問題が無い場合はtrue.</returns>
		public override bool InitializeFromLayout( Layout layout , TexUVListManager uvMan )
		{
			// The base setup runs first so the layout lookup below can find this view's parts. The
			// method returns true even when the band is not found; m_animPerAbs is then null,
			// which also happens when the view found is not an AbsoluteLayout, and UpdateDisplay
			// skips the animation.
			base . InitializeFromLayout ( layout , uvMan ) ;

			//	抜き取り.
			m_animPerAbs = layout . FindViewByExId ( "sw_chara_prm_num_b_per_anim_num" ) as AbsoluteLayout ;

			return	true ;
		}
		/// <summary>
		/// 読み込み設定.
		/// </summary>
		protected override IEnumerator Co_Setup( GameObject src )
		{
			// The status item has to be loaded before the first display pass. Otherwise m_uiStatus
			// is still null and the status block of UpdateDisplay is skipped.
			yield return StartCoroutine ( Co_SetupStatus ( ) ) ;

			UpdateDisplay ( ) ;
		}
		/// <summary>
		/// 読み込み設定：キャラステータス.
		/// </summary>
		private IEnumerator Co_SetupStatus( )
		{
			// Without an attach point no status item is created, so m_uiStatus stays null for the
			// view's lifetime.
			if ( m_attachStatus != null )
			{
				//	パーツ作成.
				yield return StartCoroutine ( Co_LoadUIObjectPref
				(
					UIAssetManager . Type . CmnTrainingStatusItem ,
					( loadObj ) =>
					{
						// The load callback stores the component. The SetParent call after the
						// yield reads m_uiStatus.transform, so it relies on this callback having
						// run by the time the load coroutine finishes.
						m_uiStatus = loadObj . GetComponent<CmnTrainingStatusItem> ( ) ;
					}
					,	true
				) ) ;
				//	配置.
				AbsoluteLayout attachAbs = layoutRuntime . FindViewBase ( m_attachStatus ) as AbsoluteLayout ;
				DyUtility . SetParent
				(
					m_attachStatus ,
					attachAbs ,
					m_uiStatus . transform , false
				) ;
			}
		}
		#endregion


		#region Public accessor
		/// <summary>
		/// キャラクタデータ.
		/// </summary>
		public CharacterData charaData { get ; set ; }
		/// <summary>
		/// 育成研修データ.
		/// </summary>
		public NetTrainingData trainingData { get ; set ; }
		/// <summary>
		/// キャラクタ育成データ.
		/// </summary>
		public NetCharacterTrainingData charaTrainingData { get ; set ; }

		/// <summary>
		/// キャラクタID.
		/// </summary>
		public int charaID { get { return charaData != null ? charaData . id : -1 ; } }
		/// <summary>
		/// 育成研修ID.
		/// </summary>
		public int trainingID { get { return trainingData != null ? trainingData . id : -1 ; } }
		/// <summary>
		/// スキル名.
		/// </summary>
		public string skillName { get { return trainingData != null ? trainingData . skillName : string.Empty ; } }
		/// <summary>
		/// スキル取得の履歴回数.
		/// </summary>
		public int skillHistoryCount { get { return charaTrainingData != null ? charaTrainingData . historyList . Count : 0 ; } }
		/// <summary>
		/// 扱いやすいように、スキルIDを返す.
		/// </summary>
		/// <param name="_index">配列は0開始.</param>
		public int GetSkillHistorySkillID( int _index )
		{
			// Returns -1 when there is no training data or the index is out of range. For example,
			// with three history entries, index 3 gives -1.
			if ( charaTrainingData != null && 0 <= _index && _index < charaTrainingData . historyList . Count )
			{
				return charaTrainingData . historyList [ _index ] . gainedSkillID ;
			}
			return -1 ;
		}
		/// <summary>
		/// 扱いやすいように、スキルの確率を返す.
		/// </summary>
		/// <param name="_index">配列は0開始.</param>
		public int GetSkillHistorySkillProbRate( int _index )
		{
			// Same bounds rule as GetSkillHistorySkillID: -1 for missing data or an index outside
			// 0..Count-1.
			if ( charaTrainingData != null && 0 <= _index && _index < charaTrainingData . historyList . Count )
			{
				return charaTrainingData . historyList [ _index ] . gainedSkillProp ;
			}
			return -1 ;
		}

		/// <summary>
		/// スキル発現の最終確率.
		/// </summary>
		public int totalPropSkillRate
		{
			get
			{
				// Sums gainedSkillProp over every history entry, giving 0 when there is no data or
				// the list is empty. For example, entries 5, 10 and 5 give 20.
				int totalRate = 0 ;
				if ( charaTrainingData != null )
				{
					for ( int i = 0 ; i < charaTrainingData . historyList . Count ; i ++ )
					{
						NetTrainingHistoryData history = charaTrainingData . historyList [ i ] ;

						totalRate += history . gainedSkillProp ;
					}
				}
				return totalRate ;
			}
		}
		/// <summary>
		/// スキル発現の次回確率.
		/// </summary>
		public int addPropSkillRate { get { return trainingData != null ? trainingData . skillProb : 0 ; } }

		/// <summary>
		/// 育成研修相性種別.
		/// </summary>
		public DyConst . TrainingGoodType trainingGoodType { get { return DyUtility . GetTrainingGoodBad ( trainingID , charaID ) ; } }
		#endregion

		#region Class method
		/// <summary>
		/// 表示更新.
		/// </summary>
		public void UpdateDisplay( )
		{
			//	エキスパートアイコン.
			if ( m_uiExpertIcon != null )
			{
				// The affinity is looked up from the training ID and character ID. Either one is
				// -1 when its data object is null.
				m_uiExpertIcon . SetType ( trainingGoodType ) ;
			}
			//	スキル名.
			if ( m_uiSkillName != null )
			{
				m_uiSkillName . text = skillName ;
			}
			//	スキル確率.
			if ( m_uiSkillProbTotal != null )
			{
				m_uiSkillProbTotal . SetNumber ( totalPropSkillRate , false ) ;
			}
			if ( m_uiSkillProbAdd != null )
			{
				m_uiSkillProbAdd . SetNumber ( addPropSkillRate , false ) ;
			}
			//	育成結果のスキル履歴.
			if ( m_uiSkillHistoryList != null )
			{
				// The reused dictionary is cleared on each call so totals from a previous display
				// do not merge into this one.
				m_tempSkillHistory . Clear ( ) ;
				for ( int i = 0 ; i < skillHistoryCount ; i ++ )
				{
					// Entries are grouped by skill ID and their chances are added together. For
					// example, history A:5, B:10, A:5 becomes A=10 and B=10, which fills two
					// slots.
					int skillID = GetSkillHistorySkillID ( i ) ;
					int skillProbRate = GetSkillHistorySkillProbRate ( i ) ;

					//	スキルIDが登録されていない場合は登録.
					if ( ! m_tempSkillHistory . ContainsKey ( skillID ) )
					{
						m_tempSkillHistory . Add ( skillID , 0 ) ;
					}

					//	加算.
					m_tempSkillHistory [ skillID ] +=  skillProbRate ;
				}

				int rememberedCount = 0 ;
				// Slots are filled in the dictionary's enumeration order. Skills beyond the number
				// of UI slots are not shown.
				foreach ( KeyValuePair<int,int> history in m_tempSkillHistory )
				{
					//	登録個数を超えている場合は無視.
					if ( m_uiSkillHistoryList . Count <= rememberedCount )
					{
						break ;
					}

					//	登録.
					TrnTrainingParamSkillHistory uiHistory = m_uiSkillHistoryList [ rememberedCount ] ;

					uiHistory . visible = true ;
					uiHistory . skillID = history . Key ;
					uiHistory . probRate = history . Value ;

					uiHistory . UpdateDisplay ( ) ;

					rememberedCount ++ ;
				}

				//	あまりはディスプレイをOFFにする.
				for ( int i = rememberedCount ; i < m_uiSkillHistoryList . Count ; i ++ )
				{
					TrnTrainingParamSkillHistory uiHistory = m_uiSkillHistoryList [ i ] ;
					uiHistory . visible = false ;
				}
			}

			//	ステータス.
			if ( m_uiStatus != null )
			{
				//	初期化.
				m_uiStatus . charaStatus = charaData != null ? charaData . status : null ;
				// When charaTrainingData is null, the stored power, physical, mental and girlPower
				// keep whatever values the status item already held.
				m_uiStatus . isVisibleAddParam = true ;

				//	ストレージ.
				if ( charaTrainingData != null )
				{
					m_uiStatus . power = charaTrainingData . storagePower ;
					m_uiStatus . physical = charaTrainingData . storagePhysical ;
					m_uiStatus . mental = charaTrainingData . storageMental ;
					m_uiStatus . girlPower = charaTrainingData . storageGirlPower ;
				}
				//	増加分のステータス.
				if ( trainingData != null )
				{
					// Each next value is the stored value plus the training's gain. For example,
					// stored power 120 plus gainePower 15 gives nextPower 135. This block reads
					// the stored values just assigned, so it must stay after the storage block.
					m_uiStatus . nextPower = m_uiStatus . power + trainingData . gainePower ;
					m_uiStatus . nextPhysical = m_uiStatus . physical + trainingData . gainePhysical ;
					m_uiStatus . nextMental = m_uiStatus . mental + trainingData . gaineMental ;
					m_uiStatus . nextGirlPower = m_uiStatus . girlPower + trainingData . gaineGirlPower ;
				}

				//	表示.
				m_uiStatus . UpdateDisplay ( ) ;
			}

			//	アニメーション.
			if ( m_animPerAbs != null )
			{
				// The band plays its "in" animation when training data is present and returns to
				// the default state otherwise.
				if ( trainingData != null )
				{
					m_animPerAbs . StartSiblingAnimIn ( ) ;
				}
				else
				{
					m_animPerAbs . StartSiblingAnimDefault ( ) ;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// 育成研修結果.
	/// </summary>
	public class TrainingResult : TrainingChild
	{
		#region Class variable
		/// <summary>
		/// 自分のビュー.
		/// </summary>
		private TrnRetView m_myView = null ;
		#endregion


		#region Class method
		/// <summary>
		/// 自分のビューを取得
		/// </summary>
		private TrnRetView myView { get
		{
			// The cast is done lazily and cached. If m_menuView is not a TrnRetView the result is
			// null and the cast is retried on the next access.
			if ( m_myView == null )
			{
				m_myView = m_menuView as TrnRetView ;
			}
			return	m_myView ;
		} }
		#endregion


		#region Transition
		/// <summary>
		/// 準備画面セットアップ.
		/// </summary>
		protected override IEnumerator ExecuteSetup( )
		{
			// The view is set up and the code waits until it is ready before the click callbacks
			// are assigned.
			myView . Setup ( null ) ;
			while ( ! myView . isReady ) { yield return null ; }

			myView . onClickSupportItem = OnClick_SupportItem ;
			myView . onClickSupportItemGuide = OnClick_SupportItemGuide ;

			myView . onClickCure = OnClick_Cure ;
			myView . onClickOK = OnClick_OK ;
			myView . onClickExit = OnClick_Exit ;
			myView . onClickContinue = OnClick_Continue ;
			myView . onClickCrystal = OnClick_Crystal ;
		}
		/// <summary>
		/// 実行開始.
		/// </summary>
		protected override IEnumerator ExecuteStart( )
		{
			// While this screen is active, the common menu shows only its main bar. ExecuteEnd
			// turns this off again before running the base end.
			yield return StartCoroutine ( base . ExecuteStart ( ) ) ;

			CommonMenu2 comMenu = DyScene . Instance . CommonMenu4Menu ;
			comMenu . isOnlyMainbar = true ;
		}
		/// <summary>
		/// 実行終了.
		/// </summary>
		protected override IEnumerator ExecuteEnd( )
		{
			CommonMenu2 comMenu = DyScene . Instance . CommonMenu4Menu ;
			comMenu . isOnlyMainbar = false ;

			yield return StartCoroutine ( base . ExecuteEnd ( ) ) ;
		}
		/// <summary>
		/// 派生型 実行出現演出.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition( )
		{
			//	結果を破棄.
			tempDatabase . trainingResult = null ;

			// ExecuteTraining starts its own coroutine, so the entry transition finishes right
			// away without waiting for the request or the playback. The previous result was
			// cleared just above, so a failed request leaves no stale result.
			ExecuteTraining ( ) ;
			yield break ;
		}
		/// <summary>
		/// 派生型 実行退出演出.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition( )
		{
			//	スライドを閉じる開始(終了を待たない).
			CommonMenu2 comMenu = DyScene . Instance . CommonMenu4Menu ;
			// The slide close starts here without waiting. The wait on slideMgr.isShow further
			// down gives it time to finish.
			comMenu . slideMgr . Leave ( null ) ;

			//	非表示になるまで.
			if ( IsVisible )
			{
				//	退出してから.
				myView . LeaveSub ( ) ;
				// The sub part leaves first and the main part after it, each waited to the end of
				// its transition.
				while ( myView . isPlayTransition ) { yield return null ; }
				myView . LeaveMain ( ) ;
				while ( myView . isPlayTransition ) { yield return null ; }
			}
			//	タッチ抑制が解除されるまでの時間を稼ぐ.
			while ( comMenu . slideMgr . isShow ) { yield return null ; }
			//	背景を表示.
			DyScene . Instance . MenuBG . isShow = true ;
			//	画面クリア.
			myView . ClearEvent ( ) ;
			// The event clearing is waited out so that the screen is empty when the exit
			// transition completes.
			while ( myView . isEventClearing ) { yield return null ; }
		}
		/// <summary>
		/// アプラクシア解除完了時の更新.
		/// </summary>
		protected override IEnumerator Co_SuccessCure( int _characterID )
		{
			// The view's continue state is refreshed after a cure. isGoal is false when no
			// training result is stored.
			CharacterData data = tempDatabase . GetCharacterData ( _characterID ) ;
			bool isGoal = tempDatabase . trainingResult != null ? tempDatabase . trainingResult . retIsGoalTraining : false ;

			myView . RefreshContinueStatus ( data , CanContinue ( ) , isGoal ) ;

			while ( myView . isRefreshing ) { yield return null ; }
		}
		/// <summary>
		/// 育成研修を実行.
		/// </summary>
		private void ExecuteTraining( )
		{
			// This is fire-and-forget: callers such as the entry transition and OnClick_Continue
			// return without waiting for the round to finish.
			StartCoroutine ( Co_ExecuteTraining ( ) ) ;
		}
		/// <summary>
		/// 育成研修を実行.
		/// </summary>
		private IEnumerator Co_ExecuteTraining( )
		{
			//	入力を止める.
			LanbeTix . SingletonBehaviour<MenuTouchManager> . Instance . SetEnableApply ( 1 , false ) ;

			//	黒フェードして待つ.
			GameManager . FadeOut ( 0.4f ) ;
			// Input channel 1 was disabled first so no taps reach the menu during the fade and the
			// requests. The fade is waited out before the BGM stops and the screen is cleared.
			while ( GameManager . IsFading ( ) ) { yield return null ; }
			//	BGM停止.
			DyScene . Instance . StopBGM ( 0.2f ) ;

			//	背景を非表示にする.
			if ( DyScene . Instance . MenuBG . isShow ) { DyScene . Instance . MenuBG . isShow = false ; }
			//	画面クリア.
			myView . ClearEvent ( ) ;
			while ( myView . isEventClearing ) { yield return null ; }

			//	支援アイテム.
			if ( 0 < tempDatabase . supportItemID
			&&	LanbeTix . SingletonBehaviour<Database> . Instance . user . GetOwnDataQuantity ( tempDatabase . supportItemID ) <= 0
			)
			{
				// A support item the user no longer owns is reset to -1 so it is not added to the
				// request below.
				tempDatabase . supportItemID = -1 ;
			}

			//	通信.
			NetTrainingResult net = new NetTrainingResult ( ) ;

			//	データ設定.
			net . reqCharacterID = tempDatabase . trainingCharacterID ;
			// The request takes the character, training and support character from the shared temp
			// database; the support item, if any, is added with a quantity of 1.
			net . reqTrainingID = tempDatabase . trainingID ;
			net . reqSupportCharacterID = tempDatabase . supportCharacterID ;

			//	支援アイテム.
			if ( 0 < tempDatabase . supportItemID )
			{
				net . AddSupportItem ( tempDatabase . supportItemID , 1 ) ;
			}

			//	プレミア研修金額で研修したか.
			net . reqIsVoluntarily = false ;

			//	送信.
			yield return StartCoroutine ( Co_RequestNet ( net ) ) ;
			
			//	成功した場合.
			if ( isLatestRequestNetSuccess )
			{
				//	コンディション通信.
				yield return StartCoroutine ( Co_RequestNet ( new NetClosetGetCharacterConditionList ( ) ) ) ;
				
				// The result is stored and played only when both the training request and the
				// condition request succeed.
				if ( isLatestRequestNetSuccess )
				{
					//	育成結果.
					tempDatabase . trainingResult = net ;
					//	メタAP表示と無限ダンボールの廃止メッセージの都合.
					if ( DyScene . Instance . CommonMenu4Menu != null )
					{
						// User info is refreshed here because the training request changes the
						// user's values shown in the common menu. After that the view is rebuilt
						// from the stored result, the code waits out the rebuild, fades in and
						// plays the training until it ends, then input channel 1 is re-enabled.
						DyScene . Instance . CommonMenu4Menu . UpdateUserInfo ( ) ;
					}

					//	指定した研修データから演出を作成.
					myView . Rebuild ( tempDatabase , CanContinue ( ) ) ;
					
					//	作成中は待つ.
					while ( myView . isRefreshing ) { yield return null ; }
					
					//	黒フェードする.
					GameManager . FadeIn ( 0.4f ) ;
					
					//	育成研修を開始.
					myView . StartTraining ( DyScene . Instance . CommonMenu4Menu ) ;
					
					//	演出終了まで.
					while ( myView . isPlayingTraining ) { yield return null ; }

					//	入力を戻す.
					LanbeTix . SingletonBehaviour<MenuTouchManager> . Instance . SetEnableApply ( 1 , true ) ;

					//	チュートリアルを更新.
					if ( TutorialManager . IsValid )
					{
						// The tutorial is told that a training round finished only after the
						// playback has ended.
						TutorialManager . Instance . SetTrainingFinish ( ) ;
					}
				}
			}
		}
		/// <summary>
		/// 継続可能か.
		/// </summary>
		/// <returns><c>true</c> 既に実施可能.</returns>
		private bool CanContinue( )
		{
			TrnTempDatabase tempDB = tempDatabase ;

			// Continuing needs all four checks to hold: enough training points for the cost, the
			// crystal not at its maximum, no apraxia condition and the attendance flag set. For
			// example, 30 points against a cost of 40 returns false.
			bool isCost = LanbeTix . SingletonBehaviour<Database> . Instance . user . trainingPoint >= tempDB . GetTrainingData ( tempDB . trainingCharacterID , tempDB . trainingID ) . trainingCost ;
			bool isLimit = ! tempDB . IsHaveCrystalMax ( tempDB . trainingCharacterID ) ;
			bool isAPraxia = ! LanbeTix . SingletonBehaviour<Database> . Instance . chara . GetData_ ( tempDB . trainingCharacterID ) . isApraxiaCondition ;
			bool isAttendance = LanbeTix . SingletonBehaviour<Database> . Instance . chara . GetData_ ( tempDB . trainingCharacterID ) . IsAttendance ;
			
			if ( ! isCost || ! isLimit || ! isAPraxia || ! isAttendance )
			{
				return	false ;
			}

			return	true ;
		}

		/// <summary>
		/// アプラクシア解除.
		/// </summary>
		public void OnClick_Cure( )
		{
			// Forwards the current training character's ID to the base class overload.
			OnClick_Cure ( tempDatabase . trainingCharacterID ) ;
		}
		/// <summary>
		/// 支援アイテムをクリック.
		/// </summary>
		/// <param name="_itemID">アイテムID.</param>
		public void OnClick_SupportItem( int _itemID )
		{
			int selectItemID = _itemID ;

			//	持っているか.
			UserData udb = LanbeTix . SingletonBehaviour<Database> . Instance . user ;
			// Clicking the item that is already selected, or an item the user does not own, clears
			// the selection (-1). Clicking an owned item that is not selected selects it.
			bool isHaveItem = 0 < udb . GetOwnDataQuantity ( _itemID ) ;

			//	所持していない or 既に選択中の場合は、解除する.
			if ( myView . selectedSupportItemID == _itemID
			||	! isHaveItem
			)
			{
				if ( ! isHaveItem )
				{
					// The flag is shared by both popup callbacks. onClick records whether button
					// index 1, the second of the No/Yes pair, was pressed, and the shop opens only
					// in onClosed, after the popup has closed.
					bool isOK = false ;

					//	確認ウィンドウ表示.
					string messageStr = "{0}を持っていません。\n購買部で購入しますか？" ;
					messageStr = string . Format ( messageStr , DyUtility . GetItemName ( _itemID ) ) ;

					PopupWindow sysPop = GameManager . Instance . systemPopup ;

					sysPop . SetupWindowStyle ( PopupWindow . WindowType . TitleBodyHave , PopupWindow . ButtonType . Double ) ;
					sysPop . SetupButtonText ( PopupWindow . ButtonTextType . No , PopupWindow . ButtonTextType . Yes ) ;
					sysPop . SetupText ( string . Empty , messageStr , string . Empty ) ;
					sysPop . SetupHaveNumber ( _itemID , udb . GetOwnDataQuantity ( _itemID ) , false ) ;
					sysPop . onClick = ( _idx ) =>
					{
						// Each callback removes itself because the system popup is a shared
						// instance that later callers also use.
						sysPop . onClick = null ;

						isOK = ( _idx == 1 ) ;
					}
					;
					sysPop . onClosed = ( ) =>
					{
						sysPop . onClosed = null ;

						if ( isOK )
						{
							ExecShop ( _itemID ) ;
						}
					}
					;
					sysPop . Open ( ) ;
				}

				// The selection is cleared even while the purchase prompt is open. ExecShop
				// selects the item again only if it is owned after the shop closes.
				selectItemID = - 1 ;
			}

			myView . SelectSupportItem ( selectItemID ) ;
		}
		/// <summary>
		/// 支援アイテムガイドクリック.
		/// </summary>
		public void OnClick_SupportItemGuide( )
		{
		}

		/// <summary>
		/// OKボタンクリック.
		/// </summary>
		public void OnClick_OK( )
		{
			// OK behaves exactly like Exit.
			OnClick_Exit ( ) ;
		}
		/// <summary>
		/// 終了ボタンクリック.
		/// </summary>
		public void OnClick_Exit( )
		{
			// After the result is applied, entries are popped until TrainingRoot is on top. For
			// example, [Home, TrainingRoot, X, Y] loses Y and X. If the stack empties, Home and
			// TrainingRoot are pushed so that going back from character select still leads there.
			root . ApplyTrainingResult ( ) ;

			while ( 0 < TransitionRoot . transitionHistory . Count )
			{
				if ( TransitionRoot . transitionHistory . Peek ( ) == UIAssetManager . Type . TrainingRoot )
				{
					break ;
				}
				TransitionRoot . transitionHistory . Pop ( ) ;
			}
			if ( TransitionRoot . transitionHistory . Count <= 0 )
			{
				TransitionRoot . transitionHistory . Push ( UIAssetManager . Type . Home ) ;
				TransitionRoot . transitionHistory . Push ( UIAssetManager . Type . TrainingRoot ) ;
			}

			DyScene . Instance . MenuTransition ( UIAssetManager . Type . TrainingCharacterSelect , true , null ) ;
		}
		/// <summary>
		/// 継続ボタンクリック.
		/// </summary>
		public void OnClick_Continue( )
		{
			//	条件.
			TrnTempDatabase tempDB = tempDatabase ;

			// Only cost and the crystal limit are checked here, not the apraxia and attendance
			// checks in CanContinue. When both checks fail, the cost message wins.
			NetTrainingData trainingData = tempDB . GetTrainingData ( tempDB . trainingCharacterID , tempDB . trainingID ) ;

			bool isEnoughCost = ( LanbeTix . SingletonBehaviour<Database> . Instance . user . trainingPoint >= trainingData . trainingCost ) ;
			bool isCrystalLimit = tempDB . IsHaveCrystalMax ( tempDB . trainingCharacterID ) ;

			//	継続できない場合は警告.
			if ( ! isEnoughCost || isCrystalLimit )
			{
				string messageStr = string . Empty ;
				if ( ! isEnoughCost )
				{
					messageStr = LanbeTix . Singleton<MessageManager> . Instance . GetMessage ( "day" , "enhance_warning_select_equip" ) ;
				}
				else
				if ( isCrystalLimit )
				{
					messageStr = LanbeTix . Singleton<MessageManager> . Instance . GetMessage ( "day" , "enhance_warning_max_version" ) ;
				}

				PopupWindow sysPop = GameManager . Instance . systemPopup ;

				sysPop . SetupWindowStyle ( PopupWindow . WindowType . Body , PopupWindow . ButtonType . Single ) ;
				sysPop . SetupButtonText ( PopupWindow . ButtonTextType . Yes ) ;
				sysPop . SetupText ( string . Empty , messageStr ) ;
				// Closing the warning re-enables input channel 1.
				sysPop . onClosed = ( ) =>
				{
					sysPop . onClosed = null ;

					//	入力解除.
					LanbeTix . SingletonBehaviour<MenuTouchManager> . Instance . SetEnableApply ( 1 , true ) ;
				}
				;
				sysPop . Open ( ) ;
				return ;
			}

			// On continue, the result is applied and the chosen support item and costume flag are
			// saved. The next round is then started and the slide closed, and the slide close does
			// not wait for the round.
			root . ApplyTrainingResult ( ) ;

			tempDB . supportItemID = myView . selectedSupportItemID ;
			tempDB . IsValidSupportItemCostume = myView . IsValidItemCostume ;
			tempDB . SavePref ( ) ;

			ExecuteTraining ( ) ;

			//	スライドを閉じる.
			CommonMenu2 comMenu = DyScene . Instance . CommonMenu4Menu ;
			comMenu . slideMgr . Leave ( null ) ;
		}
		/// <summary>
		/// 限界突破ボタンクリック.
		/// </summary>
		public void OnClick_Crystal( )
		{
			// The navigation runs only in CheckCanAct's callback for the current character. The
			// history is trimmed to TrainingCharacterSelect, and if it empties, Home, TrainingRoot
			// and TrainingCharacterSelect are pushed again.
			DyUtility . CheckCanAct
			(
				tempDatabase . trainingCharacterID
			,	( ) =>
				{
					root . ApplyTrainingResult ( ) ;

					while ( 0 < TransitionRoot . transitionHistory . Count )
					{
						if ( TransitionRoot . transitionHistory . Peek ( ) == UIAssetManager . Type . TrainingCharacterSelect )
						{
							break ;
						}
						TransitionRoot . transitionHistory . Pop ( ) ;
					}
					if ( TransitionRoot . transitionHistory . Count <= 0 )
					{
						TransitionRoot . transitionHistory . Push ( UIAssetManager . Type . Home ) ;
						TransitionRoot . transitionHistory . Push ( UIAssetManager . Type . TrainingRoot ) ;
						TransitionRoot . transitionHistory . Push ( UIAssetManager . Type . TrainingCharacterSelect ) ;
					}

					// Student is opened with CrystalChange and the character ID as transition
					// arguments.
					DyScene . Instance . MenuTransition ( UIAssetManager . Type . Student , true , new object [ ] { UIAssetManager . Type . CrystalChange , tempDatabase . trainingCharacterID } ) ;
				}
			,	null
			) ;
		}

		/// <summary>
		/// ショップを間借り.
		/// </summary>
		private void ExecShop( int _itemID )
		{
			UserData udb = LanbeTix . SingletonBehaviour<Database> . Instance . user ;
			// The MC tab is the default only for item 5000002; every other item opens on the Jewel
			// tab.
			ShpInternalView . TabType defaultTab = ShpInternalView . TabType . MC ;

			if ( _itemID != 5000002 )
			{
				defaultTab = ShpInternalView . TabType . Jewel ;
			}

			LanbeTix . SingletonMonoBehaviour<WindowManager> . Instance . OpenOver
			(
				UIAssetManager . Type . ShopWindow
			,	( _window ) =>
				{
					ShopWindow ctrlWindow = _window as ShopWindow ;
					ctrlWindow . SetDefaultTab ( defaultTab ) ;
					ctrlWindow . onClosed = ( ) =>
					{
						ctrlWindow . onClosed = null ;

						// When the shop closes, the support item list is refreshed, and the item
						// is selected if the user now owns at least one.
						myView . RefreshSupportItems ( ) ;
						if ( 0 < udb . GetOwnDataQuantity ( _itemID ) )
						{
							myView . SelectSupportItem ( _itemID ) ;
						}
					}
					;
				}
			) ;
		}
		#endregion
	}
}
