/*
 * Runs a tap-driven cleaning minigame. Entry loads the message bank, the settings asset and the
 * scheduler script, and then hands off to CoroutineMain. CoroutineMain loads the guide and
 * countdown UIs, plays READY, runs the countdown, opens the game scene and starts the character
 * coroutine. Each frame, Update_Play turns taps into camera travel from the start camera point to
 * the goal camera point, while CoroutineCharacter walks the player along its own route on a timer.
 * Camera mode pauses both. Reaching the camera goal leads to the result sections, a server result
 * popup and cleanup.
 */
namespace LandeLor.Game.Dy
{
    using System.Collections;
    using UnityEngine;
    using LanbeTix;
    using LandeLor.Game.Common;
    using LandeLor.Net;

    // 掃除
    public class DyActiveCleaning : DyActiveEventBase
    {
        private DyActiveCleaningSetting m_setting;
        private ActiveCleaningScene m_scene;
        private ActiveGuideBase m_guide;
        private ActiveGuideBase m_countDown;
        /// <summary>
        /// Kept so CoroutineResult can stop the walk early; CoroutineCharacter sets it back to null
        /// when the walk ends, and IsCharaGoal reads that null.
        /// </summary>
        private IEnumerator m_charaCoroutine;
        /// <summary>
        /// While true, UpdateTouch is skipped and CoroutineCharacter only waits, so neither the
        /// camera nor the character moves.
        /// </summary>
        private bool m_isCameraMode;
        private Transform m_cameraStart;
        private Transform m_cameraGoal;
        /// <summary>
        /// Camera travel speed in world units per second; brake lowers it over time and each tap
        /// raises it.
        /// </summary>
        private float m_speed;
        private float m_distance;
        /// <summary>
        /// Fraction of the camera path covered, from 0 to 1; reaching 1 ends play.
        /// </summary>
        private float m_weight;
        private Transform m_charaStart;
        private Transform m_charaGoal;
        private DyActiveCleaningSetting.MoveSetting m_charaMove;
        /// <summary>
        /// Fraction of the character's time budget used, from 0 to 1; the move curve maps it to a
        /// path fraction.
        /// </summary>
        private float m_charaWeight;
        /// <summary>
        /// Per-second step of m_charaWeight, taken from the move setting's second; for example 8
        /// seconds gives 0.125 per second.
        /// </summary>
        private float m_charaSpeed;
        private bool m_isCharaGoal;
        /// <summary>
        /// Camera pose saved when camera mode is entered and restored when it is left.
        /// </summary>
        private Vector3 m_cameraPos;
        private Quaternion m_cameraRot;

        protected override IEnumerator ExecuteEntryTransition()
        {
            // イベント開始
            var es = DyScene.Instance.TalkManager.Scheduler;
            // The first transition argument is treated as the character ID, and the group is built
            // from it.
            int charaID = (int)TransitionArgs[0];
            var group = new DyGroupSetting.GroupState(charaID);
            base.StartActiveEvent(es, group);

            GameManager.Instance.fullscreenFader.Fade(0.0f, 1.0f);
            IndicatorController.Instance.Show();
            if (!MessageManager.Instance.IsExistBank("pic_event_3003"))
            {
                MessageLoader.Instance.Request(MessageLoader.eSheet.pic_event_3003);
                while (MessageLoader.Instance.IsLoading)
                {
                    yield return null;
                }
            }

            // 設定ファイル読み込み
            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // The callback hands back the loaded assets; the loop polls until it does, because
            // m_setting is needed by InitTouch later.
            OpenEventSettingAssetManager.Instance.LoadStart(3003, (s) => { assets = s; });
            while (assets == null)
            {
                yield return null;
            }

            m_setting = assets.GetAssetObject("DyActiveCleaningSetting") as DyActiveCleaningSetting;

            // シーン
            m_scene = null;

            // ゲームシーン開始
            m_scheduler.Setting(m_group, m_group.CameraTrans, true);
            // The event ID depends on the group's first member, so each character can run its own
            // script.
            int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Cleaning, m_group.Member[0]);
            m_scheduler.Execute(eventID, true);
            // The scheduler calls ResultPopup when the script requests the result.
            m_scheduler.ResultCallback = this.ResultPopup;
            while (m_scheduler.IsLoading)
            {
                yield return null;
            }

            // m_player must be set here, before CoroutineMain calls Init, because InitTouch reads
            // its character ID.
            m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);

            IndicatorController.Instance.Hide();

            // イベントメイン処理
            StartCoroutine(this.CoroutineMain());
        }

        // イベントメイン処理
        private IEnumerator CoroutineMain()
        {
            // The movie UI is requested and then polled until TransitionManager returns it.
            this.NextChildTransition(UIAssetManager.Type.CmnMovie, true);
            CmnMovie cm = null;
            while (cm == null)
            {
                cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
                yield return null;
            }
            cm.ResetSetting();

            // イントロダクション
            while (m_scheduler.IsExecuting)
            {
                yield return null;
            }
            DyScene.Instance.TalkManager.ClearFukidashi(true);


            // Init runs only after the intro script ends, so the touch state starts from zero when
            // play begins.
            this.Init();

            // ガイドロード
            GameObject go = null;
            GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveCleaningGuide, (loadGO) => { go = loadGO; });
            while (go == null)
            {
                yield return null;
            }
            m_guide = go.GetComponent<ActiveGuideBase>();
            TransitionManager.SetCanvas(m_guide.gameObject);

            // カウントダウンロード
            go = null;
            GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveCleaningCountDown, (loadGO) => { go = loadGO; });
            while (go == null)
            {
                yield return null;
            }
            m_countDown = go.GetComponent<ActiveGuideBase>();
            TransitionManager.SetCanvas(m_countDown.gameObject);

            // 下画面を削除
            yield return this.ClearChildTransition();

            // ゲーム説明
            m_scheduler.ExecuteSectionInMainScript("READY");
            while (m_scheduler.IsExecuting)
            {
                yield return null;
            }

            GameManager.Instance.fullscreenFader.Fade(0.1f, 0.0f);
            while (GameManager.Instance.fullscreenFader.isFading)
            {
                yield return null;
            }

            // カウントダウン
            m_countDown.Display(-1.0f);
            while (m_countDown.IsPlaying)
            {
                yield return null;
            }

            // ゲームシーン描画
            this.NextChildTransition(UIAssetManager.Type.ActiveCleaningScene, true);
            // This polling works only because m_scene was reset to null during entry.
            while (m_scene == null)
            {
                m_scene = TransitionManager.Get(UIAssetManager.Type.ActiveCleaningScene) as ActiveCleaningScene;
                yield return null;
            }

            // カメラ切り替えコールバック
            m_scene.onClickCamera = this.OnClickCamera;

            while (m_scene.IsExecTransition)
            {
                yield return null;
            }

            // タップ指示を出す
            m_guide.Display(-1.0f);

            // ゲーム開始
            m_scheduler.ExecuteSectionInMainScript("START");

            // キャラコルーチン起動
            m_charaCoroutine = this.CoroutineCharacter();
            // The enumerator is kept in a field so that it can be stopped by reference and so that
            // IsCharaGoal can test it.
            StartCoroutine(m_charaCoroutine);

            // イベントメイン処理は毎フレーム呼び出す
            m_update = this.Update_Play;
        }

        // 終了処理
        private IEnumerator CoroutineFinish()
        {
            GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);

            // 下画面を削除
            yield return this.ClearChildTransition();

            while (GameManager.Instance.fullscreenFader.isFading)
            {
                yield return null;
            }

            // 解放処理を行う
            m_scheduler.Finish();
            while (m_scheduler.IsFinishing)
            {
                yield return null;
            }

            // 終了
            this.Finish();
        }

        /// <summary>
        /// Called every frame during play. Play ends when this class sets its finish flag or the
        /// scene reports it is finished; both conditions are evaluated each frame.
        /// </summary>
        private void Update_Play()
        {
            if (m_isFinish | m_scene.IsFinish)
            {
                this.GotoResult();
                return;
            }

            if (!m_isCameraMode)
            {
                this.UpdateTouch();
            }
        }

        /// <summary>
        /// Clearing the camera callback stops mode toggles during the result. Switching to
        /// Update_Idle keeps this method from running again and starting a second result coroutine.
        /// </summary>
        private void GotoResult()
        {
            m_scene.onClickCamera = null;
            m_update = this.Update_Idle;
            StartCoroutine(this.CoroutineResult());
        }

        // リザルト開始
        private IEnumerator CoroutineResult()
        {
            // The steps run in this order: fade, remove the guide, stop the character where it
            // stands, then restore motion speed in case camera mode had frozen it.
            GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);
            while (GameManager.Instance.fullscreenFader.isFading)
            {
                yield return null;
            }

            // ガイドを除去
            if (m_guide != null)
            {
                m_guide.Clear();
            }

            // キャラ移動を止める
            if (m_charaCoroutine != null)
            {
                StopCoroutine(m_charaCoroutine);
                m_charaCoroutine = null;
            }

            // モーションを動かす
            m_player.SetMotionSpeed(1.0f);

            // テロップが隠れるので、UIを出す
            this.NextChildTransition(UIAssetManager.Type.CmnMovie, true);

            // リザルト実行
            if (m_scheduler.IsExistSectionInMainScript("RESULT_COMMON"))
            {
                // RESULT_COMMON is optional and runs before the success or failure section only if
                // the script defines it.
                m_scheduler.ExecuteSectionInMainScript("RESULT_COMMON");
                while (m_scheduler.IsExecuting)
                {
                    yield return null;
                }
            }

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

            StartCoroutine(this.CoroutineFinish());
        }

        // イベント開始
        protected override void Init()
        {
            // Resets play time and camera mode, then rebuilds the camera and character paths from
            // the settings.
            base.Init();
            m_playTime = 0.0f;
            m_isCameraMode = false;
            this.InitTouch();
        }

        // イベント終了
        protected override void Finish()
        {
            // Frees both loaded UI prefabs; a null check covers an event that ends before they
            // were loaded.
            if (m_guide != null)
            {
                GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveCleaningGuide, m_guide.gameObject);
                m_guide = null;
            }

            if (m_countDown != null)
            {
                GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveCleaningCountDown, m_countDown.gameObject);
                m_countDown = null;
            }

            base.Finish();

            DyScene.Instance.PrevTransition(true);

            GameManager.Instance.fullscreenFader.Fade(0.0f, 0.0f);
        }

        // カメラ操作の可否
        private bool IsValidCameraControl()
        {
            // As written this returns true, so OnClickCamera always toggles.
            return true;
        }

        // リザルトポップアップ
        private IEnumerator ResultPopup()
        {
            // Get結果アイテム
            yield return this.DisplayResultUIAddSE(UIAssetManager.Type.ActiveCleaningResult);

            // Sends the result for event 3003 and the player's character, and waits for the reply
            // before building the popup.
            NetEventActiveResultEvent net = null;
            System.Collections.Generic.List<NetGetItemData> itemList = null;
            SchoolDatabase sdb = Database.Instance.school;
            net = new NetEventActiveResultEvent(3003, m_player.CharacterID, 0);
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));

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

            // The first name is formatted into the success or failure text. The popup's callback
            // then appends a get-item line only when it receives a non-null item name.
            string message = string.Format(MessageManager.Instance.GetMessage("pic_event_3003", label), Database.Instance.chara.GetFirstName(m_player.CharacterID));
            yield return this.CallResultPopup(net, itemList, (itemName) => { 
                if (itemName != null) 
                { 
                    return message + "\n" + string.Format(MessageManager.Instance.GetMessage("pic_event_3003", "active_result_get"), itemName); 
                }
                return message;
            });
        }

        // タップスタート
        private void InitTouch()
        {
            // Both paths come from scheduler points whose indices are set in the settings.
            // m_distance is the straight-line distance between the two camera points, so it
            // converts world units into path fraction.
            m_speed = 0.0f;
            m_weight = 0.0f;

            m_cameraStart = m_scheduler.GetCameraPoint(m_setting.startCamera);
            m_cameraGoal = m_scheduler.GetCameraPoint(m_setting.goalCamera);
            m_distance = (m_cameraGoal.position - m_cameraStart.position).magnitude;

            m_charaWeight = 0.0f;
            m_isCharaGoal = false;

            m_charaStart = m_scheduler.GetPoint(m_setting.startPoint);
            m_charaGoal = m_scheduler.GetPoint(m_setting.goalPoint);

            var dstCharaId = (Character.Enum)m_player.CharacterID;
            m_charaMove = m_setting.GetMoveSetting(dstCharaId);
            m_charaSpeed = 1.0f / m_charaMove.second;
        }

        // タップ更新
        private void UpdateTouch()
        {
            // Runs once per frame while camera mode is off. A touch counts as a tap only if the
            // pointer check does not flag it.
            TouchInfo touchInfo = InputManager.Instance.GetTouchInfo(0);

            bool isTap = false;
            if (touchInfo != null && !Utility.IsPointerOverGameObject())
            {
                isTap = DyConst.IsTap(touchInfo);
            }

            float deltaTime = TimeWrapper.deltaTime;

            // Brake applies continuously and speed is clamped at zero. Each tap adds accele at
            // once, capped at maxSpeed. With the defaults, five quick taps reach the cap of 0.5,
            // and speed then falls by 0.05 each second.
            m_speed -= m_setting.brake * deltaTime;
            m_speed = Mathf.Max(m_speed, 0.0f);

            if (isTap)
            {
                m_speed += m_setting.accele;
                m_speed = Mathf.Min(m_speed, m_setting.maxSpeed);

                m_guide.Exit();
            }

            float moveDistance = m_speed * deltaTime;
            // Adds this frame's travel as a fraction of the camera path. For example, at speed 0.5
            // over a distance of 10, each second adds 0.05.
            m_weight += moveDistance / m_distance;
            m_weight = Mathf.Min(m_weight, 1.0f);
            var cameraControl = DyScene.Instance.CameraControl;

            var cameraPosition = Vector3.Lerp(m_cameraStart.position, m_cameraGoal.position, m_weight);
            cameraControl.SetFixCamera(cameraPosition);

            if (m_weight >= 1.0f)
            {
                m_isFinish = true;
                // Success means the camera reached its goal while the character was still walking,
                // that is, while the character coroutine had not yet finished.
                m_isSuccess = !this.IsCharaGoal;
            }
        }

        /// <summary>
        /// Runs beside Update_Play. It advances by time, not by taps, so the character finishes
        /// after about `second` seconds spent outside camera mode.
        /// </summary>
        private IEnumerator CoroutineCharacter()
        {
            bool isFinish = false;

            while (!isFinish)
            {
                if (m_isCameraMode)
                {
                    yield return null;
                }
                else
                {
                    float prev = m_charaWeight;
                    m_charaWeight += m_charaSpeed * TimeWrapper.deltaTime;
                    m_charaWeight = Mathf.Min(m_charaWeight, 1.0f);

                    float weight = m_charaMove.curve.Evaluate(m_charaWeight);

                    var position = Vector3.Lerp(m_charaStart.position, m_charaGoal.position, weight);
                    m_player.Locate(position);

                    if (m_charaWeight >= 1.0f)
                    {
                        // GOAL runs only when no other section is still executing and the weight
                        // crossed 1 on this step.
                        if (!m_scheduler.IsExecuting & prev < 1.0f)
                        {
                            m_scheduler.ExecuteSectionInMainScript("GOAL");
                        }
                        isFinish = true;
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }

            m_charaCoroutine = null;
        }

        // 終点移動完了
        private bool IsCharaGoal
        {
            get
            {
                // True once CoroutineCharacter has finished and cleared the field. It is also true
                // after CoroutineResult stops the walk.
                return (m_charaCoroutine == null);
            }
        }

        // カメラモード切り替え
        private bool OnClickCamera()
        {
            // Toggles camera mode. Entering it freezes the player's motion and saves the camera
            // pose; leaving it restores both. The new mode is returned to the scene.
            if (!this.IsValidCameraControl())
            {
                m_isCameraMode = false;
            }
            else
            {
                m_isCameraMode = !m_isCameraMode;
            }

            var cameraControl = DyScene.Instance.CameraControl;
            if (m_isCameraMode)
            {
                m_player.SetMotionSpeed(0.0f);
                m_cameraPos = cameraControl.CameraTrans.position;
                m_cameraRot = cameraControl.CameraTrans.rotation;

                m_scheduler.ExecuteSectionInMainScript("CAMERA_ON");
            }
            else
            {
                m_player.SetMotionSpeed(1.0f);
                cameraControl.SetFixCamera(m_cameraPos, m_cameraRot);

                m_scheduler.ExecuteSectionInMainScript("CAMERA_OFF");
            }

            return m_isCameraMode;
        }
    }
}
