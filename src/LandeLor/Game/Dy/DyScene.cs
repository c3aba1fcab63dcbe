/*
 * Runs the day scene. It loads text sheets and school settings, rebuilds the selectable talk
 * groups from server data, and routes every menu change through one coroutine. CoroutineStart
 * either resumes after a quest or opens the Title menu. CoroutineMenuTransition refreshes server
 * state and may regenerate groups. A Home destination can be redirected to the salary,
 * login-bonus, new-character or event-alert screens, and the shared menu chrome and BGM are set up
 * around the actual transition. m_groupSetting and m_selectGroup are shared between the group
 * builders and LoadGroup, and CancelChangeGroup aborts in-flight home loads at their checkpoints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Exposes itself through the static Instance and drives the scene's managers through settable
	/// properties. Only CommonMenu4Menu and MenuBG are null-checked before use.
	/// </summary>
	public class DyScene : MainSceneBase
	{
		/// <summary>
		/// Duration passed to the fullscreen fader and to the CommonMenu loading start and end
		/// calls across the scene.
		/// </summary>
		public const float FADE_TIME = 0.1f;

		[SerializeField]
		private	Canvas										m_Canvas3D;
		[SerializeField]
		private	Camera										m_3DUICamera;
		/// <summary>
		/// Fetched from the 3D UI camera's GameObject in DoAwake and toggled only by
		/// Enable3DUICameraCopy.
		/// </summary>
		DyCameraCopy											m_3DUICameraCopy;

		/// <summary>
		/// Rebuilt from scratch by CoroutineResetGroup or CoroutineSetEventGroup. It is null before
		/// the first of them runs, so SelectGroupState and ChangeGroup need one of them to have
		/// finished.
		/// </summary>
		DyGroupSetting											m_groupSetting = null;
		/// <summary>
		/// True only while the LoadScene coroutine is waiting on SchoolManager.
		/// </summary>
		bool													m_isPlaceLoading = false;
		/// <summary>
		/// Index into m_groupSetting.GroupList. Neither the SelectGroup setter nor ChangeGroup
		/// checks its range.
		/// </summary>
		int														m_selectGroup = 0;

		/// <summary>
		/// Event whose opening alert is shown at the next Home transition. It is picked in
		/// CoroutineResetGroup only while null and cleared once the alert route is taken, so each
		/// pick is shown once.
		/// </summary>
		NetEventData											m_openEventDetail = null;
		/// <summary>
		/// Replaced only when CoroutineResetGroup sees the matching event ID in the event list.
		/// Otherwise it keeps its previous value, which may be null.
		/// </summary>
		NetEventGetXmasInfo										m_netXmasInfo;
		NetEventGetSengokuInfo									m_netSengokuInfo;

		/// <summary>
		/// Set by CancelChangeGroup and reset only at the start of EnterHome. EnterHome and
		/// CoroutineStartTransition read it after their long waits to stop early.
		/// </summary>
		bool													m_isCancelChangeGroup = false;
		/// <summary>
		/// Progress of DoUpdateLeave. 0 means the releases have not been issued yet, and any other
		/// value means only waiting for SchoolManager remains.
		/// </summary>
		int														m_releaseStep = 0;
		/// <summary>
		/// Id last passed to GameSound.PlayBGM by PlayBGM. StopBGM sets it to -1, so the next
		/// PlayBGM call with any id plays again.
		/// </summary>
		int 													m_bgmID = -1;

		/// <summary>
		/// Coroutine callbacks run one after another just before (this list) and just after (the
		/// next list) CoroutineResetGroup on a reset transition. 16 is only the initial capacity.
		/// </summary>
		List<TimeProgressCallback>								m_listBeforeProgressTimeCallback = new List<TimeProgressCallback>( 16 );
		List<TimeProgressCallback>								m_listAfterProgressTimeCallback = new List<TimeProgressCallback>( 16 );

		/// <summary>
		/// Assigned in DoAwake and set back to null in OnDestroy.
		/// </summary>
		public static DyScene									Instance{ get; private set; }

		public DyGroupSetting									GroupSetting{ get{ return m_groupSetting; } }
		public NetEventGetXmasInfo								XmasInfo{ get{ return m_netXmasInfo; } }
		public NetEventGetSengokuInfo							SengokusInfo{ get{ return m_netSengokuInfo; } }
		public bool												IsPlaceLoading{ get{ return m_isPlaceLoading; } }
		/// <summary>
		/// Read from SchoolManager on every access rather than stored here.
		/// </summary>
		public int												LoadedPlace { get{ return SchoolManager.CurrentPlace; } }

		public int												SelectGroup{ get { return m_selectGroup; } set { m_selectGroup = value; } }
		/// <summary>
		/// Indexes the current group list directly, so it throws while m_groupSetting is null or
		/// m_selectGroup is out of range.
		/// </summary>
		public DyGroupSetting.GroupState						SelectGroupState{ get { return m_groupSetting.GroupList[ m_selectGroup ]; } }

		/// <summary>
		/// True while a group is being loaded by EnterHome or CoroutineStartTransition.
		/// </summary>
		public bool												IsChangeGroup{ get; set; }
		/// <summary>
		/// When true, the next CoroutineMenuTransition sends NetUserUpdInformationId once and
		/// clears the flag first.
		/// </summary>
		public bool												DoRequestConfirmInfo{ get; set; }

		/// <summary>
		/// Only raises the flag. Running coroutines notice it at their next check, after their
		/// current wait ends.
		/// </summary>
		public void CancelChangeGroup()
		{
			m_isCancelChangeGroup = true;
		}

		/// <summary>
		/// With a Home destination, CoroutineMenuTransition regenerates the groups while this is
		/// true. It is cleared after a regeneration and set again after restoring a shooter return
		/// menu.
		/// </summary>
		public bool IsNeedGenerateGroup { get; set; }

		public DyPlayerManager PlayerManager { get; set; }
		public DyTalkManager TalkManager{ get; set; }
		public DyTalkExile TalkExile { get; set; }
		public DyCameraControl CameraControl{ get; set; }
		public DyFxManager FxManager { get; set; }
		public DyEventItemManager EventItemManager { get; set; }
		public DySchoolManager SchoolManager { get; set; }
		public DySoundManager SoundManager { get; set; }
		public FlowerMenu FlowerMenu { get; set; }
		public CommonMenu CommonMenu { get; set; }
		public CommonMenu2 CommonMenu4Menu { get; set; }
		public MenuBG MenuBG { get; set; }

		/// <summary>
		/// Sets Instance before anything else and installs Co_CallbackForceClear as the restart
		/// clear callback. GotoShooter removes that callback.
		/// </summary>
		protected override void DoAwake()
		{
			Instance = this;

			PausableBehaviour.isPause = false;
			SetActiveCanvas3D( false );
			SetActive3DUICamera( false );
			// The 3D UI camera object must carry a DyCameraCopy for Enable3DUICameraCopy to work.
			m_3DUICameraCopy = m_3DUICamera.gameObject.GetComponent<DyCameraCopy>();
			RestartController.callbackClear = Co_CallbackForceClear;

			m_releaseStep = 0;

			IsNeedGenerateGroup = false;
		}

		protected override void DoStart()
		{
			// TransitionRoot.Initialize is also called at the start of leaving, so each scene
			// lifetime starts and ends with a reset transition root.
			TransitionRoot.Initialize();
			StartCoroutine( CoroutineStart() );
		}

		/// <summary>
		/// Waits one frame, then clears the sortie power-up, AP-battle and full-throttle data
		/// before choosing between the quest-return path and the Title menu.
		/// </summary>
		private IEnumerator CoroutineStart()
		{
			yield return null;

			var db = SingletonBehaviour<Database>.Instance.school;

			db.sortieData.ClearEnemyPowerUp();
			db.sortieData.ClearAPBattle();
			db.sortieData.ClearFullThrottle();

			if( db.IsFromQuest == true )
			{
				// Only the quest-return path runs StartLoad here and waits for it before any
				// transition starts.
				yield return StartCoroutine( StartLoad() );

				if( TutorialManager.IsValid ) {
					TutorialManager.Instance.ReturnToDayScene();
				} else {
					GameManager.Instance.resumeTimeoutWatcher.IsValid = true;
				}

				// Cleared after loading so that a later scene start without a quest goes to Title.
				db.IsFromQuest = false;

				GameManager.Instance.fullscreenFader.Fade( 0f, Color.black );

				// A positive endEventID builds that event's group. Otherwise time progresses with
				// isUpdPhase false and isFromQuest true, so no phase update is sent and user
				// status is fetched at the top of CoroutineMenuTransition.
				if( 0 < db.sortieData.endEventID ) {
					MenuTransitionSpecialEvent( db.sortieData.endEventID );
				} else {
					MenuTransitionProgressTime( false, true );
				}
			}
			else
			{
				MenuTransition( UIAssetManager.Type.Title, true );
			}
		}

		/// <summary>
		/// Polled until it returns true. The first successful call issues all releases and advances
		/// m_releaseStep. Later calls only wait for SchoolManager.IsReleased.
		/// </summary>
		protected override bool DoUpdateLeave()
		{
			if ( m_releaseStep == 0 )
			{
				// When the tutorial is not ready, it returns false without advancing the step, so
				// the whole release block is tried again on the next call.
				if( TutorialManager.IsValid && !TutorialManager.Instance.PrepareSceneChange() ) {
					return false;
				}

				TransitionRoot.Initialize();

				// Every message sheet except system, common and tutorial is released.
				SingletonBehaviour<MessageLoader>.Instance.ReleaseWithout(
					MessageLoader.eSheet.system,
					MessageLoader.eSheet.common,
					MessageLoader.eSheet.tutorial
				);

				PlayerManager.Release();
				EventItemManager.Release();

				//チュートリアルシナリオを含めている場合は開放処理を変える
				//→アプリケーション終了時にしか開放されないので、ここでもう一度ということはしない
				GameManager.Instance.uiAssetManager.UnloadAssetBundleWithout(
				                                                             UIAssetManager.AssetBundle.tutorial
				                                                            );

				SingletonBehaviour<OpenEventSettingAssetManager>.Instance.Release();

				SingletonBehaviour<UGuiImgFontAssetManager>.Instance.Release();

				SchoolManager.Release();

				// Advanced only after every release has been issued, so later calls never issue
				// them twice.
				m_releaseStep = m_releaseStep + 1;

				return false;
			}
			else if ( !SchoolManager.IsReleased )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets IsFromQuest so that the next CoroutineStart takes the quest-return path. It also
		/// stops BGM and talk, shuts down purchasing if initialized, drops the restart callback and
		/// disables the resume timeout watcher before switching to the shooter scene.
		/// </summary>
		public void GotoShooter()
		{
			var db = SingletonBehaviour<Database>.Instance.school;
			db.IsFromQuest = true;

			StopBGM();

			TalkManager.ClearTalk();
			if( SingletonMonoBehaviour< PurchaseController >.Instance.isInitialized ) {
				SingletonMonoBehaviour< PurchaseController >.Instance.Terminate();
			}

			RestartController.callbackClear = null;

			GameManager.Instance.resumeTimeoutWatcher.IsValid = false;
			NextScene( "shooter" );
		}

		void OnDestroy()
		{
			Instance = null;
		}
		
		/// <summary>
		/// Each message sheet is requested and awaited before the next, so the sheets load strictly
		/// one at a time. Talk data loads next, and the school settings are yielded as a nested
		/// coroutine at the end.
		/// </summary>
		public IEnumerator StartLoad()
		{
			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.day );
			while( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.day_event );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.item );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.skill );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.training );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.quest );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.quest_chara );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.cut_scene );
			while ( SingletonBehaviour<MessageLoader>.Instance.IsLoading ) yield return null;

			TalkManager.Load();

			while ( TalkManager.IsLoading ) yield return null;
			
			yield return SchoolManager.LoadSetting();
		}

		/// <summary>
		/// Sends its server requests in order: an optional phase update, home events, school
		/// status, character relations and school events. It then fetches per-event info, picks a
		/// pending opening alert, fetches lunch at lunchtime, and finally builds a new group
		/// setting from the selected home events.
		/// </summary>
		private IEnumerator CoroutineResetGroup( bool isUpdatePhase )
		{
			if( isUpdatePhase == true )
			{
				// Skipped when isUpdatePhase is false, as on the quest-return path.
				yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetSchoolUpdPhase() ) );
			}

			yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetEventGetEvent( NetEventGetEvent.SceneType.Home ) ) );
			yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetSchoolGetSchoolStatus() ) );

			yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetClosetGetCharacterRelation() ) );
			yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetSchoolGetEvent( 0, 0 ) ) );

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			sdb.UpdateHomeBigEventSetting();

			// Every event in the list is checked. If both matching IDs are present, both info
			// requests are sent, one after the other.
			for( int n = 0; n < sdb.eventList.Count; ++n ) {
				int eventID = sdb.eventList[ n ].eventID;

				switch( eventID ) {
					case 1051:
						m_netXmasInfo = new NetEventGetXmasInfo( eventID );
						yield return StartCoroutine( NetController.Instance.CoroutineRequest( m_netXmasInfo ) );
						break;

					case 1071:
						m_netSengokuInfo = new NetEventGetSengokuInfo( eventID );
						yield return StartCoroutine( NetController.Instance.CoroutineRequest( m_netSengokuInfo ) );
						break;
				}
			}

			if( m_openEventDetail == null ) {

				// The first event with a positive EventPageTransition and eventID / 1000 equal to
				// 0, 1 or 9 wins. For example, 9012 gives 9 and is chosen, while 2005 gives 2 and
				// is skipped. The break inside the switch only leaves the switch, so the null
				// check below ends the loop.
				for( int n = 0; n < sdb.eventList.Count; ++n ) {
					int expansion = sdb.eventList[ n ].EventPageTransition;
					if( 0 < expansion ) {
						int evGrp = sdb.eventList[ n ].eventID / 1000;

						switch( evGrp ) {
							case 0:
							case 1:
							case 9:
								m_openEventDetail = sdb.eventList[ n ];
								break;
						}

						if( m_openEventDetail != null ) {
							break;
						}
					}
				}
			}

			if( sdb.currentTime == DyConst.eTime.LUNCH ) {
				yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetSchoolGetLunch() ) );
			}

			// ローカルスケジューリング
			var eventMan = new DyEventManager();
			// Home events are selected for the current time. The result is passed to both SetGroup
			// calls below.
			yield return StartCoroutine( eventMan.SelectHomeEvent( this,sdb.currentTime ) );

			sdb.SelectCurrentBigEventActiveCharacter();

			// A fresh instance replaces the previous one, so ProgressInfo saved on old group
			// states is dropped.
			m_groupSetting = new DyGroupSetting();
			m_groupSetting.Initialize();
			m_groupSetting.SetGroup( sdb.currentTime, eventMan );

			// フラグセット
			eventMan.SetGroup( m_groupSetting.GroupList );

			// The selected group becomes the one mapped from chaseChara, which
			// CoroutineSettingForMenuAfter sets to -1 when a menu background is created.
			m_selectGroup = m_groupSetting.GetGroup( sdb.chaseChara );
		}

		/// <param name="eventID">Event identi.</param>
		/// <param name="battleAreaID">For演習</param>
		private IEnumerator CoroutineSetEventGroup( int eventID, string battleAreaID )
		{
			// Stores the event and battle area in the database for group generation, builds groups
			// without an event manager and selects group 0. It yields nothing, so it finishes in
			// one step.
			SchoolDatabase db = SingletonBehaviour<Database>.Instance.school;
			db.eventGenerate = eventID;
			db.eventBattleID = battleAreaID;

			m_groupSetting = new DyGroupSetting();
			m_groupSetting.Initialize();
			m_groupSetting.SetGroup( db.currentTime, null );

			m_selectGroup = 0;

			yield break;
		}

		public void LoadPlace( DyConst.ePlace place, DyConst.ePlaceTexture tex = DyConst.ePlaceTexture.NORMAL )
		{
			// Fire-and-forget. Callers learn that loading has finished through IsPlaceLoading.
			StartCoroutine( LoadScene( place, tex ) );
		}

		IEnumerator LoadScene( DyConst.ePlace place, DyConst.ePlaceTexture tex )
		{
			m_isPlaceLoading = true;
			
			// When Load returns false, nothing is awaited and the existing place model is
			// activated instead.
			if( SchoolManager.Load( place, tex ) )
			{
				while ( SchoolManager.IsLoading ) yield return null;
			}
			else
			{
				SetActivePlaceModel( true );
			}

			m_isPlaceLoading = false;
		}

		/// <summary>
		/// Returns true only if the active state actually changed. For example, setting true on an
		/// already active model returns false.
		/// </summary>
		public bool SetActivePlaceModel( bool active )
		{
			bool wasActive = SchoolManager.IsActive;
			SchoolManager.SetActive( active );
			return ( wasActive != SchoolManager.IsActive );
		}

		IEnumerator LoadGroup( DyGroupSetting groupSetting, int selectGroup )
		{
			// The camera is emptied first. The current script is then finished before the selected
			// group's event starts.
			DyScene.Instance.CameraControl.SetEmptyCamera();

			yield return StartCoroutine( TalkManager.FinishScript() );
			yield return StartCoroutine( TalkManager.StartEvent( groupSetting, selectGroup ) );
		}

		/// <summary>
		/// Resets the cancel flag and clears join-event and sortie data. It then covers the screen
		/// with the loading overlay, loads FlowerMenu and loads the selected group. If cancelled
		/// during that load, it exits with the overlay still shown and FlowerMenu inactive.
		/// </summary>
		public IEnumerator EnterHome()
		{
			m_isCancelChangeGroup = false;
			SchoolDatabase db = SingletonBehaviour< Database >.Instance.school;
			db.joinOpenEventData.Clear();
			db.sortieData.ClearAll();

			CommonMenu.StartLoading( 0f );
			while ( CommonMenu.IsFading ) yield return null;

			GameManager.Instance.fullscreenFader.Fade( FADE_TIME, 0f );

			IsChangeGroup = true;

			FlowerMenu.Load();
			while ( FlowerMenu.IsLoading ) yield return null;

			yield return StartCoroutine( LoadGroup( m_groupSetting, m_selectGroup ) );
			IsChangeGroup = false;

			if ( m_isCancelChangeGroup ) yield break;

			CommonMenu.EndLoading( FADE_TIME );

			FlowerMenu.SetActive( true );
		}

		public IEnumerator LeaveHome()
		{
			// Hides the home menu, place model and players, then waits for the running script to
			// finish.
			FlowerMenu.Unload();
			FlowerMenu.SetActive( false );

			SetActivePlaceModel( false );

			PlayerManager.SetActive( false );
			
			yield return StartCoroutine( TalkManager.FinishScript() );
		}

		public IEnumerator EnterEvent()
		{
			// The indicator stays shown during the group load, and touch apply 1 is enabled only
			// after the load completes.
			Singleton< IndicatorController >.Instance.Show();

			yield return StartCoroutine( LoadGroup( m_groupSetting, m_selectGroup ) );

			SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
			Singleton< IndicatorController >.Instance.Hide();
		}

		UIAssetManager.Type GetGroupTransition( DyGroupSetting.GroupState group )
		{
			// Groups with normal talk stay on Home. All other groups go to SpecialEvent.
			if ( group.IsNormalTalk ) return UIAssetManager.Type.Home;
			return UIAssetManager.Type.SpecialEvent;
		}

        /// <summary>
        /// Only a Home-type group is reloaded in place behind the loading overlay. Any other type
        /// fades out and changes transition through GotoChangeTransition, which is started without
        /// being awaited.
        /// </summary>
        private IEnumerator CoroutineStartTransition(bool isResetGroup, bool isUpdatePhase = true)
		{
			UIAssetManager.Type type = GetGroupTransition( SelectGroupState );
			TalkManager.ClearTalk();
			FlowerMenu.SetActive( false );

			if( type == UIAssetManager.Type.Home ) {
				CommonMenu.StartLoading( FADE_TIME );
				while( CommonMenu.IsFading ) {
					yield return null;
				}

				// A cancel during the fade exits before IsChangeGroup is set, leaving the overlay
				// up.
				if( m_isCancelChangeGroup == true ) {
					yield break;
				}

				IsChangeGroup = true;

				// The before-callbacks, the group reset and the after-callbacks run in that order,
				// each awaited.
				if( isResetGroup == true ) {
					// This means 'Update schoolevent'.
					yield return StartCoroutine( ExecuteTimeProgressCallback( m_listBeforeProgressTimeCallback ) );
					yield return StartCoroutine( CoroutineResetGroup( isUpdatePhase ) );
					yield return StartCoroutine( ExecuteTimeProgressCallback( m_listAfterProgressTimeCallback ) );

					if( m_isCancelChangeGroup == true ) {
						IsChangeGroup = false;
						yield break;
					}

					// The reset can select a group that is not normal talk, so the type is
					// recomputed and such a group leaves through GotoChangeTransition.
					type = GetGroupTransition( SelectGroupState );
					if( type != UIAssetManager.Type.Home ) {

						StartCoroutine( GotoChangeTransition( type ) );
						yield break;
					}
				}

				yield return StartCoroutine( LoadGroup( m_groupSetting, m_selectGroup ) );
				if( m_isCancelChangeGroup == true ) {
					IsChangeGroup = false;
					yield break;
				}

				CommonMenu.EndLoading( FADE_TIME );
				FlowerMenu.SetActive( true );

				IsChangeGroup = false;

				SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );

			} else {
				StartCoroutine( GotoChangeTransition( type ) );
			}
		}

		private IEnumerator GotoChangeTransition( UIAssetManager.Type type )
		{
			// Waits until the fader reports it is no longer fading before changing the transition.
			GameManager.Instance.fullscreenFader.Fade( FADE_TIME, 1f );
			while( GameManager.Instance.fullscreenFader.isFading ) {
				yield return null;
			}

			TransitionRoot.ChangeTransition( type, true );
		}

		/// <summary>
		/// Runs each callback as a nested coroutine in list order. A null entry is removed in
		/// place, and i steps back so the next entry is not skipped. For example, [A, null, B] runs
		/// A, removes the null, and then runs B.
		/// </summary>
		private IEnumerator ExecuteTimeProgressCallback( List< TimeProgressCallback > list )
		{
			for( int i = 0; i < list.Count; ++i ) {
				TimeProgressCallback callback = list[ i ];
				if( callback == null ) {
					list.RemoveAt( i );
					--i;
					continue;
				}

				yield return StartCoroutine( callback() );
			}
		}
        
		public void RegisterBeforeTimeProgressCallback( TimeProgressCallback callback )
		{
			// Duplicate registrations are ignored, so each callback runs at most once per reset.
			if( !m_listBeforeProgressTimeCallback.Contains( callback ) ) {
				m_listBeforeProgressTimeCallback.Add( callback );
			}
		}

		public void UnregisterBeforeTimeProgressCallback( TimeProgressCallback callback )
		{
			// List.Remove drops only the first match and does nothing if the callback is absent.
			m_listBeforeProgressTimeCallback.Remove( callback );
		}

		public void RegisterAfterTimeProgressCallback( TimeProgressCallback callback )
		{
			if( !m_listAfterProgressTimeCallback.Contains( callback ) ) {
				m_listAfterProgressTimeCallback.Add( callback );
			}
		}

		public void UnregisterAfterTimeProgressCallback( TimeProgressCallback callback )
		{
			m_listAfterProgressTimeCallback.Remove( callback );
		}

		public void ChangeGroup( int groupNo )
		{
			// Selecting the current group does nothing.
			if( m_selectGroup == groupNo ) {
				return;
			}

			var groupState = m_groupSetting.GroupList[ m_selectGroup ];
			// The outgoing group's script progress is saved on its own state before the index
			// changes, so returning to it can resume.
			groupState.ProgressInfo = TalkManager.CopyScriptProgressInfo( groupState.ProgressInfo );
			
			m_selectGroup = groupNo;

            // Transitions without resetting groups and with isUpdatePhase true.
            StartCoroutine(CoroutineStartTransition(false, true));
		}

		public void ResetGroup(bool isUpdatePhase = true)
		{
            // Resets the groups and, by default, updates the server phase before reloading.
            StartCoroutine(CoroutineStartTransition(true, isUpdatePhase));
		}

		public void MenuTransition( UIAssetManager.Type dest, bool isDestroy = false, object[] args = null )
		{
			// For Home, touch apply 1 is disabled before the transition starts.
			if( dest == UIAssetManager.Type.Home ) {
				SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );
			}

			StartCoroutine( CoroutineMenuTransition( dest, isDestroy, false, false, false, 0, "", args ) );
		}

		/// <summary>
		/// 遷移先へ渡す引数を並べて書く形 (MenuTransition( dest, isDestroy, a, b, ... ))
		/// </summary>
		public void MenuTransition( UIAssetManager.Type dest, bool isDestroy, object arg0, params object[] args )
		{
			// Packs arg0 in front of args. For example, MenuTransition(d, true, x, y, z) produces
			// { x, y, z } and passes it to the object[] overload.
			object[] all = new object[ 1 + args.Length ];
			all[ 0 ] = arg0;
			args.CopyTo( all, 1 );
			MenuTransition( dest, isDestroy, all );
		}

		public void MenuTransitionFromProgressTime( UIAssetManager.Type dest, bool isDestroy, object[] args = null )
		{
			// Same as MenuTransition, but with isProgressTime true, so the groups are regenerated
			// unless a return menu is pending.
			if( dest == UIAssetManager.Type.Home ) {
				SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );
			}

			StartCoroutine( CoroutineMenuTransition( dest, isDestroy, true, false, false, 0, "", args ) );
		}

		public void MenuTransitionProgressTime( bool isUpdPhase = true, bool isFromQuest = false ) {
			// The UNDEFINED destination is always replaced by the transition derived from the
			// regenerated group.
			StartCoroutine( CoroutineMenuTransition( UIAssetManager.Type.UNDEFINED, true, true, isUpdPhase, isFromQuest, 0, "" ) );
		}

		public void MenuTransitionSpecialEvent( int eventID, string battleAreaID = "" ) {
			// A positive eventID makes CoroutineMenuTransition build that event's group. Zero adds
			// no group step, leaving dest UNDEFINED.
			StartCoroutine( CoroutineMenuTransition( UIAssetManager.Type.UNDEFINED, true, false, false, false, eventID, battleAreaID ) );
		}

		/// <summary>
		/// Runs in this order: tips, optional confirm-info and user-status requests, resolving
		/// PREV, regenerating or event-building groups, the Home redirect checks, the school and
		/// menu setup, the transition itself, BGM, menu teardown, and a history reset for Home.
		/// </summary>
		private IEnumerator CoroutineMenuTransition( UIAssetManager.Type dest, bool isDestroy, bool isProgressTime, bool isUpdPhase, bool isFromQuest, int eventID, string battleAreaID, object[] args = null )
		{
			switch( dest ) {
				case UIAssetManager.Type.Profile:
				case UIAssetManager.Type.TrainingRoot:
				case UIAssetManager.Type.Student:
				case UIAssetManager.Type.Enhance:
				case UIAssetManager.Type.Album:
				case UIAssetManager.Type.GachaTop:
					// Tips are shown only for these destinations.
					Singleton< IndicatorController >.Instance.ShowTips( -1 );
					break;
			}

			SchoolDatabase db = SingletonBehaviour< Database >.Instance.school;
			
			if( DoRequestConfirmInfo ) {
				DoRequestConfirmInfo = false;
				yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetUserUpdInformationId() ) );
			}

			if (isFromQuest) {
				yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetUserStatus() ) );
			}

			// Keeps the requested destination so that a PREV request still uses PrevTransition
			// after dest is resolved. Every redirect below assigns originDest as well, which turns
			// it into a normal ChangeTransition.
			UIAssetManager.Type originDest = dest;
			if( dest == UIAssetManager.Type.PREV ) {
				dest = TransitionRoot.GetPrevTransition();
			}

			// Compared against the resolved dest, so a PREV that resolves to Home also
			// regenerates.
			bool isNeedGroup = IsNeedGenerateGroup && dest == UIAssetManager.Type.Home;

			// DY-46, DY-65
			if( isProgressTime || isNeedGroup ) {
				// A pending return menu skips the regeneration and forces Home, so the return-menu
				// block below handles the route.
				if (db.IsExistReturnMenu) {
					//復帰先の画面が決まっている場合：現状バトルからの復帰のみ
					dest = UIAssetManager.Type.Home;
				} else {
					//通常のフロー

					// ボイスを停止.
					TalkManager.ClearTalk();

					// Passes isUpdPhase through, so the quest-return path does not update the
					// phase.
					yield return StartCoroutine( CoroutineResetGroup(isUpdPhase) );
					dest = GetGroupTransition( SelectGroupState );

					IsNeedGenerateGroup = false;
				}
			} else if( 0 < eventID ) {
				yield return StartCoroutine( CoroutineSetEventGroup( eventID, battleAreaID ) );
				dest = GetGroupTransition( SelectGroupState );

				IsNeedGenerateGroup = false;
			}

			// A SpecialEvent whose generated event is an opening ID is treated as Home so the Home
			// checks run, except for the open-event alert. If it is not redirected, tempMenu
			// restores it to SpecialEvent further down.
			bool isExistEventOpening = false;
			var tempMenu = dest;
			if( dest == UIAssetManager.Type.SpecialEvent ) {
				var sdb = SingletonBehaviour< Database >.Instance.school;
				if( DyUtility.IsEventOpeningID( sdb.eventGenerate ) ) {
					isExistEventOpening = true;
					dest = UIAssetManager.Type.Home;
				}
			}

			// The current parent transition is the source. The guards below use it so a screen
			// does not redirect to itself again.
			var src = TransitionRoot.GetCrntParentTransition();
			if( dest == UIAssetManager.Type.Home ) {
				if ( db.IsExistReturnMenu == true ) {
					// Routes to the saved return menu and treats the source as UNDEFINED, so the
					// source-based checks below no longer block it. IsNeedGenerateGroup is set so
					// that the next Home transition regenerates the groups.
					dest = originDest = db.returnMenu;
					src = UIAssetManager.Type.UNDEFINED;

					GameManager.Instance.fullscreenFader.Fade( DyScene.FADE_TIME, 0.0f );

					// スタックからの復帰
					db.SetReturnMenuFromShooterMenuStack();
					db.ClearReturnMenuFromShooter();

					IsNeedGenerateGroup = true;
				}

                // A paid salary routes to the Salary screen and ends this coroutine at once. No
                // setup, BGM or history handling runs on this path.
                if( dest == UIAssetManager.Type.Home && src != UIAssetManager.Type.Salary && LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.paidSalary ) {
					TransitionRoot.ChangeTransition( UIAssetManager.Type.Salary, isDestroy );
					yield break;
				}
                // Skipped during the tutorial. Both bonus requests are always sent, and if either
                // reports one, LoginBonusCount receives both responses as arguments.
                if( dest == UIAssetManager.Type.Home && src != UIAssetManager.Type.LoginBonus && !LandeLor.Game.Common.TutorialManager.IsValid ) {
					var netLogin = new NetLoginBonusExist();
					yield return StartCoroutine( NetController.Instance.CoroutineRequest( netLogin ) );
					var netCampaignLogin = new NetLoginBonusCampaignLoginBonusExist();
					yield return StartCoroutine( NetController.Instance.CoroutineRequest( netCampaignLogin ) );
					if( netLogin.retIsExist == true || netCampaignLogin.retIsExist == true ) {
						dest = originDest = UIAssetManager.Type.LoginBonusCount;
						args = new object[] { netLogin, netCampaignLogin };
					}
				}

				// School status is refetched only outside time progress. A non-empty
				// entryCharaList routes to the new-character cut scene with the list as its
				// argument.
				if( dest == UIAssetManager.Type.Home && src != UIAssetManager.Type.Entrance ) {
					if (!isProgressTime) {
						yield return StartCoroutine( NetController.Instance.CoroutineRequest(new NetSchoolGetSchoolStatus() ) );
					}
					if (db.entryCharaList.Count > 0){
						dest = originDest = UIAssetManager.Type.NewCharacterCutScene;
						args = new object[] { db.entryCharaList };
					}
				}

				if( dest == UIAssetManager.Type.Home && !isExistEventOpening ) {
					// Home is pushed onto the history before the alert. An event group of 9
					// selects EvBig1051AlertRoot, and any other group selects EvCmnOpenAlertRoot.
					// For example, 9003 gives 9 and 1051 gives 1. The arguments are the event ID
					// and its begin and end dates.
					if( m_openEventDetail != null ) {
						TransitionRoot.PushHistory( TransitionRoot.transitionHistory, UIAssetManager.Type.Home );
						int evGrp = m_openEventDetail.eventID / 1000;

						if( evGrp == 9 ) {
							dest = originDest = UIAssetManager.Type.EvBig1051AlertRoot;
						} else {
							dest = originDest = UIAssetManager.Type.EvCmnOpenAlertRoot;
						}
						args = new object[] {
							m_openEventDetail.eventID,
							m_openEventDetail.beginDate,
							m_openEventDetail.endDate,
						};
						m_openEventDetail = null;
					}

					// The final Home path refreshes user status unless it was already fetched for
					// a quest return. It allows client-data updates only around the banner event
					// list and mission update requests.
					if( dest == UIAssetManager.Type.Home ) {
						if (!isFromQuest) {
							yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetUserStatus() ) );
						}

						NetState.stopUpdateClientData = false;

						var net = new NetEventGetEventList();
						net.reqSceneType = BannerSceneType.Home;
						yield return StartCoroutine( NetController.Instance.CoroutineRequest( net ) );
						
						yield return StartCoroutine( NetController.Instance.CoroutineRequest( new NetMissionUpdateMission() ) );

						NetState.stopUpdateClientData = true;
					}
				}
			}
			// Restores SpecialEvent for an event opening that was not redirected. Home stays Home.
			if( dest == UIAssetManager.Type.Home ) {
				dest = tempMenu;
			}

			// The school and menu setup runs before the transition. The menu teardown runs after
			// BGM is chosen.
			yield return StartCoroutine( CoroutineMenuTransitionSettingSchool( src, dest ) );
			yield return StartCoroutine( CoroutineSettingForMenuBefore( src, dest ) );

			if( originDest != UIAssetManager.Type.PREV ) {
				if( dest == UIAssetManager.Type.SpecialEvent ) {
					// SpecialEvent is entered with ForceTransition. All other destinations use
					// ChangeTransition.
					TransitionRoot.ForceTransition( dest, isDestroy, args );
				} else {
					TransitionRoot.ChangeTransition( dest, isDestroy, args );
				}
			} else {
				TransitionRoot.PrevTransition( isDestroy, args );
			}

			PlayMenuBGM( src, dest );

			yield return StartCoroutine( CoroutineSettingForMenuAfter( src, dest ) );

			// For Home, the coroutine waits until the change finishes and then resets the history
			// to contain only Home.
			if( dest == UIAssetManager.Type.Home ) {
				while( !TransitionRoot.IsFinishChangeTransition() ) {
					yield return null;
				}

				TransitionRoot.transitionHistory.Clear();
				TransitionRoot.PushHistory( TransitionRoot.transitionHistory, UIAssetManager.Type.Home );
			}
		}

		public void ChildMenuNextTransition( UIAssetManager.Type dest, bool isDestroy, object[] args = null, bool isSpreadMask = true )
		{
			// Forwards directly to TransitionRoot without any of CoroutineMenuTransition's setup,
			// BGM or redirects.
			TransitionRoot.ChangeChildNextTransition( dest, isDestroy, args, isSpreadMask );
		}

		public void ChildMenuOverTransition( UIAssetManager.Type dest, object[] args = null, bool isSpreadMask = true )
		{
			TransitionRoot.ChangeChildOverTransition( dest, args, isSpreadMask );
		}

		public void PrevTransition( bool isDestroy = true, object[] args = null )
		{
			// Goes through MenuTransition, so PREV is resolved from TransitionRoot's previous
			// transition.
			MenuTransition( UIAssetManager.Type.PREV, isDestroy, args );
		}

		bool IsMenuDest( UIAssetManager.Type dest )
		{
			// Destinations outside this list and not active event scenes are menu screens. These
			// share the CommonMenu2 frame and the Back background.
			bool b =  ( dest != UIAssetManager.Type.Home )
				&& ( dest != UIAssetManager.Type.SpecialEvent )

				&& ( dest != UIAssetManager.Type.Entrance )
                && ( dest != UIAssetManager.Type.LoginBonus )
				&& ( dest != UIAssetManager.Type.Title )
                && ( dest != UIAssetManager.Type.TestShortEvent )
                && ( dest != UIAssetManager.Type.TestShCutSceneEmu )

				&& !UIAssetManager.IsActiveEventScene( dest );

			return b;
		}

		private IEnumerator CoroutineMenuTransitionSettingSchool( UIAssetManager.Type src, UIAssetManager.Type dest )
		{
			// Non-menu destinations other than Title fade to 1 and wait for the fade. Menu
			// destinations and Title, when leaving Home, save the selected group's script progress
			// and clear the talk.
			if( !IsMenuDest( dest ) && dest != UIAssetManager.Type.Title ) {
				GameManager.Instance.fullscreenFader.Fade( DyScene.FADE_TIME, 1.0f );
				while( GameManager.Instance.fullscreenFader.isFading ) {
					yield return null;
				}
			} else if( src == UIAssetManager.Type.Home && dest != UIAssetManager.Type.Home ) {
				SelectGroupState.ProgressInfo = TalkManager.CopyScriptProgressInfo( SelectGroupState.ProgressInfo );
				TalkManager.ClearTalk();
			}

			yield break;
		}

		private IEnumerator CoroutineSettingForMenuBefore( UIAssetManager.Type src, UIAssetManager.Type dest )
		{
			// The shared menu frame is created only when heading to a menu while CommonMenu4Menu
			// is null.
			if( IsMenuDest( dest ) && CommonMenu4Menu == null ) {

				CommonMenu2 commonMenu4Menu = null;

				TransitionManager.Create(
					UIAssetManager.Type.CommonMenu2,
					retTr => {
						commonMenu4Menu = retTr.GetComponent< CommonMenu2 >();
					}
				);

				// Create hands back the object through a callback, so the loop polls until it
				// arrives. It then waits for the runtime and for setup to finish before filling in
				// badges and user info.
				while( commonMenu4Menu == null ) {
					yield return null;
				}

				while( !commonMenu4Menu.LURuntime.IsReady ) {
					yield return null;
				}

				commonMenu4Menu.SetupSettings( );

				while( commonMenu4Menu.IsSetupping ) {
					yield return null;
				}

				commonMenu4Menu.UpdateBadges();
				commonMenu4Menu.UpdateUserInfo();
				commonMenu4Menu.SetDefaultUserInfoDisplay();
				commonMenu4Menu.isReserveDestroy = false;

				TransitionManager.SetCanvas( commonMenu4Menu.gameObject );
				
			} else if( src != UIAssetManager.Type.Home && !IsMenuDest( dest ) && CommonMenu4Menu != null ) {

				CommonMenu4Menu.isReserveDestroy = true;
			}
		}

		private IEnumerator CoroutineSettingForMenuAfter( UIAssetManager.Type src, UIAssetManager.Type dest )
		{
			// The Back background is created only after the previous transition has stopped
			// transitioning. Creating it resets chaseChara to -1.
			if( IsMenuDest( dest ) && MenuBG == null ) {
				while( TransitionRoot.prev != null && TransitionRoot.prev.IsTransition ) {
					yield return null;
				}

				TransitionRoot tr = null;
				TransitionManager.Create(
					UIAssetManager.Type.Back,
					retTr => {
						tr = retTr;
					}
				);

				while( tr == null ) {
					yield return null;
				}

				TransitionManager.SetCanvasBack( tr.gameObject );

				SingletonBehaviour< Database >.Instance.school.chaseChara = -1;
				
			} else if( src != UIAssetManager.Type.Home && !IsMenuDest( dest ) ) {

				// Waits until the current transition is the destination, clears the menu frame's
				// settings, and then deletes both Back and CommonMenu2.
				while( TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName != dest ) {
					yield return null;
				}

				if( CommonMenu4Menu != null ) {
					CommonMenu4Menu.ClearSettings();
					while( CommonMenu4Menu.IsSetupping ) {
						yield return null;
					}
				}
				
				TransitionManager.Delete( UIAssetManager.Type.Back );
				TransitionManager.Delete( UIAssetManager.Type.CommonMenu2 );
			}

			// When MenuBG exists, it is set up for every destination.
			if( MenuBG != null ) {
				MenuBG.Setup( dest );
			}
			
			// After leaving Title, the coroutine waits until Title is no longer current. It then
			// unloads the start asset bundle and unused assets, and waits until unloading
			// completes.
			if( src == UIAssetManager.Type.Title && dest != UIAssetManager.Type.Title ) {
				while( TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == src ) {
					yield return null;
				}

				GameManager.Instance.uiAssetManager.UnloadAssetBundle( UIAssetManager.AssetBundle.start, true );
				SingletonMonoBehaviour< ResourcesManager >.Instance.UnloadUnusedAssets();
				while( !SingletonMonoBehaviour< ResourcesManager >.Instance.isUnloaded ) {
					yield return null;
				}
			}

			yield break;
		}

		public bool PlayBGM( int id, bool isRestart = false )
		{
			// Replays only when the id differs or a restart is forced, and returns whether it
			// played. For example, PlayBGM(1003) twice returns false the second time, but after
			// StopBGM it plays again.
			if( m_bgmID != id || isRestart )
			{
				LandeLor.Game.Common.GameSound.PlayBGM( id );
				m_bgmID = id;

				return true;
			}

			return false;
		}

		public void StopBGM( float fadeSecond = 0f )
		{
			LandeLor.Game.Common.GameSound.StopBGM( fadeSecond );
			m_bgmID = -1;
		}

		public bool PlayMainBGM()
		{
			// Goes through PlayBGM without restart, so the main track is not restarted if it is
			// already current.
			return PlayBGM( 1000 );
		}

		void PlayMenuBGM( UIAssetManager.Type src, UIAssetManager.Type dest )
		{
			// Title stops BGM. Going from EvBig1001AdventureMap to Formation keeps the current
			// track. The listed special-event and PvP menus also keep whatever is playing, and any
			// unlisted destination falls back to the main BGM.
			if( dest == UIAssetManager.Type.Title ) {
				StopBGM();
				return;
			}

			if( src == UIAssetManager.Type.EvBig1001AdventureMap
				 && dest == UIAssetManager.Type.Formation ) {
				return;
			}
			
			switch( dest ) {
				case UIAssetManager.Type.QuestSelect:
				case UIAssetManager.Type.WorldSelect:
				case UIAssetManager.Type.ChrQstSelect:
				case UIAssetManager.Type.ChrQstStageSelect:
				case UIAssetManager.Type.StageSelect:
				case UIAssetManager.Type.Formation:
					PlayBGM( 1003 );
					break;
				case UIAssetManager.Type.TrainingRoot:
				case UIAssetManager.Type.TrainingCharacterSelect:
				case UIAssetManager.Type.TrainingSelect:
				case UIAssetManager.Type.TrainingSupportSelect:
				case UIAssetManager.Type.TrainingResult:
					PlayBGM( 1004 );
					break;
				case UIAssetManager.Type.ClotheChange:
					PlayBGM( 1001 );
					break;
				case UIAssetManager.Type.GachaTop:
				case UIAssetManager.Type.GachaResult:
					PlayBGM( 1106 );
					break;
				case UIAssetManager.Type.SpecialEvent:
					break;

				// スペシャルイベント
				case UIAssetManager.Type.EvBig1001AreaSelect:
					PlayBGM( 1003 );
					break;
				case UIAssetManager.Type.EvBig1001AdventureMap:
					PlayBGM( 400 );
					break;
				case UIAssetManager.Type.EvBig1051RootMenu:
				case UIAssetManager.Type.EvBig1051BossMenu:
				case UIAssetManager.Type.EvBig1051StageMenu:
				case UIAssetManager.Type.EvBig1051MemberSelectMenu:
				case UIAssetManager.Type.EvBig1051WalkingMenu:
				case UIAssetManager.Type.EvBig1051StageGrpMenu:
				case UIAssetManager.Type.EvPic3003RootMenu:
				case UIAssetManager.Type.EvPic3004RootMenu:
				case UIAssetManager.Type.EvBig1021RootMenu:
				case UIAssetManager.Type.EvBig1021MainStg:
				case UIAssetManager.Type.EvBig1021SpStg:
				case UIAssetManager.Type.EvBig1021SubStg:
				case UIAssetManager.Type.EvBig1041RootMenu:
				case UIAssetManager.Type.EvBig1041Stage1:
				case UIAssetManager.Type.EvBig1041Stage3:
				case UIAssetManager.Type.EvBig1041BossMenu:
				case UIAssetManager.Type.EvCmnActivityMemSelectMenu:
				case UIAssetManager.Type.EvBig1071RootMenu:
				case UIAssetManager.Type.EvBig1071StageMenu:
				case UIAssetManager.Type.EvBig1071ActivityMenu:
				case UIAssetManager.Type.EvBig1121RootMenu:
				case UIAssetManager.Type.EvBig1121StageMenu:
				case UIAssetManager.Type.EvBig1121WalkingMenu:
				case UIAssetManager.Type.EvBig1141RootMenu:
				case UIAssetManager.Type.EvBig1141StageMenu:
				case UIAssetManager.Type.EvBig1141WalkingMenu:
				case UIAssetManager.Type.EvBig1161RootMenu:
				case UIAssetManager.Type.EvBig1161StageMenu:
				case UIAssetManager.Type.EvBig1161WalkingMenu:
				case UIAssetManager.Type.EvBig1011Select:
				case UIAssetManager.Type.EvBig1011MemberList:
				case UIAssetManager.Type.EvBig1011Walking:
				case UIAssetManager.Type.EvBig1011AreaSelect:
				case UIAssetManager.Type.EvBig1061RootMenu:
				case UIAssetManager.Type.EvBig1081RootMenu:
				case UIAssetManager.Type.EvBig1081StageMenu:
				case UIAssetManager.Type.EvBig1081WalkingMenu:
				case UIAssetManager.Type.EvBig1101RootMenu:
				case UIAssetManager.Type.EvBig1101StageMenu:
				case UIAssetManager.Type.EvPic3001RootMenu:
				case UIAssetManager.Type.EvPic3002RootMenu:
				case UIAssetManager.Type.EvPic3005RootMenu:
				case UIAssetManager.Type.EvCmnApBattleMenu:
				case UIAssetManager.Type.EvBig1091RootMenu:
				case UIAssetManager.Type.EvBig1101ActivityMenu:
				case UIAssetManager.Type.EvBig1111RootMenu:
					break;

				case UIAssetManager.Type.PvpLockerRoom:
				case UIAssetManager.Type.PvpBattleSelect:
				case UIAssetManager.Type.PvpResult:
				case UIAssetManager.Type.PvpRootMenu:
				case UIAssetManager.Type.PvpBattle:
					break;
				case UIAssetManager.Type.PvpFormation:
				case UIAssetManager.Type.PvpMatching:
					PlayBGM( 1003 );
					break;

				default:
					PlayMainBGM();
					break;
			}
		}
		
		public Canvas GetCanvas3D
		{
			get { return m_Canvas3D; }
		}

		public void SetActiveCanvas3D( bool active )
		{
			m_Canvas3D.gameObject.SetActive( active );
		}

		/// <summary>
		/// Sets the world camera and the layer of the canvas GameObject itself. Child objects keep
		/// their own layers.
		/// </summary>
		public void SetCanvas3DCamera( Camera camera, int layer )
		{
			m_Canvas3D.worldCamera = camera;
			m_Canvas3D.gameObject.layer = layer;
		}

		public Camera Get3DUICamera
		{
			get { return m_3DUICamera; }
		}

		public void SetActive3DUICamera( bool active )
		{
			m_3DUICamera.gameObject.SetActive( active );
		}

		public void Enable3DUICameraCopy( bool enable )
		{
			// Enables or disables the DyCameraCopy component fetched in DoAwake.
			m_3DUICameraCopy.enabled = enable;
		}

		// DY-49
		private IEnumerator Co_CallbackForceClear( bool isUnloadUI )
		{
			// Installed as the restart clear callback in DoAwake. It first ends the current
			// transition and closes all windows, then finishes any tutorial, short event and
			// script. After that it clears the sortie characters and return menu, terminates
			// purchasing if initialized, optionally unloads every UI bundle, and reloads the Day
			// scene.
			StopBGM();

			if( TransitionRoot.crnt != null ) {
				TransitionRoot.crnt.ExitTransition( true );

				// Waits for the exit to finish only when a transition was current.
				while( !TransitionRoot.IsFinishChangeTransition() ) {
					yield return null;
				}
			}
			
			TransitionRoot.ClearTransMenuCount();
			
			WindowManager.Instance.CloseAll();
			while( WindowManager.Instance.isAnyVisible ) {
				yield return null;
			}

			if( TutorialManager.IsValid ) {
				TutorialManager.Instance.Finish();
			}

			TalkManager.FinishShortEvent();
			while( TalkManager.IsInFinishShortEvent ) {
				yield return null;
			}
			yield return StartCoroutine( TalkManager.FinishScript() );

			SchoolDatabase db = SingletonBehaviour< Database >.Instance.school;
			db.sortieData.sortieCharaList.Clear();
			db.ClearReturnMenuFromShooter();

			if( SingletonMonoBehaviour< PurchaseController >.Instance.isInitialized ) {
				SingletonMonoBehaviour< PurchaseController >.Instance.Terminate();
			}
			
			if( isUnloadUI ) {
				GameManager.Instance.uiAssetManager.UnloadAllAssetBundle( true );
			}
			
			NextScene( "Day" );
		}

		/// <summary>
		/// Coroutine factory stored in the before and after lists. ExecuteTimeProgressCallback
		/// calls it and awaits the result.
		/// </summary>
		public delegate IEnumerator TimeProgressCallback();
	}
}
