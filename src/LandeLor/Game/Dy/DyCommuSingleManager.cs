/*
 * Runs a timed touch minigame on the first member of the selected group. Each call to UpdateTouch
 * runs whichever state method m_updateTouch currently holds, and the states hand control to each
 * other by reassigning it: idle, then touch tracking, then reaction playback or looping stroke
 * reactions, and finally the result sequence. Init must run before StartTouch, which resets the
 * timer and gauge, builds the available loop reactions, spawns hit objects and registers the gauge
 * and result callbacks; Final undoes the colliders and effect pools. Per-part TouchCounter objects
 * turn raw touches into tap or swipe states, whose names are matched against talk reactions, while
 * the gauge callback fills the tokimeki value that decides success. UpdateTouch returns true only
 * once the final result reaction has finished.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary> コミュシングル　つまんで管理クラス </summary>
    public class DyCommuSingleManager
    {
        /// <summary> ナデナデの最大秒数 </summary>
        const float NADE_MAX_SECOND = 3.0f;
        /// <summary>
        /// Gauge ceiling. UpdateGauge clamps tokimeki to 0..100, and reaching 100 both ends the
        /// session early and counts as success in GotoFinish.
        /// </summary>
        const float TOKIMEKI_MAX = 100;
        const float TOKIMEKI_MIDDLE = 60;
        const float TIME_NOTOUCH = 5.1f;
        const float TIME_LOOP_START = 0.1f;
        /// <summary>
        /// Blend time passed as both arguments whenever StartIdleVariation restarts the idle motion
        /// outside the loop states.
        /// </summary>
        const float IDLE_MIX_SECOND = 0.2f;
        const DyFxManager.eType SWYPE_EFFECT = DyFxManager.eType.TOUCH_HEART;
        /// <summary>
        /// Minimum gap between heart effect bursts; for 0.2 seconds after a burst, UpdateEffect
        /// only counts the timer down.
        /// </summary>
        const float SWYPE_EFFECT_INTERVAL = 0.2f;

        /// <summary> 部位の数 </summary>
        static int TOUCH_POINT_COUNT = (int)eTouchPoint.COUNT;

        /// <summary> コミュシーンクラス </summary>
        CommuSingleScene m_scene = null;
        /// <summary> タッチの更新処理 </summary>
        System.Func<bool> m_updateTouch;
        /// <summary> プレイヤーインスタンス </summary>
        DyPlayer m_player;
        /// <summary> 各リアクションの発生回数 </summary>
        int[] m_reactionCount = new int[DyTalkManager.COMMU_SINGLE_REACTION_COUNT];
        /// <summary> 前回のリアクション </summary>
        DyTalkManager.eCommuSingleReaction m_prevReaction;
        /// <summary> 経過時間 </summary>
        float m_playTime = 0;
        /// <summary> 制限時間 </summary>
        float m_maxTime = 0;
        /// <summary> 操作しなかった経過時間 </summary>
        float m_noTouchTime;
        /// <summary>
        /// Time since the loop start reaction was requested; TouchUpdate_LoopReactionStart moves on
        /// to the main loop once it exceeds TIME_LOOP_START.
        /// </summary>
        float m_waitTime;
        /// <summary> 最初のフレームかどうか </summary>
        bool m_isFirstFrame;
        /// <summary> 連続のインをされているか </summary>
        bool m_isLoopTouch;
        /// <summary> 成功したかどうか </summary>
        bool m_isSuccess;
        /// <summary> タッチカウンタ </summary>
        TouchCounter[] m_touchCounter;
        /// <summary> カウント用 </summary>
        StringBuilder m_str = new StringBuilder(32);
        /// <summary> タッチの結果 </summary>
        DyPlayerManager.PartsTouchInfo m_hitInfo = new DyPlayerManager.PartsTouchInfo();

        /// <summary>
        /// Loop reaction chosen in TouchUpdate_InTime; the loop states read it without a null
        /// check, so it is set before any of them is entered.
        /// </summary>
        LoopReaction m_crntLoopReaction;
        /// <summary>
        /// Rebuilt by StartTouch in the order waist, head, breast, shoulder, keeping only entries
        /// whose start reaction exists; that order is the match priority when a swipe begins.
        /// </summary>
        List<LoopReaction> m_listLoopReaction = new List<LoopReaction>(8);

        /// <summary>
        /// Seconds left before UpdateEffect may spawn hearts again.
        /// </summary>
        float m_swypeEffectInterval = 0;
        /// <summary>
        /// Per-frame flags, indexed by eTouchPoint, telling UpdateSingleTouch which parts were hit
        /// this frame; cleared at the start of every call.
        /// </summary>
        bool[] m_isSwypePoint = new bool[TOUCH_POINT_COUNT];
        /// <summary>
        /// Whether the stroke loop SE is playing, so UpdateSwypeSe starts or stops it only on a
        /// change.
        /// </summary>
        bool m_isSwypeSe;

        /// <summary> コンストラクタ </summary>
        public DyCommuSingleManager()
        {
        }

        /// <summary> 初期化処理 </summary>
        public void Init()
        {
            // Creates the effect pools and resets the effect interval and the SE flag.
            InitEffect();

            // One counter per eTouchPoint value below COUNT; the touch states index this array
            // directly, so Init has to run before StartTouch.
            m_touchCounter = new TouchCounter[TOUCH_POINT_COUNT];
            for (int i = 0; i < m_touchCounter.Length; i++)
            {
                m_touchCounter[i] = new TouchCounter();
            }
        }

        /// <summary> 終了処理 </summary>
        public void Final()
        {
            // Final uses m_player, which is only assigned at the end of StartTouch.
            FinalEffect();

            m_player.PlayerHit.DestroyHitObj();
            // Turns back on the whole-body collider that StartTouch switched off while the
            // per-part hit objects existed.
            m_player.PlayerHit.SetActiveWholeCollider(true);

            m_touchCounter = null;
        }

        /// <summary> タッチ開始 </summary>
        public void StartTouch()
        {
            // Idle is the entry state; m_isFirstFrame below lets Idle accept a finger that is
            // already down, not only a newly begun touch.
            m_updateTouch = TouchUpdate_Idle;
            m_scene = TransitionRoot.crnt as CommuSingleScene;

            m_isFirstFrame = true;

            m_scene.Tokimeki = 0;
            m_playTime = 0;
            // Time limit from the school config; UpdateTime counts m_playTime up toward it.
            m_maxTime = Database.Instance.school.schoolConfig.commuSingleTime;
            m_noTouchTime = 0;
            System.Array.Clear(m_reactionCount, 0, m_reactionCount.Length);

            // Cleared first so that repeated StartTouch calls do not keep old entries.
            m_listLoopReaction.Clear();
            if (IsValidReaction(DyTalkManager.eCommuSingleReaction.START_WAIST))
            {
                LoopReaction Reaction = new LoopReaction();
                Reaction.m_startReaction = DyTalkManager.eCommuSingleReaction.START_WAIST;
                Reaction.m_loopReaction = DyTalkManager.eCommuSingleReaction.LOOP_WAIST;
                Reaction.m_endReaction = DyTalkManager.eCommuSingleReaction.END_WAIST;
                Reaction.m_startFunc = (hitInfo) =>
                {
                    // The |= does not short-circuit, so both sides are passed to SetHitObjFlag;
                    // the waist matches if either returns true.
                    bool flag = hitInfo.SetHitObjFlag("hit_stomack_l");
                    flag |= hitInfo.SetHitObjFlag("hit_stomack_r");
                    return flag;
                };
                // The same test is used while the loop runs.
                Reaction.m_updateFunc = Reaction.m_startFunc;
                m_listLoopReaction.Add(Reaction);
            }

            if (IsValidReaction(DyTalkManager.eCommuSingleReaction.START_HEAD))
            {
                LoopReaction Reaction = new LoopReaction();
                Reaction.m_startReaction = DyTalkManager.eCommuSingleReaction.START_HEAD;
                Reaction.m_loopReaction = DyTalkManager.eCommuSingleReaction.LOOP_HEAD;
                Reaction.m_endReaction = DyTalkManager.eCommuSingleReaction.END_HEAD;
                Reaction.m_startFunc = (hitInfo) =>
                {
                    return hitInfo.SetHitObjFlag("hit_head");
                };
                // While looping, the head uses Reaction_UpdateHead, which also turns the neck
                // toward the touch.
                Reaction.m_updateFunc = new System.Func<DyPlayerManager.PartsTouchInfo, bool>(Reaction_UpdateHead);
                m_listLoopReaction.Add(Reaction);
            }

            if (IsValidReaction(DyTalkManager.eCommuSingleReaction.START_BREAST))
            {
                LoopReaction Reaction = new LoopReaction();
                Reaction.m_startReaction = DyTalkManager.eCommuSingleReaction.START_BREAST;
                Reaction.m_loopReaction = DyTalkManager.eCommuSingleReaction.LOOP_BREAST;
                Reaction.m_endReaction = DyTalkManager.eCommuSingleReaction.END_BREAST;
                Reaction.m_startFunc = (hitInfo) =>
                {
                    return hitInfo.SetHitObjFlag("hit_breast");
                };
                Reaction.m_updateFunc = Reaction.m_startFunc;
                m_listLoopReaction.Add(Reaction);
            }

            if (IsValidReaction(DyTalkManager.eCommuSingleReaction.START_SHOULDER))
            {
                LoopReaction Reaction = new LoopReaction();
                Reaction.m_startReaction = DyTalkManager.eCommuSingleReaction.START_SHOULDER;
                Reaction.m_loopReaction = DyTalkManager.eCommuSingleReaction.LOOP_SHOULDER;
                Reaction.m_endReaction = DyTalkManager.eCommuSingleReaction.END_SHOULDER;
                Reaction.m_startFunc = (hitInfo) =>
                {
                    // The non-short-circuit | passes all four shoulder and arm names to
                    // SetHitObjFlag, so none is skipped once an earlier one returns true.
                    bool flag = hitInfo.SetHitObjFlag("hit_shoulder_l") | hitInfo.SetHitObjFlag("hit_shoulder_r");
                    flag |= hitInfo.SetHitObjFlag("hit_arm_l") | hitInfo.SetHitObjFlag("hit_arm_r");
                    return flag;
                };
                Reaction.m_updateFunc = Reaction.m_startFunc;
                m_listLoopReaction.Add(Reaction);
            }

            // No loop reaction is active until a swipe matches one.
            m_crntLoopReaction = null;

            DyCameraControl cameraControl = DyScene.Instance.CameraControl;
            cameraControl.Mode = DyCameraControl.eMode.STOP;
            DyScene.Instance.FxManager.Touch.IsBusy = false;

            // 先頭のメンバーのヒットを生成
            DyGroupSetting.GroupState state = DyScene.Instance.SelectGroupState;
            DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
            // Only Member[0] gets hit objects; its whole-body collider is turned off while they
            // are used, and Final reverses both steps.
            DyPlayer player = playerManager.GetPlayerScript(state.Member[0]);
            playerManager.InstantiateHitObj(player.PlayerHit);
            player.PlayerHit.SetActiveWholeCollider(false);

            if (!player.IsBusyIdleVariation)
            {
                player.StartIdleVariation(IDLE_MIX_SECOND, IDLE_MIX_SECOND);
            }

            // The talk manager reports gauge changes through UpdateGauge and runs ResultPopup as
            // its result step.
            DyScene.Instance.TalkManager.SetGaugeCallback(UpdateGauge);

            DyScene.Instance.TalkManager.SetResultCallback(ResultPopup);

            m_player = player;
        }

        /// <summary> タッチの更新 </summary>
        public bool UpdateTouch()
        {
            // Delegates to the current state; only TouchUpdate_Finish returns true, so true means
            // the session is over.
            if (m_updateTouch())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Result coroutine. On success it first sends the communication result for the character
        /// and waits for it; in both cases it formats the message with the character's first name,
        /// opens a single OK popup, and finishes only after that popup closes.
        /// </summary>
        System.Collections.IEnumerator ResultPopup()
        {
            string message = null;
            if (m_isSuccess)
            {
                DyTalkManager talkManager = DyScene.Instance.TalkManager;
                // This class is not a MonoBehaviour, so the request coroutine is started on the
                // talk manager; the yield waits for the request before the success message is
                // chosen.
                yield return talkManager.StartCoroutine(NetController.Instance.CoroutineRequest(new NetSchoolCommunicationResult(m_player.CharacterID)));
                message = Singleton<MessageManager>.Instance.GetMessage("day", "commusingle_result_good");
            }
            else
            {
                message = Singleton<MessageManager>.Instance.GetMessage("day", "commusingle_result_bad");
            }
            message = string.Format(message, Database.Instance.chara.GetFirstName(m_player.CharacterID));

            bool isClose = false;
            var popup = GameManager.Instance.systemPopup;
            popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
            popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
            popup.SetupText(null, message);
            popup.Open();
            // The handler removes itself from the shared system popup, then releases the wait loop
            // below.
            popup.onClosed = () =>
            {
                popup.onClosed = null;
                isClose = true;
            };

            while (!isClose) yield return null;
        }

        /// <summary> タッチ 何もしてない状態 </summary>
        bool TouchUpdate_Idle()
        {
            // 時間判定 
            UpdateTime();
            // The session ends when the scene reports finish, the gauge is full, or time is up;
            // e.g. with a 30 s limit, a play time of 30.01 ends it.
            bool isFinish = m_scene.IsFinish;
            isFinish |= m_scene.Tokimeki >= TOKIMEKI_MAX;
            isFinish |= m_playTime > m_maxTime;
            if (isFinish)
            {
                GotoFinish();
                return false;
            }
            
            // A pinch takes priority over part touches and switches straight to the reaction
            // state.
            if (CheckPinch()) return false;

            // パーツ判定
            if (!LanbeTix.Utility.IsPointerOverGameObject())
            {
                // Touches over UI objects are ignored; otherwise the first hit that just began, or
                // any hit on the first frame after entering Idle, hides the end button and starts
                // tracking.
                DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
                playerManager.CheckTouch(ref m_hitInfo);
                for (int i = 0; i < m_hitInfo.hitList.Count; i++)
                {
                    DyPlayerManager.PartsTouchInfo.HitData data = m_hitInfo.hitList[i];
                    if (data.touch.isBegan || m_isFirstFrame)
                    {
                        m_scene.SetActiveEndButton(false);
                        DyCameraControl cameraControl = DyScene.Instance.CameraControl;
                        cameraControl.Mode = DyCameraControl.eMode.STOP;
                        // Clears swipe and tap history so timings from before the idle period do
                        // not carry into the new tracking.
                        ResetSingleTouch();
                        m_updateTouch = TouchUpdate_InTime;
                        break;
                    }
                }
            }


            m_isFirstFrame = false;
            return false;
        }

        /// <summary>
        /// Main tracking state: each call advances time, refreshes hits, feeds the part counters
        /// and heart effects, then picks a part reaction, a return to Idle when nothing is touched,
        /// or a loop reaction when a swipe is under way.
        /// </summary>
        bool TouchUpdate_InTime()
        {
            // 時間判定 
            UpdateTime();
            
            // パーツ判定
            DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
            playerManager.CheckTouch(ref m_hitInfo);
            // Must run before the counter scan below, since it sets this frame's tap and swipe
            // state.
            UpdateSingleTouch(m_hitInfo);

            // タッチ地点エフェクト
            UpdateEffect(m_hitInfo);

            if (CheckPinch()) return false;

            DyTalkManager.eCommuSingleReaction crntReaction = DyTalkManager.eCommuSingleReaction.INIT;
            bool isSwype = false;
            // Counters are scanned in eTouchPoint order, so when several parts are active the
            // first one with a defined reaction wins, e.g. a head tap beats a breast swipe.
            // isSwype only collects parts scanned before a match.
            for (int i = 0; i < m_touchCounter.Length; i++)
            {
                TouchCounter counter = m_touchCounter[i];
                var reaction = GetReactionFromTouchCounter(counter, (eTouchPoint)i);
                if (reaction != DyTalkManager.eCommuSingleReaction.INIT)
                {
                    if (DyTalkManager.IsCommuSingleTapReaction(reaction))
                    {
                        // Tap reactions get the tap effect at the position where the short touch
                        // ended.
                        TapEffect(counter.TapPos);
                    }

                    crntReaction = reaction;
                    break;
                }

                isSwype |= counter.IsSwype;
            }

            if (crntReaction != DyTalkManager.eCommuSingleReaction.INIT)
            {
                // If the talk manager refuses the reaction, the state stays here and tries again
                // on the next call.
                if (CallReaction(crntReaction, false))
                {
                    m_updateTouch = TouchUpdate_Reaction;
                }
            }
            else if (!m_hitInfo.IsTouch)
            {
                // With no touch left, show the end button and return to Idle, which will accept
                // the next hit as if on its first frame.
                m_scene.SetActiveEndButton(true);
                m_isFirstFrame = true;
                m_updateTouch = TouchUpdate_Idle;
            }
            else if (isSwype)
            {
                // A swipe with no direct part reaction: the first loop reaction in list order
                // whose start test accepts the current hits takes over.
                for (int i = 0; i < m_listLoopReaction.Count; i++)
                {
                    LoopReaction Reaction = m_listLoopReaction[i];
                    if (Reaction.m_startFunc(m_hitInfo))
                    {
                        m_crntLoopReaction = Reaction;
                        m_updateTouch = TouchUpdate_LoopReactionInit;
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Waits for the talk manager's reaction to end, keeping the touch icon hidden and the
        /// stroke SE off, then restores idle motion, clears the speech bubble, shows the end button
        /// and icon and goes back to Idle.
        /// </summary>
        bool TouchUpdate_Reaction()
        {
            m_scene.SetActiveTouchIcon(false);

            UpdateSwypeSe(false);

            DyTalkManager talkManager = DyScene.Instance.TalkManager;
            if (!talkManager.IsInCommuSingleReaction)
            {
                if (!m_player.IsBusyIdleVariation)
                {
                    m_player.StartIdleVariation(IDLE_MIX_SECOND, IDLE_MIX_SECOND);
                }

                talkManager.ClearFukidashi();
                m_scene.SetActiveEndButton(true);
                m_scene.SetActiveTouchIcon(true);
                // A finger still held after the reaction is picked up again by Idle without being
                // lifted.
                m_isFirstFrame = true;
                m_updateTouch = TouchUpdate_Idle;
            }
            return false;
        }

        /// <summary>
        /// Resets the loop latch and timer, requests the start reaction, and hands over to the
        /// short start delay.
        /// </summary>
        bool TouchUpdate_LoopReactionInit()
        {
            m_waitTime = 0;
            m_isLoopTouch = false;
            CallReaction(m_crntLoopReaction.m_startReaction, false, false);
            m_updateTouch = TouchUpdate_LoopReactionStart;
            return false;
        }
        /// <summary>
        /// Still advances the session timer, but reads no touches until the accumulated delta
        /// passes TIME_LOOP_START.
        /// </summary>
        bool TouchUpdate_LoopReactionStart()
        {
            UpdateTime();
            m_waitTime += TimeWrapper.deltaTime;
            if (m_waitTime > TIME_LOOP_START)
            {
                m_updateTouch = TouchUpdate_LoopReactionMain;
            }
            return false;
        }

        /// <summary>
        /// m_isLoopTouch latches true whenever the update test matches, and is consumed each time
        /// the talk manager is idle: a latched touch replays the loop reaction, while no touch
        /// either returns to tracking or plays the end reaction.
        /// </summary>
        bool TouchUpdate_LoopReactionMain()
        {
            // 時間判定 
            UpdateTime();

            DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
            playerManager.CheckTouch(ref m_hitInfo);

            // タッチして、リアクションが一致したかどうか
            if (m_crntLoopReaction.m_updateFunc(m_hitInfo))
            {
                m_isLoopTouch = true;
            }
            UpdateEffect(m_hitInfo);

            // A full gauge or expired time ends the session from inside the loop as well.
            if (m_scene.Tokimeki >= TOKIMEKI_MAX || m_playTime > m_maxTime)
            {
                GotoFinish();
                return false;
            }

            if (CheckPinch()) return false;

            // スワイプを止めた場合はエンドループへ
            if ((m_crntLoopReaction.m_loopReaction == DyTalkManager.eCommuSingleReaction.INIT || m_prevReaction == m_crntLoopReaction.m_loopReaction) && !m_hitInfo.IsTouch)
            {
                // Lifting every finger once the loop reaction has played, or when there is none,
                // ends the loop at once, without waiting for the current reaction.
                CallReaction(m_crntLoopReaction.m_endReaction, false, false);
                m_updateTouch = TouchUpdate_Reaction;
            }
            else
            {
                // リアクション再生中はパーツ判定破棄
                DyTalkManager talkManager = DyScene.Instance.TalkManager;
                if (!talkManager.IsInCommuSingleReaction)
                {
                    if (!m_isLoopTouch)
                    {
                        // The loop never got past its start reaction, so it returns to tracking
                        // without an end reaction, using the shorter TIME_LOOP_START blend.
                        if (m_prevReaction == m_crntLoopReaction.m_startReaction)
                        {
                            talkManager.ClearFukidashi();

                            if (!m_player.IsBusyIdleVariation)
                            {
                                m_player.StartIdleVariation(TIME_LOOP_START, TIME_LOOP_START);
                            }

                            m_updateTouch = TouchUpdate_InTime;
                        }
                        else
                        {
                            CallReaction(m_crntLoopReaction.m_endReaction, false, false);
                            m_updateTouch = TouchUpdate_Reaction;
                        }
                    }
                    else
                    {
                        // Consumes the latch and plays the loop reaction again while the stroke
                        // continues.
                        m_isLoopTouch = false;
                        CallReaction(m_crntLoopReaction.m_loopReaction, false, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stops the stroke SE and decides success only by a full gauge, so time running out or a
        /// scene finish with a lower gauge counts as failure; then starts the matching result UI.
        /// </summary>
        void GotoFinish()
        {
            UpdateSwypeSe(false);

            m_isSuccess = m_scene.Tokimeki >= TOKIMEKI_MAX;

            if (m_isSuccess)
            {
                TransitionRoot.ChangeTransition(UIAssetManager.Type.CommuSingleSuccess, true);
            }
            else
            {
                TransitionRoot.ChangeTransition(UIAssetManager.Type.CommuSingleFailed, true);
            }
            m_updateTouch = TouchUpdate_Result;
        }

        bool TouchUpdate_Result()
        {
            // Waits until the current transition has left the CommuSingle UI and is no longer
            // running, then plays RESULT00 on success or RESULT01 otherwise, switches to the movie
            // UI and marks touch effects busy.
            if ((TransitionRoot.crnt.transitionName != UIAssetManager.Type.CommuSingle) && !TransitionRoot.crnt.IsExecTransition)
            {
                // シーンを見ていたら
                DyTalkManager talkManager = DyScene.Instance.TalkManager;
                DyTalkManager.eCommuSingleReaction type = DyTalkManager.eCommuSingleReaction.RESULT01;
                if (m_isSuccess)
                {
                    type = DyTalkManager.eCommuSingleReaction.RESULT00;
                }
                talkManager.SetCommuSingleReaction(type, true);
                m_updateTouch = TouchUpdate_Finish;
                TransitionRoot.ChangeTransition(UIAssetManager.Type.CmnMovie, true);

                DyScene.Instance.FxManager.Touch.IsBusy = true;
            }
            return false;
        }

        /// <summary>
        /// Reports completion once the result reaction is no longer playing.
        /// </summary>
        bool TouchUpdate_Finish()
        {
            DyTalkManager talkManager = DyScene.Instance.TalkManager;
            if (!talkManager.IsInCommuSingleReaction)
            {
                return true;
            }

            return false;
        }

        /// <summary> ほおへのリアクションの更新処理 </summary>
        bool Reaction_UpdateCheek(DyPlayerManager.PartsTouchInfo hitInfo)
        {
            bool flag = hitInfo.SetHitObjFlag("hit_cheek_l") & hitInfo.SetHitObjFlag("hit_cheek_r");

            // The cheek test passes only with at least two simultaneous touches.
            flag = hitInfo.TouchCount >= 2;
            if (flag)
            {
                // Midpoint of the first two touches; x is its offset from the screen centre as a
                // fraction of width, so -0.5..0.5. Example: width 1920 and midpoint 1440 give
                // 0.25, so the second angle is -25.
                Vector3 pos = (hitInfo.hitList[0].touch.nativePosition + hitInfo.hitList[1].touch.nativePosition) * 0.5f;

                float x = pos.x / Screen.width - 0.5f;



                m_player.NeckRoll.RollSpeedRate = 3;
                m_player.NeckRoll.SetDirectAngle(0, -x * 100, 0, 0, 0);
            }

            // When nothing is touched, the neck roll speed returns to 1 and the neck is released.
            if (!m_hitInfo.IsTouch)
            {
                m_player.NeckRoll.RollSpeedRate = 1;
                m_player.NeckRoll.Clear();
            }

            return flag;
        }

        /// <summary> 頭へのリアクションの更新処理 </summary>
        bool Reaction_UpdateHead(DyPlayerManager.PartsTouchInfo hitInfo)
        {
            bool flag = hitInfo.SetHitObjFlag("hit_head");
            if (flag)
            {
                // The neck follows the mean of all touch positions while the head test passes.
                Vector3 pos = Vector3.zero;

                for (int i = 0; i < hitInfo.hitList.Count; i++)
                {
                    var d = hitInfo.hitList[i];
                    pos += d.touch.nativePosition;
                }

                pos *= 1.0f / hitInfo.hitList.Count;

                // Example: mean x 480 on a 1920 wide screen gives -0.25, so the third angle is -5;
                // the range is -10..10.
                float x = pos.x / Screen.width - 0.5f;
                m_player.NeckRoll.SetDirectAngle(0, 0, x * 20, 0, 0);
            }
            else
            {
                m_player.NeckRoll.Clear();
            }

            return flag;
        }

        /// <summary> ピンチ判定 </summary>
        bool CheckPinch()
        {
            // A PinchRatio below 1 counts as a pinch; the state switches to Reaction even if the
            // pinch reaction was refused, and Reaction then returns to Idle on its next call.
            if (InputManager.Instance.PinchRatio < 1)
            {
                CallReaction(DyTalkManager.eCommuSingleReaction.PINCH_SHOULDER, false);
                m_updateTouch = TouchUpdate_Reaction;
                return true;
            }
            return false;
        }

        /// <summary> エフェクト初期化 </summary>
        void InitEffect()
        {
            // Ten heart effects and one tap effect are pooled.
            DyScene.Instance.FxManager.CreatePool(DyFxManager.eType.TOUCH_HEART, 10);
            DyScene.Instance.FxManager.CreatePool(DyFxManager.eType.TOUCH_TAP, 1);
            m_swypeEffectInterval = 0;
            m_isSwypeSe = false;
        }

        /// <summary> エフェクト終了 </summary>
        void FinalEffect()
        {
            DyScene.Instance.FxManager.DisposePool(DyFxManager.eType.TOUCH_HEART);
            DyScene.Instance.FxManager.DisposePool(DyFxManager.eType.TOUCH_TAP);
        }

        /// <summary> スワイプエフェクトの更新 </summary>
        void UpdateEffect(DyPlayerManager.PartsTouchInfo info)
        {
            // While the interval runs, calls only count it down and leave the SE state unchanged.
            if (m_swypeEffectInterval > 0)
            {
                m_swypeEffectInterval -= TimeWrapper.deltaTime;
                return;
            }

            bool on = false;
            for (int i = 0; i < info.hitList.Count; i++)
            {
                DyPlayerManager.PartsTouchInfo.HitData d = info.hitList[i];
                // Only flagged hits spawn hearts.
                if (d.flag == false) continue;

                var effect = DyScene.Instance.FxManager.Alloc(DyFxManager.eType.TOUCH_HEART);
                // With the pool empty, the call stops here and leaves the stroke SE as it was.
                if (effect == null) return;

                Vector3 screen = d.touch.nativePosition;
                // Unity's ScreenToWorldPoint reads z as the distance from the camera, so the
                // effect appears 0.4 units in front of the main camera.
                screen.z = 0.4f;
                Vector3 pos = Camera.main.ScreenToWorldPoint(screen);
                effect.transform.position = pos;
                effect.isFreeInKill = true;
                effect.Play();

                // One burst may place a heart for each flagged hit before the interval starts
                // again.
                m_swypeEffectInterval = SWYPE_EFFECT_INTERVAL;
                on = true;
            } // for (info.hitList

            UpdateSwypeSe(on);
        }

        /// <summary>
        /// Starts the loop SE on channel 0 only when it goes from off to on, and stops it only when
        /// it goes from on to off, so it can be called every frame.
        /// </summary>
        void UpdateSwypeSe(bool on)
        {
            if (on)
            {
                if (!m_isSwypeSe)
                {
                    GameSound.PlayLoopSE(GameSound.SeID.Chara_Stroke, 0);
                    m_isSwypeSe = true;
                }
            }
            else
            {
                if (m_isSwypeSe)
                {
                    GameSound.StopLoopSE(0);
                    m_isSwypeSe = false;
                }
            }
        }

        void TapEffect(Vector3 screenPos)
        {
            var effect = DyScene.Instance.FxManager.Alloc(DyFxManager.eType.TOUCH_TAP);
            if (effect == null) return;

            screenPos.z = 0.4f;
            Vector3 pos = Camera.main.ScreenToWorldPoint(screenPos);
            effect.transform.position = pos;
            effect.isFreeInKill = true;
            effect.Play();

            // Plays the clap, removes any heart effects and stops the stroke SE.
            GameSound.PlaySE(GameSound.SeID.Chara_Clap, -1);

            DyScene.Instance.FxManager.Clear(DyFxManager.eType.TOUCH_HEART);
            UpdateSwypeSe(false);
        }

        /// <summary> リアクションの再生 </summary>
        bool CallReaction(DyTalkManager.eCommuSingleReaction reaction, bool enableTapSkip, bool isCountUp = true)
        {
            // INIT stands for no reaction and is never played.
            if (reaction == DyTalkManager.eCommuSingleReaction.INIT) return false;

            DyTalkManager talkManager = DyScene.Instance.TalkManager;
            // Only accepted reactions are counted, become m_prevReaction, which the loop states
            // compare against, and reset the no-touch timer.
            if (talkManager.SetCommuSingleReaction(reaction, true))
            {
                m_reactionCount[(int)reaction]++;
                m_prevReaction = reaction;
                m_noTouchTime = 0;
                return true;
            }

            return false;
        }

        /// <summary> 指定したリアクションがあるかどうか返す </summary>
        bool IsValidReaction(DyTalkManager.eCommuSingleReaction reaction)
        {
            DyTalkManager talkManager = DyScene.Instance.TalkManager;
            return talkManager.IsExistCommuSingleReaction(reaction);
        }

        /// <summary> 各時間の更新 </summary>
        void UpdateTime()
        {
            // Both timers advance by the frame delta; the display shows whole seconds left,
            // truncated and not below 0, e.g. a limit of 30 and play time 12.7 show 17.
            float deltaTime = TimeWrapper.deltaTime;
            m_playTime += deltaTime;
            m_noTouchTime += deltaTime;

            int val = (int)(m_maxTime - m_playTime);
            val = Mathf.Max(val, 0);
            m_scene.SetTimer(val);
        }

        /// <summary> つまむ用の処理 </summary>
        void UpdateSingleTouch(DyPlayerManager.PartsTouchInfo info)
        {
            // Tap flags last one frame; the swipe timers carry over between calls.
            for (int i = 0; i < m_touchCounter.Length; i++)
            {
                m_touchCounter[i].ResetTap();
            }
            System.Array.Clear(m_isSwypePoint, 0, m_isSwypePoint.Length);

            for (int i = 0; i < info.hitList.Count; i++)
            {
                DyPlayerManager.PartsTouchInfo.HitData d = info.hitList[i];
                if (d.IsHit)
                {
                    GameObject obj = d.GetObj();
                    eTouchPoint touchPoint = eTouchPoint.NONE;
                    // hit_stomack_c is matched exactly before the general hit_stomack_ check, so
                    // the centre maps to STOMACH and the sides to WAIST; names that match nothing
                    // are ignored.
                    if (obj.name.Equals("hit_head"))
                    {
                        touchPoint = eTouchPoint.HEAD;
                    }
                    else if (obj.name.Contains("hit_cheek_"))
                    {
                        touchPoint = eTouchPoint.CHEEK;
                    }
                    else if (obj.name.Equals("hit_breast"))
                    {
                        touchPoint = eTouchPoint.BREAST;
                    }
                    else if (obj.name.Contains("hit_shoulder_") || obj.name.Contains("hit_arm_"))
                    {
                        touchPoint = eTouchPoint.SHOULDER;
                    }
                    else if (obj.name.Equals("hit_stomack_c"))
                    {
                        touchPoint = eTouchPoint.STOMACH;
                    }
                    else if (obj.name.Contains("hit_stomack_"))
                    {
                        touchPoint = eTouchPoint.WAIST;
                    }

                    if(touchPoint != eTouchPoint.NONE)
                    {
                        m_isSwypePoint[(int)touchPoint] = true;
                        // Marks the part as touched this frame and lets its counter check for a
                        // tap.
                        m_touchCounter[(int)touchPoint].UpdateTap(d.touch);
                    }
                }
            }

            // スワイプによる状況確認
            float delta = TimeWrapper.deltaTime;
            for (int i = 0; i < DyCommuSingleManager.TOUCH_POINT_COUNT; i++)
            {
                // Every part's swipe timer advances, including untouched ones, so their gap timers
                // keep running.
                m_touchCounter[i].UpdateSwype(delta, m_isSwypePoint[i]);
            }
        }

        /// <summary> つまむ処理をリセットする </summary>
        void ResetSingleTouch()
        {
            // Clears both the swipe timers and the tap flags of every part.
            for (int i = 0; i < m_touchCounter.Length; i++)
            {
                m_touchCounter[i].ResetSwype();
                m_touchCounter[i].ResetTap();
            }
        }

        /// <summary> タッチカウンタから号令に変換 </summary>
        DyTalkManager.eCommuSingleReaction GetReactionFromTouchCounter(TouchCounter tc,eTouchPoint point)
        {
            // Builds a reaction name from a prefix and the part name, with taps taking precedence:
            // a short touch on CHEEK gives "TAP_CHEEK". The name is used only if
            // eCommuSingleReaction defines exactly that name; otherwise INIT is returned and the
            // part is skipped.
            DyTalkManager.eCommuSingleReaction reaction = DyTalkManager.eCommuSingleReaction.INIT;
            // One builder is reused across calls.
            m_str.Clear();

            if (tc.IsTap)
            {
                m_str.Append("TAP_");
                m_str.Append(point.ToString());
            }
            else if (tc.IsSwype)
            {
                m_str.Append("SWYPE_");
                m_str.Append(point.ToString());
            }
            else
            {
                return reaction;
            }

            var str = m_str.ToString();
            if(System.Enum.IsDefined(typeof(DyTalkManager.eCommuSingleReaction), str))
            {
                reaction = (DyTalkManager.eCommuSingleReaction)System.Enum.Parse(typeof(DyTalkManager.eCommuSingleReaction), str);
            }

            return reaction;
        }

        /// <summary>
        /// Gauge callback from the talk manager; it does nothing until StartTouch sets m_scene.
        /// Example: 95 plus 10 is clamped to 100, which ends the session on the next Idle or loop
        /// check.
        /// </summary>
        void UpdateGauge(float move)
        {
            if(m_scene != null)
            {
                m_scene.Tokimeki += move;
                m_scene.Tokimeki = Mathf.Clamp(m_scene.Tokimeki, 0, TOKIMEKI_MAX);
            }
        }

        /// <summary>
        /// Declaration order sets the scan priority, values index the counters, and names form the
        /// reaction names; COUNT sizes the arrays, and NONE is never used as an index.
        /// </summary>
        enum eTouchPoint
        {
            HEAD,
            CHEEK,
            BREAST,
            SHOULDER,
            STOMACH,
            WAIST,
            COUNT,
            NONE = -1,
        }

        /// <summary> タッチの種類によってカウントするクラス </summary>
        class TouchCounter
        {
            /// <summary>
            /// 0.2 s is the longest press that still counts as a tap, the touch time a swipe must
            /// exceed, and the gap after which an interrupted touch is forgotten.
            /// </summary>
            const float EMPTY_LIMIT = 0.2f;

            Vector3 m_tapPos;
            float m_touchTime;
            float m_emptyTime;
            bool m_isTap;

            public TouchCounter()
            {

            }

            public void ResetSwype()
            {
                m_touchTime = m_emptyTime = 0;
            }

            /// <summary>
            /// Gaps shorter than EMPTY_LIMIT are folded into the touch time. Example: touch 0.15 s,
            /// gap 0.1 s, then one 0.016 s frame of touch gives 0.266, which is a swipe; a 0.2 s
            /// gap resets both timers.
            /// </summary>
            public void UpdateSwype(float delta, bool isTouch)
            {
                if (isTouch)
                {
                    m_touchTime += delta;
                    m_touchTime += m_emptyTime;
                    m_emptyTime = 0;
                }
                else if (m_touchTime > 0)
                {
                    m_emptyTime += delta;
                    if (m_emptyTime >= EMPTY_LIMIT)
                    {
                        m_touchTime = 0;
                        m_emptyTime = 0;
                    }
                }
            }

            public void ResetTap()
            {
                m_isTap = false;
            }

            /// <summary>
            /// Once a tap is found, later touches in the same frame are ignored; a touch ending
            /// after more than EMPTY_LIMIT is not a tap.
            /// </summary>
            public void UpdateTap(TouchInfo ti)
            {
                if (m_isTap) return;

                if (ti.isEnded)
                {
                    m_isTap = ti.touchedTime <= EMPTY_LIMIT;
                    // The position is stored for any ended touch, even one too long to count as a
                    // tap.
                    m_tapPos = ti.nativePosition;
                }
            }

            /// <summary> タッチの経過時間 </summary>
            public float TouchTime
            {
                get { return m_touchTime; }
            }

            /// <summary> タッチされているかどうか </summary>
            public bool IsTouch
            {
                get { return m_touchTime > 0; }
            }

            /// <summary> スワイプ中かどうか </summary>
            public bool IsSwype
            {
                // A swipe needs more than EMPTY_LIMIT of touch time.
                get { return IsTouch ? m_touchTime > EMPTY_LIMIT : false; }
            }

            public bool IsTap
            {
                get { return m_isTap; }
            }

            public Vector3 TapPos
            {
                get { return m_tapPos; }
            }
        }

        /// <summary> ループ会話のインスタンス </summary>
        private class LoopReaction
        {
            /// <summary> 開始リアクション </summary>
            public DyTalkManager.eCommuSingleReaction m_startReaction;
            /// <summary> ループリアクション </summary>
            public DyTalkManager.eCommuSingleReaction m_loopReaction;
            /// <summary> 終了リアクション </summary>
            public DyTalkManager.eCommuSingleReaction m_endReaction;
            /// <summary> ループに使える部分の判定関数 </summary>
            public System.Func<DyPlayerManager.PartsTouchInfo, bool> m_startFunc;
            /// <summary> ループ中の部分の判定関数 </summary>
            public System.Func<DyPlayerManager.PartsTouchInfo, bool> m_updateFunc;
        }
    }
}
