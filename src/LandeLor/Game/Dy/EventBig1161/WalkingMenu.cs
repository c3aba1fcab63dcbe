/*
 * Runs the walking screen of an event as a repeating cycle of network requests, walking scenes, a
 * result event and reward windows, until the members can no longer continue, a request fails or
 * another menu is requested. The setup and start steps load the event's patrol and sound settings
 * and its message bank, then the entry transition launches Co_Execute, which drives every cycle.
 * Each cycle fetches event and walking info and shows the walk while Co_ExecuteWalkPart loops
 * scene sections in parallel. It then sends the execute request and plays the result event and
 * reward windows in Co_ExecuteDropPart. Coroutines share the place, sector, tap and skip fields,
 * and each short event is released before the next one is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class WalkingMenu : BaseMenu
	{
		/// <summary>
		/// Only the sum below is used in the shown code, as the starting capacity of the character
		/// list in Co_LoadWalkEvent.
		/// </summary>
		private const int WALK_MEMBER_NUM = 3;
		private const int MOB_MEMBER_NUM = 2;
		private const int SELECT_MEMBER_NUM = (WALK_MEMBER_NUM + MOB_MEMBER_NUM);

		private CmnMovie m_movieUI;
		/// <summary>
		/// Walk-event place index, passed as the sole argument when the walking event loads; it is
		/// randomised on first entry and stepped with wrap-around afterwards.
		/// </summary>
		private int m_currentPlace;
		/// <summary>
		/// Sector index that Co_ExecuteWalkPart cycles through and SwitchWalkEventSection turns
		/// into a "SECTION_nn" label.
		/// </summary>
		private int m_currentSector;
		/// <summary>
		/// Raised by OnClick_ScreenTap and reset to 0 by Co_ExecuteTalk, which waits until it goes
		/// above zero.
		/// </summary>
		private int m_tapCount;
		private bool m_doTalking;
		/// <summary>
		/// Set by the movie skip button and cleared at the start of each result sequence; while the
		/// non-bonus START section plays, it makes that section be skipped.
		/// </summary>
		private bool m_doSkip;
		private PatrolSetting m_patrolSetting;
		private OpenEventSoundSetting m_soundSetting;

		// 持ち歩きメニュー用のView
		private WalkingMenuView myView
		{
			get
			{
				// Casts the base view once and caches it; it stays null if m_menuView is not a
				// WalkingMenuView.
				if( m_myView == null )
				{
					m_myView = this.m_menuView as WalkingMenuView;
				}
				return m_myView;
			}
		}
		private WalkingMenuView m_myView;

		// トークマネージャーの取得
		private DyTalkManager talkMgr
		{
			// Resolved on every access rather than cached, so it returns null whenever the scene
			// instance is missing.
			get
			{
				if( DyScene.Instance != null )
				{
					return DyScene.Instance.TalkManager;
				}
				return null;
			}
		}

		// イベントデータベースを取得
		private SchoolDatabase schoolDB
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance != null )
				{
					return SingletonBehaviour<Database>.Instance.school;
				}
				return null;
			}
		}

		private CharacterDatabase charaDB
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance != null )
				{
					return SingletonBehaviour<Database>.Instance.chara;
				}
				return null;
			}
		}
		#region 非同期処理
		/// <summary>セットアップ.</summary>
		protected override IEnumerator ExecuteSetup ()
		{
			yield return StartCoroutine (base.ExecuteSetup ());
			// Connects the view's tap event to the tap counter that Co_ExecuteTalk waits on.
			myView.onClickScreenTap = OnClick_ScreenTap;
		}


		/// <summary>初期化.</summary>
		protected override IEnumerator ExecuteStart ()
		{

			// Fades to black at once, so nothing shows until the walking part fades back in.
			GameManager.FadeOut (0f);
			// 基底の処理を実行
			yield return StartCoroutine (base.ExecuteStart ());

			// The counters are reset on each start, because the same menu object can be entered
			// again.
			m_currentPlace = 0;
			m_currentSector = 0;
			m_tapCount = 0;
			m_doTalking = false;
			m_doSkip = false;

			/// 子メニューからムービーを探す
			for( var i = 0; i < childMenus.Count; i++ )
			{
				TransitionRoot item = childMenus [i];

				if( item.transitionName == UIAssetManager.Type.CmnMovie )
				{
					m_movieUI = item.GetComponent<CmnMovie> ();
					break;
				}
			}
			// ムービーが取得できているなら設定の調整とコールバック設定
			if( m_movieUI != null )
			{
				m_movieUI.ResetSetting ();
				m_movieUI.Clear ();
				m_movieUI.IsManualMove = true;
				m_movieUI.onClickSkip = OnClick_Skip;
			}

			// The first transition argument is read as a bool; when it is true, the starting place
			// is picked at random instead of continuing from the stored index.
			bool isBegin = false;
			if( TransitionArgs != null && 0 < TransitionArgs.Length )
			{
				isBegin = (bool)TransitionArgs [0];
			}
			OpenEventSettingAssetManager.openEventSettingAssets settingAssets = null;
			// The loader reports through a callback, so the coroutine polls the captured local
			// each frame until the assets arrive.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart (schoolDB.joinOpenEventData.EventID, (assets) =>
				{
					settingAssets = assets;
				});
			while (settingAssets == null)
			{
				yield return null;
			}
			m_patrolSetting = settingAssets.GetAssetObject ("PatrolSetting") as PatrolSetting;
			// The patrol setting has to be assigned before this, because UpdatePatrolPlace reads
			// its walk-event and sector counts.
			if( isBegin == true )
			{
				UpdatePatrolPlace (true);
			}
			m_soundSetting = settingAssets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			if (null != m_soundSetting)
			{
				OpenEventSoundSetting.RegisterExtraSe(m_soundSetting);
			}
			// The event's message bank is loaded only when it is missing; Co_ExecuteTalk and
			// Co_AllMemberDown both check for the same bank before they read messages.
			if( !Singleton<MessageManager>.Instance.IsExistBank("big_event_1161") )
			{
				SingletonBehaviour<MessageLoader>.Instance.Request (MessageLoader.eSheet.big_event_1161);
				while( SingletonBehaviour<MessageLoader>.Instance.IsLoading )
				{
					yield return null;
				}
			}
		}


		/// <summary>開始トランジション実行中処理.</summary>
		protected override IEnumerator ExecuteEntryTransition ()
		{
			if (null != m_soundSetting)
			{
				var settingData = m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
				if (settingData != null)
				{
					DyScene.Instance.PlayBGM(settingData.BgmID, false);
				}
			}
			// Co_Execute is started without being awaited, so the entry transition ends at once
			// while the main sequence keeps running.
			StartCoroutine (Co_Execute ());

			// 開始トランジション終了
			yield break;
		}


		/// <summary>終了トランジション実行中処理.</summary>
		protected override IEnumerator ExecuteExitTransition ()
		{
			// Tapping is switched off first, so a tap during the exit cannot advance a talk wait.
			myView.SetEnableScreenTap( false );

			if( IsVisible && myView.isVisible )
			{
				myView.LeaveMain ();
				while( myView.isPlayTransition )
				{
					yield return null;
				}
			}
		}


		/// <summary>終了処理.</summary>
		protected override IEnumerator ExecuteEnd ()
		{
			// Releases the current short event before the movie and extra sound effects are reset
			// and before the base teardown runs.
			yield return StartCoroutine( Co_ReleaseEvent () );

			if( m_movieUI != null )
			{
				m_movieUI.ResetSetting ();
			}

			if (null != m_soundSetting)
			{
				OpenEventSoundSetting.UnRegisterExtraSe(m_soundSetting);
			}
			// 基底の処理を実行
			yield return StartCoroutine (base.ExecuteEnd ());
		}

		/// <summary>
		/// 一連の処理.
		/// </summary>
		private IEnumerator Co_Execute()
		{
			int eventId = schoolDB.joinOpenEventData.EventID;
			bool isNetError = false;
			bool isAllMemberDown = false;
			NetCampusExecute netExecute = null;
			NetEventGetWeddingInfo netInfo = null;

			GameManager.FadeOut( 0.0f );

			if( !isNetError )
			{
				// The member list is built once before the loop; a member ID with no data adds
				// whatever GetData_ returns.
				List<CharacterData> memberCharaList = new List<CharacterData> ();
				for( var i = 0; i < schoolDB.SchoolFesMemberCount; i++ )
				{
					int charaID = schoolDB.GetSchoolFesMember( i );
					memberCharaList.Add ( charaDB.GetData_ ( charaID ) );
				}
				myView.SetMember( memberCharaList );
			}

			// Each pass is one walk-and-result cycle; the loop exits on a failed request, when all
			// members are down, on a requested transition, or when an active event starts.
			while( !isNetError && !isAllMemberDown )
			{
				NetEventGetEvent netGetEv = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
				yield return StartCoroutine(Co_RequestNet(netGetEv));
				if( !isLatestRequestNetSuccess )
				{
					isNetError = true;
					break;
				}
				bool doneNotifyInfo = false;
				// Waits until any pending notice window has finished before the member check can
				// open its own window.
				NotifyInfoWindow.TryNotify(() => {
					doneNotifyInfo = true;
				});
				while(!doneNotifyInfo){
					yield return null;
				}

				// If any member cannot continue, a recovery window is offered; the loop carries on
				// only when that recovery succeeds.
				if( IsOkSearchContinue() == false )
				{
					yield return Co_AllMemberDown ((_ret) => { isAllMemberDown = _ret; });
					if( isAllMemberDown == true )
					{
						break;
					}
				}

				/// 持ち歩き情報を取得
				netInfo = new NetEventGetWeddingInfo (eventId, false, true);
				yield return StartCoroutine (Co_RequestNet (netInfo));
				if( !isLatestRequestNetSuccess )
				{
					isNetError = true;
					break;
				}

				/// 表示を更新
				int nxtProg;
				UpdateView (netInfo, out nxtProg);

				// A bonus end time above zero means bonus time is running. The walk is still shown
				// when bonus time has just begun, so the start banner can play; for later bonus
				// cycles, the walk and talk are skipped.
				bool isBonus = myView.bonusTimeEndDate > 0;
				bool isBonusStart = netInfo.retBonusAreaStartMessage;
				bool isWalking = !isBonus || isBonusStart;

				Coroutine coWalk = null;
				if( isWalking )
				{
					// 歩行準備処理
					bool isReadyWalk = false;
					// The walk coroutine runs in parallel and keeps looping sections; its callback
					// fires once the walk event is loaded and faded in, so the view appears only
					// after that.
					coWalk = StartCoroutine( Co_ExecuteWalkPart( netInfo, (_ret) => { isReadyWalk = _ret; } ) );
					while( !isReadyWalk )
					{
						yield return null;
					}

					PlayBGM(isBonus);

					myView.Refresh ();
					myView.AppearMain();
					while( myView.isPlayTransition )
					{
						yield return null;
					}

					if( isBonusStart )
					{
						if( null != m_soundSetting )
						{
							OpenEventSoundSetting.PlaySimple( m_soundSetting, "Se_BonusAreaStart");
						}
						yield return myView.Co_BonusTimeStartDisplay();
					}

					// 歩行会話処理
					yield return StartCoroutine( Co_ExecuteTalk() );

					// A transition requested during the talk wait ends the loop at once and stops
					// the walk coroutine, so it no longer drives sections.
					if( IsCallNextTransition )
					{
						if( coWalk != null )
						{
							StopCoroutine( coWalk );
						}
						break;
					}

					// Touches are blocked while the progress bar animates to the next value for
					// 0.3 seconds, then touches are allowed again and the main view leaves.
					MenuTouchManager.Instance.SetEnableApply( 1, false );
					myView.PlayProgress( nxtProg );
					yield return new WaitForSeconds( 0.3f );
					MenuTouchManager.Instance.SetEnableApply( 1, true );

					myView.LeaveMain();
				}

				// The bonus state is checked again at this point, because it decides the music and
				// how the result sequence is shown.
				isBonus = (netInfo.GetBonusAreaEndDateCompareCurrent() > 0);

				// 持ち歩きの実行情報を取得
				netExecute = new NetCampusExecute (eventId);
				// The execute request carries every current member ID, in the same order as the
				// database list.
				for( var i = 0; i < schoolDB.SchoolFesMemberCount; i++ )
				{
					netExecute.AddCharacter( schoolDB.GetSchoolFesMember( i ) );
				}
				yield return StartCoroutine( Co_RequestNet(netExecute) );
				if( !isLatestRequestNetSuccess )
				{
					isNetError = true;
					break;
				}

				yield return StartCoroutine( Co_RequestNet(new NetClosetGetCharacterConditionList()) );
				if( !isLatestRequestNetSuccess )
				{
					isNetError = true;
					break;
				}

				// 歩行を停止
				if( isWalking )
				{
					// The walk coroutine is stopped only after the view's leave transition ends;
					// the following result sequence releases the walking event before it loads its
					// own.
					while( myView.isPlayTransition )
					{
						yield return null;
					}
					StopCoroutine( coWalk );
				}

				PlayBGM(isBonus);

				// もぎり処理
				yield return StartCoroutine( 
					Co_ExecuteDropPart(eventId, netInfo, netExecute, isBonus, b => isNetError = b) );

				if( isNetError || IsCallNextTransition )
				{
					break;
				}

				// イベント開始判定
				if (IsValidActiveEvent(netInfo))
				{
					DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveWedding, true, new object[] { netInfo.retActiveEventCharaID });
					yield break;
				}

				// Advances to the next place, wrapping around, and picks a random sector for the
				// next cycle.
				UpdatePatrolPlace (false);
			}

			// When all members are down, the menu returns to the previous screen; after a network
			// error it only hides the indicator.
			if( isAllMemberDown )
			{
				/// ホームへ遷移
				DyScene.Instance.PrevTransition (true);
			}else
			{
				/// メニューのトランジション要求を行ったならばなにもしない
				if( IsCallNextTransition )
				{
					yield break;
				}

				// 通信エラーならインジケーターを解除
				if( isNetError )
				{
					Singleton<IndicatorController>.Instance.Hide ();
				}else
				{
					/// ホームへ遷移
					DyScene.Instance.PrevTransition (true);
				}
			}
		}


		/// <summary>
		/// 歩行シーケンス処理.
		/// </summary>
		private IEnumerator Co_ExecuteWalkPart( NetEventGetWeddingInfo _info, System.Action<bool> _callback = null )
		{
			// This local hides the property of the same name, so the instance is fetched directly
			// from the scene here.
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			GameManager.FadeOut (0.4f);
			while( GameManager.IsFading() )
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show ();
			yield return StartCoroutine ( Co_ReleaseEvent() );
			yield return StartCoroutine ( Co_LoadWalkEvent(_info) );
			Singleton<IndicatorController>.Instance.Hide ();
			GameManager.FadeIn(0.4f);

			// The ready callback is called before the first short event starts, so Co_Execute can
			// show the view while the walk is playing.
			if( _callback != null )
			{
				_callback( true );
			}

			talkMgr.StartShortEvent ();

			// This loop never ends by itself; Co_Execute stops it with StopCoroutine. Whenever a
			// section ends, the sector steps and wraps: with WalkSectorCount 3 and sector 2, the
			// next value is 3, which is reset to 0.
			while (true)
			{
				while (talkMgr.IsInShortEvent)
				{
					yield return null;
				}

				m_currentSector++;
				if( m_patrolSetting.WalkSectorCount <= m_currentSector )
				{
					m_currentSector = 0;
				}
				SwitchWalkEventSection();
			}
		}

		/// <summary>
		/// 歩行に合わせた会話処理.
		/// </summary>
		private IEnumerator Co_ExecuteTalk()
		{
			// With no patrol setting or no message bank, the talk wait is skipped and the flow
			// goes straight on.
			if( m_patrolSetting == null )
			{
				yield break;
			}
			if( !Singleton<MessageManager>.Instance.IsExistBank("big_event_1161") )
			{
				yield break;
			}

            m_doTalking = true;

			// 画面タップを有効に
			myView.SetEnableScreenTap( true );

			// タップアイコン表示
			myView.SetVisibleTapGuide( true );

			m_tapCount = 0;
			// Waits for at least one screen tap after the counter is reset, or for a requested
			// transition.
			while( m_tapCount <= 0 )
			{
				if( IsCallNextTransition )
				{
					break;
				}

				yield return null;
			}

			// タップアイコン非表示
			myView.SetVisibleTapGuide( false );

			// 画面タップを無効に
			myView.SetEnableScreenTap( false );

            m_doTalking = false;
		}

		/// <summary>
		/// もぎりシーケンス処理.
		/// </summary>
		private IEnumerator Co_ExecuteDropPart( int _eventId, NetEventGetWeddingInfo _info, NetCampusExecute _net, bool isBonus, System.Action<bool> _callback_net_error )
		{
			bool bNetError = false;

			// 特殊報酬内容を判定
			NetCampusExecute.EventType eNetResultEvent = _net.retResultEvent;
			Const.eResultType resultStand = Const.ToMenuEnum(eNetResultEvent);
			PatrolSetting.StandInfo info = m_patrolSetting.GetStandInfo (resultStand);

			bool isTapGame = resultStand == Const.eResultType.RehearsalFemale || resultStand == Const.eResultType.RehearsalMale;
			List<NetCampusExecute.NetCampusGetItemData> getItemList = new List<NetCampusExecute.NetCampusGetItemData>(_net.retGetItemList.Count);
			NetGetItemData getEP = new NetGetItemData();
			// Event-point items, except the setting's exchange item, are merged into one entry,
			// and all other items are kept to be shown one by one. For example, event-point lines
			// of 5 and 7 give a quantity of 12, and the ID of the last such line is kept. When no
			// patrol setting is present, every item stays in the list.
			for( int i = 0; i < _net.retGetItemList.Count; i++ )
			{
				NetCampusExecute.NetCampusGetItemData item = _net.retGetItemList[i];
				if( DyConst.GetItemType(item.itemID) == DyConst.ItemType.EventPoint &&
					m_patrolSetting != null && 
					m_patrolSetting.ExchangeItemID != item.itemID )
				{
					getEP.itemID = item.itemID;
					getEP.quantity += item.quantity;
				}else
				{
					getItemList.Add( item );
				}

			}

			m_doSkip = false;
			/// 特殊もぎり待機状態に
			if( isBonus == false && m_movieUI != null )
			{
				StartCoroutine (m_movieUI.Entry ());
			}
			GameManager.FadeOut (0.4f);
			while( GameManager.IsFading() )
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show ();
			/// イベント解除、イベントロード
			yield return StartCoroutine ( Co_ReleaseEvent() );
			// Release must come before load, because the talk manager handles one short event at a
			// time.
			yield return StartCoroutine ( Co_LoadEscortEvent( info ) );
			// 表示状態を切り替え
			if( isBonus == false )
			{
				GameManager.FadeIn(0.4f);
				Singleton<IndicatorController>.Instance.Hide ();

				talkMgr.SetShortEventSection( "START" );

				// Outside bonus time, the START section plays until it ends, or until the skip
				// button sets m_doSkip; it is then skipped and the code waits for that to finish.
				while( talkMgr.IsInShortEvent && !m_doSkip )
				{
					yield return null;
				}
				if( m_doSkip )
				{
					talkMgr.SkipShortEvent();
					while( talkMgr.IsInShortEvent )
					{
						yield return null;
					}
				}
				if( m_movieUI != null )
				{
					StartCoroutine( m_movieUI.Exit() );
				}
			}else
			{
				// In bonus time, the intro is kept only for the tap game, which opens with
				// TAP_START; other results skip START straight away.
				if( isTapGame )
				{
					talkMgr.SetShortEventSection( "TAP_START" );
				}else
				{
					talkMgr.SetShortEventSection( "START" );
					talkMgr.SkipShortEvent();
				}
				while( talkMgr.IsInShortEvent )
				{
					yield return null;
				}
				GameManager.FadeIn(0.4f);
				Singleton<IndicatorController>.Instance.Hide ();
			}

			// タップゲームの成否
			bool isSuccess = false;

			// アイテムを表示するか
			bool isGetItem = true;
			// The corsage result shows its items inside its own window, so the item windows
			// further down are suppressed.
			if( resultStand == Const.eResultType.Corsage )
			{
				isGetItem = false;
				bool isFinish = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver (UIAssetManager.Type.EvBig1161Corsage, (_window) => {
					var ctrlWindow = _window as CorsageWindow;
					ctrlWindow.SetGetItemList( getItemList );
					ctrlWindow.SetSoundSetting( m_soundSetting );
					ctrlWindow.onClosed = () => {
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});
				while( !isFinish )
				{
					yield return null;
				}
			}else if( isTapGame )
			{
				// The tap game counts as a success when no items were given or when the first item
				// is rare; this value picks the finish and after sections.
				isSuccess = ( getItemList.Count == 0 || getItemList[0].RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Rare );

				string finishSection = GetTapGameFinishSection( talkMgr, isSuccess );

				bool isFinish = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver (UIAssetManager.Type.EvBig1161Rehearsal, (_window) => {
					var ctrlWindow = _window as RehearsalWindow;
					ctrlWindow.isUseMask = false;
					// Random.Range with integers leaves out the upper bound, so the +1 makes
					// RepeatTapDropMax a possible result: with min 2 and max 4, the drop count is
					// 2, 3 or 4.
					ctrlWindow.SetTapAddVal( m_patrolSetting.RepeatTapAddValMin, m_patrolSetting.RepeatTapAddValMax );
					ctrlWindow.SetDropItemID ( getEP.itemID );
					ctrlWindow.SetDropInfo( getEP.quantity, UnityEngine.Random.Range(m_patrolSetting.RepeatTapDropMin, m_patrolSetting.RepeatTapDropMax + 1), m_patrolSetting.RepeatTapDropRandScale );
					ctrlWindow.SetSoundSetting( m_soundSetting );
					ctrlWindow.IsSuccess = isSuccess;
					ctrlWindow.onClosed = () => {
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
					ctrlWindow.SetCallback (
						() =>
						{
							// The start callback does not set TAP_START again in bonus time,
							// because the bonus branch above has set it already.
							if( isBonus == false )
							{
								talkMgr.SetShortEventSection( "TAP_START" );
							}
						},
						() => 
						{
							talkMgr.SetShortEventSection( "TAP_EXECUTE" );
						},
						() =>  
						{
							talkMgr.SetShortEventSection( finishSection );
						});
				});
				while( !isFinish )
				{
					yield return null;
				}
			}

			if( isGetItem )
			{
				// 一個ずつ処理
				for( int i = 0; i < getItemList.Count; i++ )
				{
					NetGetItemData item = getItemList[i];
					if( m_soundSetting != null )
					{
						var settingData = m_soundSetting.GetSoundSetting( "Se_GetItem" );
						if( settingData != null )
						{
							OpenEventSoundSetting.PlaySimple( m_soundSetting, settingData );
						}
					}

					EvntBgRsltItemWndw myWindow = null;
					bool isFinishedItem = false;
					SingletonMonoBehaviour<WindowManager>.Instance.OpenOver (UIAssetManager.Type.EventBigComResultItem, (_window) => {
						myWindow = _window as EvntBgRsltItemWndw;
						myWindow.acquiredItemID = item.itemID;
						myWindow.acquiredItemNum = item.quantity;
						myWindow.onClosed = () => {
							isFinishedItem = true;
						};
					});
					while( !isFinishedItem )
					{
						if( myWindow != null && IsTouchEnd() )
						{
							myWindow.NotifySkip();
						}
						yield return null;
					}
				}
			}

			// The merged event points get one window only when their total is above zero.
			if( 0 < getEP.quantity )
			{
				// 獲得ポイント演出
				if( m_soundSetting != null )
				{
					var settingData = m_soundSetting.GetSoundSetting( "Se_GetEP" );
					if( settingData != null )
					{
						OpenEventSoundSetting.PlaySimple( m_soundSetting, settingData );
					}
				}

				EvntBgRsltPtWndw myWindow = null;
				bool isFinishedEP = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver (UIAssetManager.Type.EventBigComResultPoint, (_window) => {
					myWindow = _window as EvntBgRsltPtWndw;
					myWindow.acquiredItemID = getEP.itemID;
					myWindow.acquiredEventPoint = getEP.quantity;
					myWindow.onClosed = () => {
						isFinishedEP = true;
					};
				});
				while( !isFinishedEP )
				{
					if( myWindow != null && IsTouchEnd() )
					{
						myWindow.NotifySkip();
					}
					yield return null;
				}
			}

			// An end flag of 1 marks a treasure box; in bonus time, the return button stays hidden
			// when a treasure box follows.
			bool isTreature = 1 == _net.retEndFlag;
			if( isBonus )
			{
				int nxtProg;
				UpdateView (_info, out nxtProg);
				myView.IsDisplayReturnButton = !isTreature;

				myView.SetVisibleTapGuide (false);
				// The shown points are raised locally by the gained quantity, without a new info
				// request.
				myView.eventPoint = ( myView.eventPoint + getEP.quantity );
				myView.Refresh ();

				myView.PlayProgress( nxtProg );

				myView.AppearMain ();

			}

            string afterSection = null;
			if( isTapGame )
			{
				afterSection = GetTapGameAfterSection( talkMgr, isSuccess );
			}else
			{
				afterSection = "AFTER";
			}
			talkMgr.SetShortEventSection( afterSection );
			// One frame is yielded after the section is set, so IsInShortEvent can report the new
			// section before the wait checks it.
			yield return null;
			while( talkMgr.IsInShortEvent )
			{
				if( IsCallNextTransition )
				{
					break;
				}
				yield return null;
			}

			if( isBonus )
			{
				myView.LeaveMain ();
				while( myView.isPlayTransition )
				{
					yield return null;
				}
				if( IsCallNextTransition )
				{
					yield break;
				}
			}

			// 宝箱を開けるときは特殊セクションを再生
			if( isTreature )
			{
				talkMgr.SetShortEventSection( "PRESENTBOX" );
				yield return null;
				while( talkMgr.IsInShortEvent )
				{
					yield return null;
				}

				MenuTouchManager.Instance.SetEnableApply (1, false);

				NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
				// The treasure call reports a return code; success and EVENT_NOT_TREASURE are both
				// accepted, and any other code goes to the error handler and marks a network
				// error.
				yield return StartCoroutine( EvBigTreasureWindow.Co_TryTreasure( _eventId, (_returnnCode) =>
					{
						returnCode = _returnnCode;
					}));

				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				comMenu.UpdateUserInfo();

				MenuTouchManager.Instance.SetEnableApply (1, true);
				if ( returnCode != NetConst.ReturnCode.SUCCESS && returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE )
				{
					yield return StartCoroutine( Co_CatchNetExceptionError(returnCode, null) );
					bNetError = true;
				}

				if (isBonus)
				{
					bool isExit = false;
					PopupWindow sysPop = GameManager.Instance.systemPopup;
					sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
					sysPop.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
					sysPop.SetupText( string.Empty, Singleton<MessageManager>.Instance.GetMessage( "big_event_1161", "patrol_bonus_area_continue" ) );
					sysPop.Open();
					// Index 0, the first button set up, means leave; that goes through
					// OnClick_Transition, which asks for a return to the previous menu.
					sysPop.onClick = (_idx) =>
						{
							sysPop.onClick = null;
							isExit = ( _idx == 0 );
						};
					while( sysPop.visible )
					{
						yield return null;
					}
					if (isExit)
					{
						OnClick_Transition( BaseMenuBtnParts.CategoryType.Patrol );
					}
				}
			}

			// The callback runs once at the end; bNetError is set only by the treasure error path.
			if( _callback_net_error != null )
			{
				_callback_net_error( bNetError );
			}
		}

		/// <summary>
		/// 主人公が全滅した
		/// </summary>
		private IEnumerator Co_AllMemberDown( System.Action<bool> callback )
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			List<int> memberList = new List<int> ( sdb.SchoolFesMemberCount );
			for( int i = 0; i < sdb.SchoolFesMemberCount; i++ )
			{
				memberList.Add ( sdb.GetSchoolFesMember (i) );
			}

			string msg = string.Empty;
			if( Singleton<MessageManager>.Instance.IsExistBank ("big_event_1161") )
			{
				msg = Singleton<MessageManager>.Instance.GetMessage( "big_event_1161", "activity_member_recovery_confirm" );
			}

			bool isFinished = false;
			bool doneRecovery = false;
			// The recovery window gets the member IDs and an optional message; the callback gives
			// true when members were recovered.
			LandeLor.Game.Dy.EventCommon.ActivityMemberRecoveryWindow.Open ( this.gameObject, msg, memberList, (_result) => { 
				isFinished = true;
				doneRecovery = _result;
			} );
			while( !isFinished )
			{
				yield return null;
			}

			// The value is inverted: a successful recovery reports false for "all members down",
			// so the main loop continues.
			callback( !doneRecovery );
		}

		/// <summary>
		/// 歩行場所を進める.
		/// </summary>
		private void UpdatePatrolPlace( bool _isRandom )
		{
			if( _isRandom )
			{
				// Random.Range with integers leaves out its upper bound, so the place is drawn
				// from 0 to WalkEventType minus 1.
				m_currentPlace = UnityEngine.Random.Range (0, m_patrolSetting.WalkEventType);
			}else
			{
				// Steps to the next place and wraps: with WalkEventType 4, place 3 goes to 4 and
				// is reset to 0.
				int idx = m_currentPlace;
				idx++;
				if( m_patrolSetting.WalkEventType <= idx )
				{
					idx = 0;
				}
				m_currentPlace = idx;
			}
			m_currentSector = UnityEngine.Random.Range (0, m_patrolSetting.WalkSectorCount);
		}

		/// <summary>
		/// 継続できるかどうかを判定
		/// </summary>
		private bool IsOkSearchContinue( )
		{
			SchoolDatabase schoolDB = SingletonBehaviour<Database>.Instance.school;
			CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;

			// Returns false for the first member who is absent, down or exhausted; members without
			// data are skipped, and with no members it returns true.
			for( int i = 0; i < schoolDB.SchoolFesMemberCount; i++ )
			{
				CharacterData data = charaDB.GetData_ ( schoolDB.GetSchoolFesMember( i ) );
				if( data != null )
				{
					if( data.IsAttendance == false || 
						data.condition == DyConst.Condition.Down ||
						data.condition == DyConst.Condition.Exhaustion )
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// 持ち歩きからのイベント開始処理が有効なものか判定
		/// </summary>
		private bool IsValidActiveEvent( NetEventGetWeddingInfo _info )
		{
			// A negative character ID means no active event, and an ID that is not a current
			// member is also rejected.
			if( _info.retActiveEventCharaID < 0 )
			{
				return false;
			}

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			return sdb.IsExistSchoolFesMember( _info.retActiveEventCharaID );
		}

		/// <summary>
		/// シーケンスのセレクト.
		/// </summary>
		private void SwitchWalkEventSection()
		{
			string selectLabel = "SECTION_";
			// The sector is padded to two digits, so sector 7 gives "SECTION_07" and sector 12
			// gives "SECTION_12".
			selectLabel += m_currentSector.ToString ("D2");
			talkMgr.SetShortEventSection( selectLabel );
		}

		/// <summary>
		/// イベントを読み込む.
		/// </summary>
		private IEnumerator Co_LoadWalkEvent( NetEventGetWeddingInfo _info )
		{
			List<int> args = new List<int> (1);
			args.Add (m_currentPlace);

			List<int> charaList = new List<int> (SELECT_MEMBER_NUM);
			for( var i = 0; i < schoolDB.SchoolFesMemberCount; i++ )
			{
				charaList.Add( schoolDB.GetSchoolFesMember(i) );
			}

			// On low memory, loaded characters other than the members are unloaded before the walk
			// event loads.
			if( GameManager.isLowMemory )
			{
				DyScene.Instance.PlayerManager.UnloadWithOut( charaList );
			}
			//  歩行イベントを生成
			talkMgr.LoadShortEvent (DyTalkManager.eShortEvent.EvBig1161Walk, charaList, args);
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 特殊もぎりイベントを読み込んで開始
		/// </summary>
		/// <param name="info"> 特殊もぎりの設定 </param>
		/// <returns></returns>
		private IEnumerator Co_LoadEscortEvent( PatrolSetting.StandInfo info )
		{
			// イベント指定
			List<int> charaList = info.GetJoinCharacter();
			// The stand's event index is the only parameter; this selects which result event is
			// played.
			List<int> paramList = new List<int> ();
			paramList.Add (info.eventIndex);

			if( GameManager.isLowMemory )
			{
				UnloadWithoutMember( charaList );
			}
			//  特殊もぎりイベントを生成
			talkMgr.LoadShortEvent (DyTalkManager.eShortEvent.EvBig1161Event, charaList, paramList );
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}

			// Starts the loaded event at once and waits until it has finished, before the caller
			// picks a named section.
			talkMgr.StartShortEvent();
			while( talkMgr.IsInShortEvent )
			{
				yield return null;
			}
		}

		/// <summary>
		/// メンバー以外をアンロード
		/// </summary>
		/// <param name="charaList"></param>
		private void UnloadWithoutMember( List<int> charaList )
		{
			SchoolDatabase schoolDB = SingletonBehaviour<Database>.Instance.school;
			// The unload keep-list holds the event's joining characters plus every member; an ID
			// that is in both lists appears twice.
			List<int> membaerList = new List<int> (charaList.Count + schoolDB.SchoolFesMemberCount);
			membaerList.AddRange ( charaList );
			for( var i = 0; i < schoolDB.SchoolFesMemberCount; i++ )
			{
				membaerList.Add (schoolDB.GetSchoolFesMember( i ) );
			}
			DyScene.Instance.PlayerManager.UnloadWithOut ( membaerList );
		}

		/// <summary>
		/// 現在のイベントを解放
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_ReleaseEvent()
		{
            // Asks the talk manager to end the current short event and waits until it has finished
            // ending.
            talkMgr.FinishShortEvent();
            while (talkMgr.IsInFinishShortEvent)
            {
                yield return null;
            }
		}

		/// <summary>
		/// ネットエラー拾得.
		/// </summary>
		protected override IEnumerator Co_CatchNetExceptionError( NetConst.ReturnCode _returnCode, NetBase _net )
		{
			// Waits until the network controller has completed before it decides how to handle the
			// code.
			while (!NetController.Instance.isCompleted)
			{
				yield return null;
			}

			bool isCatch = false;
			// Only the not-attending and high-fatigue codes are handled here, with a message popup
			// and a return to the previous menu; every other code goes to the base handler.
			switch (_returnCode)
			{
			case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
			case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
			{
				isCatch = true;

				string msg = string.Empty;
				System.Action action = null;

				switch (_returnCode)
				{
				case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
				{
					msg = Singleton<MessageManager>.Instance.GetMessage ("common", "net_error_campus_not_attendance");
					action = () => MenuTransition (UIAssetManager.Type.PREV, true);
					break;
				}

				case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
				{
					msg = Singleton<MessageManager>.Instance.GetMessage ("common", "net_error_campus_high_fatigue"); 
					action = () => MenuTransition (UIAssetManager.Type.PREV, true);
					break;
				}

				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
				{
					msg = Singleton<MessageManager>.Instance.GetMessage ("common", "net_error_quest_expired");
					action = () => MenuTransition (UIAssetManager.Type.Home, true);
					break;
				}
				}

				if (!string.IsNullOrEmpty (msg))
				{
					var sysPop = GameManager.Instance.systemPopup;
					sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
					sysPop.SetupButtonText( PopupWindow.ButtonTextType.Close );
					sysPop.SetupText( string.Empty, msg );
					sysPop.Open();
					while( sysPop.visible )
					{
						yield return null;
					}
				}

				if (action != null)
				{
					action ();
				}
				break;
			}
			}

			if (isCatch == false)
			{
				yield return StartCoroutine (base.Co_CatchNetExceptionError (_returnCode, _net));
			}
		}
		#endregion
		#region イベント
		public override void OnClick_Transition( BaseMenuBtnParts.CategoryType _cat )
		{
			// パトロールイベントを事前読み込み中なら無効
			if (talkMgr.IsLoadingShortEvent)
			{
				return;
			}

			// 既にトランジションが要求されているなら無効
			if( IsCallNextTransition )
			{
				return;
			}

			switch( _cat )
			{
			case BaseMenuBtnParts.CategoryType.Patrol:
				{
					// 戻る
					MenuTransition( UIAssetManager.Type.PREV, true );
					break;
				}
			}
		}

		public void OnClick_ScreenTap()
		{
			// Only incremented; Co_ExecuteTalk resets it and reacts to any positive value.
			m_tapCount++;
		}

		public void OnClick_Skip()
		{
			m_doSkip = true;
			Debug.LogWarning("fest skip");
		}
        #endregion


        #region Private Method

        /// <summary>
        /// 画面タップ終了を判定
        /// </summary>
        public bool IsTouchEnd()
        {
            // Returns true if any current touch has ended; callers use it to skip result window
            // animations.
            if (0 < InputManager.Instance.TouchCount)
            {
                for (int i = 0; i < InputManager.Instance.TouchCount; i++)
                {
                    TouchInfo touchInfo = InputManager.Instance.GetTouchInfo(i);
                    if (touchInfo.isEnded)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// BGM再生
        /// </summary>
        private void PlayBGM(bool isBonus)
        {
            OpenEventSoundSetting.Data soundData = null;
            // Without a sound setting no music changes; a missing sound entry also leaves the
            // current music playing.
            if (null == m_soundSetting)
            {
                return;
            }
            if (isBonus)
            {
                soundData = m_soundSetting.GetSoundSetting("BGM_BonusArea");
            }
            else
            {
                soundData = m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
            }
            if (soundData != null)
            {
                DyScene.Instance.PlayBGM(soundData.BgmID, false);
            }
        }

        /// <summary>
        /// ビュー更新
        /// </summary>
        private void UpdateView(NetEventGetWeddingInfo netInfo, out int nxtProg)
        {
            int pastProg = netInfo.retPatrolNowCnt;
            int eventPoint = netInfo.retRankingEP;

            // A past count at or above the maximum is treated as 0. With a maximum of 10, a past
            // count of 3 gives 30 percent now and 40 next; a past count of 10 becomes 0, which
            // gives 0 and then 10.
            if (pastProg >= netInfo.retPatrolMaxCnt)
            {
                // レベルアップ時にリセットがあり得るので
                pastProg = 0;
            }

            // 進捗率を算出
            int myProg = (pastProg * 100) / netInfo.retPatrolMaxCnt;
            nxtProg = ((pastProg + 1) * 100) / netInfo.retPatrolMaxCnt;

            myView.barProgress = myProg;
            myView.eventPoint = eventPoint;
            myView.wonderChanceCount = netInfo.retWonderChanceMine + netInfo.retWonderChanceFriend;
            myView.bonusTimeEndDate = (netInfo.GetBonusAreaEndDateCompareCurrent());
            myView.floorCount = netInfo.retPatrolCount;
            // Each refresh shows the return button again; the bonus result path may hide it
            // afterwards.
            myView.IsDisplayReturnButton = true;
            myView.GaugeTimeScale = m_patrolSetting.GaugeTimeScale;
        }

        /// <summary>
        /// タップゲーム向けアウトロセクションを取得
        /// </summary>
        /// <returns>The tap game finish section.</returns>
        /// <param name="talkMgr">Talk mgr.</param>
        /// <param name="isRare">Is rare.</param>
        private string GetTapGameFinishSection(DyTalkManager talkMgr, bool isRare)
        {
            string ret = null;
            // Success and failure variants are used only when the loaded event has a
            // TAP_FINISH_SUCCESS section; otherwise the shared TAP_FINISH section is returned.
            if (talkMgr.IsExistShortEventSection("TAP_FINISH_SUCCESS"))
            {
                if (isRare)
                {
                    ret = "TAP_FINISH_SUCCESS";
                }
                else
                {
                    ret = "TAP_FINISH_FAILED";
                }
            }
            else
            {
                ret = "TAP_FINISH";
            }

            return ret;
        }

        /// <summary>
        /// タップゲーム向けアフターセクションを取得
        /// </summary>
        /// <returns>The tap game after section.</returns>
        /// <param name="talkMgr">Talk mgr.</param>
        /// <param name="isRare">Is rare.</param>
        private string GetTapGameAfterSection(DyTalkManager talkMgr, bool isRare)
        {
            string ret = null;
            // The same rule as the finish section: split AFTER variants only when AFTER_SUCCESS
            // exists, and AFTER otherwise.
            if (talkMgr.IsExistShortEventSection("AFTER_SUCCESS"))
            {
                if (isRare)
                {
                    ret = "AFTER_SUCCESS";
                }
                else
                {
                    ret = "AFTER_FAILED";
                }
            }
            else
            {
                ret = "AFTER";
            }

            return ret;
        }
		#endregion
	}
	// クラス WalkingMenu
}
