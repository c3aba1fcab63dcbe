/*
 * Runs the "depress" touch minigame as an active event. The entry transition picks the group and
 * background place, loads the menu setting asset and touch effects, and runs the scheduler's start
 * sequence. CoroutineMain then opens the movie UI and the CommuSingle gauge UI and swaps the
 * per-frame update to Update_Play. Each frame Update_Play checks the heart gauge, the timer and
 * touch input; taps, swipes and pinches run named sections of the scheduler's main script through
 * coroutines held in m_coroutineTouch and m_coroutineWait, and the script moves the gauge through
 * UpdateGauge. A full gauge or a timeout leads to GotoResult, the RESULT00 or RESULT01 section,
 * and CoroutineFinish, which fades out and releases assets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ゆううつ（アクティブイベント）
	/// </summary>
	public class DyActiveDepress : DyActiveEventBase
	{
		/// <summary>
		/// Filled only by the LoadedSetting callback, so Init, UpdateNoTouch, UpdateTouch and the
		/// reaction coroutines all depend on the load loop in ExecuteEntryTransition having
		/// finished first.
		/// </summary>
		private DyActiveDepressSetting m_setting;
		/// <summary>
		/// Handle returned by GameAssetManager.Load; Finish passes it back to Unload.
		/// </summary>
		private int m_settingHash;
		private Vector3 m_cameraPos;
		private Quaternion m_cameraRot;
		/// <summary>
		/// Cleared in ExecuteEntryTransition and found by polling in CoroutineMain; Update_Play and
		/// UpdateGauge both read it.
		/// </summary>
		private CommuSingleScene m_scene;
		private ActiveGuideBase m_guide;
		/// <summary>
		/// While true, Update_Play skips touch and no-touch handling; Init resets it to false.
		/// </summary>
		private bool m_isCameraMode;

		/// <summary>
		/// 無操作時間
		/// </summary>
		private float m_noTouchTime;

		/// <summary>
		/// Tapアクション辞書
		/// </summary>
		private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction;

		/// <summary>
		/// TapAction
		/// </summary>
		private class TapAction
		{
			/// <summary>
			/// Shared builder that InitTouchAction points at m_str before any Set call; each Set is
			/// followed at once by ToString, so every section name is copied out before the builder
			/// is reused.
			/// </summary>
			public static StringBuilder s_str;
			public string section;

			//--------------------------------------------------
			// Public.
			//--------------------------------------------------
			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				// The enum value's name forms the section name, so the CHEEK point gives
				// "TAP_CHEEK".
				s_str.Set("TAP_" + point);
				this.section = s_str.ToString();
			}
		}

		/// <summary>
		/// Loopアクション辞書
		/// </summary>
		private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction;

		/// <summary>
		/// LoopAction
		/// </summary>
		private class LoopAction
		{
			public static StringBuilder s_str;
			public string start;
			public string loop;
			public string end;

			//--------------------------------------------------
			// Public.
			//--------------------------------------------------
			public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
			{
				// For CHEEK this gives START_CHEEK, LOOP_CHEEK and END_CHEEK; InitTouchAction
				// checks only that the start section exists.
				s_str.Set("START_" + point);
				this.start = s_str.ToString();

				s_str.Set("LOOP_" + point);
				this.loop = s_str.ToString();

				s_str.Set("END_" + point);
				this.end = s_str.ToString();
			}
		}

		/// <summary>
		/// タッチ動作コルーチン
		/// </summary>
		private IEnumerator m_coroutineTouch;

		/// <summary>
		/// 待機コルーチン
		/// </summary>
		private IEnumerator m_coroutineWait;

		/// <summary>
		/// タッチポイント
		/// </summary>
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint;

		/// <summary>
		/// スワイプポイント
		/// </summary>
		private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint;

		/// <summary>
		/// 頬スワイプが旧式かどうか
		/// </summary>
		private bool m_isOldSwipeCheek;

		/// <summary>
		/// 文字列生成
		/// </summary>
		private StringBuilder m_str = new StringBuilder(32);

		/// <summary>
		/// 開始
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;

			// The first transition argument must be a boxed int character ID; unboxing any other
			// type throws.
			int charaID = (int)TransitionArgs[0];
			var group = new DyGroupSetting.GroupState(charaID);
			// Default place, replaced by the current big event's depress background when that
			// event has a setting.
			group.Place = DyConst.ePlace.CLASS_ROOM;

			SchoolDatabase sdb = Database.Instance.school;
			int bigEventID = sdb.currentHomeBigEvent;
			SchoolDatabase.BigEventSetting bs = sdb.GetBigEventSetting(bigEventID);
			if (bs != null)
			{
				group.Place = bs.depressBG;
			}

			// Stores the scheduler and group in the base and resets the scheduler; every later
			// m_scheduler call relies on this.
			base.StartActiveEvent(es, group);

			GameManager.Instance.fullscreenFader.Fade(0.0f, 1.0f);
			Singleton<IndicatorController>.Instance.Show();

			yield return MessageLoader.CoroutineLoad(MessageLoader.eSheet.day);

			// アセットロード
			GameAssetManager gam = SingletonBehaviour<GameAssetManager>.Instance;
			// The callback is set before Load so that LoadedSetting receives the loaded objects
			// and fills m_setting.
			gam.loadedCallback = LoadedSetting;
			m_settingHash = gam.Load(GameAssetManager.FileType.MenuSetting, 10);
			// Init, called later from CoroutineMain, reads m_setting, so the load must be complete
			// before continuing.
			while (gam.isLoading)
			{
				yield return null;
			}

			yield return LoadEffect();

			m_scene = null;
			m_scheduler.Setting(m_group, m_group.CameraTrans, true);

			// ここで実行するのはスタートシーケンスのみ
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Depress, m_group.Member[0]);
			// The event ID is looked up from the first group member, the character ID taken from
			// TransitionArgs.
			m_scheduler.Execute(eventID, true, null);
			// From here on the script feeds gauge changes to UpdateGauge and asks ResultPopup for
			// the end-of-event popup.
			m_scheduler.GaugeCallback = UpdateGauge;
			m_scheduler.ResultCallback = ResultPopup;

			while (m_scheduler.IsLoading)
			{
				yield return null;
			}

			// Init and the touch code use m_player, so it must be set before CoroutineMain starts.
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);

			Singleton<IndicatorController>.Instance.Hide();

			StartCoroutine(CoroutineMain());
		}

		/// <summary>
		/// セッティングロード完了
		/// </summary>
		private IEnumerator LoadedSetting(Object[] objList)
		{
			m_setting = objList[0] as DyActiveDepressSetting;
			yield return null;
		}

		/// <summary>
		/// メイン
		/// </summary>
		private IEnumerator CoroutineMain()
		{
			// The child UI may take frames to appear, so TransitionManager is polled once per
			// frame until it returns it.
			NextChildTransition(UIAssetManager.Type.CmnMovie, true, null);
			CmnMovie cm = null;
			while (cm == null)
			{
				cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();		// つけないと下画面が表示される

			//--------------------------------------------------
			// スクリプト内セクション実行（開始）
			//--------------------------------------------------

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			// Runs only after the start sequence has finished executing, so its speech bubbles are
			// cleared before play begins.
			DyScene.Instance.TalkManager.ClearFukidashi(true);

			// Called here rather than at entry because it needs m_player, m_setting and the loaded
			// main script to check which touch sections exist.
			Init();

			//--------------------------------------------------
			// UI起動
			//--------------------------------------------------
			m_guide = null;

			// The limit is passed as an int, so a maxTime of 99 shows as 99; the other two
			// arguments select the normal heart type and 0.0f.
			NextChildTransition(UIAssetManager.Type.CommuSingle, true, new object[] { (int)m_maxTime, CommuSingleScene.HeartType.Normal, 0.0f });
			while (m_scene == null)
			{
				m_scene = TransitionManager.Get(UIAssetManager.Type.CommuSingle) as CommuSingleScene;
				yield return null;
			}

			// Update_Play reads m_scene every frame, so it is enabled only after the UI's own
			// transition ends.
			while (m_scene.IsExecTransition)
			{
				yield return null;
			}

			//--------------------------------------------------
			// 反応開始
			//--------------------------------------------------
			m_update = Update_Play;
		}

		/// <summary>
		/// 終了
		/// </summary>
		private IEnumerator CoroutineFinish()
		{
			// フェードアウト
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);

			//子遷移クリア
			yield return ClearChildTransition();

			// ClearChildTransition can end before the fade does, so this waits for the screen to
			// be fully covered.
			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}

			// スクリプト終了
			m_scheduler.Finish();
			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}

			// Runs only after the script has finished, because it destroys the hit objects and
			// unloads the setting asset the script and touch code use.
			Finish();
		}

		/// <summary>
		/// 通常
		/// </summary>
		private void Update_Play()
		{
			// 待機中
			if (m_coroutineWait != null)
			{
				// While a pinch reaction runs, nothing in this method runs, so the play timer also
				// pauses until that reaction ends.
				return;
			}

			//カメラ処理はこっちに
			bool isCameraCtrl = IsValidCameraControl();

			// ゲージ最大
			if (m_scene.IsHeartGaugeMax)
			{
				// The gauge check comes before the timer, so a gauge that fills on the same frame
				// the time runs out still counts as success.
				m_isSuccess = true;
				GotoResult();
				return;
			}

			// 時間経過
			bool isTimeout = UpdateTime();
			m_scene.SetTimer(GetDisplayTime());
			// The timer display is refreshed before the timeout check, so the final value shown is
			// clamped at 0 by GetDisplayTime.
			if (isTimeout | m_scene.IsFinish)
			{
				m_isSuccess = false;
				GotoResult();
				return;
			}

			if (!m_isCameraMode)
			{
				// タッチ
				UpdateTouch();

				// 無操作
				if (isCameraCtrl)
				{
					// The no-touch timer counts only while no script section and no reaction
					// coroutine is running.
					UpdateNoTouch();
				}
			}
		}

		/// <summary>
		/// リザルト
		/// </summary>
		private void GotoResult()
		{
			// Stops any running reaction so it cannot start further script sections during the
			// result sequence.
			if (m_coroutineTouch != null)
			{
				StopCoroutine(m_coroutineTouch);
			}
			if (m_coroutineWait != null)
			{
				StopCoroutine(m_coroutineWait);
			}
			// Stops the looped stroke sound that a swipe may have left playing.
			UpdateSwipeSe(false);

			// Switching to Update_Idle keeps Update_Play from reaching GotoResult again on later
			// frames.
			m_update = Update_Idle;
			StartCoroutine(CoroutineResult());
		}

		/// <summary>
		/// リザルト
		/// </summary>
		private IEnumerator CoroutineResult()
		{
			// ボタン長押しでエフェクトが残っちゃうので一時的に操作停止
			DyScene.Instance.FxManager.Touch.IsBusy = true;

			// The success or failure UI plays first, then the movie UI reopens for the result
			// section.
			if (m_isSuccess)
			{
				// 成功演出
				yield return DisplayResultUIAddSE(UIAssetManager.Type.CommuSingleSuccess);
			}
			else
			{
				// 失敗演出
				yield return DisplayResultUIAddSE(UIAssetManager.Type.CommuSingleFailed);
			}

			NextChildTransition(UIAssetManager.Type.CmnMovie, true, null);

			if (m_isSuccess)
			{
				// RESULT00 is the success section and RESULT01 the failure section of the main
				// script.
				m_scheduler.ExecuteSectionInMainScript("RESULT00");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}
			else
			{
				m_scheduler.ExecuteSectionInMainScript("RESULT01");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}

			// Started as a new coroutine, so this one ends while the finish sequence runs.
			StartCoroutine(CoroutineFinish());
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Init()
		{
			// The base resets the success and finish flags and creates the touch info objects if
			// absent.
			base.Init();

			m_isCameraMode = false;
			m_playTime = 0.0f;
			m_maxTime = m_setting.maxTime;

			DyPlayerManager pm = DyScene.Instance.PlayerManager;
			pm.InstantiateHitObj(m_player);

			// Re-enables the touch effects that CoroutineResult disables, so a later play starts
			// with touch active.
			DyScene.Instance.FxManager.Touch.IsBusy = false;

			// Both calls query the scheduler's main script, so they need the start sequence to
			// have loaded it.
			InitTouchAction();
			InitNoTouch();
		}

		/// <summary>
		/// 終了
		/// </summary>
		protected override void Finish()
		{
			// ガイド破棄
			if (m_guide != null)
			{
				m_guide = null;
			}

			DyPlayerManager pm = DyScene.Instance.PlayerManager;
			// Pairs with InstantiateHitObj in Init for the same player.
			pm.DestroyHitObj(m_player);

			// アセットアンロード
			SingletonBehaviour<GameAssetManager>.Instance.Unload(m_settingHash);

			// The base clears the touch objects, sets the update to idle and unloads the effects.
			base.Finish();

			// メニュー遷移エフェクト
			DyScene.Instance.MenuTransitionProgressTime(true);
		}

		/// <summary>
		/// カメラ操作が有効か
		/// </summary>
		private bool IsValidCameraControl()
		{
			// Returns true only when no script section and no reaction coroutine is running.
			if (m_scheduler.IsExecuting ||
				m_coroutineTouch != null ||
				m_coroutineWait != null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// ゲージ更新
		/// </summary>
		private void UpdateGauge(float move)
		{
			// Invoked by the scheduler through GaugeCallback; Update_Play sees a full gauge on its
			// next frame.
			m_scene.AddHeartGauge(move);
		}

		/// <summary>
		/// リザルトポップアップ
		/// </summary>
		private IEnumerator ResultPopup()
		{
			NetPvpActiveEventResult net = null;

			List<NetGetItemData> itemList = null;

			if (m_isSuccess)
			{
				// Only a success sends the communication result request, for the player's
				// character, before the popup.
				yield return SingletonBehaviour<NetController>.Instance.CoroutineRequest(new NetSchoolCommunicationResult(m_player.CharacterID));
			}

			string label = null;

			if (m_isSuccess)
			{
				label = "commusingle_result_good";
			}
			else
			{
				label = "commusingle_result_bad";
			}

			// The message's placeholder receives the character's first name; the lambda ignores
			// the item name, so every popup shows this same text, and with no net result and no
			// item list CallResultPopup shows one body popup.
			string message = string.Format(Singleton<MessageManager>.Instance.GetMessage("day", label), Database.Instance.chara.GetFirstName(m_player.CharacterID));
			yield return CallResultPopup(net, itemList, (string itemName) => message);
		}

		/// <summary>
		/// 無操作初期化
		/// </summary>
		private void InitNoTouch()
		{
			// A time of -1 marks the no-touch reaction as disabled; 0 starts the count. Calling
			// this again after each reaction restarts the count.
			if (m_scheduler.IsExistSectionInMainScript("NO_TOUCH"))
			{
				m_noTouchTime = 0.0f;
			}
			else
			{
				m_noTouchTime = -1.0f;
			}
		}

		/// <summary>
		/// 無操作更新
		/// </summary>
		private void UpdateNoTouch()
		{
			if (m_noTouchTime < 0.0f)
			{
				return;
			}

			float dt = TimeWrapper.deltaTime;
			m_noTouchTime += dt;

			// With noTouchWait at 5.0, NO_TOUCH runs once after 5 seconds of counted frames, then
			// stays off until InitNoTouch re-arms it.
			if (m_noTouchTime >= m_setting.noTouchWait)
			{
				m_scheduler.ExecuteSectionInMainScript("NO_TOUCH");
				m_noTouchTime = -1.0f;
			}
		}

		/// <summary>
		/// タッチアクション初期化
		/// </summary>
		private void InitTouchAction()
		{
			// Tapアクション
			m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			// Both action classes share m_str as their static builder, so it must be assigned
			// before any Set call below.
			TapAction.s_str = m_str;

			// Loopアクション
			m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
			LoopAction.s_str = m_str;

			// Walks every touch point from 0 up to TOUCH_POINT_COUNT; a point enters a dictionary
			// only when the script has its section, so points without one do nothing.
			for (int i = 0; i < (int)DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				var point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;

				// 単発アクション
				var ta = new TapAction();
				ta.Set(point);
				if (m_scheduler.IsExistSectionInMainScript(ta.section))
				{
					m_dicTapAction.Add(point, ta);
				}

				// 継続アクション
				var la = new LoopAction();
				la.Set(point);
				if (m_scheduler.IsExistSectionInMainScript(la.start))
				{
					m_dicLoopAction.Add(point, la);
				}
			}

			// Reset so a new play starts with no reaction running and no active tap or swipe.
			m_coroutineTouch = null;
			m_coroutineWait = null;
			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

			// When SWYPE_CHEEK exists, the cheek swipe uses that single section in place of a loop
			// action.
			m_isOldSwipeCheek = m_scheduler.IsExistSectionInMainScript("SWYPE_CHEEK");
		}

		/// <summary>
		/// タッチ更新
		/// </summary>
		private void UpdateTouch()
		{
			// A pinch reaction blocks all further touch handling until it ends.
			if (m_coroutineWait != null)
			{
				return;
			}

			// ピンチイン優先
			if (InputManager.Instance.PinchRatio < 1.0f)
			{
				// A pinch below ratio 1.0 overrides touch: it stops any running reaction, resets
				// the counter and runs PINCH_SHOULDER as the wait coroutine, which pauses
				// Update_Play.
				InitNoTouch();
				ClearLoopTouch();
				m_coroutineWait = CoroutineTouchWait("PINCH_SHOULDER");
				StartCoroutine(m_coroutineWait);
				return;
			}

			// タッチ取得
			DyPlayerManager pm = DyScene.Instance.PlayerManager;
			// Fills m_hitInfo with the current hits, which the counter then turns into tap and
			// swipe states.
			pm.CheckTouch(ref m_hitInfo);

			// 判定
			m_touchCounter.Update(m_hitInfo);

			// 単発（複数検出時は、配列の若段緑のポイントが検出される）
			DyPlayerManager.PartsTouchCounter.eTouchPoint tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

			// 継続
			DyPlayerManager.PartsTouchCounter.eTouchPoint swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// The scan stops at the first point found tapped or swiped, so lower enum values win
			// and at most one of tapPoint and swipePoint is set.
			for (int i = 0; i < (int)DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
			{
				var point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
				if (m_touchCounter.IsTap(point))
				{
					tapPoint = point;
					break;
				}
				else if (m_touchCounter.IsSwipe(point))
				{
					swipePoint = point;
					break;
				}
			}

			// ネック処理（常にCounterから取得するのは、ループアモーションが消えてしまう為）
			if (m_swipePoint == DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
			{
				// Neck handling runs only while no loop swipe is active; a newly detected swipe
				// clears the neck roll.
				if (swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
				{
					// 継続モーション中はクリアする
					m_player.NeckRoll.Clear();
				}
				else
				{
					// 頬をさわさわしていたら、触っているポジションに応じて、回転させる
					if (m_hitInfo.hitList.Count > 0)
					{
						Vector3 ave = Vector3.zero;
						for (int i = 0; i < m_hitInfo.hitList.Count; i++)
						{
							ave += m_hitInfo.hitList[i].touch.nativePosition;
						}
						// Averages the touch positions; Count is above zero here, so the division
						// is defined.
						ave *= (1.0f / m_hitInfo.hitList.Count);

						// A touch at three quarters of the screen width gives (0.75 - 0.5) * 2 =
						// 0.5, and with neckShakeDegree 10 a 5 degree roll.
						float xRate = (ave.x / Screen.width - 0.5f) * 2.0f;
						m_player.NeckRoll.SetDirectAngle(
							0.0f,
							0.0f,
							xRate * m_setting.neckShakeDegree,
							0.0f,
							0.0f);
					}
				}
			}

			// 実行
			bool isAct = true;
			// With reaction wait on, new taps and swipes are ignored while a reaction runs; with
			// it off, they interrupt it.
			if (m_setting.isReactionWait)
			{
				isAct = (m_coroutineTouch == null);
			}

			if (isAct)
			{
				// タップ
				if (tapPoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
				{
					string actSectionName = null;
					TapAction ta;
					// A tap on a point with no TAP section is ignored entirely, with no effect and
					// no no-touch reset.
					if (m_dicTapAction.TryGetValue(tapPoint, out ta))
					{
						actSectionName = ta.section;
					}

					if (actSectionName != null)
					{
						if (m_coroutineTouch != null)
						{
							StopCoroutine(m_coroutineTouch);
						}
						m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
						m_tapPoint = tapPoint;
						m_coroutineTouch = CoroutineTouchWait(actSectionName);
						StartCoroutine(m_coroutineTouch);

						// Shows the tap effect at the tap position and restarts the no-touch
						// count.
						TapEffect(m_touchCounter.TapPos(tapPoint));
						InitNoTouch();
					}
				}
				else if (swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE &&
						swipePoint != m_swipePoint)
				{
					// The swipe branch is taken only for a point other than the current one, so a
					// continued swipe does not restart its loop.
					if (swipePoint == DyPlayerManager.PartsTouchCounter.eTouchPoint.CHEEK && m_isOldSwipeCheek)
					{
						// 旧式
						if (m_coroutineTouch != null)
						{
							StopCoroutine(m_coroutineTouch);
						}
						m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
						m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.CHEEK;

						// The old cheek swipe runs one section through CoroutineTouchWait; the
						// early return skips this frame's swipe effect update.
						m_coroutineTouch = CoroutineTouchWait("SWYPE_CHEEK");
						StartCoroutine(m_coroutineTouch);

						InitNoTouch();
						return;
					}

					LoopAction la;
					if (m_dicLoopAction.TryGetValue(swipePoint, out la))
					{
						if (m_coroutineTouch != null)
						{
							StopCoroutine(m_coroutineTouch);
						}
						m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
						m_swipePoint = swipePoint;
						// The loop coroutine keeps running the LOOP section while the swipe
						// continues.
						m_coroutineTouch = CoroutineLoopTouch(swipePoint, la);
						StartCoroutine(m_coroutineTouch);

						InitNoTouch();
					}
				}
			}

			// スワイプエフェクト
			bool isSwipe = UpdateEffect(m_swipePoint);
			// UpdateEffect uses the active m_swipePoint, so effects and the stroke sound follow
			// the running loop and stop once that point is no longer swiped.
			UpdateSwipeSe(isSwipe);
		}

		/// <summary>
		/// 連続タッチコルーチン
		/// </summary>
		private IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la)
		{
			// スタート
			m_scheduler.ExecuteSectionInMainScript(la.start);
			// The START section must finish before the loop begins.
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			// ループ
			while (m_touchCounter.IsSwipe(point))
			{
				// LOOP is run again each time it ends while the swipe continues; the inner wait
				// also ends as soon as the swipe stops, so END follows without waiting for LOOP to
				// finish.
				m_scheduler.ExecuteSectionInMainScript(la.loop);
				while (m_scheduler.IsExecuting && m_touchCounter.IsSwipe(point))
				{
					yield return null;
				}
			}
			// Cleared before END so neck handling resumes and a new swipe on this point is no
			// longer filtered out.
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

			// 終了
			m_scheduler.ExecuteSectionInMainScript(la.end);
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			// アイドルに戻す
			DyScene.Instance.TalkManager.ClearFukidashi(false);
			// Idle variation starts only if the player is not already in one, fading by
			// resetMotionFadeSecond both ways.
			if (!m_player.IsBusyIdleVariation)
			{
				m_player.StartIdleVariation(
					m_setting.resetMotionFadeSecond,
					m_setting.resetMotionFadeSecond);
			}

			// Clearing the handle lets IsValidCameraControl and the reaction wait accept input
			// again.
			m_coroutineTouch = null;
		}

		/// <summary>
		/// 連続タッチ停止
		/// </summary>
		private void ClearLoopTouch()
		{
			// スワイプを停止
			if (m_coroutineTouch != null)
			{
				// Stops whichever reaction runs in m_coroutineTouch, tap or loop alike.
				StopCoroutine(m_coroutineTouch);
				m_coroutineTouch = null;
			}
			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// Resets the counter so a held swipe is not read as continuing after the pinch.
			m_touchCounter.Reset();
			UpdateSwipeSe(false);
		}

		/// <summary>
		/// タッチ終了待機
		/// </summary>
		private IEnumerator CoroutineTouchWait(string section)
		{
			// 反応実行
			m_scheduler.ExecuteSectionInMainScript(section);
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			// アイドルに戻す
			DyScene.Instance.TalkManager.ClearFukidashi(false);
			if (!m_player.IsBusyIdleVariation)
			{
				m_player.StartIdleVariation(
					m_setting.resetMotionFadeSecond,
					m_setting.resetMotionFadeSecond);
			}

			m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
			// Both handles are cleared because this coroutine serves tap reactions through
			// m_coroutineTouch and pinch reactions through m_coroutineWait.
			m_coroutineTouch = m_coroutineWait = null;
		}
	}
}
