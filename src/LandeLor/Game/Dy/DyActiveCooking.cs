/*
 * Runs a timed cooking mini-game: the player drags the food item onto the board, then taps or
 * swipes touch points on the character while a per-food timer runs. Each reaction plays as a named
 * section of the shared scheduler's main script. ExecuteEntryTransition loads the message sheet,
 * the setting asset and effects, starts the scheduler and hands off to CoroutineMain, which
 * prepares the UI and installs Update_Play as the per-frame callback. Update_Play checks the end
 * conditions and otherwise calls UpdateTouch, which moves between the WAIT and COOKING phases
 * through CoroutineFoodProgress. The scheduler reports gauge moves to UpdateGauge and calls
 * ResultPopup, and GotoResult leads through CoroutineResult to CoroutineFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class DyActiveCooking : DyActiveEventBase
    {
        /// <summary>
        /// Caches the tap section name for one touch point so the string is built once rather than
        /// on every tap. The static s_str must be assigned before Set is called; InitTouchAction
        /// points it at m_str.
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
                s_str.Set("TAP_" + point);
                section = s_str.ToString();
            }
        }

        /// <summary>
        /// Holds the three section names for a swipe on one point. The start section plays once,
        /// the loop section repeats while the swipe is held, and the end section plays on release.
        /// For a point whose enum name is P, the names are START_P, LOOP_P and END_P.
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
                s_str.Set("START_" + point);
                start = s_str.ToString();
                s_str.Set("LOOP_" + point);
                loop = s_str.ToString();
                s_str.Set("END_" + point);
                end = s_str.ToString();
            }
        }

        /// <summary>
        /// In WAIT the food must be dragged onto the board. In COOKING the cooking timer counts
        /// down while tap and swipe reactions play.
        /// </summary>
        private enum Progress
        {
            WAIT,
            COOKING
        }

        /// <summary>
        /// A gauge move at or above this value counts as anger, and only the excess is added; for
        /// example, a move of 9030 adds 30. Smaller moves go to the heart gauge instead.
        /// </summary>
        private const float GAUGE_ANGER_BORDER = 9000f;

        /// <summary>
        /// Once the anger total reaches this value, each further anger move rolls against
        /// failedPercent until one roll sets m_isAngerMax.
        /// </summary>
        private const float GAUGE_ANGER_MAX = 100f;

        private DyActiveCookingSetting m_setting;

        private ActiveCookingScene m_scene;

        private ActiveGuideBase m_guide;

        /// <summary>
        /// Accumulates anger from UpdateGauge and is only reset by Init.
        /// </summary>
        private float m_gaugeAnger;

        /// <summary>
        /// When this becomes true, Update_Play ends the game as a failure.
        /// </summary>
        private bool m_isAngerMax;

        private Progress m_progress;

        /// <summary>
        /// Seconds left in the current COOKING phase. It only counts down while no tap or swipe
        /// reaction is running.
        /// </summary>
        private float m_cookingTimer;

        /// <summary>
        /// Index of the current food. It starts at -1 so that the first CoroutineFoodProgress call
        /// raises it to 0.
        /// </summary>
        private int m_foodCount;

        /// <summary>
        /// Section name of the current phase. Each tap or loop reaction replays it afterwards to
        /// return to the phase's own script.
        /// </summary>
        private string m_foodSection;

        /// <summary>
        /// Shared by GetFoodSection and by both action classes; every user reads ToString before
        /// the next use overwrites the builder.
        /// </summary>
        private StringBuilder m_str = new StringBuilder(32);

        private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction;

        private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction;

        /// <summary>
        /// The running tap or swipe reaction. While it is non-null, the cooking timer is paused.
        /// </summary>
        private IEnumerator m_coroutineTouch;

        /// <summary>
        /// The running phase change. While it is non-null, UpdateTouch does nothing.
        /// </summary>
        private IEnumerator m_coroutineWait;

        private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint;

        /// <summary>
        /// The point whose loop reaction is active. It stops the same swipe from restarting each
        /// frame and drives the swipe effect and sound.
        /// </summary>
        private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint;

        /// <summary>
        /// Set by UpdateFoodTouch when the food is dropped on the board; UpdateTouch consumes it to
        /// start cooking.
        /// </summary>
        private bool m_isSwypeFood;

        private DyEventItem m_board;

        private DyEventItem m_shrimp;

        private Vector3 m_shrimpInitPos;

        private Quaternion m_shrimpInitRot;

        /// <summary>
        /// Screen-space depth of the food's starting position, reused while dragging so the food
        /// keeps the same distance from the camera.
        /// </summary>
        private float m_shrimpZ;

        /// <summary>
        /// True while the player is holding the food.
        /// </summary>
        private bool m_isTouchFood;

        /// <summary>
        /// Joins the enum name and a two-digit count; for example, (COOKING, 1) gives "COOKING01".
        /// </summary>
        private string GetFoodSection(Progress progress, int count)
        {
            m_str.Clear();
            m_str.AppendFormat("{0}{1:D2}", progress, count);
            return m_str.ToString();
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
            // The first transition argument is unboxed as an int character ID, so any other boxed
            // type throws here.
            int charaID = (int)TransitionArgs[0];
            DyGroupSetting.GroupState group = new DyGroupSetting.GroupState(charaID);
            base.StartActiveEvent(es, group);
            GameManager.Instance.fullscreenFader.Fade(0f, 1f);
            Singleton<IndicatorController>.Instance.Show();

            // メッセージロード
            if (!Singleton<MessageManager>.Instance.IsExistBank("pic_event_3004"))
            {
                SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.pic_event_3004);
                while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }

            // アセットロード
            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // The callback stores the loaded asset set, and the loop polls each frame until it
            // arrives.
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(3004, (OpenEventSettingAssetManager.openEventSettingAssets s) => { assets = s; });
            while (assets == null)
            {
                yield return null;
            }

            // 各種コンポーネント取得
            m_setting = (assets.GetAssetObject("DyActiveCookingSetting") as DyActiveCookingSetting);

            // エフェクトロード
            yield return LoadEffect();
            // Cleared so that CoroutineMain's polling loop waits for a fresh scene instance.
            m_scene = null;

            // シグナル設定
            m_scheduler.Setting(m_group, m_group.CameraTrans, true);
            // The event ID is derived from the Cooking event kind and the first group member.
            int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Cooking, m_group.Member[0]);
            m_scheduler.Execute(eventID, true, null);
            // From this point the scheduler reports gauge moves to UpdateGauge and asks
            // ResultPopup to show the outcome.
            m_scheduler.GaugeCallback = UpdateGauge;
            m_scheduler.ResultCallback = ResultPopup;

            while (m_scheduler.IsLoading)
                yield return null;

            // Init uses m_player to create the hit object, so it is set before CoroutineMain
            // starts.
            m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);
            Singleton<IndicatorController>.Instance.Hide();
            StartCoroutine(CoroutineMain());
        }

        /// <summary>
        /// Waits for the movie UI and the intro script, then initialises, loads the optional guide,
        /// plays START, waits for the cooking scene, and finally starts the first food phase.
        /// </summary>
        private IEnumerator CoroutineMain()
        {
            NextChildTransition(UIAssetManager.Type.CmnMovie, true, null);
            
            CmnMovie cm = null;
            while (cm == null)
            {
                cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
                yield return null;
            }
            cm.ResetSetting();

            while (m_scheduler.IsExecuting)
                yield return null;

            DyScene.Instance.TalkManager.ClearFukidashi(true);

            // Init runs after the intro script, because InitTouchAction queries the scheduler's
            // main script for section names.
            Init();

            // ガイド表示
            if (m_setting.guideDisplaySecond > 0f)
            {
                GameObject go = null;
                GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveCookingGuide, (loadGO) => { go = loadGO; });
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

            // 仕切り直し
            m_scheduler.ExecuteSectionInMainScript("START");

            NextChildTransition(UIAssetManager.Type.ActiveCookingScene, true, null);

            while (m_scene == null)
            {
                m_scene = TransitionManager.Get(UIAssetManager.Type.ActiveCookingScene) as ActiveCookingScene;
                yield return null;
            }
            // トランジション中
            while (m_scene.IsExecTransition)
                yield return null;

            m_scene.SetTimer(GetDisplayTime());

            if (m_guide != null)
            {
                m_guide.Display(m_setting.guideDisplaySecond);
            }

            // The first food phase starts only after START has finished.
            while (m_scheduler.IsExecuting)
                yield return null;

            m_progress = Progress.COOKING;
            // Trace: with COOKING and -1, the first CoroutineFoodProgress raises the count to 0,
            // plays SETTING, switches to WAIT and plays WAIT00.
            m_foodCount = -1;
            m_coroutineWait = CoroutineFoodProgress();
            StartCoroutine(m_coroutineWait);

            // めいん
            m_update = Update_Play;
        }

        /// <summary>
        /// Fades out and clears the child UI, then finishes the scheduler and tears down once the
        /// fade is complete.
        /// </summary>
        private IEnumerator CoroutineFinish()
        {
            // フェードアウト
            GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);

            // UIコンテキストリセット
            yield return ClearChildTransition();

            // フェードアウト待ち
            while (GameManager.Instance.fullscreenFader.isFading)
                yield return null;

            // Runs only after the fade is complete, so the scheduler teardown happens behind a
            // fully faded screen.
            m_scheduler.Finish();

            while (m_scheduler.IsFinishing)
                yield return null;

            // 終了処理
            Finish();
        }

        /// <summary>
        /// Toggles the phase. From COOKING it moves to the next food, plays SETTING, resets the
        /// food drag and enters WAIT. From WAIT it enters COOKING and restarts the timer. Either
        /// way it then plays the new phase section; for example, WAIT01 is followed by COOKING01.
        /// </summary>
        private IEnumerator CoroutineFoodProgress()
        {
            if (m_progress == Progress.COOKING)
            {
                m_foodCount++;
                m_scheduler.ExecuteSectionInMainScript("SETTING");
                while (m_scheduler.IsExecuting)
                    yield return null;
                ResetFoodTouch();
                m_progress = Progress.WAIT;
            }
            else
            {
                // Restores normal scale for cooking, undoing the shrimpScale applied by
                // ResetFoodTouch for the drag phase.
                m_shrimp.transform.localScale = Vector3.one;
                m_cookingTimer = m_setting.cookingTime;
                m_progress = Progress.COOKING;
            }

            m_foodSection = GetFoodSection(m_progress, m_foodCount);
            m_scheduler.ExecuteSectionInMainScript(m_foodSection);
            // Cleared before waiting, so UpdateTouch resumes input while the phase section is
            // still playing.
            m_coroutineWait = null;
            while (m_scheduler.IsExecuting)
                yield return null;
        }

        /// <summary>
        /// Checks in priority order. A finished scene or m_isFinish ends the game as a success,
        /// even if anger is also at max. Anger max alone ends it as a failure. Otherwise input is
        /// processed.
        /// </summary>
        private void Update_Play()
        {
            if (m_scene.IsFinish)
            {
                m_isSuccess = true;
                GotoResult();
            }
            else if (m_isFinish)
            {
                m_isSuccess = true;
                GotoResult();
            }
            else if (m_isAngerMax)
            {
                m_isSuccess = false;
                GotoResult();
            }
            else
            {
                UpdateTouch();
            }
        }

        /// <summary>
        /// Stops any reaction and any phase change, silences the swipe sound, clears effects and
        /// switches to the idle callback so that the end checks do not fire again.
        /// </summary>
        private void GotoResult()
        {
            if (m_coroutineTouch != null)
                StopCoroutine(m_coroutineTouch);
            if (m_coroutineWait != null)
                StopCoroutine(m_coroutineWait);
            UpdateSwipeSe(false);
            ClearEffect();
            m_update = Update_Idle;
            StartCoroutine(CoroutineResult());
        }

        /// <summary>
        /// Plays the ANGER_MAX or COOKING_FINISH section only if the script defines it. It then
        /// fades out, marks the touch effects busy, plays RESULT00 on success or RESULT01 on
        /// failure, and starts the finish sequence.
        /// </summary>
        private IEnumerator CoroutineResult()
        {
            // シグナル演出
            if (!m_isSuccess)
            {
                if (m_scheduler.IsExistSectionInMainScript("ANGER_MAX"))
                {
                    m_scheduler.ExecuteSectionInMainScript("ANGER_MAX");
                    while (m_scheduler.IsExecuting)
                        yield return null;
                }
            }
            else if (m_scheduler.IsExistSectionInMainScript("COOKING_FINISH"))
            {
                m_scheduler.ExecuteSectionInMainScript("COOKING_FINISH");
                while (m_scheduler.IsExecuting)
                    yield return null;
            }

            // フェードアウト
            GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);

            // フェードアウト待ち
            while (GameManager.Instance.fullscreenFader.isFading)
                yield return null;

            DyScene.Instance.TalkManager.ClearFukidashi(false);
            DyScene.Instance.FxManager.Touch.IsBusy = true;

            NextChildTransition(UIAssetManager.Type.CmnMovie, true, null);

            // シグナル
            if (m_isSuccess)
            {
                m_scheduler.ExecuteSectionInMainScript("RESULT00");
            }
            else
            {
                m_scheduler.ExecuteSectionInMainScript("RESULT01");
            }
            while (m_scheduler.IsExecuting)
            {
                yield return null;
            }

            StartCoroutine(CoroutineFinish());
        }

        /// <summary>
        /// Resets anger and play time, takes the time limit from the setting, creates the player's
        /// hit object (destroyed again in Finish), re-enables touch effects and builds the touch
        /// caches.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            m_gaugeAnger = 0f;
            m_isAngerMax = false;
            m_playTime = 0f;
            m_maxTime = m_setting.maxTime;

            var pm = DyScene.Instance.PlayerManager;
            pm.InstantiateHitObj(m_player);

            DyScene.Instance.FxManager.Touch.IsBusy = false;

            InitTouchAction();
        }

        /// <summary>
        /// Releases the guide only if one was loaded, destroys the hit object created in Init, then
        /// returns to the previous transition.
        /// </summary>
        protected override void Finish()
        {
            if (m_guide != null)
            {
                GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveCookingGuide, m_guide.gameObject);
                m_guide = null;
            }

            var pm = DyScene.Instance.PlayerManager;
            pm.DestroyHitObj(m_player);

            base.Finish();
            DyScene.Instance.PrevTransition(true);

            GameManager.Instance.fullscreenFader.Fade(0f, 0f);
        }

        /// <summary>
        /// Example: a move of 9050 adds 50 to anger. Once the total is at least 100, Range(0, 100)
        /// &lt;= failedPercent decides whether anger is maxed, so 50 gives about even odds; a
        /// failed roll is retried on the next anger move. A move below 9000 is added to the scene's
        /// heart gauge.
        /// </summary>
        private void UpdateGauge(float move)
        {
            if (move >= GAUGE_ANGER_BORDER)
            {
                float addAnger = move - GAUGE_ANGER_BORDER;
                m_gaugeAnger += addAnger;
                if (m_gaugeAnger >= GAUGE_ANGER_MAX & !m_isAngerMax)
                {
                    m_isAngerMax = UnityEngine.Random.Range(0f, GAUGE_ANGER_MAX) <= m_setting.failedPercent;
                }
            }
            else
            {
                m_scene.AddHeartGauge(move);
            }
        }


        /// <summary>
        /// Shows the success or failure UI, sends the result request for event 3004 with the
        /// character ID, and reads the granted items.
        /// </summary>
        private IEnumerator ResultPopup()
        {

            if (m_isSuccess)
            {
                yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveCookingSuccess);
            }
            else
            {
                yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveCookingFailed);
            }

            NetEventActiveResultEvent net = null;
            List<NetGetItemData> itemList = null;

            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

            net = new NetEventActiveResultEvent(3004, m_player.CharacterID, 0);
            yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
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
            // The result text is formatted with the character's first name.
            string message = string.Format(Singleton<MessageManager>.Instance.GetMessage("pic_event_3004", label),
                                           SingletonBehaviour<Database>.Instance.chara.GetFirstName(m_player.CharacterID));

            // The formatter appends an item-get line when an item name is given; otherwise it
            // returns only the result text.
            yield return CallResultPopup(net, itemList,
                                         (string itemName) => (itemName != null) ? message + "\n" + string.Format(Singleton<MessageManager>.Instance.GetMessage("pic_event_3004", "active_result_get"), itemName)
                                                                                 : message);


        }

        /// <summary>
        /// Builds action caches for every touch point. A point is cached only when its TAP_ or
        /// START_ section exists, so points without sections get no reaction. For loops, only
        /// START_ is checked; LOOP_ and END_ are used as named.
        /// </summary>
        private void InitTouchAction()
        {
            m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
            TapAction.s_str = m_str;
            m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>(DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
            LoopAction.s_str = m_str;

            for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; ++i)
            {
                var point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;

                // タップアクションをキャッシュ
                var ta = new TapAction();
                ta.Set(point);
                if (m_scheduler.IsExistSectionInMainScript(ta.section))
                {
                    m_dicTapAction.Add(point, ta);
                }

                // ループアクションをキャッシュ
                var la = new LoopAction();
                la.Set(point);
                if (m_scheduler.IsExistSectionInMainScript(la.start))
                {
                    m_dicLoopAction.Add(point, la);
                }
            }

            m_coroutineTouch = null;
            m_coroutineWait = null;
            m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
            m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
        }

        /// <summary>
        /// Runs each frame during play. A phase change blocks all input. In WAIT the food drag
        /// takes precedence. In COOKING the timer runs. Then taps and swipes start reactions.
        /// </summary>
        private void UpdateTouch()
        {
            // A phase change is in progress.
            if (m_coroutineWait != null)
                return;

            // When no drag is in progress and no drop is pending, WAIT falls through to normal tap
            // and swipe handling.
            if (m_progress == Progress.WAIT)
            {
                // While the food is held, taps and swipes are ignored.
                if (UpdateFoodTouch())
                    return;
                // The food has been dropped on the board, so pending reactions are cleared and the
                // COOKING phase starts.
                if (m_isSwypeFood)
                {
                    m_isSwypeFood = false;

                    ClearTouchCoroutine();
                    m_coroutineWait = CoroutineFoodProgress();
                    StartCoroutine(m_coroutineWait);

                    return;
                }
            }
            else if (m_progress == Progress.COOKING)
            {
                // The timer only runs while no reaction is playing, so reactions extend the phase.
                if (m_coroutineTouch == null)
                {
                    m_cookingTimer -= TimeWrapper.deltaTime;
                    if (m_cookingTimer <= 0f)
                    {
                        // Once the last food has cooked, the game ends as a success; for example,
                        // with foodMax 3 this happens after food index 2.
                        if (m_foodCount >= m_setting.foodMax - 1)
                        {
                            m_isFinish = true;
                        }
                        else
                        {
                            ClearTouchCoroutine();
                            m_coroutineWait = CoroutineFoodProgress();
                            StartCoroutine(m_coroutineWait);
                        }
                        return;   
                    }
                }
            }

            // タッチ更新
            var pm = DyScene.Instance.PlayerManager;
            pm.CheckTouch(ref m_hitInfo);
            m_touchCounter.Update(m_hitInfo);

            var tap = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
            var swipe = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
            // The first point in enum order that is tapped or swiped wins. A tap is chosen over a
            // swipe only when its point comes first.
            for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; ++i)
            {
                var point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;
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

            // A tap interrupts any running reaction, including a loop, without playing the loop's
            // end section. Clearing m_swipePoint turns off the swipe effect and sound.
            if (tap != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
            {
                string tapSection = null;
                TapAction ta;
                if (m_dicTapAction.TryGetValue(tap, out ta))
                {
                    tapSection = ta.section;
                }

                if (tapSection != null)
                {
                    if (m_coroutineTouch != null)
                    {
                        StopCoroutine(m_coroutineTouch);
                        m_coroutineTouch = null;
                    }

                    m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
                    m_tapPoint = tap;
                    m_coroutineTouch = CoroutineTap(tap, tapSection);
                    StartCoroutine(m_coroutineTouch);
                }
            }
            else if (swipe != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE && swipe != m_swipePoint)
            {
                LoopAction la;
                if (m_dicLoopAction.TryGetValue(swipe, out la))
                {
                    if (m_coroutineTouch != null)
                        StopCoroutine(m_coroutineTouch);

                    m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
                    m_swipePoint = swipe;
                    m_coroutineTouch = CoroutineLoopTouch(swipe, la);
                    StartCoroutine(m_coroutineTouch);
                }
            }

            // The swipe effect follows the active loop point.
            if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
            {
                UpdateEffect(m_swipePoint);
            }

            // The swipe sound plays exactly while a loop reaction is active.
            UpdateSwipeSe(m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);

        }

        /// <summary>
        /// Plays the tap section with an effect at the tap position, then replays the phase
        /// section.
        /// </summary>
        private IEnumerator CoroutineTap(DyPlayerManager.PartsTouchCounter.eTouchPoint point, string tapSection)
        {
            m_scheduler.ExecuteSectionInMainScript(tapSection);
            TapEffect(m_touchCounter.TapPos(point));

            while (m_scheduler.IsExecuting)
                yield return null;

            m_scheduler.ExecuteSectionInMainScript(m_foodSection);
            // Cleared before waiting, which lets the cooking timer resume while the phase section
            // plays.
            m_coroutineTouch = null;

            while (m_scheduler.IsExecuting)
                yield return null;

            DyScene.Instance.TalkManager.ClearFukidashi(false);
        }

        /// <summary>
        /// Plays the start section, repeats the loop section while the swipe is held, then plays
        /// the end section and returns to the phase section.
        /// </summary>
        private IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la)
        {
            m_scheduler.ExecuteSectionInMainScript(la.start);
            while (m_scheduler.IsExecuting)
                yield return null;

            while (m_touchCounter.IsSwipe(point))
            {
                m_scheduler.ExecuteSectionInMainScript(la.loop);
                // Exits early when the swipe is released, without waiting for the current loop
                // section to end.
                while (m_scheduler.IsExecuting & m_touchCounter.IsSwipe(point))
                    yield return null;
            }
            // Cleared on release so that the same point can start a new loop and the swipe sound
            // stops.
            m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

            m_scheduler.ExecuteSectionInMainScript(la.end);
            while (m_scheduler.IsExecuting)
                yield return null;

            m_scheduler.ExecuteSectionInMainScript(m_foodSection);
            m_coroutineTouch = null;
            while (m_scheduler.IsExecuting)
                yield return null;
        }

        /// <summary>
        /// Stops any reaction, resets both points, resets the touch counter so held input does not
        /// re-trigger at once, and silences the swipe sound.
        /// </summary>
        private void ClearTouchCoroutine()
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

        private void ResetFoodTouch()
        {
            // The first call looks up the board and food items from the scheduler and records the
            // food's starting pose and screen depth. Later calls reuse them.
            if (m_board == null)
            {
                m_board = m_scheduler.GetItemDictionary((int)eItemGimmickKind.ITEM_COOKING_BOARD, -1, 0);
                m_shrimp = m_scheduler.GetItemDictionary((int)eItemGimmickKind.ITEM_COOKING_SHRIMP, -1, 0);
                m_shrimpInitPos = m_shrimp.transform.position;
                m_shrimpInitRot = m_shrimp.transform.rotation;
                m_shrimpZ = Camera.main.WorldToScreenPoint(m_shrimpInitPos).z;
            }
            m_board.SetEnableHit(true);
            m_shrimp.SetEnableHit(true);
            m_shrimp.transform.localScale = (Vector3.one * m_setting.shrimpScale);
            m_isTouchFood = false;
        }

        /// <summary>
        /// Drives the drag. A touch on the food picks it up. Moving over the board drops it and
        /// flags cooking. Releasing elsewhere returns the food to its start. The return value is
        /// true only while the food is held, so on the drop frame UpdateTouch sees m_isSwypeFood.
        /// </summary>
        private bool UpdateFoodTouch()
        {
            // タッチ更新
            var pm = DyScene.Instance.PlayerManager;
            pm.CheckTouch(ref m_touchInfo);

            if (!m_isTouchFood)
            {
                if (m_touchInfo.IsHitObj)
                {
                    // エビ掴んだ
                    var di = m_touchInfo.hitObj.GetComponent<DyEventItem>();
                    if (di == m_shrimp)
                    {
                        m_isTouchFood = true;
                        // With the held food's hit disabled, hit tests under the finger can find
                        // the board instead of the food.
                        m_shrimp.SetEnableHit(false);
                    }
                }
            }
            else
            {
                if (m_touchInfo.IsHitObj)
                {
                    // エビ掴んだまままな板
                    var di = m_touchInfo.hitObj.GetComponent<DyEventItem>();
                    if (di == m_board)
                    {
                        // 調理開始
                        m_isSwypeFood = true;
                        m_isTouchFood = false;
                        m_board.SetEnableHit(false);
                    }
                }
                else if (!m_touchInfo.IsTouch)
                {
                    // どこか掴んだままリリース
                    m_shrimp.transform.position = m_shrimpInitPos;
                    m_shrimp.transform.rotation = m_shrimpInitRot;
                    m_shrimp.SetEnableHit(true);
                    m_isTouchFood = false;
                }

                if (m_isTouchFood)
                {
                    // エビ掴んで移動させる
                    Vector3 add = m_touchInfo.touch.nativePosition;
                    add.z = m_shrimpZ;
                    add = Camera.main.ScreenToWorldPoint(add);
                    m_shrimp.transform.position = add;
                }
            }

            return m_isTouchFood;
        }
    }
}
