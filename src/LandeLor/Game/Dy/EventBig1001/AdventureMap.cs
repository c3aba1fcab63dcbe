/*
 * Runs the event's exploration map screen. It picks a party, loads messages, sound and a short
 * talk event, asks the server for progress, then loops while the player searches or cancels.
 * ExecuteStart builds the member and weapon lists from the current team and starts the progress
 * request. ExecuteEntryTransition waits for that request, then goes into the completion-item flow
 * when every square is explored and into co_adventre_map_main otherwise. The main loop holds
 * m_main_work at WaitContol until OnSearchExecute or OnSearchCancel changes it. It then sends the
 * search request, plays result effects and a voice, and ends in a battle, a return to area select
 * or an error stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1001 {
	/// <summary>
	/// 大型イベント１ [探索-マップ-画面]クラス
	/// </summary>
	public class AdventureMap : QuestMenuBase {

		//------------------------------------------------------
		//------------------------------------------------------

		// 演出ＳＥデータ定義
		[System.Serializable]
		public class dataSeDefine {
			/// <summary>
			/// One sound cue for a search result. Cues reach SearchResultView through AddSe as part
			/// of a resultSeData.
			/// </summary>
			public bool			UseExBank = false;
			public float		PlayDelay = 0f;
			public string		SeID = string.Empty;
			public GameSound.SeID CommonSeID  = GameSound.SeID.Menu_CommonOk;
		}
		// リザルト時のＳＥデータ
		[System.Serializable]
		public class resultSeData {
			public bool				Enable = false;		// 演出SE有効フラグ
			/// <summary>
			/// Cue list used when Enable is set; a result can carry several cues, each with its own
			/// delay.
			/// </summary>
			public List<dataSeDefine>	SeTbl = null;
		}

		//------------------------------------------------------
		// インスペクター設定
		[SerializeField][Header("サウンド情報は設定後にJSONシリアライズ->スクリプト貼り付け設定のパラメータにJSONをペースト")]
		public AdventureSound	AdventureSoundData = null;

		// サウンド設定
		[System.Serializable]
		public class AdventureSound {
			/// <summary>
			/// This bank is loaded in ExecuteStart, waited on in ExecuteEntryTransition and
			/// unloaded in ExecuteEnd. None skips all three steps.
			/// </summary>
			public DySoundManager.Bank	UseExBank = DySoundManager.Bank.None;	// 外部読み込みサウンドバンク名
			/// <summary>
			/// A negative value plays no jingle when the completion item window opens.
			/// </summary>
			public int		ExploreResultJingleID = -1;							// リザルト画面時のJingleID
			[Header("外部バンク利用フラグがtrueの時、共通SE指定は無視します")]
			public resultSeData		SoundTreasure = null;						// 宝箱
			public resultSeData		SoundTreasureRare = null;					// レア宝箱
			public resultSeData		SoundBonusTime = null;						// ボーナスタイム
			public resultSeData		SoundEnemyNormal = null;					// 通常敵
			public resultSeData		SoundEnemyBoss = null;						// ボス
			public resultSeData		SoundEnemyNamako = null;					// なまこさん
			public resultSeData		SoundCave = null;							// 洞窟
													 
			/// <summary>
			/// Voice number lists. call_result_voice picks one entry at random for each search
			/// result; a null or empty list plays nothing.
			/// </summary>
			public List<int>		VoTreasure = null;							// 宝箱
			public List<int>		VoTreasureRare = null;						// レア宝箱
			public List<int>		VoBonusTime = null;							// ボーナスタイム
			public List<int>		VoEnemyNormal = null;						// 通常敵
			public List<int>		VoEnemyBoss = null;							// ボス
			public List<int>		VoEnemyNamako = null;						// なまこさん
			public List<int>		VoCave = null;								// 洞窟
		}

		//------------------------------------------------------
		// メインの動き
		public enum eMainWork {
			/// <summary>
			/// Stays at Yet until the map loop begins. WaitContol accepts input, and the two button
			/// handlers move it on to SeachNetworking or SearchCancel.
			/// </summary>
			Yet,
			Intro,
			WaitContol,
			SeachNetworking,
			SearchCancel,
		}

		//------------------------------------------------------
		// 状態の取得
		public eMainWork MainWork { get { return m_main_work;} }
		/// <summary>
		/// The base menu view seen as the map view, used for the info display and for search result
		/// effects.
		/// </summary>
		private AdventureMapView advMapView { get { return (AdventureMapView)m_menuView; } }

		//------------------------------------------------------
		// メシータセットアップ
		protected override IEnumerator ExecuteSetup() { 
			// 基本セットアップ
			yield return StartCoroutine( base.ExecuteSetup() );
		}

		//------------------------------------------------------
		// 遷移前での演出処理
		protected override IEnumerator ExecutePreTransition() { 
			yield break;
		}

		//------------------------------------------------------
		// 遷移時演出なし開始処理
		protected override IEnumerator ExecuteStart() { 

			// ステータス初期化
			m_main_work = eMainWork.Yet;
			// Reset here because ExecuteEntryTransition reads it to choose the all-down popup over
			// the map.
			m_b_flight_members_down = false;

			// フェードアウト
			GameManager.FadeOut(0f);

			// メッセージロード
			if( Singleton<MessageManager>.Instance.IsExistBank( "big_event_1001" ) == false ){
				// Loads the big_event_1001 sheet only when the bank is absent, and waits for the
				// loader so later GetMessage calls can find it.
				SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.big_event_1001 );
				while( SingletonBehaviour<MessageLoader>.Instance.IsLoading == true ){
					yield return null;
				}
			}

			// スクールデータ、データベースのキャッシュ化
			var sdb = SingletonBehaviour<Database>.Instance.school;
			var sortie = sdb.sortieData;

			var cdb = SingletonBehaviour<Database>.Instance.chara;
			
			var ddb = SingletonBehaviour<Database>.Instance.dress;

			// 現在編成リーダーからフォーメーションの前出順でキャラ設定
			var teamData = cdb.GetTeamDataByIndex_( sdb.teamIndex );
			// Falls back to team 0 when the selected team index has no data.
			if( teamData == null ){
				teamData = cdb.GetTeamDataByIndex_( 0 );
			}
			var members = new List<int>();
			var weapons = new List<int>();
			// Order used to fill the rest of the party. Its first entry, CENTER, is skipped by the
			// loop below.
			DyConst.eFormationPosition[] posOdr = new DyConst.eFormationPosition[]{
					DyConst.eFormationPosition.CENTER
				,	DyConst.eFormationPosition.LEFT_FRONT
				,	DyConst.eFormationPosition.RIGHT_FRONT
				,	DyConst.eFormationPosition.LEFT_BACK
				,	DyConst.eFormationPosition.RIGHT_BACK
			};
			m_leader_chara = -1;
			// Leader search order is centre, then the right side, then the left. The first
			// position holding a character who is not Down becomes leader. For example, if the
			// centre is Down and right front is filled, right front leads.
			var centerPrioOdr = new DyConst.eFormationPosition[]{ 
					DyConst.eFormationPosition.CENTER 
				,	DyConst.eFormationPosition.RIGHT_FRONT
				,	DyConst.eFormationPosition.RIGHT_BACK
				,	DyConst.eFormationPosition.LEFT_FRONT
				,	DyConst.eFormationPosition.LEFT_BACK
			 };
			for( int idx = 0; idx < centerPrioOdr.Length; idx++ ){
				int	iChara = teamData.GetCharacterID( (int)centerPrioOdr[ idx ] );
				if( iChara >= 0 ){
					var chDat = cdb.GetData_( iChara ); 
					var chStatus = chDat.status;
					if( chStatus.condition == DyConst.Condition.Down ){
						continue;
					}
					m_leader_chara = iChara;
					members.Add( m_leader_chara );
					// weapons holds pairs of weapon id and level in the same order as members, so
					// it has twice as many entries.
					int iWeapon   = chStatus.equipWeaponID;
					int iWeaponLv = chStatus.equipWeaponLv;
					weapons.Add( iWeapon );
					weapons.Add( iWeaponLv );
					break;
				}
			}

			//------------------------------
			if( m_leader_chara >= 0 ){
				// Starts at 1 to skip CENTER. The leader's id is excluded, so a leader taken from
				// a side slot is not added twice; Down characters are left out.
				for( int idx = 1; idx < posOdr.Length; idx++ ){
					int	iPos = (int)posOdr[ idx ];
					int	iChara = teamData.GetCharacterID( iPos );
					if( iChara >= 0 && m_leader_chara != iChara ){
						var chDat = cdb.GetData_( iChara ); 
						var chStatus = chDat.status;
						if( chStatus.condition == DyConst.Condition.Down ){
							continue;
						}						
						members.Add( iChara );
						int iWeapon   = chStatus.equipWeaponID;
						int iWeaponLv = chStatus.equipWeaponLv;
						weapons.Add( iWeapon );
						weapons.Add( iWeaponLv );
					}
				}
			}
			//------------------------------
			if( members.Count > 0 ){
				// 探索王復活要素追加
				// 旗艦メンバー全員が戦闘不能になっているならバトル開始要求できない
				// 最初の立ち寄りマスを踏むまで開始できません。的な表示が必要

				// 探索進行状況取得リクエスト
				m_net_explore_getprogress = new NetExploreGetProgress( sortie.playAreaID.eventID, sortie.eventAreaIndex );
				// The request is not awaited here; ExecuteEntryTransition waits for NetController
				// to complete before reading the result.
				StartCoroutine( Co_RequestNet( m_net_explore_getprogress ) );

				// 外部サウンドバンクの読み込み
				if( AdventureSoundData.UseExBank != DySoundManager.Bank.None ){
					// Loads in the background; ExecuteEntryTransition waits for it before handing
					// cues to the result view.
					DyScene.Instance.SoundManager.LoadBank( AdventureSoundData.UseExBank );
				}

				// 一人だけを前に出し画面表示をしショートが流れ始めた時に全黒を破棄するのでここでは19、11番イベントのロード指示だけ出しておく
				var talkMgr = DyScene.Instance.TalkManager;
				// Loads the map short event with the party and the weapon pairs, and waits for it
				// to finish before the base start runs.
				talkMgr.LoadShortEvent( DyTalkManager.eShortEvent.Evsp01Map, members, weapons );

				// ロード待機
				while (talkMgr.IsLoadingShortEvent) {
					yield return null;
				}
			}else{
				// No member can go, so no request or load is made, and the entry transition shows
				// only the all-down popup.
				m_b_flight_members_down = true;
			}

			// 親の処理を呼ぶ
			yield return StartCoroutine( base.ExecuteStart() );
		}

		//------------------------------------------------------
		// シーンのエントリートランジション演出開始
		protected override IEnumerator ExecuteEntryTransition() {
			//------------------------------------------------------
			// 全滅メッセージ
			if( m_b_flight_members_down == true ){
				// Returns without fading in or starting the map; the popup coroutine moves to area
				// select once it closes.
				StartCoroutine( co_flight_members_down() );	
				yield break;
			}

			// 画面切替演出に入る前にバックを非表示にしておく
			DyScene.Instance.MenuBG.isShow = false;

			// 進行状況ネット受信待ち
			while ( SingletonBehaviour<NetController>.Instance.isCompleted == false ){
				// Waits for the progress request started in ExecuteStart.
				yield return null;
			}
			// If the progress request failed, the transition ends here and neither map flow below
			// starts.
			if( isLatestRequestNetSuccess == false ){
				yield break;
			}

			// 外部サウンドバンクの読み込み待ち
			if( AdventureSoundData.UseExBank != DySoundManager.Bank.None ){
				while (DyScene.Instance.SoundManager.IsLoading) {
					yield return null;
				}
			}

			// 外部サウンドバンクの情報をサーチリザルト画面に設定
			SearchResultView srView = (null != advMapView) ? advMapView.SearchResutView : null;
			if( null != srView ){
				srView.SetSoundExBank( AdventureSoundData.UseExBank );
				srView.AddSe( NetExploreExecute.eExploreResult.Treasure			, AdventureSoundData.SoundTreasure );
				srView.AddSe( NetExploreExecute.eExploreResult.RareTreasure		, AdventureSoundData.SoundTreasureRare );
				srView.AddSe( NetExploreExecute.eExploreResult.EncountNormal	, AdventureSoundData.SoundEnemyNormal );
				srView.AddSe( NetExploreExecute.eExploreResult.EncountBoss		, AdventureSoundData.SoundEnemyBoss );
				srView.AddSe( NetExploreExecute.eExploreResult.EncountNamako	, AdventureSoundData.SoundEnemyNamako );
				srView.AddSe( NetExploreExecute.eExploreResult.BonusTime		, AdventureSoundData.SoundBonusTime );
				srView.AddSe( NetExploreExecute.eExploreResult.Cave				, AdventureSoundData.SoundCave );
			}

			// フェードイン
			GameManager.FadeIn( 0.4f );

			//------------------------------------------------------
			// メニュー演出開始
			var talkMgr = DyScene.Instance.TalkManager;
			// Starts the short event loaded in ExecuteStart and points it at the fly section.
			talkMgr.StartShortEvent();
			talkMgr.SetShortEventSection( "SECTION_FLY" );

			// 探索結果状況調査（マスの数と踏んだ数が同じならば）
			var resultProg = m_net_explore_getprogress.resultProgress;
			// When the explored count reaches the maximum, for example 12 of 12, the completion
			// item is collected first; otherwise the normal loop starts.
			if ( resultProg.exploreNum >= resultProg.exploreMax ){
				StartCoroutine( co_adventre_map_get_complete_item() );	// コンプアイテム取得処理
			}else {
				StartCoroutine( co_adventre_map_main() );				// 通常処理
			}
		}

		//------------------------------------------------------
		// シーンのエグジットトランジション演出開始
		protected override IEnumerator ExecuteExitTransition() {

			// フェードアウト
			GameManager.FadeOut(0.4f);

			// メニュー演出開始
			m_menuView.LeaveMain();

			// メニュー側の終了を待って明示的に抜け
			while (m_menuView.isPlayTransition) { yield return null; }
		}

		//------------------------------------------------------
		// 終了演出なしスタート
		protected override IEnumerator ExecuteEnd() { 

			// 親の処理を呼ぶ
			yield return StartCoroutine( base.ExecuteEnd() );

			// 外部サウンドバンクの破棄
			if( AdventureSoundData.UseExBank != DySoundManager.Bank.None ){
				// The bank is unloaded only after the base end processing has finished.
				yield return StartCoroutine( DyScene.Instance.SoundManager.UnloadBank( AdventureSoundData.UseExBank ) );
			}

			// フェードイン待ち
			while (GameManager.IsFading()) {
				yield return null;
			}
			DyScene.Instance.MenuBG.isShow = true;
		}

		//------------------------------------------------------
		// 遷移後での演出処理
		protected override IEnumerator ExecutePostTransition() { 
			yield break;
		}

		// 行動開始可能、マップメイン待機処理
		public bool IsWaitingControl() {
			// Lets other code tell when search or cancel input is accepted.
			return (m_main_work == eMainWork.WaitContol);
		}

		//------------------------------------------------------
		/// <summary>
		/// マップメイン処理
		/// </summary>
		/// <returns></returns>
		//------------------------------------------------------
		private IEnumerator co_adventre_map_main() {
			var talkMgr = DyScene.Instance.TalkManager;
			var sortieData = SingletonBehaviour<Database>.Instance.school.sortieData;

			// 情報画面更新
			advMapView.UpdateDispInfo( m_net_explore_getprogress.resultProgress );

			// メニュー演出開始
			advMapView.StartCoroutine( advMapView.co_processs_update_infomation() );
			// The first pass reuses the progress already fetched, so only later passes request it
			// again.
			bool	bFirstLoop = true;
			m_menuView.AppearMain();

			// 遷移演出終了待ち
			while (m_menuView.isPlayTransition) { yield return null; }
			// Waits for both the base view transition and the map view transition.
			while( advMapView.isPlayTransition ){ yield return null; }

			// 次遷移希望フラグ
			var flagBattleTransition = false;
			var flagCancelTransition = false;
			var flagErrorOccur       = false;

			// サーチコマンド受け付けループ
			do {

				// 初回以外サーチ後はマップの状態取得しなおす
				if( bFirstLoop == false ){
					m_net_explore_getprogress = new NetExploreGetProgress( sortieData.playAreaID.eventID, sortieData.eventAreaIndex );
					yield return StartCoroutine( Co_RequestNet( m_net_explore_getprogress ) );
				}
				bFirstLoop = false;
				// A failed refetch ends the loop with the error flag set, which skips both
				// transitions at the end.
				if( isLatestRequestNetSuccess == false ){
					flagErrorOccur = true;
					break;
				}

				// 情報画面更新
				var resultProgress = new NetExploreGetProgress.ResultProgress( m_net_explore_getprogress.resultProgress );
				// The boss case below edits this object's exploreNum for display only.
				advMapView.UpdateDispInfo( resultProgress );

				// 待機状態にしてオペレーションの受付を開始する
				m_main_work = eMainWork.WaitContol;
				advMapView.StartDispExecuteButton();
				while ( m_main_work == eMainWork.WaitContol ){
					// ここで暇つぶしのショートイベント再生位置指定を行う
					if( talkMgr.IsInShortEvent == false ){
						talkMgr.SetShortEventSection( "SECTION_FLY" );
					}
					yield return null;
				}

				//------------------------------------
				// 次遷移希望を求める
				//----------------------
				// サーチ演出を含むすべてのリザルト処理（表示）を実施

				// 探索実行
				if ( m_main_work == eMainWork.SeachNetworking ){
					//----------------------
					m_net_explore_execute = new NetExploreExecute( sortieData.playAreaID.eventID, sortieData.eventAreaIndex );
					// Not awaited directly; completion is polled on NetController just below.
					StartCoroutine( Co_RequestNet( m_net_explore_execute ) );
					m_current_execute_result = null;
					while ( SingletonBehaviour<NetController>.Instance.isCompleted == false ){
						yield return null;
					}
					if( isLatestRequestNetSuccess == true ){
						m_current_execute_result = new NetExploreExecute.ResultData( m_net_explore_execute.resultData );
						// ショート演出再生指定変更
						switch( m_current_execute_result.ResultType ){
						case NetExploreExecute.eExploreResult.EncountNormal:
						case NetExploreExecute.eExploreResult.EncountBoss:
						case NetExploreExecute.eExploreResult.EncountNamako:
							talkMgr.SetShortEventSection( "SECTION_ENEMY" );
							break;

						case NetExploreExecute.eExploreResult.Treasure:
						case NetExploreExecute.eExploreResult.RareTreasure:
						case NetExploreExecute.eExploreResult.BonusTime:
						case NetExploreExecute.eExploreResult.Cave:
							talkMgr.SetShortEventSection( "SECTION_TREASURE" );
							break;
						}
						// Speaks with the leader chosen in ExecuteStart.
						call_result_voice( m_leader_chara, m_current_execute_result.ResultType );

						// 演出あり処理に引き継ぐ前にボス発見の場合はここで消費具合をMAXまで更新
						if( m_current_execute_result.ResultType == NetExploreExecute.eExploreResult.EncountBoss ){
							// A boss ends the map, so the displayed progress is set to full before
							// the result effect plays.
							resultProgress.exploreNum = resultProgress.exploreMax;
							advMapView.UpdateDispInfo( resultProgress );
						}
						//----------------------
						// サーチリザルト（コモンから演出SEにパラメータで指定してある場合協調して鳴る可能性あり)
						yield return advMapView.StartCoroutine( advMapView.co_process_search_result( m_current_execute_result ) );						
					}else{
						m_current_execute_result = null;
						flagBattleTransition = false;
						flagErrorOccur = true;
					}

					//------------------------------------
					// サーチ結果から遷移を判定
					if( m_current_execute_result != null ){
						// Cleared on each search, so only a run-away request made for this result
						// is kept.
						m_net_explore_runaway = null;
						switch( m_current_execute_result.ResultType ){
						case NetExploreExecute.eExploreResult.EncountNormal:
						case NetExploreExecute.eExploreResult.EncountBoss:
						case NetExploreExecute.eExploreResult.EncountNamako:
							// サーチタイプによって演出が変更され、そこでリザルト調整されているので
							// ここでは戦闘か元の場所に戻るかのみで判定する
							if( advMapView.SearchResultSelect == AdventureMapView.ButtonType.Battle
							 || advMapView.SearchResultSelect == AdventureMapView.ButtonType.Ok ){
								flagBattleTransition = true;
								sortieData.playAreaID.areaID = m_current_execute_result.BattleArea;		// 戦闘するフィールドを上書き
							}else{
								m_net_explore_runaway = new NetExploreRunAway( sortieData.playAreaID.eventID, sortieData.eventAreaIndex );
								yield return StartCoroutine( Co_RequestNet( m_net_explore_runaway ) );
								if( isLatestRequestNetSuccess == false ){
									flagErrorOccur = true;
								}
							}
							break;

						// Non-enemy results keep looping and refetch progress on the next pass.
						default:
							break;
						}
					}
				// キャンセル
				}else if ( m_main_work == eMainWork.SearchCancel ){
					flagBattleTransition = false;
					flagCancelTransition = true;
				}
			// ここでリソース読み込みと遷移開始
			}while( ( flagBattleTransition == false ) && ( flagCancelTransition == false ) && ( flagErrorOccur == false ) );

			// ショートイベントスキップ
			talkMgr.SkipShortEvent();
			while( talkMgr.IsInShortEvent ){
				yield return null;
			}

			// 終了演出に移行
			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent){
				yield return null;
			}

			//---------------------------------------
			//戦闘遷移
			if ( flagBattleTransition == true ){
				// Battle goes to the formation screen and records this screen's transition name as
				// the return point.
				DyScene.Instance.MenuTransition( UIAssetManager.Type.Formation, false );
				SingletonBehaviour<Database>.Instance.school.SetReserveReturnMenuFromShooter( transitionName );
			// エリア選択へ戻る
			}else if ( flagCancelTransition == true ){
				DyScene.Instance.MenuTransition( UIAssetManager.Type.EvBig1001AreaSelect, false );
			}
		}

		//------------------------------------------------------
		/// <summary>
		/// マップコンプリートアイテム取得処理
		/// </summary>
		/// <returns></returns>
		//------------------------------------------------------
		private IEnumerator co_adventre_map_get_complete_item(){

			// アイテム取得
			var sortieData = SingletonBehaviour<Database>.Instance.school.sortieData;
			NetExploreGetClearItem.ResultClearItem resultItem = null;

			// 0 by default. 1 opens the notify popup, and 2 sends NetSchoolGetEvent and then goes
			// home.
			int retSchoolEventType = 0;
			var net = new NetExploreGetClearItem( sortieData.playAreaID.eventID, sortieData.eventAreaIndex );
			yield return StartCoroutine( Co_RequestNet( net ) );
			if( isLatestRequestNetSuccess == true ){
				resultItem = net.resultItem;
				retSchoolEventType = net.retSchoolEventType;
			} 
			// After a failed request or with no item, the coroutine ends and no map loop starts.
			if( resultItem == null ){
				yield break;
			}

			// アイテム取得演出呼び出し
			var isVisibleWindow = true;
			SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(
					UIAssetManager.Type.EventBigComResult
				,	( WindowBase _window ) =>
					{
						var myWindow = _window as EventBigResultWindow;
						// The item id and count are shown, with the count passed as the event
						// point amount.
						myWindow.acquiredItemID = resultItem.ItemID;
						myWindow.acquiredEventPoint = resultItem.ItemNum;
						myWindow.isVisibleEventPoint = true;
						myWindow.onClosed = () =>
						{
							myWindow.onClosed = null;
							isVisibleWindow = false;
						};
					}
			);
			if( AdventureSoundData.ExploreResultJingleID >= 0 ){
				GameSound.PlayJingle( AdventureSoundData.ExploreResultJingleID );	// サウンド：ジングル演出
			}
			while( isVisibleWindow == true ){ yield return null; }

			//-----------------------------------------
			bool bReturnHome = false;
			// 大型スクールイベント開催ポップアップ呼び出し
			if( retSchoolEventType == 1 ){
				// The yield holds the flow until the popup closes, before progress is fetched.
				yield return base.StartCoroutine( co_notify_school_event() );
			}else if( retSchoolEventType == 2 ){
				// Its result is not checked; the flow goes home afterwards either way.
				yield return base.StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetSchoolGetEvent( 0 ,0 ) ) );
				bReturnHome = true;
			}

			// 探索進行状況ネットワーク処理
			if( bReturnHome == false ){
				// Fetches progress again, and starts the normal map loop only if that succeeds.
				m_net_explore_getprogress = new NetExploreGetProgress( sortieData.playAreaID.eventID, sortieData.eventAreaIndex );
				yield return base.StartCoroutine( Co_RequestNet( m_net_explore_getprogress ) );
				if( isLatestRequestNetSuccess == true ){
					base.StartCoroutine( co_adventre_map_main() );
				}
			}else{
				// Goes home instead of back to the map.
				DyScene.Instance.MenuTransitionFromProgressTime( UIAssetManager.Type.Home, true );
			}
		}

		//------------------------------------------------------
		/// <summary>
		/// 全滅時ポップアップ
		/// </summary>
		/// <returns></returns>
		//------------------------------------------------------
		private IEnumerator co_flight_members_down(){
			string strmessage = Singleton<MessageManager>.Instance.GetMessage( "big_event_1001", "sys_flight_members_down" );
			// A missing message ends the coroutine with no popup and no transition.
			if( strmessage == null ){ yield break; }

			var sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.Close );
			sysPop.SetupText( string.Empty, strmessage );
			sysPop.Open();
			while( sysPop.visible ){
				yield return null;
			}
			// Runs once the popup has closed, returning to area select.
			DyScene.Instance.MenuTransition( UIAssetManager.Type.EvBig1001AreaSelect, false );
		}

		//------------------------------------------------------
		/// <summary>
		/// 大型スクールイベント開催ポップアップ
		/// </summary>
		/// <returns></returns>
		//------------------------------------------------------
		private IEnumerator co_notify_school_event() {

			string strmessage = Singleton<MessageManager>.Instance.GetMessage( "big_event_1001", "sys_notify_school_event" );
			if( strmessage == null ){ yield break; }

			var sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.Close );
			sysPop.SetupText( string.Empty, strmessage );
			sysPop.Open();
			while( sysPop.visible ){
				yield return null;
			}
		}

		//------------------------------------------------------
		/// <summary>
		/// 指定したエリアキャラの演出ボイス再生
		/// </summary>
		/// <param name="_charaID"  > エリアキャラＩＤ    </param>
		/// <param name="_e_result" > 探索結果            </param>
		//------------------------------------------------------
		private void call_result_voice( int _charaID, NetExploreExecute.eExploreResult _e_result ){
			// Each result type maps to its voice list. A type with no case leaves voTbl null, so
			// nothing plays.
			List<int>	voTbl = null;
			switch( _e_result ){
			case NetExploreExecute.eExploreResult.EncountNormal:	voTbl = AdventureSoundData.VoEnemyNormal;
				break;
			case NetExploreExecute.eExploreResult.EncountBoss:		voTbl = AdventureSoundData.VoEnemyBoss;
				break;
			case NetExploreExecute.eExploreResult.EncountNamako:	voTbl = AdventureSoundData.VoEnemyNamako;
				break;
			case NetExploreExecute.eExploreResult.Treasure:			voTbl = AdventureSoundData.VoTreasure;
				break;
			case NetExploreExecute.eExploreResult.RareTreasure:		voTbl = AdventureSoundData.VoTreasureRare;
				break;
			case NetExploreExecute.eExploreResult.Cave:				voTbl = AdventureSoundData.VoCave;
				break;
			case NetExploreExecute.eExploreResult.BonusTime:		voTbl = AdventureSoundData.VoBonusTime;
				break;
			}
			if( voTbl != null ){
				int selVoice = -1;
				int voIdx = voTbl.Count;
				if( voIdx > 0 ){
					// Range with int bounds excludes the maximum, so for 3 entries the index is 0
					// to 2; the check below maps any out-of-range value to 0.
					int rdVoIdx = UnityEngine.Random.Range( 0, voIdx );
					if( rdVoIdx >= voIdx ){	// 最大数値の補正
						rdVoIdx = 0;
					}
					selVoice = voTbl[ rdVoIdx ];
				}
				// Negative entries play nothing. The label uses the number padded to four digits,
				// so 7 gives 0_0007.
				if( selVoice >= 0 ){
					GameSound.PlayVoice( 0
						, GameSound.VoiceGroupID.Battle
						, GameSound.MakeCharacterLabel( _charaID, string.Format( "0_{0:D4}", selVoice ) )
						, 1.0f
					);
				}
			}
		}


		// メインの状態
		private eMainWork							m_main_work = eMainWork.Yet;
		private GameObject							charaObj = null;
		private NetExploreGetProgress				m_net_explore_getprogress = null;
		private NetExploreExecute					m_net_explore_execute = null;
		private NetExploreRunAway					m_net_explore_runaway = null;
		private NetExploreExecute.ResultData		m_current_execute_result = null;
		/// <summary>
		/// Stays -1 until ExecuteStart finds a leader; it is also the voice speaker.
		/// </summary>
		private int									m_leader_chara = -1;

		/// <summary>
		/// Set by ExecuteStart when no member is able to go.
		/// </summary>
		private bool	m_b_flight_members_down = false;
		// 検索開始ボタンが押された
		public void OnSearchExecute(){
			// Ignored unless waiting for control, so repeated taps during a search have no effect;
			// OnSearchCancel follows the same rule.
			if( m_main_work != eMainWork.WaitContol ){ return; }
			m_main_work = eMainWork.SeachNetworking;
		}
		// 検索キャンセルボタンが押された
		public void OnSearchCancel(){
			if( m_main_work != eMainWork.WaitContol ){ return; }
			m_main_work = eMainWork.SearchCancel;
		}
	}
}
