/*
 * Runs a touch minigame event as a chain of coroutines and swapped per-frame handlers. The entry
 * transition loads the message bank and the setting asset. If no character was passed in, it first
 * runs a selection step; otherwise it goes straight to the main start, which plays the intro
 * script, opens the play UI and installs Update_Play. During play, touches on body points run
 * script sections named after the point, and the scheduler's gauge callback fills a stress gauge.
 * Eating and stress breaks both use up the shared retry budget. The result is judged from
 * completed eats, shown, and the event is torn down through the scheduler and the base Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyActiveMaidCafe : DyActiveEventBase
	{
		protected override IEnumerator ExecuteEntryTransition ()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			StartActiveEvent (es, new DyGroupSetting.GroupState());

			SchoolDatabase sdb = Database.Instance.school;

			// Defaults to 1091 and switches to 1011 only when the current home big event is 1011;
			// this ID later picks the result UI, the ID sent to the server and which character is
			// reported.
			m_bigEventID = 1091;
			if( sdb.currentHomeBigEventData != null) {
				if( sdb.currentHomeBigEventData.eventID == 1011) {
					m_bigEventID = 1011;
				}
			}

			IndicatorController.Instance.Show ();

			// The "big_event_1091" bank is used for popup texts under either event ID, so it is
			// requested here whichever ID was chosen.
			if (!MessageManager.Instance.IsExistBank ("big_event_1091")) {
				MessageLoader.Instance.Request (MessageLoader.eSheet.big_event_1091);
				while (MessageLoader.Instance.IsLoading) {
					yield return null;
				}
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;

			OpenEventSettingAssetManager.Instance.LoadStart (m_bigEventID,(OpenEventSettingAssetManager.openEventSettingAssets s ) => {
				assets = s;
			} );

			// LoadStart reports through a callback, so the coroutine polls each frame until the
			// callback has filled assets.
			while (assets == null) {
				yield return null;
			}

			m_setting = assets.GetAssetObject ("DyActiveMaidCafeSetting") as DyActiveMaidCafeSetting;

			yield return LoadEffect ();

			m_player = null;

			int chara = -1;
			// A missing TransitionArgs or a negative first argument sends the flow to character
			// selection; any other value is used as the character ID directly.
			if (TransitionArgs != null) {
				chara = (int)TransitionArgs [0];
			}

			// Maid loading.
			if (chara < 0) {
				StartCoroutine (CoroutineSelectCharacter ());
			} else {
				// On this direct path m_player stays null and is resolved from the first group
				// member in CoroutineMainStart.
				m_group.Member.Add(chara);
				StartCoroutine (CoroutineMainStart ());
			}
		}

		/// <summary>
		/// Shows the candidates through a short event and tests touches each frame. Tapping a
		/// character opens a two-button popup, and only button index 1 ends the loop; any other
		/// answer resumes touch testing. After confirmation it fades out, finishes the short event
		/// and replaces the group members with the chosen character.
		/// </summary>
		private IEnumerator CoroutineSelectCharacter ()
		{
			List<int> charaList = SelectCharacter ();

			DyTalkManager talkManager = DyScene.Instance.TalkManager;
			talkManager.LoadShortEvent (DyTalkManager.eShortEvent.EvBig1011MaidSelect, charaList);

			while (talkManager.IsLoadingShortEvent) {
				yield return null;
			}

			m_touchInfo = new DyPlayerManager.PlayerTouchInfo ();

			IndicatorController.Instance.Hide ();

			talkManager.StartShortEvent ();

			NextChildTransition (UIAssetManager.Type.ActiveMaidCafeSelect,true);

			GameManager.Instance.fullscreenFader.Fade (0.1f, 0.0f);

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			int pushd;

			while (true) {
				playerManager.CheckTouch (ref m_touchInfo);
				if (m_touchInfo.IsHitPlayer && DyConst.IsTap (m_touchInfo.touch)) {
					m_player = m_touchInfo.player;

					// Reset before each popup so a close that never fires onClick counts as not
					// confirmed.
					pushd = -1;
					PopupWindow popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle (PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
					popup.SetupButtonTexts (new PopupWindow.ButtonTextType[] {
						PopupWindow.ButtonTextType.No,
						PopupWindow.ButtonTextType.Yes
					});

					string message = 
						string.Format(
							MessageManager.Instance.GetMessage("big_event_1091","active_start"),
							Database.Instance.chara.GetFirstName(m_player.CharacterID)
						);

					popup.SetupText (null,message);

					popup.onClick = (int button) => {
						pushd = button;
					};

					popup.Open ();
					while (popup.visible) {
						yield return null;
					}
					// Cleared so later users of the shared system popup don't write into this
					// coroutine's local.
					popup.onClick = null;

					// Button texts are set as No then Yes, so index 1 is the Yes button.
					if (pushd == 1) {
						break;
					}
				}

				yield return null;
			}

			GameManager.Instance.fullscreenFader.Fade (0.1f,1.0f);
			while (GameManager.Instance.fullscreenFader.isFading) {
				yield return null;
			}
			talkManager.FinishShortEvent ();

			while (talkManager.IsInFinishShortEvent) {
				yield return null;
			}

			m_group.Member.Clear ();

			m_group.Member.Add (m_player.CharacterID);
			m_group.CharaLoadInfo = null;

			StartCoroutine (CoroutineMainStart ());
		}

		/// <summary>
		/// Places the group, runs the active-event script for the first member and assigns the
		/// gauge and result callbacks. It then waits for loading and for the script to finish. Init
		/// runs only after that, because it needs m_player and m_setting.
		/// </summary>
		private IEnumerator CoroutineMainStart ()
		{
			m_group.Place = DyConst.ePlace.MAID_CAFE;
			m_scheduler.Setting (m_group, m_group.CameraTrans,true);

			int eventID = EventID.GetActiveEventID (EventID.ActiveEvent.MaidCafe, m_group.Member[0]);

			m_scheduler.Execute (eventID, true, null);
			m_scheduler.GaugeCallback = UpdateGauge;
			m_scheduler.ResultCallback = ResultPopup;

			NextChildTransition (UIAssetManager.Type.CmnMovie, true);

			while (m_scheduler.IsLoading) {
				yield return null;
			}

			// Null only on the direct-start path, where no character was tapped.
			if (m_player == null) {
				m_player = DyScene.Instance.PlayerManager.GetPlayerScript(m_group.Member[0]);
			}

			IndicatorController.Instance.Hide ();

			while (m_scheduler.IsExecuting) {
				yield return null;
			}

			DyScene.Instance.TalkManager.ClearFukidashi (true);

			Init ();

			NextChildTransition (UIAssetManager.Type.ActiveMaidCafe,true);

			// TransitionManager may not have created the scene yet, so it is fetched again every
			// frame until present.
			while (m_scene == null) {
				m_scene = TransitionManager.Get (UIAssetManager.Type.ActiveMaidCafe) as ActiveMaidCafeScene;
				yield return null;
			}

			m_scene.onClickEat = OnClick_Eat;
			m_scene.onClickEnd = OnClick_Finish;

			m_scene.SetTimer (GetDisplayTime());

			while (m_scene.IsExecTransition) {
				yield return null;
			}

			// Input handling begins only after the scene transition ends, so no touches are
			// processed while the UI is still animating in.
			m_update = Update_Play;
		}

		/// <summary>
		/// Checks run in priority order: a running eat or stress sequence, the finish flag, time
		/// expiry, an eat request, then touch handling or the stress break.
		/// </summary>
		private void Update_Play ()
		{
			// While an eat or stress sequence runs, the timer does not advance and finish or eat
			// requests wait for it to end.
			if (m_coroutineRestart != null) {
				return;
			}

			if (m_isFinish) {
				GotoResult ();
				return;
			}

			bool isFinishTime = UpdateTime ();
			m_scene.SetTimer (GetDisplayTime());

			// Finish
			if (isFinishTime == true) {
				GotoResult ();
			} else {
				if (m_isEat) {
					GotoEat ();
				} else {
					// The gauge is clamped to m_stressGaugeMax by UpdateGauge, so reaching the cap
					// exactly switches to the stress break.
					if (m_stressGauge < m_stressGaugeMax) {
						UpdateTouch ();
					} else {
						UpdateStress ();
					}
				}
			}
		}

		/// <summary>
		/// Cancels any swipe loop and the swipe sound. The eat sequence is stored in
		/// m_coroutineRestart so Update_Play pauses until it clears.
		/// </summary>
		private void GotoEat ()
		{
			if (m_coroutineTouch != null) {
				StopCoroutine (m_coroutineTouch);
				m_coroutineTouch = null;
			}
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

			if (m_coroutineRestart != null) {
				StopCoroutine (m_coroutineRestart);
			}

			UpdateSwipeSe (false);

			m_coroutineRestart = CoroutineEat ();
			StartCoroutine (m_coroutineRestart);
		}

		/// <summary>
		/// Section names count up across eats and stress breaks, e.g. one stress break then an eat
		/// runs EATING_2. The game finishes once m_omuCount reaches retryCount + 1; with retryCount
		/// 2, an eat that is the third use ends play.
		/// </summary>
		private IEnumerator CoroutineEat ()
		{
			m_omuCount++;
			m_str.Set ("EATING_" + m_omuCount);
			m_scheduler.ExecuteSectionInMainScript (m_str.ToString());
			while (m_scheduler.IsExecuting) {
				yield return null;
			}
			// Counted only after the eating section completes, and this count alone decides
			// success.
			m_eatCount++;

			if (m_omuCount >= m_setting.retryCount + 1) {
				m_isFinish = true;
			}

			m_isEat = false;
			m_coroutineRestart = null;
		}

		/// <summary>
		/// With the default successCount of 1, a single completed eat makes the result a success.
		/// Switching m_update to Update_Idle stops all play input.
		/// </summary>
		private void GotoResult ()
		{
			if (m_coroutineTouch != null) {
				StopCoroutine (m_coroutineTouch);
			}

			if (m_coroutineRestart != null) {
				StopCoroutine (m_coroutineRestart);
			}

			UpdateSwipeSe (false);

			m_isSuccess = m_eatCount >= m_setting.successCount;
			m_update = Update_Idle;
			StartCoroutine (CoroutineResult ());
		}

		/// <summary>
		/// Event 1011 uses its own result screens; other IDs use shared screens. Then the RESULT00
		/// (success) or RESULT01 (failure) section runs, the screen fades out, and child
		/// transitions are cleared. Finally the scheduler is finished, the scene returns to its
		/// previous transition, and the fader is reset instantly before Finish.
		/// </summary>
		private IEnumerator CoroutineResult ()
		{
			// Set back to false by Init at the next play start.
			DyScene.Instance.FxManager.Touch.IsBusy = true;

			if (m_bigEventID == 1011) {
				
				UIAssetManager.Type resultType;
				if (m_isSuccess) {
					GameSound.PlayJingle (5);
					resultType = UIAssetManager.Type.ActiveMaidCafeSuccess;
				} else {
					resultType = UIAssetManager.Type.ActiveMaidCafeFailed;
				}

				yield return DisplayResultUI (resultType);
			} else {
				if (m_isSuccess) {
					yield return DisplayResultUIAddSE (UIAssetManager.Type.ActiveWakeupSuccess);
				} else {
					yield return DisplayResultUIAddSE (UIAssetManager.Type.ActiveWakeupFailed);
				}
			}

			NextChildTransition (UIAssetManager.Type.CmnMovie, true);

			// Finish event.
			if (m_isSuccess) {
				m_scheduler.ExecuteSectionInMainScript ("RESULT00");
			} else {
				m_scheduler.ExecuteSectionInMainScript ("RESULT01");
			}

			while (m_scheduler.IsExecuting) {
				yield return null;
			}

			GameManager.Instance.fullscreenFader.Fade (0.1f, 1.0f);

			yield return ClearChildTransition ();

			while (GameManager.Instance.fullscreenFader.isFading) {
				yield return null;
			}

			m_scheduler.Finish ();

			while (m_scheduler.IsFinishing) {
				yield return null;
			}

			DyScene.Instance.SetActivePlaceModel (false);

			DyScene.Instance.PrevTransition ();

			GameManager.Instance.fullscreenFader.Fade (0,0);

			Finish ();
		}

		/// <summary>
		/// Starts the stress sequence at most once while one is pending, stopping any swipe loop
		/// and its sound first.
		/// </summary>
		private void UpdateStress ()
		{
			if (m_coroutineRestart == null) {
				if (m_coroutineTouch != null) {
					StopCoroutine (m_coroutineTouch);
					m_coroutineTouch = null;
				}

				UpdateSwipeSe (false);

				m_coroutineRestart = CoroutineStress ();
				StartCoroutine (m_coroutineRestart);
			}
		}

		/// <summary>
		/// Requires m_setting and m_player to be set, since it reads limits from the setting and
		/// creates the hit object for the player.
		/// </summary>
		protected override void Init ()
		{
			base.Init ();

			m_playTime = 0.0f;
			m_maxTime = m_setting.maxTime;

			m_stressGauge = 0.0f;
			m_stressGaugeMax = m_setting.stressGaugeMax;


			m_omuCount = 0;
			m_eatCount = 0;

			m_isEat = false;

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.InstantiateHitObj (m_player);

			DyScene.Instance.FxManager.Touch.IsBusy = false;

			InitTouchAction ();
		}

		/// <summary>
		/// Destroys the hit object made in Init before the base teardown.
		/// </summary>
		protected override void Finish ()
		{
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.DestroyHitObj (m_player);

			base.Finish ();
		}

		/// <summary>
		/// Selectable ace-team members come first, in position order, and are not capped. If there
		/// are fewer than SELECT_CHARA_MAX, the list is topped up with randomly shuffled other
		/// selectable characters. For example, 3 from the team adds at most 2 random others.
		/// </summary>
		private List<int> SelectCharacter ()
		{
			List<int> charaList = new List<int> (20);

			CharacterDatabase cdb = Database.Instance.chara;
			TeamData aceTeam = cdb.GetAceTeamData_ ();
			for (int i = 0; i < aceTeam.GetPositionNum(); i++) {
				int chiaraID = aceTeam.GetCharacterID (i);
				// -1 marks an empty team position.
				if (chiaraID != -1 && IsSelectableCharacter (chiaraID)) {
					charaList.Add (chiaraID);
				}
			}

			if (charaList.Count < SELECT_CHARA_MAX) {
				List<int> otherList = new List<int>(20);
				for (int i = 0; i < cdb.GetDataNum_ (); i++) {
					int chiaraID = cdb.GetDataByIndex_ (i).id;
					if (charaList.Contains (chiaraID) == false && IsSelectableCharacter (chiaraID)) {
						otherList.Add (chiaraID);
					}
				}

				if (otherList.IsEmpty () == false) {
					otherList.Shuffle ();
					int max = Mathf.Min (SELECT_CHARA_MAX - charaList.Count,otherList.Count);
					for (int i = 0; i < max; i++) {
						charaList.Add (otherList [i]);
					}
				}
			}

			return charaList;
		}

		private static bool IsSelectableCharacter(int charaID)
		{
			CharacterDatabase cdb = Database.Instance.chara;

			CharacterData data = cdb.GetData_ (charaID);
			if (data.IsAttendance == false || data.isApraxiaCondition) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true on the first selectable character in the database, false if none or the
		/// database is empty.
		/// </summary>
		public static bool IsExistCharacter ()
		{
			CharacterDatabase cdb = Database.Instance.chara;

			for (int i = 0; i < cdb.GetDataNum_ (); i++) {
				int chiaraID = cdb.GetDataByIndex_ (i).id;
				if (IsSelectableCharacter(chiaraID)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Scheduler callback; the gauge is clamped to 0..max, e.g. max 100, gauge 95 and move +10
		/// gives 100, which triggers the stress break next frame.
		/// </summary>
		private void UpdateGauge(float move)
		{
			m_stressGauge += move;
			m_stressGauge = Mathf.Clamp (m_stressGauge,0, m_stressGaugeMax);
		}

		/// <summary>
		/// For event 1011 the character is reported only on success and is -1 otherwise; other IDs
		/// always report the player. The popup text gains an item line only when the callback
		/// receives an item name.
		/// </summary>
		private IEnumerator ResultPopup ()
		{
			int chara = -1;
			if (m_bigEventID == 1011) {
				if (m_isSuccess) {
					chara = m_player.CharacterID;
				} 				
			} else {
				chara = m_player.CharacterID;
			}

			NetEventActiveResultEvent net = new NetEventActiveResultEvent(m_bigEventID,chara,0);
			yield return StartCoroutine (NetController.Instance.CoroutineRequest (net));

			// Item list.
			List <NetGetItemData> itemList = net.retItemList;

			string label = null;
			if (m_isSuccess) {
				label = "active_result_success";
			} else {
				label = "active_result_failed";
			}

			string message =
				string.Format (
					MessageManager.Instance.GetMessage ("big_event_1091", label),
					Database.Instance.chara.GetFirstName (m_player.CharacterID)
				);

			yield return CallResultPopup (net, itemList, (string itemName) => {
				if (itemName != null) {
					return message + "\n" + string.Format(MessageManager.Instance.GetMessage("big_event_1091", "active_result_get"), itemName);
				} else {
					return message;
				}
			});
		}

		/// <summary>
		/// A point is registered only if its TAP_ or START_ section exists in the main script. A
		/// break section missing from the script is nulled so CoroutineStress falls back to
		/// COMMON_BREAK.
		/// </summary>
		private void InitTouchAction ()
		{
			m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> (DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);

			// The static builders must be assigned before any Set call, since Set writes through
			// them.
			TapAction.s_str = m_str;

			m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> (DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
	
			LoopAction.s_str = m_str;
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++) {
				DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;

				TapAction tapAction = new TapAction ();
				tapAction.Set (point);

				if (m_scheduler.IsExistSectionInMainScript(tapAction.section)) {
					m_dicTapAction.Add (point, tapAction);
					if (!m_scheduler.IsExistSectionInMainScript (tapAction.stressMax)) {
						tapAction.stressMax = null;
					}
				}

				LoopAction loopAction = new LoopAction ();
				loopAction.Set (point);

				if (m_scheduler.IsExistSectionInMainScript(loopAction.start)) {
					m_dicLoopAction.Add (point, loopAction);
					if (!m_scheduler.IsExistSectionInMainScript (loopAction.stressMax)) {
						loopAction.stressMax = null;
					}
				}
			}

			m_coroutineTouch = null;
			m_coroutineRestart = null;

			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
		}

		/// <summary>
		/// Script section names for a tapped point: TAP_&lt;point&gt; and TAP_BREAK_&lt;point&gt;.
		/// </summary>
		private class TapAction
		{
			public string section;
			public string stressMax;
			public static StringBuilder s_str;

			public void Set (DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				s_str.Set ("TAP_" + point.ToString ());
				section = s_str.ToString ();

				s_str.Set ("TAP_BREAK_" + point.ToString ());
				stressMax = s_str.ToString ();
			}
		}

		/// <summary>
		/// Script section names for a swiped point: START_, LOOP_, END_ and LOOP_BREAK_ followed by
		/// the point.
		/// </summary>
		private class LoopAction
		{
			public string start;
			public string loop;
			public string end;
			public string stressMax;
			public static StringBuilder s_str;

			public void Set (DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				s_str.Set ("START_" + point.ToString ());
				start = s_str.ToString ();

				s_str.Set ("LOOP_" + point.ToString ());
				loop = s_str.ToString ();

				s_str.Set ("END_" + point.ToString ());
				end = s_str.ToString ();

				s_str.Set ("LOOP_BREAK_" + point.ToString ());
				stressMax = s_str.ToString ();
			}
		}

		/// <summary>
		/// A tap on a layer-15 object only requests eating and skips part handling this frame.
		/// Otherwise the touch counter is updated and points are scanned in enum order, where the
		/// first point with a tap or swipe wins. A tap runs its section at once and cancels any
		/// swipe loop. A swipe starts a new loop only when it is on a different point than the
		/// current one, so a continuing swipe is not restarted.
		/// </summary>
		private void UpdateTouch ()
		{
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.CheckTouch (ref m_touchInfo);

			if (m_touchInfo.IsHitObj && DyConst.IsTap (m_touchInfo.touch)) {
				if (m_touchInfo.hitObj.layer == 15) {
					m_isEat = true;
					return;
				}
			}

			playerManager.CheckTouch (ref m_hitInfo);

			m_touchCounter.Update (m_hitInfo);

			DyPlayerManager.PartsTouchCounter.eTouchPoint tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			DyPlayerManager.PartsTouchCounter.eTouchPoint swipePoint =  DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++) {
				DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				if (m_touchCounter.IsTap (point)) {
					tapPoint = point;
					break;
				} else if (m_touchCounter.IsSwipe (point)) {
					swipePoint = point;
					break;
				}
			}

			if (tapPoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE) {
				TapAction ta;

				if (m_dicTapAction.TryGetValue (tapPoint, out ta)) {

					if (m_coroutineTouch != null) {
						StopCoroutine (m_coroutineTouch);
						m_coroutineTouch = null;
					}

					m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					m_tapPoint = tapPoint;

					m_scheduler.ExecuteSectionInMainScript (ta.section);

					TapEffect (m_touchCounter.TapPos(tapPoint));
				}
			} else {
				if (swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE &&
				    swipePoint != m_swipePoint) {
					LoopAction la;
					if (m_dicLoopAction.TryGetValue (swipePoint, out la)) {

						// The field is overwritten just below, so it is not nulled here.
						if (m_coroutineTouch != null) {
							StopCoroutine (m_coroutineTouch);
						}

						m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
						m_swipePoint = swipePoint;

						m_coroutineTouch = CoroutineLoopTouch (swipePoint,la);

						StartCoroutine (m_coroutineTouch);
					}
				}
			}

			// The swipe effect is refreshed every frame while a swipe loop is active.
			if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE) {
				UpdateEffect (m_swipePoint);
			}

			UpdateSwipeSe (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);
		}

		/// <summary>
		/// Runs START, then repeats LOOP while the swipe continues; the inner wait stops early when
		/// the swipe ends. m_swipePoint is cleared before END, so a new swipe on the same point can
		/// replace this coroutine while END plays.
		/// </summary>
		private IEnumerator CoroutineLoopTouch (DyPlayerManager.PartsTouchCounter.eTouchPoint point,LoopAction la)
		{
			m_scheduler.ExecuteSectionInMainScript (la.start);
			while (m_scheduler.IsExecuting) {
				yield return null;
			}

			while (m_touchCounter.IsSwipe (point)) {
				m_scheduler.ExecuteSectionInMainScript (la.loop);

				while (m_scheduler.IsExecuting && m_touchCounter.IsSwipe (point)) {
					yield return null;
				}
			}

			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

			m_scheduler.ExecuteSectionInMainScript (la.end);
			while (m_scheduler.IsExecuting) {
				yield return null;
			}

			DyScene.Instance.TalkManager.ClearFukidashi (false);

			m_coroutineTouch = null;
		}

		/// <summary>
		/// The break section comes from the last tapped point, else the last swiped point, else
		/// COMMON_BREAK. Each break uses one retry. With retryCount 2, the breaks run STRESS_MAX_1,
		/// then STRESS_MAX_2, and the third break finishes play without resetting the gauge.
		/// </summary>
		private IEnumerator CoroutineStress ()
		{
			// Stress
			string section = "COMMON_BREAK";
			if (m_tapPoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE) {
				// m_tapPoint is only set for points found in the dictionary, so the indexer lookup
				// has its key.
				TapAction ta = m_dicTapAction [m_tapPoint];
				if (ta.stressMax != null) {
					section = ta.stressMax;
				}
			} else if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE) {
				LoopAction la = m_dicLoopAction [m_swipePoint];
				if (la.stressMax != null) {
					section = la.stressMax;
				}
			}

			m_scheduler.ExecuteSectionInMainScript (section);
			while (m_scheduler.IsExecuting) {
				yield return null;
			}

			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_touchCounter.Reset ();

			m_omuCount++;
			if (m_omuCount <= m_setting.retryCount) {
				m_str.Set ("STRESS_MAX_" + m_omuCount);
				m_scheduler.ExecuteSectionInMainScript (m_str.ToString());
			} else {
				// Cleared before exiting so the next Update_Play sees m_isFinish and goes to the
				// result.
				m_coroutineRestart = null;
				m_isFinish = true;
				DyScene.Instance.TalkManager.ClearFukidashi (false);
				yield break;
			}

			while (m_scheduler.IsExecuting) {
				yield return null;
			}

			// The gauge is emptied only after the STRESS_MAX section has finished, keeping touch
			// handling off until then.
			m_stressGauge = 0.0f;
			m_coroutineRestart = null;
		}

		/// <summary>
		/// Flag is read on the next Update_Play, which starts eating if no other sequence is
		/// running.
		/// </summary>
		private void OnClick_Eat ()
		{
			m_isEat = true;
		}

		private void OnClick_Finish ()
		{
			m_isFinish = true;
		}

		private const int SELECT_CHARA_MAX = 5;

		private ActiveMaidCafeScene m_scene;
		private DyActiveMaidCafeSetting m_setting;

		private float m_stressGauge;
		private float m_stressGaugeMax;

		/// <summary>
		/// Counts eats and stress breaks together against retryCount.
		/// </summary>
		private int m_omuCount;
		/// <summary>
		/// Completed eats only, compared with successCount for the result.
		/// </summary>
		private int m_eatCount;

		private int m_bigEventID;

		private bool m_isEat;

		private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint,TapAction> m_dicTapAction;
		private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint,LoopAction> m_dicLoopAction;

		/// <summary>
		/// Current swipe loop coroutine, or null.
		/// </summary>
		private IEnumerator m_coroutineTouch;
		/// <summary>
		/// Running eat or stress sequence; while non-null, Update_Play does nothing.
		/// </summary>
		private IEnumerator m_coroutineRestart;

		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint;
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint;

		/// <summary>
		/// Shared with the static builders of TapAction and LoopAction through InitTouchAction.
		/// </summary>
		private System.Text.StringBuilder m_str = new System.Text.StringBuilder (32);
	}
}
