/*
 * Runs a Halloween trick-or-treat active event: the entry transition loads the message bank and
 * the setting asset, rolls whether the player is on the teacher side and whether candy is held,
 * prepares the scheduler, and hands off to CoroutineMain. The student path shows a yes/no choice,
 * then either a candy-swipe guide or a trick scene. The teacher treat path waits for a tap. The
 * teacher trick path runs a timed touch game through m_update and Update_Play. In that game, taps,
 * swipe loops, pinches and horizontal-swipe rolls play script sections. The handles
 * m_coroutineTouch and m_coroutineWait are the shared state that gates input. Every path ends in
 * CoroutineFinish.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyActiveTrickOrTreat : DyActiveEventBase
	{
		/// <summary>
		/// Cast to int and sent with the result request in ResultPopup; the value is picked from
		/// the m_isTeacher and m_isTrick pair.
		/// </summary>
		public enum Route
		{
			None = 0,
			Student_Treat = 1,
			Student_Trick = 2,
			Teacher_Treat = 3,
			Teacher_Trick = 4
		}

		/// <summary>
		/// Holds the "TAP_&lt;point&gt;" section name for one touch point; s_str is the shared
		/// builder and must be assigned (InitTouchAction does this) before Set is called.
		/// </summary>
		private class TapAction
		{
			public static System.Text.StringBuilder s_str;

			public string section;

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				LanbeTix.StringExtension.Set(s_str, "TAP_" + point);
				section = s_str.ToString();
			}
		}

		/// <summary>
		/// Holds the "START_", "LOOP_" and "END_" section names for a swipe on one touch point,
		/// played in that order by CoroutineLoopTouch.
		/// </summary>
		private class LoopAction
		{
			public static System.Text.StringBuilder s_str;

			public string start;

			public string loop;

			public string end;

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				LanbeTix.StringExtension.Set(s_str, "START_" + point);
				start = s_str.ToString();
				LanbeTix.StringExtension.Set(s_str, "LOOP_" + point);
				loop = s_str.ToString();
				LanbeTix.StringExtension.Set(s_str, "END_" + point);
				end = s_str.ToString();
			}
		}

		private DyActiveTrickOrTreatSetting m_setting;

		private CommuSingleScene m_scene;

		private bool m_isTeacher;

		/// <summary>
		/// On the teacher side this comes from the random candy roll (no candy means trick); on the
		/// student side the yes/no buttons overwrite it.
		/// </summary>
		private bool m_isTrick;

		/// <summary>
		/// Reused as the wake-up flag for two waits, the select dialog and the candy swipe, so it
		/// is reset to false before each one.
		/// </summary>
		private bool m_isSelected;

		private int m_bigEventID;

		private System.Text.StringBuilder m_str = new System.Text.StringBuilder(32);

		private System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction;

		private System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction;

		/// <summary>
		/// Running tap-loop coroutine, or null when none runs; CoroutineLoopTouch nulls it itself
		/// when it ends.
		/// </summary>
		private System.Collections.IEnumerator m_coroutineTouch;

		/// <summary>
		/// Pinch or roll coroutine; while it is non-null, Update_Play skips the timer and all touch
		/// handling, so the clock pauses.
		/// </summary>
		private System.Collections.IEnumerator m_coroutineWait;

		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint;

		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint;

		private LanbeTix.TouchSwipeDirection m_swipeDirection;

		/// <summary>
		/// Degrees turned per frame during a roll, kept between rollDegreeMin and rollDegreeMax.
		/// </summary>
		private float m_rollDegree;

		/// <summary>
		/// Toggles between the TAP_HEAD_ON and TAP_HEAD_OFF sections when the script has no
		/// TAP_HEAD section.
		/// </summary>
		private bool m_isSetHead;

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			// TransitionArgs[0] carries the group state as an int. The message bank is requested
			// only if it is absent. The setting asset arrives through a callback, so the loop
			// polls until assets is non-null.
			DyEventScheduler dyEventScheduler = DyScene.Instance.TalkManager.Scheduler;
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState((int)TransitionArgs[0]);
			m_bigEventID = 1131;
			StartActiveEvent(dyEventScheduler, group);
			GameManager.Instance.fullscreenFader.Fade(0f, 1f);
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();
			if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1131"))
			{
				LanbeTix.SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Request(LandeLor.Game.Common.MessageLoader.eSheet.big_event_1131);
				while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}
			LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.OpenEventSettingAssetManager>.Instance.LoadStart(m_bigEventID, delegate(LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets s)
			{
				assets = s;
			});
			while (assets == null)
			{
				yield return null;
			}
			m_setting = assets.GetAssetObject("DyActiveTrickOrTreatSetting") as DyActiveTrickOrTreatSetting;
			// Both properties roll a new random value on every read, so each is read once here and
			// the result is kept.
			m_isTeacher = m_setting.IsTeacherSide;
			m_isTrick = !m_setting.IsHaveCandy;
			m_isSelected = false;
			if (m_isTeacher && m_isTrick)
			{
				// Only the teacher trick path reaches UpdateTouch, which is the only caller of
				// TapEffect and UpdateEffect.
				yield return LoadEffect();
			}
			m_scene = null;
			m_group.Place = DyConst.ePlace.DMT_LOUNGE_HLWN;
			m_scheduler.Setting(m_group, m_group.CameraTrans);
			int activeEventID = EventID.GetActiveEventID(EventID.ActiveEvent.TrickOrTreat, m_group.Member[0]);
			// The event ID is derived from the first group member, the same member whose player
			// script is fetched below.
			m_scheduler.Execute(activeEventID, isReserved: true);
			m_scheduler.GaugeCallback = UpdateGauge;
			m_scheduler.ResultCallback = ResultPopup;
			while (m_scheduler.IsLoading)
			{
				yield return null;
			}
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
			// Started as a separate coroutine so that the entry transition itself returns here.
			StartCoroutine(CoroutineMain());
		}

		/// <summary>
		/// Polls TransitionManager every frame until the CmnMovie transition exists. It then waits
		/// for the reserved script queued in the entry transition to finish before branching on
		/// m_isTeacher.
		/// </summary>
		private System.Collections.IEnumerator CoroutineMain()
		{
			NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie);
			CmnMovie cm = null;
			while (cm == null)
			{
				cm = (TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie) as CmnMovie);
				yield return null;
			}
			cm.ResetSetting();
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			if (!m_isTeacher)
			{
				StartCoroutine(CoroutineStudent());
			}
			else
			{
				StartCoroutine(CoroutineTeacher());
			}
		}

		private System.Collections.IEnumerator CoroutineStudent()
		{
			m_scheduler.ExecuteSectionInMainScript("START_STUDENT");
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.ClearFukidashi(true);
			NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatSelect);
			m_isSelected = false;
			ActiveTrickOrTreatSelect select = null;
			while (select == null)
			{
				select = (TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatSelect) as ActiveTrickOrTreatSelect);
				yield return null;
			}
			select.onClickYes = OnClick_SelectYes;
			select.onClickNo = OnClick_SelectNo;
			// Proceeds only when the select UI has finished transitioning and a button has set
			// m_isSelected.
			while (select.IsExecTransition || !m_isSelected)
			{
				yield return null;
			}
			if (!m_isTrick)
			{
				m_scheduler.ExecuteSectionInMainScript("STUDENT_TREAT_WAIT");
				// The message and flag are passed to the guide UI; the teacher treat path passes
				// the "eat" message with false instead.
				object[] param = new object[2]
				{
					LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1131", "active_guide_feed"),
					true
				};
				NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatGuide, true, param);
				ActiveTrickOrTreatGuide guide = null;
				while (guide == null)
				{
					guide = (TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatGuide) as ActiveTrickOrTreatGuide);
					yield return null;
				}
				m_isSelected = false;
				guide.onSwipeCandy = OnSwipe_Candy;
				// The swipe thresholds come from the setting; OnSwipe_Candy sets m_isSelected to
				// end the wait below.
				guide.swipeMove = m_setting.swipeMove;
				guide.swipeSecond = m_setting.swipeSecond;
				while (!m_isSelected)
				{
					yield return null;
				}
				m_scheduler.ExecuteSectionInMainScript("STUDENT_TREAT_FINISH");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
				yield return DisplayResultUIAddSE(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatHH);
				NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie);
				m_scheduler.ExecuteSectionInMainScript("STUDENT_TREAT_RESULT");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}
			else
			{
				NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie);
				m_scheduler.ExecuteSectionInMainScript("STUDENT_TRICK");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
				yield return DisplayResultUIAddSE(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatTT);
				NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie);
				m_scheduler.ExecuteSectionInMainScript("STUDENT_TRICK_RESULT");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}
			StartCoroutine(CoroutineFinish());
		}

		private System.Collections.IEnumerator CoroutineTeacher()
		{
			if (!m_isTrick)
			{
				m_scheduler.ExecuteSectionInMainScript("START_TEACHER_TREAT");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
				DyScene.Instance.TalkManager.ClearFukidashi(true);
				object[] param = new object[2]
				{
					LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1131", "active_guide_eat"),
					false
				};
				NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatGuide, true, param);
				m_touchInfo = new DyPlayerManager.PlayerTouchInfo();
				DyPlayerManager pm = DyScene.Instance.PlayerManager;
				while (true)
				{
					pm.CheckTouch(ref m_touchInfo);
					// Leaves the loop only on a tap that hits an object on layer 15; any other
					// input is ignored and the loop retries next frame.
					if (m_touchInfo.IsHitObj && DyConst.IsTap(m_touchInfo.touch) && m_touchInfo.hitObj.layer == 15)
					{
						break;
					}
					yield return null;
				}
				m_scheduler.ExecuteSectionInMainScript("TEACHER_TREAT_FINISH");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
				yield return DisplayResultUIAddSE(LandeLor.Game.Common.UIAssetManager.Type.ActiveTrickOrTreatHH);
				m_scheduler.ExecuteSectionInMainScript("TEACHER_TREAT_RESULT");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
				StartCoroutine(CoroutineFinish());
			}
			else
			{
				m_scheduler.ExecuteSectionInMainScript("START_TEACHER_TRICK");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
				DyScene.Instance.TalkManager.ClearFukidashi(true);
				// Init runs before the CommuSingle transition so the timer, hit objects and touch
				// tables exist before Update_Play starts. The transition receives the display
				// time, the heart type and 0f.
				Init();
				NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CommuSingle, true, new object[3]
				{
					GetDisplayTime(),
					CommuSingleScene.HeartType.Halloween,
					0f
				});
				while (m_scene == null)
				{
					m_scene = (TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.CommuSingle) as CommuSingleScene);
					yield return null;
				}
				while (m_scene.IsExecTransition)
				{
					yield return null;
				}
				// From here the per-frame update drives the touch game until GotoResult switches
				// it away.
				m_update = Update_Play;
			}
		}

		/// <summary>
		/// Starts a fade and clears child transitions, waits for the fade, then finishes the
		/// scheduler and waits for that to complete before Finish leaves the event.
		/// </summary>
		private System.Collections.IEnumerator CoroutineFinish()
		{
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);
			yield return ClearChildTransition();
			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}
			m_scheduler.Finish();
			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}
			Finish();
		}

		/// <summary>
		/// Does nothing while a pinch or roll is playing. Otherwise it checks scene finish or a
		/// full heart gauge first, then advances time; the timer display is refreshed even on the
		/// frame that times out.
		/// </summary>
		private void Update_Play()
		{
			if (m_coroutineWait == null)
			{
				if (m_scene.IsFinish || m_scene.IsHeartGaugeMax)
				{
					GotoResult();
					return;
				}
				bool timeup = UpdateTime();
				m_scene.SetTimer(GetDisplayTime());
				if (timeup)
				{
					GotoResult();
				}
				else
				{
					UpdateTouch();
				}
			}
		}

		/// <summary>
		/// Stops both gesture coroutines and the swipe sound, and swaps m_update to Update_Idle so
		/// that the result coroutine is started only once.
		/// </summary>
		private void GotoResult()
		{
			if (m_coroutineTouch != null)
			{
				StopCoroutine(m_coroutineTouch);
			}
			if (m_coroutineWait != null)
			{
				StopCoroutine(m_coroutineWait);
			}
			UpdateSwipeSe(false);
			m_update = Update_Idle;
			StartCoroutine(CoroutineResult());
		}

		private System.Collections.IEnumerator CoroutineResult()
		{
			// Marked busy again; Init clears this flag at the start of the touch game.
			DyScene.Instance.FxManager.Touch.IsBusy = true;
			yield return DisplayResultUIAddSE(LandeLor.Game.Common.UIAssetManager.Type.ActiveWakeupSuccess);
			NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie);
			m_scheduler.ExecuteSectionInMainScript("RESULT00");
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			StartCoroutine(CoroutineFinish());
		}

		/// <summary>
		/// Resets play time and takes the time limit from the setting. It creates the player's hit
		/// objects that CheckTouch relies on, and Finish destroys them again.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			m_playTime = 0f;
			m_maxTime = m_setting.maxTime;
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.InstantiateHitObj(m_player);
			DyScene.Instance.FxManager.Touch.IsBusy = false;
			InitTouchAction();
		}

		protected override void Finish()
		{
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.DestroyHitObj(m_player);
			base.Finish();
			DyScene.Instance.PrevTransition(true);
			GameManager.Instance.fullscreenFader.Fade(0f, 0f);
		}

		/// <summary>
		/// The scheduler calls this through GaugeCallback; it fills the CommuSingle heart gauge,
		/// which Update_Play checks for the max.
		/// </summary>
		private void UpdateGauge(float move)
		{
			m_scene.AddHeartGauge(move);
		}

		/// <summary>
		/// Picks the route and message label from the side and trick flags, then sends the route to
		/// the server and waits for the reply. The message is filled with the character's first
		/// name; the lambda appends an item line only when an item name is given.
		/// </summary>
		private System.Collections.IEnumerator ResultPopup()
		{
			LandeLor.Net.NetEventActiveResultEvent net = null;
			System.Collections.Generic.List<LandeLor.Net.NetGetItemData> itemList = null;
			string label = null;
			Route route;
			if (!m_isTeacher)
			{
				if (!m_isTrick)
				{
					label = "active_result_treat_00";
					route = Route.Student_Treat;
				}
				else
				{
					label = "active_result_trick_00";
					route = Route.Student_Trick;
				}
			}
			else if (!m_isTrick)
			{
				label = "active_result_treat_01";
				route = Route.Teacher_Treat;
			}
			else
			{
				label = "active_result_trick_01";
				route = Route.Teacher_Trick;
			}
			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			net = new LandeLor.Net.NetEventActiveResultEvent(m_bigEventID, m_player.CharacterID, (int)route);
			yield return StartCoroutine(LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(net));
			itemList = net.retItemList;
			string message = string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1131", label), LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFirstName(m_player.CharacterID));
			yield return CallResultPopup(net, itemList, (string itemName) => (itemName == null) ? message : (message + "\n" + string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1131", "active_result_get"), itemName)));
		}

		/// <summary>
		/// Builds both tables for touch points 0 to TOUCH_POINT_COUNT-1. A point is registered only
		/// when the main script has its section, and a loop action is registered on its START
		/// section alone. Both classes share m_str.
		/// </summary>
		private void InitTouchAction()
		{
			m_dicTapAction = new System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			TapAction.s_str = m_str;
			m_dicLoopAction = new System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			LoopAction.s_str = m_str;
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				TapAction tapAction = new TapAction();
				tapAction.Set(point);
				if (m_scheduler.IsExistSectionInMainScript(tapAction.section))
				{
					m_dicTapAction.Add(point, tapAction);
				}
				LoopAction loopAction = new LoopAction();
				loopAction.Set(point);
				if (m_scheduler.IsExistSectionInMainScript(loopAction.start))
				{
					m_dicLoopAction.Add(point, loopAction);
				}
			}
			m_coroutineTouch = null;
			m_coroutineWait = null;
			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipeDirection = LanbeTix.TouchSwipeDirection.None;
			m_isSetHead = false;
		}

		/// <summary>
		/// Checks run in priority order. A running pinch or roll blocks everything. A pinch ratio
		/// below 1 plays PINCH_SHOULDER. A left or right swipe with no loop running starts a roll.
		/// Only after these are per-point taps and swipes handled.
		/// </summary>
		private void UpdateTouch()
		{
			if (m_coroutineWait != null)
			{
				return;
			}
			if (LanbeTix.InputManager.Instance.PinchRatio < 1f)
			{
				ClearLoopTouch();
				m_coroutineWait = CoroutineTouchWait("PINCH_SHOULDER");
				StartCoroutine(m_coroutineWait);
				return;
			}
			if (m_coroutineTouch == null)
			{
				LanbeTix.TouchSwipeDirection swipeDirection = GetSwipeDirection();
				if (swipeDirection == LanbeTix.TouchSwipeDirection.Right || swipeDirection == LanbeTix.TouchSwipeDirection.Left)
				{
					ClearLoopTouch();
					m_swipeDirection = swipeDirection;
					m_coroutineWait = CoroutineRoll();
					StartCoroutine(m_coroutineWait);
					return;
				}
			}
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.CheckTouch(ref m_hitInfo);
			m_touchCounter.Update(m_hitInfo);
			DyPlayerManager.PartsTouchCounter.eTouchPoint tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			DyPlayerManager.PartsTouchCounter.eTouchPoint swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// The first point in enum order that is tapped or swiped wins, and a tap beats a swipe
			// on the same point.
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				if (m_touchCounter.IsTap(point))
				{
					tapPoint = point;
					break;
				}
				if (m_touchCounter.IsSwipe(point))
				{
					swipePoint = point;
					break;
				}
			}
			if (tapPoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				string text = null;
				if (m_dicTapAction.TryGetValue(tapPoint, out TapAction tapAction))
				{
					text = tapAction.section;
				}
				else if (tapPoint == DyPlayerManager.PartsTouchCounter.eTouchPoint.HEAD)
				{
					text = (m_isSetHead ? "TAP_HEAD_OFF" : "TAP_HEAD_ON");
					m_isSetHead = !m_isSetHead;
				}
				if (text != null)
				{
					// A tap interrupts any running swipe loop before its section plays.
					if (m_coroutineTouch != null)
					{
						StopCoroutine(m_coroutineTouch);
						m_coroutineTouch = null;
					}
					m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					m_tapPoint = tapPoint;
					m_scheduler.ExecuteSectionInMainScript(text);
					TapEffect(m_touchCounter.TapPos(tapPoint));
				}
			}
			else if (swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE && swipePoint != m_swipePoint && m_dicLoopAction.TryGetValue(swipePoint, out LoopAction loopAction))
			{
				if (m_coroutineTouch != null)
				{
					StopCoroutine(m_coroutineTouch);
				}
				m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
				m_swipePoint = swipePoint;
				m_coroutineTouch = CoroutineLoopTouch(swipePoint, loopAction);
				StartCoroutine(m_coroutineTouch);
			}
			// The swipe effect and sound follow m_swipePoint each frame, so they stop once the
			// loop clears it.
			if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				UpdateEffect(m_swipePoint);
			}
			UpdateSwipeSe(m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);
		}

		/// <summary>
		/// Plays START, then repeats LOOP while the point is still swiped. The inner wait exits
		/// early when the swipe ends, and END plays last. The handle is nulled only at the end, so
		/// a new tap or swipe can still stop it during END.
		/// </summary>
		private System.Collections.IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la)
		{
			m_scheduler.ExecuteSectionInMainScript(la.start);
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			while (m_touchCounter.IsSwipe(point))
			{
				m_scheduler.ExecuteSectionInMainScript(la.loop);
				while (m_scheduler.IsExecuting && m_touchCounter.IsSwipe(point))
				{
					yield return null;
				}
			}
			// Cleared before END so that the effect and sound stop and the same point can start a
			// new loop.
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_scheduler.ExecuteSectionInMainScript(la.end);
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.ClearFukidashi(false);
			m_coroutineTouch = null;
		}

		/// <summary>
		/// Besides stopping the loop, resets the touch counter and silences the swipe sound, so no
		/// gesture state carries over into the pinch or roll.
		/// </summary>
		private void ClearLoopTouch()
		{
			if (m_coroutineTouch != null)
			{
				StopCoroutine(m_coroutineTouch);
				m_coroutineTouch = null;
			}
			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_touchCounter.Reset();
			UpdateSwipeSe(false);
		}

		/// <summary>
		/// Nulls m_coroutineWait when its section ends, which resumes the timer and input in
		/// Update_Play.
		/// </summary>
		private System.Collections.IEnumerator CoroutineTouchWait(string section)
		{
			m_scheduler.ExecuteSectionInMainScript(section);
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			m_coroutineWait = null;
		}

		/// <summary>
		/// Spins the player about Y (left is positive, right is negative) until crnt reaches
		/// rollRound*360. With the defaults, 2 rounds gives 720 degrees, or 72 frames at 10 per
		/// frame. The original rotation is restored at the end.
		/// </summary>
		private System.Collections.IEnumerator CoroutineRoll()
		{
			m_scheduler.ExecuteSectionInMainScript("ROLL_LV1");
			Quaternion prevRot = m_player.Trans.rotation;
			bool isFinish = false;
			bool isNext = false;
			Vector3 rotate = Vector3.zero;
			m_rollDegree = m_setting.rollDegreeMin;
			float crnt = 0f;
			do
			{
				if (m_swipeDirection == LanbeTix.TouchSwipeDirection.Left)
				{
					rotate.y = m_rollDegree;
				}
				else if (m_swipeDirection == LanbeTix.TouchSwipeDirection.Right)
				{
					rotate.y = 0f - m_rollDegree;
				}
				crnt += m_rollDegree;
				m_player.Trans.Rotate(rotate);
				// isNext is set by any horizontal swipe, so reaching the target with a swipe since
				// the last reset restarts the count; with no swipe, the roll ends.
				if (crnt >= m_setting.rollRound * 360f)
				{
					if (isNext)
					{
						crnt = 0f;
						isNext = false;
					}
					else
					{
						isFinish = true;
					}
				}
				LanbeTix.TouchSwipeDirection swipeDirection = GetSwipeDirection();
				if (swipeDirection == LanbeTix.TouchSwipeDirection.Right || swipeDirection == LanbeTix.TouchSwipeDirection.Left)
				{
					// An opposite swipe restarts at minimum speed and LV1, but crnt keeps its
					// value.
					if (swipeDirection != m_swipeDirection)
					{
						m_scheduler.ExecuteSectionInMainScript("ROLL_LV1");
						m_rollDegree = m_setting.rollDegreeMin;
						m_swipeDirection = swipeDirection;
					}
					else
					{
						float prev = m_rollDegree;
						m_rollDegree += m_setting.rollDegreeAdd;
						// With min 10, max 20 and add 3, lv is 15. Same-direction swipes give 10,
						// 13, 16 (crossing 15, so LV2), 19, then 22 clamped to 20 (crossing the
						// max, so LV3). If one step crosses both, only LV2 plays.
						float lv = (m_setting.rollDegreeMin + m_setting.rollDegreeMax) * 0.5f;
						if (m_rollDegree >= lv && lv > prev)
						{
							m_scheduler.ExecuteSectionInMainScript("ROLL_LV2");
						}
						else if (m_rollDegree >= m_setting.rollDegreeMax && m_setting.rollDegreeMax > prev)
						{
							m_scheduler.ExecuteSectionInMainScript("ROLL_LV3");
						}
						m_rollDegree = Mathf.Min(m_rollDegree, m_setting.rollDegreeMax);
					}
					isNext = true;
				}
				yield return null;
			}
			while (!isFinish);
			m_rollDegree = 0f;
			m_player.Trans.rotation = prevRot;
			m_scheduler.ExecuteSectionInMainScript("ROLL_END");
			m_coroutineWait = null;
		}

		/// <summary>
		/// Reads only the first touch and returns None when there is no touch info.
		/// </summary>
		private LanbeTix.TouchSwipeDirection GetSwipeDirection()
		{
			return LanbeTix.InputManager.Instance.GetTouchInfo(0)?.GetSwipeDirection() ?? LanbeTix.TouchSwipeDirection.None;
		}

		private void OnClick_SelectYes()
		{
			m_isTrick = false;
			m_isSelected = true;
		}

		private void OnClick_SelectNo()
		{
			m_isTrick = true;
			m_isSelected = true;
		}

		private void OnSwipe_Candy()
		{
			m_isSelected = true;
		}

		/// <summary>
		/// Returns the team leader if valid; otherwise a random valid team member, skipping -1
		/// slots. Failing that, it picks a random character from the whole database without
		/// checking validity. With an empty database, it returns the leader ID anyway.
		/// </summary>
		public static int SelectCharacter()
		{
			LandeLor.Game.Common.CharacterDatabase chara = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			LandeLor.Game.Common.TeamData teamData = chara.GetTeamDataByIndex_(school.teamIndex);
			int num = teamData.GetCharacterID(teamData.leaderPosition);
			if (IsValidCharacter(num))
			{
				return num;
			}
			System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(20);
			for (int i = 0; i < teamData.GetPositionNum(); i++)
			{
				int characterID = teamData.GetCharacterID(i);
				if (characterID != -1 && IsValidCharacter(characterID))
				{
					list.Add(characterID);
				}
			}
			if (list.Count > 0)
			{
				num = list[UnityEngine.Random.Range(0, list.Count)];
				return num;
			}
			list.Clear();
			for (int j = 0; j < chara.GetDataNum_(); j++)
			{
				list.Add(chara.GetDataByIndex_(j).id);
			}
			if (list.Count > 0)
			{
				num = list[UnityEngine.Random.Range(0, list.Count)];
				return num;
			}
			return num;
		}

		/// <summary>
		/// A character is rejected when not attending, under the apraxia condition, or in the
		/// Depress state.
		/// </summary>
		private static bool IsValidCharacter(int chara)
		{
			LandeLor.Game.Common.CharacterData data = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetData_(chara);
			if (!data.IsAttendance || data.isApraxiaCondition || data.state == DyConst.CharacterState.Depress)
			{
				return false;
			}
			return true;
		}
	}
}
