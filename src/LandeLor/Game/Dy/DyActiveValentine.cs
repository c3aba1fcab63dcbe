/*
 * Runs a timed touch minigame in the classroom, driven by an event script. ExecuteEntryTransition
 * loads the message bank, the setting asset and effects, then starts the main script and hooks the
 * gauge, result and item callbacks. CoroutineMain waits for that intro, builds the optional guide
 * and the play scene, then sets m_update to Update_Play. Each frame, touches on body points run
 * script sections named TAP_, START_, LOOP_ or END_ plus the point name. Gauge moves from the
 * script feed either the heart gauge or an anger total. A full heart gauge means success; timeout,
 * the scene finishing or maxed anger means failure, and both lead through CoroutineResult and
 * CoroutineFinish to Finish.
 */
using System.Collections;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public partial class DyActiveValentine : DyActiveEventBase
	{
		/// <summary>
		/// A gauge move at or above this border counts as anger, and only the part above the border
		/// is added, so a move of 9030 adds 30 to m_gaugeAnger.
		/// </summary>
		private const float GAUGE_ANGER_BORDER = 9000.0f;
		/// <summary>
		/// Anger total at which every further anger move rolls for failure.
		/// </summary>
		private const float GAUGE_ANGER_MAX = 100.0f;

		private DyActiveValentineSetting m_setting;
		/// <summary>
		/// Shared by TapAction and LoopAction through their static s_str, which InitTouchAction
		/// assigns.
		/// </summary>
		private StringBuilder m_str = new StringBuilder(32);
		private ActiveHeroDrinkScene m_scene;
		private ActiveGuideBase m_guide;
		private DyActiveEventBase.ActiveCamera m_activeCamera = new DyActiveEventBase.ActiveCamera();
		/// <summary>
		/// Picked from chocoItem for the first group member; ConvertItem swaps the generic
		/// chocolate item for it.
		/// </summary>
		private DyEventItemManager.eType m_chocoType;
		private float m_gaugeAnger;
		/// <summary>
		/// Once set it stays set until Init, and Update_Play ends play as a failure.
		/// </summary>
		private bool m_isAngerMax;

		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler scheduler = DyScene.Instance.TalkManager.Scheduler;
			// TransitionArgs[0] holds the character ID that forms the group.
			int charaID = (int)TransitionArgs[0];
			DyGroupSetting.GroupState groupState = new DyGroupSetting.GroupState(charaID);
			StartActiveEvent(scheduler, groupState);

			GameManager.Instance.fullscreenFader.Fade(0.0f, 1.0f);
			LanbeTix.Singleton<IndicatorController>.Instance.Show();

			// The message bank is loaded only when it is missing, and the coroutine polls until
			// loading ends.
			if(!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1081"))
			{
				LanbeTix.SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1081);
				while(LanbeTix.SingletonBehaviour<MessageLoader>.Instance.IsLoading) yield return null;
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The asset callback fills assets, and the loop below polls until it does.
			LanbeTix.SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(1081, (OpenEventSettingAssetManager.openEventSettingAssets s) =>
			{
				assets = s;
			});
			while(assets == null) yield return null;
			
			m_setting = assets.GetAssetObject("DyActiveValentineSetting") as DyActiveValentineSetting;

			// The first member's value is used directly as the array index, so chocoItem must be
			// long enough to cover it.
			m_chocoType = m_setting.chocoItem[groupState.Member[0]];
			yield return LoadEffect();

			// Cleared so that CoroutineMain's polling loop waits for the new ActiveHeroDrinkScene
			// instance.
			m_scene = null;
			m_group.Place = DyConst.ePlace.CLASS_ROOM;
			m_scheduler.Setting(m_group, m_group.CameraTrans, true);
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Valentine, m_group.Member[0]);
			m_scheduler.Execute(eventID, true);
			m_scheduler.GaugeCallback = UpdateGauge;
			m_scheduler.ResultCallback = ResultPopup;
			m_scheduler.ItemConvertCallback = ConvertItem;

			while(m_scheduler.IsLoading) yield return null;
			// m_player must be set before SetCameraActiveParam, which reads m_player.Trans, and
			// before Init creates its hit object.
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(groupState.Member[0]);

			SetCameraActiveParam();

			LanbeTix.Singleton<IndicatorController>.Instance.Hide();
			StartCoroutine(CoroutineMain());
		}

		/// <summary>
		/// Order matters here: Init runs only after the intro script ends, because InitTouchAction
		/// asks the main script which sections exist.
		/// </summary>
		private IEnumerator CoroutineMain()
		{
			NextChildTransition(UIAssetManager.Type.CmnMovie, true);
			CmnMovie cm = null;
			while(cm == null)
			{
				cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();

			//イベントスクリプト再生終了を待つ
			while (m_scheduler.IsExecuting) yield return null;
			DyScene.Instance.TalkManager.ClearFukidashi(true);
			Init();

			#region イベントガイド生成
			// A guideDisplaySecond of zero or less skips the guide, which leaves m_guide null so
			// Finish has nothing to free.
			if (m_setting.guideDisplaySecond > 0f)
			{
				GameObject guideCanvas = null;
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveValentineGuide, (GameObject loadGO) =>
				{
					guideCanvas = loadGO;
				});
				while (guideCanvas == null)
				{
					yield return null;
				}
				m_guide = guideCanvas.GetComponent<ActiveGuideBase>();
				TransitionManager.SetCanvas(m_guide.gameObject);
			}
			else
			{
				m_guide = null;
			}
			#endregion

			// Arguments for the play scene: the time limit cast to int, then heart type, a float
			// and touch image.
			object[] typeArgs = new object[]
			{
				(int)m_maxTime,
				CommuSingleScene.HeartType.Normal,
				0f,
				CommuSingleScene.TouchImage.Head
			};
			NextChildTransition(UIAssetManager.Type.ActiveHeroDrinkScene, true, typeArgs);
			// Polls once per frame until the transition has created the scene.
			while(m_scene == null)
			{
				m_scene = TransitionManager.Get(UIAssetManager.Type.ActiveHeroDrinkScene) as ActiveHeroDrinkScene;
				yield return null;
			}
			m_scene.onClickCamera = OnClickCamera;
			while(m_scene.IsExecTransition) yield return null;

			if (m_guide != null)
			{
				m_guide.Display(m_setting.guideDisplaySecond);
			}

			// Play updates start only after the scene transition ends, so touches and the timer
			// begin once the UI is ready.
			m_update = Update_Play;
		}

		/// <summary>
		/// Fades to dark, clears child transitions, waits for the fade, finishes the scheduler, and
		/// only then calls Finish, which fades back in.
		/// </summary>
		private IEnumerator CoroutineFinish()
		{
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);//暗転
			yield return ClearChildTransition();
			while (GameManager.Instance.fullscreenFader.isFading) yield return null; //暗転が終わるまで待つ
			//イベント終了処理
			m_scheduler.Finish();
			while (m_scheduler.IsFinishing) yield return null;
			this.Finish();
		}

		/// <summary>
		/// The heart gauge is checked before the timer, so a full gauge on the same frame as a
		/// timeout still counts as success; touches are read only outside camera mode.
		/// </summary>
		private void Update_Play()
		{
			m_scene.SetEnableCameraButton(IsValidCameraControl());
			if(m_scene.IsHeartGaugeMax)//ゲージMAX
			{
				m_isSuccess = true;
				GotoResult();
			}
			else
			{
				bool isTimeOver = UpdateTime();
				m_scene.SetTimer(GetDisplayTime());
				if (isTimeOver || m_scene.IsFinish || m_isAngerMax)
				{
					m_isSuccess = false;
					GotoResult();
				}
				else if ( !m_activeCamera.IsCameraMode )
				{
					UpdateTouch();
				}
			}
		}

		/// <summary>
		/// Stops both touch coroutines and the swipe sound, then switches to Update_Idle so the
		/// result sequence starts only once.
		/// </summary>
		private void GotoResult()
		{
			if(m_coroutineTouch != null)
				StopCoroutine(m_coroutineTouch);
			if(m_coroutineWait != null)
				StopCoroutine(m_coroutineWait);
			UpdateSwipeSe(false);
			m_update = Update_Idle;
			StartCoroutine(CoroutineResult());
		}
		
		private IEnumerator CoroutineResult()
		{
			// Marks the touch effects busy during the result script; Init sets this back to false.
			DyScene.Instance.FxManager.Touch.IsBusy = true;

			NextChildTransition(UIAssetManager.Type.CmnMovie, true);
			if(m_isSuccess)
			{
				// RESULT00 plays on success and RESULT01 on failure.
				m_scheduler.ExecuteSectionInMainScript("RESULT00");
			}
			else
			{
				m_scheduler.ExecuteSectionInMainScript("RESULT01");
			}
			while(m_scheduler.IsExecuting)yield return null;

			StartCoroutine(CoroutineFinish());
		}

		/// <summary>
		/// Resets anger, camera state and play time, then reads the time limit from m_setting, so
		/// m_setting must already be loaded.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			m_gaugeAnger = 0.0f;
			m_isAngerMax = false;
			m_activeCamera.Init();

			//時間初期化
			m_playTime = 0.0f;
			m_maxTime = m_setting.maxTime;

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			// Creates the hit object that touch checks use; Finish destroys it.
			playerManager.InstantiateHitObj(m_player);
			DyScene.Instance.FxManager.Touch.IsBusy = false;

			//タッチ
			InitTouchAction();
		}

		/// <summary>
		/// Frees the guide prefab and the hit object from Init before base.Finish, then returns to
		/// the member select menu and clears the fade.
		/// </summary>
		protected override void Finish()
		{
			if (m_guide != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveValentineGuide, m_guide.gameObject);
				m_guide = null;
			}
			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.DestroyHitObj(m_player);

			base.Finish();

			DyScene.Instance.MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu, true);
			GameManager.Instance.fullscreenFader.Fade(0.0f, 0.0f);
		}

		/// <summary>
		/// Copies the camera limits from the setting and targets the player at cameraHeight above
		/// its transform; OnClickCamera also uses this as its reset action.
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
			param.m_targetOffset = new Vector3(0.0f, m_setting.cameraHeight, 0.0f);
			DyScene.Instance.CameraControl.InitActiveCamera(param);
		}

		/// <summary>
		/// Camera control is blocked while a script section runs or while a touch or wait coroutine
		/// is active.
		/// </summary>
		private bool IsValidCameraControl()
		{
			if(m_scheduler.IsExecuting || m_coroutineTouch != null || m_coroutineWait != null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Worked case: m_gaugeAnger is 60 and move is 9050, so anger becomes 110, which is at
		/// least 100, and a roll in 0 to 100 ends play when it is at or below failedPercent. A
		/// failed roll leaves anger above the max, so every later anger move rolls again. Moves
		/// below the border go to the heart gauge unchanged.
		/// </summary>
		private void UpdateGauge(float move)
		{
			if(move >= GAUGE_ANGER_BORDER)
			{
				if(m_isAngerMax == false)
				{
					float anger = move - GAUGE_ANGER_BORDER;
					m_gaugeAnger += anger;
					if(m_gaugeAnger >= GAUGE_ANGER_MAX)
					{
						float rand = Random.Range(0.0f, GAUGE_ANGER_MAX);
						if(rand <= m_setting.failedPercent)
						{
							m_isAngerMax = true;
						}
					}
				}
			}
			else
			{
				m_scene.AddHeartGauge(move);
			}
		}

		private IEnumerator ResultPopup()
		{
			#region 結果UI
			if (m_isSuccess)
			{
				yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveValentineSuccess, null);
			}
			else
			{
				yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveValentineFailed, null);
			}
			#endregion

			LandeLor.Net.NetEventActiveResultEvent net = null;
			List<LandeLor.Net.NetGetItemData> itemList = null;

			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			// Option is sent as 1 on success and 0 on failure, together with event 1081 and the
			// player's character ID.
			int option = m_isSuccess ? 1 : 0;
			net = new LandeLor.Net.NetEventActiveResultEvent(1081, m_player.CharacterID, option);
			yield return StartCoroutine(LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(net));
			itemList = net.retItemList;

			string label = null;
			if (m_isSuccess)
			{
				label = "active_result_success";
			}
			else
			{
				label = "active_result_failed";
			}
			// The result message takes the character's first name as its format argument.
			string message = string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1081", label),
				LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetFirstName(m_player.CharacterID));

			// When an item name is given, a second line made from active_result_get is appended.
			yield return CallResultPopup(net, itemList, (string itemName)=>
			{
				if (itemName == null)
				{
					return message;
				}
				else
				{
					return message + "\n" + string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1081", "active_result_get"), itemName);
				}
			}
			);
		}

		/// <summary>
		/// Only valentine_choco_01 is swapped for the per-character chocolate; any other type
		/// passes through unchanged.
		/// </summary>
		private DyEventItemManager.eType ConvertItem(DyEventItemManager.eType type, int chara)
		{
			if(type == DyEventItemManager.eType.valentine_choco_01)	type = m_chocoType;
			return type;
		}
	}
	//チョコタッチ用データ
	public partial class DyActiveValentine
	{
		/// <summary>
		/// Holds the TAP_ section name for one touch point; ToString copies the text out because
		/// the builder is shared and overwritten.
		/// </summary>
		private class TapAction
		{
			public static StringBuilder s_str;
			public string section;

			public TapAction()
			{
			}

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				LanbeTix.StringExtension.Set(s_str, "TAP_" + point.ToString());
				section = s_str.ToString();
			}
		}

		/// <summary>
		/// Holds the START_, LOOP_ and END_ section names for the swipe loop on one touch point.
		/// </summary>
		private class LoopAction
		{
			public static StringBuilder s_str;
			public string start;
			public string loop;
			public string end;

			public LoopAction()
			{
			}

			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				LanbeTix.StringExtension.Set(s_str, "START_" + point.ToString());
				start = s_str.ToString();

				LanbeTix.StringExtension.Set(s_str, "LOOP_" + point.ToString());
				loop = s_str.ToString();

				LanbeTix.StringExtension.Set(s_str, "END_" + point.ToString());
				end = s_str.ToString();
			}
		}

		private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction;
		private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction;
		private IEnumerator m_coroutineTouch = null;
		private IEnumerator m_coroutineWait = null;
		/// <summary>
		/// Set by a tap and cleared when a swipe starts, and the reverse, so at most one of the two
		/// is active.
		/// </summary>
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint; //タップ始動地点
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint; //なでなで始動地点

		/// <summary>
		/// チョコに関するタッチメソッド初期化
		/// </summary>
		private void InitTouchAction()
		{
			//"TAP_"＋eTouchPointで、タップの関数を管理する
			m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			// For each point, an action is registered only when the main script has its section; a
			// loop action is keyed by its START_ section alone.
			TapAction.s_str = m_str;

			//"START_"＋eTouchPointで、ループ前の関数を管理する
			//"LOOP_"＋eTouchPointで、ループ中の関数を管理する
			//"END_"＋eTouchPointで、ループ終了時の関数を管理する
			m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			LoopAction.s_str = m_str;
			for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				// Treats each index from zero to TOUCH_POINT_COUNT minus one as a touch point.
				DyPlayerManager.PartsTouchCounter.eTouchPoint tp = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				TapAction ta = new TapAction();
				ta.Set(tp);
				if (m_scheduler.IsExistSectionInMainScript(ta.section))
				{
					m_dicTapAction.Add(tp, ta);
				}
				LoopAction la = new LoopAction();
				la.Set(tp);
				if (m_scheduler.IsExistSectionInMainScript(la.start))
				{
					m_dicLoopAction.Add(tp, la);
				}
			}

			m_coroutineTouch = null;
			m_coroutineWait = null;
			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
		}

		/// <summary>
		/// チョコタッチアップデート
		/// </summary>
		private void UpdateTouch()
		{
			// While the pinch section plays, all touch input is ignored; a pinch-in cancels any
			// swipe loop first.
			if (m_coroutineWait != null) return;
			if (LanbeTix.InputManager.Instance.PinchRatio < 1.0f)//ピンチインしている
			{
				ClearLoopTouch();
				m_coroutineWait = CoroutineTouchWait("PINCH_SHOULDER");
				StartCoroutine(m_coroutineWait);
				return;
			}

			DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
			playerManager.CheckTouch(ref m_hitInfo);
			m_touchCounter.Update(m_hitInfo);
			DyPlayerManager.PartsTouchCounter.eTouchPoint tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			DyPlayerManager.PartsTouchCounter.eTouchPoint swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// The first point in enum order that is tapped or swiped wins, and for each point a
			// tap is checked before a swipe.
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
				string section = null;
				TapAction ta;
				if (m_dicTapAction.TryGetValue(tapPoint, out ta))
				{
					section = ta.section;
				}
				if (section != null)
				{
					// A tap stops a running swipe loop and plays its section at once.
					if(m_coroutineTouch != null)
					{
						StopCoroutine(m_coroutineTouch);
						m_coroutineTouch = null;
					}
					m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					m_tapPoint = tapPoint;
					m_scheduler.ExecuteSectionInMainScript(section);
					TapEffect(m_touchCounter.TapPos(tapPoint));
				}
			}
			else if (swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE
				&& swipePoint != m_swipePoint)
			{
				LoopAction la;
				if (m_dicLoopAction.TryGetValue(swipePoint, out la))
				{
					if (m_coroutineTouch != null)
					{
						StopCoroutine(m_coroutineTouch);
					}
					m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
					m_swipePoint = swipePoint;
					m_coroutineTouch = CoroutineLoopTouch(swipePoint, la);
					StartCoroutine(m_coroutineTouch);
				}
			}
			if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				UpdateEffect(m_swipePoint);
			}
			// The swipe sound plays for as long as a swipe point is active.
			UpdateSwipeSe(m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);
		}

		/// <summary>
		/// Runs start once, then repeats loop while the swipe holds, leaving the inner wait early
		/// when the swipe stops, and then runs end.
		/// </summary>
		private IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la)
		{
			m_scheduler.ExecuteSectionInMainScript(la.start);
			while (m_scheduler.IsExecuting) yield return null;
			while (m_touchCounter.IsSwipe(point))
			{
				m_scheduler.ExecuteSectionInMainScript(la.loop);
				while (m_scheduler.IsExecuting && m_touchCounter.IsSwipe(point)) yield return null;
			}
			// Cleared before end plays, so effects and sound stop and a new swipe on the same
			// point can start again.
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_scheduler.ExecuteSectionInMainScript(la.end);
			while (m_scheduler.IsExecuting) yield return null;

			DyScene.Instance.TalkManager.ClearFukidashi(false);
			m_coroutineTouch = null;
		}

		/// <summary>
		/// Stops the loop, clears both points and the touch counter, and stops the swipe sound.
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

		private IEnumerator CoroutineTouchWait(string section)
		{
			m_scheduler.ExecuteSectionInMainScript(section);
			while (m_scheduler.IsExecuting) yield return null;
			// Clearing this lets UpdateTouch read input again.
			m_coroutineWait = null;
		}

		#region カメラ操作
		private bool OnClickCamera()
		{
			// The reset action is passed only when isCameraReset is set.
			System.Action resetAction = null;
			if (m_setting.isCameraReset)
			{
				resetAction = SetCameraActiveParam;
			}
			return m_activeCamera.OnClickCamera(IsValidCameraControl(), resetAction);
		}
		#endregion
	}
}
