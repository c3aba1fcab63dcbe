/*
 * Runs a timed touch event on one character. The entry transition loads the message bank, the
 * setting asset for 3002 and the effects, starts the scheduler's event script and then hands over
 * to CoroutineMain. CoroutineMain plays the intro, shows the optional guide and the play scene,
 * and then switches m_update to Update_Play. Update_Play ends play on a KO, a finished scene, a
 * full heart gauge or the timer running out; until then it feeds taps and swipes into script
 * sections named after the touch point. Success runs RESULT00, and a KO runs RESULT01 and then the
 * KO event; both paths reach ResultPopup through the scheduler callback and finish through Finish.
 */
using LanbeTix;
using ArrayList = System.Collections.ArrayList;
using Hashtable = System.Collections.Hashtable;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Core;
using LandeLor.Net;
using LandeLor.Game.Common;
using System.Text;
using System;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyActiveHeroDrink : DyActiveEventBase
	{
		private const float GAUGE_KO_BORDER = 9000f;
		private const float GAUGE_KO_MAX = 100f;

		DyActiveHeroDrinkSetting m_setting = null;
		ActiveHeroDrinkScene m_scene = null;
		ActiveGuideBase m_guide = null;
		float m_gaugeKO = 0f;
		bool m_isKO = false;

		DyActiveEventBase.ActiveCamera m_activeCamera = new DyActiveEventBase.ActiveCamera();

		public DyActiveHeroDrink() { }

		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			// TransitionArgs[0] must hold the character ID boxed as an int, or this unboxing cast
			// throws.
			int charaID = (int)TransitionArgs[0];
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState(charaID);
			base.StartActiveEvent(es, group);

			GameManager.Instance.fullscreenFader.Fade(0f, 1f);
			Singleton<IndicatorController>.Instance.Show();
			// The bank is requested only when it is absent, and the loop waits for the loader so
			// that ResultPopup can later read its labels from "pic_event_3002".
			if (!Singleton<MessageManager>.Instance.IsExistBank("pic_event_3002"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.pic_event_3002);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// LoadStart reports through its callback, so the loop below polls each frame until the
			// callback has stored the assets.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(3002
				, (OpenEventSettingAssetManager.openEventSettingAssets s) =>
				{
					assets = s;
				});

			while (assets == null)
			{
				yield return null;
			}

			// The 'as' cast gives null if the asset is missing or has another type, and m_setting
			// is then read by CoroutineMain, Init, SetCameraActiveParam and OnClickCamera.
			m_setting = assets.GetAssetObject("DyActiveHeroDrinkSetting") as DyActiveHeroDrinkSetting;

			yield return LoadEffect();

			// Clearing the field makes CoroutineMain wait for the new scene instance rather than
			// keep an old one.
			m_scene = null;

			m_group.Place = DyConst.ePlace.CLASS_ROOM;
			m_scheduler.Setting(m_group, m_group.CameraTrans, true);
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.HeroDrink, m_group.Member[0]);
			m_scheduler.Execute(eventID, true, null);
			// スケジューラーのイベントにゲージ更新とリザルト表示のコールバックを登録
			m_scheduler.GaugeCallback = this.UpdateGauge;
			m_scheduler.ResultCallback = this.ResultPopup;
			// The player and camera setup below must wait until the scheduler has finished
			// loading.
			while (m_scheduler.IsLoading)
			{
				yield return null;
			}

			// m_player feeds the camera target, the hit object created in Init and the character
			// ID sent in ResultPopup.
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);

			SetCameraActiveParam();

			Singleton<IndicatorController>.Instance.Hide();
			// The main flow is started as its own coroutine, so this transition returns while the
			// intro keeps running.
			base.StartCoroutine(this.CoroutineMain());
		}

		private IEnumerator CoroutineMain()
		{
			NextChildTransition(UIAssetManager.Type.CmnMovie, true);
			CmnMovie cm = null;
			while (cm == null)
			{
				// The movie transition appears asynchronously, so the lookup is repeated each
				// frame until it returns a CmnMovie.
				cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();

			// Init runs only after the intro script has ended, so any KO gauge gathered during the
			// intro is reset to zero.
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			DyScene.Instance.TalkManager.ClearFukidashi(true);

			Init();

			// The guide is loaded only for a positive display time; otherwise m_guide stays null
			// and every later use checks for that.
			if (m_setting.guideDisplaySecond > 0f)
			{
				GameObject go = null;
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveHeroDrinkGuide, (GameObject loadGO) =>
				{
					go = loadGO;
				});
				while (go == null)
				{
					yield return null;
				}
				m_guide = go.GetComponent<ActiveGuideBase>();
				TransitionManager.SetCanvas(m_guide.gameObject);
			}
			else
			{
				m_guide = null;
			}
			// The scene receives the time limit cast to int (99f becomes 99), a normal heart type
			// and 0f.
			NextChildTransition(UIAssetManager.Type.ActiveHeroDrinkScene, true, new object[] { (int)m_maxTime, CommuSingleScene.HeartType.Normal, 0f });
			while (m_scene == null)
			{
				m_scene = TransitionManager.Get(UIAssetManager.Type.ActiveHeroDrinkScene) as ActiveHeroDrinkScene;
				yield return null;
			}
			m_scene.onClickCamera = this.OnClickCamera;
			// The guide and the play loop start only after the scene's own transition has
			// finished.
			while (m_scene.IsExecTransition)
			{
				yield return null;
			}

			if (m_guide != null)
			{
				m_guide.Display(m_setting.guideDisplaySecond);
			}

			m_update = this.Update_Play;
		}

		private IEnumerator CoroutineFinish()
		{
			// The child transitions are cleared while the fade runs, and the scheduler is finished
			// only once the fade has ended.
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
		/// KO is checked first, so it wins over a finished scene or a full gauge in the same frame.
		/// The timer advances only while none of these has ended play, and touch is read only
		/// outside camera mode.
		/// </summary>
		private void Update_Play()
		{
			m_scene.SetEnableCameraButton(this.IsValidCameraControl());

			if (m_isKO)
			{
				GotoKO();
				return;
			}
			if (m_scene.IsFinish)
			{
				GotoResult();
				return;
			}
			if (m_scene.IsHeartGaugeMax)
			{
				// ハートゲージが最大に達したので終了遷移へ
				GotoResult();
				return;
			}

			// A true result from UpdateTime ends play, but only after the timer display has been
			// updated for this frame.
			bool isFinish = this.UpdateTime();
			m_scene.SetTimer(this.GetDisplayTime());

			if (isFinish)
			{
				GotoResult();
				return;
			}

			if (!m_activeCamera.IsCameraMode)
			{
				this.UpdateTouch();
			}
		}

		/// <summary>
		/// Any running touch coroutines are stopped so that no touch section runs during the
		/// result. Update_Idle keeps Update_Play from calling this again.
		/// </summary>
		private void GotoResult()
		{
			if (m_coroutineTouch != null)
			{
				base.StopCoroutine(m_coroutineTouch);
			}
			if (m_coroutineWait != null)
			{
				base.StopCoroutine(m_coroutineWait);
			}

			this.UpdateSwipeSe(false);
			m_update = this.Update_Idle;
			base.StartCoroutine(CoroutineResult());
		}

		private IEnumerator CoroutineResult()
		{
			// Touch is marked busy here; Init sets it back to false at the start of the next play.
			DyScene.Instance.FxManager.Touch.IsBusy = true;
			yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveWakeupSuccess);
			// ResultPopup reads m_isSuccess to choose between the success and failure messages and
			// to decide whether to show the failed UI.
			m_isSuccess = true;

			NextChildTransition(UIAssetManager.Type.CmnMovie, true);
			m_scheduler.ExecuteSectionInMainScript("RESULT00");
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			base.StartCoroutine(CoroutineFinish());
		}

		/// <summary>
		/// Stops touch and swipe handling the same way as GotoResult, but leads to the KO sequence.
		/// </summary>
		private void GotoKO()
		{
			if (m_coroutineTouch != null)
			{
				base.StopCoroutine(m_coroutineTouch);
			}
			if (m_coroutineWait != null)
			{
				base.StopCoroutine(m_coroutineWait);
			}

			this.UpdateSwipeSe(false);
			m_update = this.Update_Idle;
			base.StartCoroutine(this.CoroutineKO());
		}

		private IEnumerator CoroutineKO()
		{
			// The flag is cleared before the scheduler can call ResultPopup, so the failure popup
			// is shown.
			m_isSuccess = false;

			m_scheduler.ExecuteSectionInMainScript("RESULT01");
			if(m_guide != null) m_guide.Exit();
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			// The main event is finished before the scheduler is set up again for the KO event,
			// with no camera transform and its own sound bank.
			m_scheduler.Finish();
			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}

			NextChildTransition(UIAssetManager.Type.CmnMovie, true);
			DyScene.Instance.FxManager.Touch.IsBusy = true;
			m_group.SetEventID(m_setting.KOEventID);
			m_scheduler.Setting(m_group, null, true);
			m_scheduler.SetSoundBank(DySoundManager.Bank.CommuSingle);
			m_scheduler.Execute(m_group.EventID, true, null);
			// The callback is registered again on the new event so that the KO event can also open
			// the result popup.
			m_scheduler.ResultCallback = this.ResultPopup;
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			yield return ClearChildTransition();

			m_scheduler.Finish();
			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}
			this.Finish();
		}

		/// <summary>
		/// Resets the per-play state after the intro: the KO gauge, the camera mode, the timer and
		/// the touch tables.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			m_gaugeKO = 0f;
			m_isKO = false;

			m_activeCamera.Init();

			m_playTime = 0f;
			// The int setting is widened to float, so 99 becomes 99f.
			m_maxTime = m_setting.maxTime;

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			// This hit object is destroyed again in Finish.
			playerManager.InstantiateHitObj(m_player);
			DyScene.Instance.FxManager.Touch.IsBusy = false;
			this.InitTouchAction();
		}

		/// <summary>
		/// Frees the guide through the same UI type it was loaded with and destroys the player's
		/// hit object, then returns to the previous transition after the base cleanup.
		/// </summary>
		protected override void Finish()
		{
			if (m_guide != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveHeroDrinkGuide, m_guide.gameObject);
				m_guide = null;
			}

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.DestroyHitObj(m_player);

			base.Finish();

			DyScene.Instance.PrevTransition();
			GameManager.Instance.fullscreenFader.Fade(0f, 0f);
		}

		/// <summary>
		/// Copies the orbit limits from the setting. The camera orbits the player's transform
		/// raised by cameraHeight, so 0.7 means 0.7 units above the transform.
		/// </summary>
		private void SetCameraActiveParam()
		{
			DyCameraControl.ActiveParam param = new DyCameraControl.ActiveParam();
			param.m_radius = m_setting.cameraRadius;
			param.m_radiusMin = m_setting.cameraRadiusMin;
			param.m_radiusMax = m_setting.cameraRadiusMax;
			param.m_radiusSpeed = m_setting.cameraRadiusSpeed;
			param.m_angleSpeed = m_setting.cameraAngleSpeed;
			param.m_angleXMin = m_setting.cameraAngleXMin;
			param.m_angleXMax = m_setting.cameraAngleXMax;
			param.m_targetTrans = m_player.Trans;
			param.m_targetOffset = new Vector3(0f, m_setting.cameraHeight, 0f);
			DyScene.Instance.CameraControl.InitActiveCamera(param);
		}

		/// <summary>
		/// カメラ操作としてタッチ判定、再生などが行われていない場合 true
		/// </summary>
		private bool IsValidCameraControl()
		{
			// Camera control is refused while a script section is running or while either touch
			// coroutine exists.
			if ((m_scheduler.IsExecuting) || 
				(m_coroutineTouch != null) || 
				(m_coroutineWait != null)
				)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A value at or above 9000 counts only its excess toward KO: 9030 adds 30, and four such
		/// calls reach 120, which is at least 100 and sets m_isKO. A value below 9000, such as 50,
		/// goes to the heart gauge instead. Update_Play acts on m_isKO in the next frame.
		/// </summary>
		private void UpdateGauge( float move )
		{
			if(move >= GAUGE_KO_BORDER)
			{
				float add = move - GAUGE_KO_BORDER;
				m_gaugeKO += add;
				m_isKO = (m_gaugeKO >= GAUGE_KO_MAX);
			}
			else
			{
				m_scene.AddHeartGauge(move);
			}
		}

		private IEnumerator ResultPopup()
		{
			// The failed UI is shown only on the KO path; the success path already showed its UI
			// in CoroutineResult.
			if (!m_isSuccess)
			{
				yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveWakeupFailed);
			}

			NetEventActiveResultEvent net = null;
			List<NetGetItemData> itemList = null;

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			net = new NetEventActiveResultEvent( 3002
				, m_player.CharacterID
				, 0 );
			// The request carries the event 3002 and the character ID, and the items it returns
			// are passed on to the popup.
			yield return base.StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
			itemList = net.retItemList;

			string label = null;
			if (m_isSuccess)
			{
				label = "active_herodrink_result_success";
			}
			else
			{
				label = "active_herodrink_result_failed";
			}
			string message = string.Format(
				Singleton<MessageManager>.Instance.GetMessage("pic_event_3002", label)
				, SingletonBehaviour<Database>.Instance.chara.GetFirstName(m_player.CharacterID));

			// The popup text starts with the message built from the character's first name. When
			// an item name is given, a line built from the get label and that item name is added
			// after a newline.
			yield return CallResultPopup(net, itemList, (string itemName) =>
			{
				if (itemName == null)
				{
					// リザルト画面（UI）に表示するメッセージ
					return message;
				}

				// リザルト画面（UI）に表示するメッセージ
				return message
					+ "\n"
					+ string.Format(Singleton<MessageManager>.Instance.GetMessage("pic_event_3002", "active_herodrink_result_get"), itemName);
			}, null);
		}

		/// <summary>
		/// Adds a touch point to a table only when its section exists in the main script, so
		/// UpdateTouch ignores every other point. Both action types share m_str, so it is assigned
		/// to their static fields before any Set call.
		/// </summary>
		private void InitTouchAction()
		{
			m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			TapAction.s_str = m_str;
			m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			LoopAction.s_str = m_str;
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				TapAction tap = new TapAction();
				tap.Set(point);
				if (m_scheduler.IsExistSectionInMainScript(tap.section))
				{
					m_dicTapAction.Add(point, tap);
				}
				LoopAction loop = new LoopAction();
				loop.Set(point);
				if (m_scheduler.IsExistSectionInMainScript(loop.start))
				{
					m_dicLoopAction.Add(point, loop);
				}
			}
			m_coroutineTouch = null;
			m_coroutineWait = null;
			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
		}

		private void UpdateTouch()
		{
			// No new touch is read while the wait coroutine is set.
			if (m_coroutineWait != null)
			{
				return;
			}

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.CheckTouch(ref m_hitInfo);

			m_touchCounter.Update(m_hitInfo);
			DyPlayerManager.PartsTouchCounter.eTouchPoint tap = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			DyPlayerManager.PartsTouchCounter.eTouchPoint swipe = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// Only the first touch point in enum order that has a tap or a swipe is used in a
			// frame, and a tap on that point is checked before a swipe.
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				if (m_touchCounter.IsTap(point))
				{
					tap = point;
					break;
				}
				else if (m_touchCounter.IsSwipe(point))
				{
					swipe = point;
					break;
				}
			}

			if (tap != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				string section = null;

				TapAction act;
				if(m_dicTapAction.TryGetValue(tap, out act))
				{
					section = act.section;
				}

				// A tap stops a running loop and runs its own section directly, and it clears the
				// swipe point so that effects and sound stop.
				if (section != null)
				{
					if (m_coroutineTouch != null)
					{
						base.StopCoroutine(m_coroutineTouch);
						m_coroutineTouch = null;
					}

					m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					m_tapPoint = tap;
					m_scheduler.ExecuteSectionInMainScript(section);
					this.TapEffect(m_touchCounter.TapPos(tap));
				}
			}
			else if ( (swipe != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
				&& (swipe != m_swipePoint)
				)
			{
				LoopAction loopAction;
				if (m_dicLoopAction.TryGetValue(swipe, out loopAction))
				{
					if (m_coroutineTouch != null)
					{
						base.StopCoroutine(m_coroutineTouch);
					}

					m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					m_swipePoint = swipe;
					m_coroutineTouch = this.CoroutineLoopTouch(swipe, loopAction);
					base.StartCoroutine(m_coroutineTouch);
				}
			}

			// The swipe effect and sound follow m_swipePoint, which CoroutineLoopTouch clears when
			// its loop ends.
			if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				this.UpdateEffect(m_swipePoint);
			}
			this.UpdateSwipeSe(m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);
		}

		/// <summary>
		/// Runs the start section, then repeats the loop section while the swipe is held. The inner
		/// wait also ends as soon as the swipe stops, and the end section runs after that.
		/// </summary>
		private IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la)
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
			// The point is cleared before the end section runs, so UpdateTouch stops the swipe
			// effects and will accept a new swipe on the same point.
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

			m_scheduler.ExecuteSectionInMainScript(la.end);
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.ClearFukidashi(false);

			// Clearing the field allows camera control again.
			m_coroutineTouch = null;
		}

		private bool OnClickCamera()
		{
			System.Action SetCameraActiveParam = null;
			// Only when isCameraReset is set does ActiveCamera receive the method that applies the
			// camera parameters again.
			if (m_setting.isCameraReset)
			{
				SetCameraActiveParam = this.SetCameraActiveParam;
			}
			return m_activeCamera.OnClickCamera(this.IsValidCameraControl(), SetCameraActiveParam);
		}

		/// <summary>
		/// Holds the script section name "TAP_" followed by the touch point's enum name. The static
		/// builder must be assigned before Set is called.
		/// </summary>
		class TapAction
		{
			public static StringBuilder s_str;

			public string section;

			public TapAction() { }

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				s_str.Set("TAP_" + point.ToString());
				this.section = s_str.ToString();
			}
		}

		/// <summary>
		/// Holds the "START_", "LOOP_" and "END_" section names for one touch point, used by
		/// CoroutineLoopTouch in that order.
		/// </summary>
		class LoopAction
		{
			public static StringBuilder s_str;

			public string start;
			public string loop;
			public string end;

			public LoopAction() { }

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				s_str.Set("START_" + point.ToString());
				this.start = s_str.ToString();
				s_str.Set("LOOP_" + point.ToString());
				this.loop = s_str.ToString();
				s_str.Set("END_" + point.ToString());
				this.end = s_str.ToString();
			}
		}

		System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction;
		System.Collections.Generic.Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction;
		IEnumerator m_coroutineTouch = null;
		IEnumerator m_coroutineWait = null;
		DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
		DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
		StringBuilder m_str = new StringBuilder(32);
	}
}
