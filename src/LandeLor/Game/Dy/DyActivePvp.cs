/*
 * Runs a timed touch minigame with one character. The entry transition loads the message bank, the
 * event assets and the scheduler script, then CoroutineMain plays the intro and opens the
 * CommuSingle scene. It then switches m_update to Update_Play, which ends in success when the
 * heart gauge is full and in failure on timeout or when the scene finishes. Until then it sends
 * pinches, taps and swipes to named sections of the scheduler's main script. m_coroutineTouch and
 * m_coroutineWait are shared state that gates input, the camera and the no-touch timer. The result
 * path runs CoroutineResult, then CoroutineFinish, then Finish.
 */
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyActivePvp : DyActiveEventBase
	{
		private DyActivePvpSetting m_setting;
		private CommuSingleScene m_scene;
		private ActiveGuideBase m_guide;
		private float m_noTouchTime;
		/// <summary>
		/// Holds only the points whose "TAP_" section exists in the main script, so a failed lookup
		/// means the tap is ignored.
		/// </summary>
		private System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, DyActivePvp.TapAction> m_dicTapAction;
		private System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, DyActivePvp.LoopAction> m_dicLoopAction;
		private System.Text.StringBuilder m_str = new System.Text.StringBuilder(32);
		/// <summary>
		/// The running swipe-loop coroutine, or null. While m_coroutineWait (the pinch reaction) is
		/// non-null, Update_Play and UpdateTouch return at once.
		/// </summary>
		private System.Collections.IEnumerator m_coroutineTouch;
		private System.Collections.IEnumerator m_coroutineWait;
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint;
		/// <summary>
		/// NONE when no swipe loop is active. UpdateTouch uses it each frame to drive the swipe
		/// effect and sound, and to avoid restarting the same loop.
		/// </summary>
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint;
		private DyActiveEventBase.ActiveCamera m_activeCamera = new DyActiveEventBase.ActiveCamera();
		/// <summary>
		/// TransitionArgs[0] must hold the character id. Each wait (message bank, assets, scheduler
		/// loading) must finish before CoroutineMain starts.
		/// </summary>
		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			int charaId = (int)TransitionArgs[0];
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState(charaId);
			base.StartActiveEvent(es, group);
			GameManager.Instance.fullscreenFader.Fade(0f, 1f);
			IndicatorController.Instance.Show();
			// The pvp sheet is requested only when its bank is missing, so repeated entries reuse
			// it.
			if (!MessageManager.Instance.IsExistBank("pvp"))
			{
				MessageLoader.Instance.Request(MessageLoader.eSheet.pvp);
				while (MessageLoader.Instance.IsLoading)
				{
					yield return null;
				}
			}
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			int bigEventId = Database.Instance.pvp.joinedEventID;
			OpenEventSettingAssetManager.Instance.LoadStart(bigEventId, delegate(OpenEventSettingAssetManager.openEventSettingAssets results)
			{
				assets = results;
			});
			// assets stays null until the LoadStart callback delivers results, so this polls once
			// per frame.
			while (assets == null)
			{
				yield return null;
			}
			this.m_setting = (assets.GetAssetObject("DyActivePvpSetting") as DyActivePvpSetting);
			yield return this.LoadEffect();
			this.m_scene = null;
			this.m_scheduler.Setting(this.m_group, this.m_group.CameraTrans, true);
			// The event id combines the PvP active event with the first group member.
			this.m_scheduler.Execute(EventID.GetActiveEventID(EventID.ActiveEvent.PvP, this.m_group.Member[0]), true, null);
			// Gauge moves from the script feed the heart gauge, and the scheduler is given
			// ResultPopup for the result display.
			this.m_scheduler.GaugeCallback = new System.Action<float>(this.UpdateGauge);
			this.m_scheduler.ResultCallback = new System.Func<System.Collections.IEnumerator>(this.ResultPopup);
			while (this.m_scheduler.IsLoading)
			{
				yield return null;
			}
			// The player is fetched after loading because SetCameraActiveParam reads
			// m_player.Trans.
			this.m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);
			this.SetCameraActiveParam();
			IndicatorController.Instance.Hide();
			base.StartCoroutine(this.CoroutineMain());
			yield break;
		}

		private System.Collections.IEnumerator CoroutineMain()
		{
			base.NextChildTransition(UIAssetManager.Type.CmnMovie, true, null, false);
			CmnMovie cm = null;
			// Polls each frame until the transition manager returns the movie instance.
			while (cm == null)
			{
				cm = (TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie);
				yield return null;
			}
			cm.ResetSetting();
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.ClearFukidashi(true);
			// Init runs only after the intro script ends, so the touch tables are built from the
			// loaded script's sections.
			this.Init();
			this.m_guide = null;
			// The time limit is passed truncated to int, for example 99.0 becomes 99.
			base.NextChildTransition(UIAssetManager.Type.CommuSingle, true, new object[]
			{
				(int)this.m_maxTime,
				CommuSingleScene.HeartType.Normal,
				0f
			}, false);
			while (this.m_scene == null)
			{
				this.m_scene = (TransitionManager.Get(UIAssetManager.Type.CommuSingle) as CommuSingleScene);
				yield return null;
			}
			while (this.m_scene.IsExecTransition)
			{
				yield return null;
			}
			if (this.m_guide != null)
			{
				this.m_guide.Display(this.m_setting.guideDisplaySecond);
			}
			// Play updates begin only once the scene's transition has finished.
			this.m_update = new System.Action(this.Update_Play);
			yield break;
		}

		/// <summary>
		/// Fades out while clearing child transitions, waits for the fade, finishes the scheduler,
		/// then calls Finish, which opens the PvP root menu and resets the fader.
		/// </summary>
		private System.Collections.IEnumerator CoroutineFinish()
		{
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);
			yield return base.ClearChildTransition();
			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}
			this.m_scheduler.Finish();
			while (this.m_scheduler.IsFinishing)
			{
				yield return null;
			}
			this.Finish();
			yield break;
		}

		/// <summary>
		/// The order matters. An active pinch wait freezes everything, including the timer. A full
		/// gauge is checked before the timer, so filling it on the last frame still counts as
		/// success. The flag is taken before UpdateTouch, so the no-touch timer uses this frame's
		/// state from before any input.
		/// </summary>
		private void Update_Play()
		{
			if (this.m_coroutineWait != null)
			{
				return;
			}
			bool flag = this.IsValidCameraControl();
			if (this.m_scene.IsHeartGaugeMax)
			{
				this.m_isSuccess = true;
				this.GotoResult();
				return;
			}
			bool b = this.UpdateTime();
			this.m_scene.SetTimer(this.GetDisplayTime());
			// A true result from UpdateTime, or the scene reporting finish, is treated as failure.
			if (b || this.m_scene.IsFinish)
			{
				this.m_isSuccess = false;
				this.GotoResult();
				return;
			}
			// In camera mode touches go to the camera, so parts and the no-touch timer are
			// skipped.
			if (!this.m_activeCamera.IsCameraMode)
			{
				this.UpdateTouch();
				if (flag)
				{
					this.UpdateNoTouch();
				}
			}
		}

		/// <summary>
		/// Stops both input coroutines and silences the swipe sound. Switching to Update_Idle keeps
		/// this from running again on later frames.
		/// </summary>
		private void GotoResult()
		{
			if (this.m_coroutineTouch != null)
			{
				base.StopCoroutine(this.m_coroutineTouch);
			}
			if (this.m_coroutineWait != null)
			{
				base.StopCoroutine(this.m_coroutineWait);
			}
			this.UpdateSwipeSe(false);
			this.m_update = new System.Action(this.Update_Idle);
			base.StartCoroutine(this.CoroutineResult());
		}

		private System.Collections.IEnumerator CoroutineResult()
		{
			// Touch effects stay busy through the result. Init clears this flag on the next play.
			DyScene.Instance.FxManager.Touch.IsBusy = true;
			base.NextChildTransition(UIAssetManager.Type.CmnMovie, true, null, false);
			if (this.m_isSuccess)
			{
				// RESULT00 is the success section and RESULT01 the failure section.
				this.m_scheduler.ExecuteSectionInMainScript("RESULT00");
			}
			else
			{
				this.m_scheduler.ExecuteSectionInMainScript("RESULT01");
			}
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			base.StartCoroutine(this.CoroutineFinish());
			yield break;
		}

		/// <summary>
		/// Resets time from settings, creates the hit object that Finish destroys, and rebuilds
		/// touch tables and the no-touch timer from the current script.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			this.m_activeCamera.Init();
			this.m_playTime = 0f;
			this.m_maxTime = (float)this.m_setting.maxTime;
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.InstantiateHitObj(this.m_player);
			DyScene.Instance.FxManager.Touch.IsBusy = false;
			this.InitTouchAction();
			this.InitNoTouch();
		}

		/// <summary>
		/// Frees the guide if present and destroys the hit object made in Init before the base
		/// cleanup and the return to the PvP root menu.
		/// </summary>
		protected override void Finish()
		{
			if (this.m_guide != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveValentineGuide, this.m_guide.gameObject);
				this.m_guide = null;
			}
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.DestroyHitObj(this.m_player);
			base.Finish();
			DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpRootMenu, true, null);
			GameManager.Instance.fullscreenFader.Fade(0f, 0f);
		}

		/// <summary>
		/// Copies the settings into the orbit camera around the player, raised by cameraHeight.
		/// OnClickCamera also uses it as the reset action.
		/// </summary>
		private void SetCameraActiveParam()
		{
			DyCameraControl.ActiveParam camParam = new DyCameraControl.ActiveParam();
			camParam.m_radius = this.m_setting.cameraRadius;
			camParam.m_radiusMin = this.m_setting.cameraRadiusMin;
			camParam.m_radiusMax = this.m_setting.cameraRadiusMax;
			camParam.m_radiusSpeed = this.m_setting.cameraRadiusSpeed;
			camParam.m_angleSpeed = this.m_setting.cameraAngleSpeed;
			camParam.m_angleXMin = this.m_setting.cameraAngleXMin;
			camParam.m_angleXMax = this.m_setting.cameraAngleXMax;
			camParam.m_targetTrans = this.m_player.Trans;
			camParam.m_targetOffset = new UnityEngine.Vector3(0f, this.m_setting.cameraHeight, 0f);
			DyScene.Instance.CameraControl.InitActiveCamera(camParam);
		}

		/// <summary>
		/// Camera control and the no-touch timer are allowed only when no script section, swipe
		/// loop or pinch wait is running.
		/// </summary>
		private bool IsValidCameraControl()
		{
			return !this.m_scheduler.IsExecuting && this.m_coroutineTouch == null && this.m_coroutineWait == null;
		}

		private void UpdateGauge(float move)
		{
			this.m_scene.AddHeartGauge(move);
		}

		/// <summary>
		/// Shows the success or failure UI. On success only, it requests the reward from the server
		/// and takes its item list. It then formats the result message with the character's first
		/// name.
		/// </summary>
		private System.Collections.IEnumerator ResultPopup()
		{
			if (this.m_isSuccess)
			{
				yield return base.DisplayResultUIAddSE(UIAssetManager.Type.CommuSingleSuccess, null);
			}
			else
			{
				yield return base.DisplayResultUIAddSE(UIAssetManager.Type.CommuSingleFailed, null);
			}
			LandeLor.Net.NetPvpActiveEventResult net = null;
			System.Collections.Generic.List<LandeLor.Net.NetGetItemData> itemList = null;
			if (this.m_isSuccess)
			{
				PvpDatabase pdb = Database.Instance.pvp;
				int bigEventId = pdb.joinedEventID;
				net = new LandeLor.Net.NetPvpActiveEventResult(pdb.joinedEventID);
				yield return base.StartCoroutine(LandeLor.Net.NetController.Instance.CoroutineRequest(net));
				itemList = net.retItemList;
			}
			string label = null;
			if (this.m_isSuccess)
			{
				label = "pvp_active_result_success";
			}
			else
			{
				label = "pvp_active_result_failed";
			}
			string message = string.Format(MessageManager.Instance.GetMessage("pvp", label), Database.Instance.chara.GetFirstName(this.m_player.CharacterID));
			// When itemName is null the popup shows just the message, otherwise a "get" line
			// naming the item is appended.
			yield return base.CallResultPopup(net, itemList, (string itemName) => (itemName == null) ? message : (message + "\n" + string.Format(MessageManager.Instance.GetMessage("pvp", "pvp_active_result_get"), itemName)), null);
			yield break;
		}

		/// <summary>
		/// 0 starts the idle timer when a NO_TOUCH section exists, and -1 disables it. Every tap,
		/// swipe start and pinch calls this again to restart the count.
		/// </summary>
		private void InitNoTouch()
		{
			if (this.m_scheduler.IsExistSectionInMainScript("NO_TOUCH"))
			{
				this.m_noTouchTime = 0f;
				return;
			}
			this.m_noTouchTime = -1f;
		}

		private void UpdateNoTouch()
		{
			if (this.m_noTouchTime < 0f)
			{
				return;
			}
			float t = LanbeTix.TimeWrapper.deltaTime;
			this.m_noTouchTime += t;
			// With noTouchWait 5 and deltaTime 0.02, NO_TOUCH fires on the 250th counted frame.
			// The timer is then set to -1 until input re-arms it.
			if (this.m_noTouchTime >= this.m_setting.noTouchWait)
			{
				this.m_scheduler.ExecuteSectionInMainScript("NO_TOUCH");
				this.m_noTouchTime = -1f;
			}
		}

		/// <summary>
		/// Both action classes share m_str through their static builder, which must be assigned
		/// before any Set call.
		/// </summary>
		private void InitTouchAction()
		{
			this.m_dicTapAction = new System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, DyActivePvp.TapAction>((int)DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			DyActivePvp.TapAction.s_str = this.m_str;
			this.m_dicLoopAction = new System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, DyActivePvp.LoopAction>((int)DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			DyActivePvp.LoopAction.s_str = this.m_str;
			// Makes one entry per touch point index from 0 to TOUCH_POINT_COUNT - 1. A point is
			// kept only if its TAP_ or START_ section exists.
			for (int i = 0; i < (int)DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				DyPlayerManager.PartsTouchCounter.eTouchPoint eTouchPoint = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				DyActivePvp.TapAction tapAction = new DyActivePvp.TapAction();
				tapAction.Set(eTouchPoint);
				if (this.m_scheduler.IsExistSectionInMainScript(tapAction.section))
				{
					this.m_dicTapAction.Add(eTouchPoint, tapAction);
				}
				DyActivePvp.LoopAction loopAction = new DyActivePvp.LoopAction();
				loopAction.Set(eTouchPoint);
				if (this.m_scheduler.IsExistSectionInMainScript(loopAction.start))
				{
					this.m_dicLoopAction.Add(eTouchPoint, loopAction);
				}
			}
			this.m_coroutineTouch = null;
			this.m_coroutineWait = null;
			this.m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			this.m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
		}

		private void UpdateTouch()
		{
			if (this.m_coroutineWait != null)
			{
				return;
			}
			// A pinch (ratio below 1) cancels any swipe loop, restarts the idle timer and runs
			// PINCH_SHOULDER. Input stays blocked until that section ends.
			if (InputManager.Instance.PinchRatio < 1f)
			{
				this.InitNoTouch();
				this.ClearLoopTouch();
				this.m_coroutineWait = this.CoroutineTouchWait("PINCH_SHOULDER");
				base.StartCoroutine(this.m_coroutineWait);
				return;
			}
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.CheckTouch(ref this.m_hitInfo);
			this.m_touchCounter.Update(this.m_hitInfo);
			DyPlayerManager.PartsTouchCounter.eTouchPoint requestPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			DyPlayerManager.PartsTouchCounter.eTouchPoint requestPoint2 = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// Points are scanned in enum order, and the first point with a tap or swipe wins. A
			// tap on a point is checked before a swipe on it, and the break means at most one
			// request is set.
			for (int i = 0; i < (int)DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				DyPlayerManager.PartsTouchCounter.eTouchPoint eTouchPoint = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				if (this.m_touchCounter.IsTap(eTouchPoint))
				{
					requestPoint = eTouchPoint;
					break;
				}
				if (this.m_touchCounter.IsSwipe(eTouchPoint))
				{
					requestPoint2 = eTouchPoint;
					break;
				}
			}
			if (requestPoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				string text = null;
				DyActivePvp.TapAction tapAction;
				if (this.m_dicTapAction.TryGetValue(requestPoint, out tapAction))
				{
					text = tapAction.section;
				}
				// A tap with no TAP_ section does nothing. A valid tap cancels any swipe loop and
				// plays its section with a tap effect at the touch position.
				if (text != null)
				{
					if (this.m_coroutineTouch != null)
					{
						base.StopCoroutine(this.m_coroutineTouch);
						this.m_coroutineTouch = null;
					}
					this.m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					this.m_tapPoint = requestPoint;
					this.m_scheduler.ExecuteSectionInMainScript(text);
					this.TapEffect(this.m_touchCounter.TapPos(requestPoint));
					this.InitNoTouch();
				}
			}
			else
			{
				DyActivePvp.LoopAction loopAction;
				// A new loop starts only for a swipe on a different point with a START_ section. A
				// continued swipe on the same point leaves the running loop alone.
				if (requestPoint2 != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE && requestPoint2 != this.m_swipePoint && this.m_dicLoopAction.TryGetValue(requestPoint2, out loopAction))
				{
					if (this.m_coroutineTouch != null)
					{
						base.StopCoroutine(this.m_coroutineTouch);
					}
					this.m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					this.m_swipePoint = requestPoint2;
					this.m_coroutineTouch = this.CoroutineLoopTouch(requestPoint2, loopAction);
					base.StartCoroutine(this.m_coroutineTouch);
					this.InitNoTouch();
				}
			}
			// The effect and swipe sound follow m_swipePoint every frame, so they stop once the
			// loop clears it.
			if (this.m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				this.UpdateEffect(this.m_swipePoint);
			}
			this.UpdateSwipeSe(this.m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);
		}

		/// <summary>
		/// Plays START to completion, then repeats LOOP while the swipe continues. The inner wait
		/// ends early if the swipe stops. m_swipePoint is cleared before END so effects stop as END
		/// plays.
		/// </summary>
		private System.Collections.IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, DyActivePvp.LoopAction la)
		{
			this.m_scheduler.ExecuteSectionInMainScript(la.start);
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			while (this.m_touchCounter.IsSwipe(point))
			{
				this.m_scheduler.ExecuteSectionInMainScript(la.loop);
				while (this.m_scheduler.IsExecuting && this.m_touchCounter.IsSwipe(point))
				{
					yield return null;
				}
			}
			this.m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			this.m_scheduler.ExecuteSectionInMainScript(la.end);
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.ClearFukidashi(false);
			this.m_coroutineTouch = null;
			yield break;
		}

		/// <summary>
		/// Stops the swipe loop and resets the touch counter so no stale tap or swipe survives the
		/// pinch.
		/// </summary>
		private void ClearLoopTouch()
		{
			if (this.m_coroutineTouch != null)
			{
				base.StopCoroutine(this.m_coroutineTouch);
				this.m_coroutineTouch = null;
			}
			this.m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			this.m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			this.m_touchCounter.Reset();
			this.UpdateSwipeSe(false);
		}

		private System.Collections.IEnumerator CoroutineTouchWait(string section)
		{
			this.m_scheduler.ExecuteSectionInMainScript(section);
			while (this.m_scheduler.IsExecuting)
			{
				yield return null;
			}
			// Clearing the wait reopens input, the camera and the timer in Update_Play.
			this.m_coroutineWait = null;
			yield break;
		}

		private bool OnClickCamera()
		{
			System.Action resetCamera = null;
			// The camera reset action is passed only when the settings enable it.
			if (this.m_setting.isCameraReset)
			{
				resetCamera = new System.Action(this.SetCameraActiveParam);
			}
			return this.m_activeCamera.OnClickCamera(this.IsValidCameraControl(), resetCamera);
		}

		public DyActivePvp()
		{
		}

		/// <summary>
		/// Builds the section name "TAP_" plus the touch point's enum name.
		/// </summary>
		private class TapAction
		{
			public static System.Text.StringBuilder s_str;
			public string section;

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				StringExtension.Set(s_str, "TAP_" + point.ToString());
				// ToString yields a separate string, so reusing the shared builder for the next
				// point leaves stored names unchanged.
				this.section = s_str.ToString();
			}
		}

		/// <summary>
		/// Holds the START_, LOOP_ and END_ section names for one touch point. InitTouchAction keys
		/// the point on START_ existing.
		/// </summary>
		private class LoopAction
		{
			public static System.Text.StringBuilder s_str;
			public string start;
			public string loop;
			public string end;

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				StringExtension.Set(s_str, "START_" + point.ToString());
				this.start = s_str.ToString();
				StringExtension.Set(s_str, "LOOP_" + point.ToString());
				this.loop = s_str.ToString();
				StringExtension.Set(s_str, "END_" + point.ToString());
				this.end = s_str.ToString();
			}
		}
	}
}
