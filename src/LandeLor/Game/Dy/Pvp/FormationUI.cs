/*
 * Drives the PvP formation screen. It loads a FormationInfo UI prefab and builds its own formation
 * camera. It places the user's 3D character models on grid positions and loads grid, weapon-range
 * and rank-marker assets. It then passes touch, move and snap events from the FormController to
 * subscribers through public Action properties. Callers set the player manager, character lists,
 * formation data and formationSetting, then call Rebuild, which runs LoadModels and waits on
 * m_isLoadedModel; Delete runs UnloadModels the same way. Each GameAssetManager load waits for the
 * previous one to end and is paired with a loadedCallback that instantiates the result into an
 * AssetObj.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// 編成UIクラス
    /// </summary>
    public class FormationUI : UIObject
    {
        //================================================================================
        // インスペクター.
        //================================================================================
        /// <summary>
        /// 編成コントロール
        /// </summary>
        [SerializeField]
        private FormController m_formCtrl = null;

        /// <summary>
        /// 編成情報
        /// </summary>
        private FormationInfo m_info;

        /// <summary>
        /// 3Dプレイヤー管理マネージャ
        /// </summary>
        private DyPlayerManager m_playerMgr;

        /// <summary>
        /// 編成時ユーザキャラクタリスト
        /// </summary>
        private List<CharacterData> m_userCharaList = new List<CharacterData>();

        /// <summary>
        /// 編成時相手キャラクタリスト
        /// </summary>
        private List<PvpCharacterData> m_rivalCharaList = new List<PvpCharacterData>();

        /// <summary>
        /// ユーザ編成データ
        /// </summary>
        private PvpFormationData m_userFormData = new PvpFormationData();

        /// <summary>
        /// モデルロード済みフラグ
        /// </summary>
        private bool m_isLoadedModel;

        /// <summary>
        /// キャラステータス生成
        /// </summary>
        private PvpCharacterStatusMaking m_charaStatusMaking;

        /// <summary>
        /// PVPキャラクタデータ
        /// </summary>
        private PvpCharacterData m_charaDataPvP;

        /// <summary>
        /// 編成設定
        /// </summary>
        private FormationSetting m_formationSetting;

        /// <summary>
        /// モデルロードコルーチン
        /// </summary>
        private IEnumerator m_workLoadModels;

        /// <summary>
        /// モデルアンロードコルーチン
        /// </summary>
        private IEnumerator m_workUnloadModels;

        /// <summary>
        /// キャラクタモデルコルーチン
        /// </summary>
        private IEnumerator m_workCharaModels;

        /// <summary>
        /// グリッドモデルコルーチン
        /// </summary>
        private IEnumerator m_workGridModels;

        /// <summary>
        /// グリッドアセット
        /// </summary>
        private AssetObj<GameObject> m_gridAssetObj;

        /// <summary>
        /// 選択グリッドアセット
        /// </summary>
        private AssetObj<GameObject> m_selectGridAssetObj;

        /// <summary>
        /// レンジコルーチン
        /// </summary>
        private IEnumerator m_workRanges;

        /// <summary>
        /// レンジランキングコルーチン
        /// </summary>
        private IEnumerator m_workRangeRanks;

        /// <summary>
        /// カメラコルーチン
        /// </summary>
        private IEnumerator m_workCamera;

        /// <summary>
        /// カメラ
        /// </summary>
        private FormCamera m_camera;

        /// <summary>
        /// 操作できるキャラクタに触れた時のコールバック
        /// </summary>
        public System.Action<int> onCallbackBeginTouchChara { get; set; }

        /// <summary>
        /// 操作できるキャラクタが指を離した時のコールバック
        /// </summary>
        public System.Action<int> onCallbackEndTouchChara { get; set; }

        /// <summary>
        /// 操作できるキャラクタを選択した時のコールバック
        /// </summary>
        public System.Action<int> onCallbackSelectChara { get; set; }

        /// <summary>
        /// キャラを移動させたときのコールバック
        /// </summary>
        public System.Action onCallbackMove { get; set; }

        /// <summary>
        /// グリッドにキャラが引っ付く時のコールバック
        /// </summary>
        public System.Action onCallbackBeginAdsorb { get; set; }

        /// <summary>
        /// グリッドにキャラが引っ付いた時のコールバック
        /// </summary>
        public System.Action onCallbackEndAdsorb { get; set; }

        /// <summary>
        /// カメラを切り替えたときのコールバック
        /// </summary>
        public System.Action<FormCamera.CameraMode> onClickCameraMode { get; set; }

        /// <summary>
        /// 確定ボタンを押したときのコールバック
        /// </summary>
        public System.Action onClickDecide { get; set; }

        /// <summary>
        /// 再スタート
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // 更新中カウント
            AddRefreshCount();

            // The info prefab must be loaded and parented first, because Co_SetupUI assigns
            // m_info's button events and later code reads m_info without a null check.
            yield return StartCoroutine(Co_SetupUI());

            // 編成コールバック
            m_formCtrl.onCallbackBeginTouch = OnCallback_BeginTouch;
            // Each handler updates this screen's range, grid and camera state, then forwards to
            // the matching public Action property, so subscribers only see events after the local
            // visuals have changed.
            m_formCtrl.onCallbackEndTouch = OnCallback_EndTouch;
            m_formCtrl.onCallbackSelect = OnCallback_Select;
            m_formCtrl.onCallbackMove = OnCallback_Move;
            m_formCtrl.onCallbackBeginAdsorb = OnCallback_BeginAdsorb;
            m_formCtrl.onCallbackEndAdsorb = OnCallback_EndAdsorb;

            // 更新中カウント
            SubRefreshCount();
        }

        /// <summary>
        /// クリア.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            // 更新中カウント
            AddRefreshCount();

            // m_info is null when setup never ran or a previous clear already freed it, so the
            // release step is skipped.
            if (m_info != null)
            {
                // The info object is detached from this UI's transform before its prefab is handed
                // back, so freeing it does not act on it while it is still a child here.
                m_info.transform.SetParent(null, false);

                // The prefab goes back under the same UIAssetManager type it was loaded with in
                // Co_SetupUI.
                yield return StartCoroutine(Co_FreePrefab(global::LandeLor.Game.Common.UIAssetManager.Type.PvpFormationInfo, m_info.gameObject));
                m_info = null;
            }

            // The player manager reference is dropped here, so SetPlayerMgr must be called again
            // before models are reloaded; Co_LoadCharaModels exits at once while it is null.
            m_playerMgr = null;
            m_userCharaList.Clear();
            m_userFormData.Clear();
            // Resetting the flag makes a later Co_Rebuild or Co_Delete wait for a fresh load or
            // unload pass.
            m_isLoadedModel = false;

            // 編成コールバック
            m_formCtrl.onCallbackMove = null;
            // Only the move and begin-adsorb links on the controller are cleared here; the others
            // keep pointing at this instance's handlers.
            m_formCtrl.onCallbackBeginAdsorb = null;

            // The status builder is created lazily in UpdateCharacterStatusWindow, so dropping it
            // here makes the next status request build a new one.
            m_charaStatusMaking = null;
            m_charaDataPvP = null;

            // 更新中カウント
            SubRefreshCount();

            yield break;
        }

        /// <summary>
        /// UIセットアップ処理
        /// </summary>
        private IEnumerator Co_SetupUI()
        {
            // The load callback runs before this yield finishes, so m_info is set by the time the
            // event wiring below reads it.
            yield return StartCoroutine(Co_LoadUIObjectPref(global::LandeLor.Game.Common.UIAssetManager.Type.PvpFormationInfo, loadObj =>
            {
                // Takes the FormationInfo component from the loaded object; the code after the
                // yield assumes the prefab has one.
                m_info = loadObj.GetComponent<FormationInfo>();
            },
                true));

            // イベント設定
            m_info.onClickDecide = OnClick_Decide;
            // The info's decide and camera-mode buttons route to this class's OnClick handlers,
            // which then raise onClickDecide and onClickCameraMode.
            m_info.onClickCameraMode = OnClick_CameraMode;

            // Passing false keeps the prefab's local layout values instead of keeping its world
            // position under the new parent.
            m_info.transform.SetParent(transform, false);
        }

        /// <summary>
        /// メイン画面出現開始時呼ばれるコルーチン
        /// </summary>
        protected override IEnumerator Co_AppearMain()
        {
            // 画面推移中カウント
            AddTransitionCount();

            // Starts the info's appear animation, then the loop below polls isPlayTransition once
            // per frame. The transition count stays raised until the animation ends, so the base
            // class sees this screen as moving the whole time.
            if (m_info != null)
            {
                m_info.AppearMain();
            }

            // 終了待ち
            if (m_info != null)
            {
                // If m_info is null the wait is skipped and the count is lowered in the same
                // frame.
                while (m_info.isPlayTransition)
                {
                    yield return null;
                }
            }

            // 画面推移中カウント
            SubTransitionCount();
        }

        /// <summary>
        /// メイン画面終了開始時呼ばれるコルーチン.
        /// </summary>
        protected override IEnumerator Co_LeaveMain()
        {
            // 画面推移中カウント
            AddTransitionCount();

            if (m_info != null)
            {
                // The status window is closed together with the main view, but only if it is
                // shown, so a hidden window gets no Leave call.
                m_info.LeaveMain();

                // The window may be absent on the info prefab, hence the separate null check
                // before reading isVisible.
                if (m_info.CharaStatusWindow != null)
                {
                    if (m_info.CharaStatusWindow.isVisible)
                    {
                        m_info.CharaStatusWindow.Leave();
                    }
                }
            }

            // 終了待ち
            if (m_info != null)
            {
                while (m_info.isPlayTransition)
                {
                    yield return null;
                }

                if (m_info.CharaStatusWindow != null)
                {
                    // Waits for the status window's own transition after the main transition, so
                    // the count stays raised until both have finished.
                    while (m_info.CharaStatusWindow.isTrans)
                    {
                        yield return null;
                    }
                }
            }

            // 画面推移中カウント
            SubTransitionCount();
        }

        /// <summary>
        /// サブ画面出現開始時呼ばれるコルーチン.
        /// </summary>
        protected override IEnumerator Co_AppearSub()
        {
            // 画面推移中カウント
            AddTransitionCount();

            if (m_info != null)
            {
                // Same pattern as Co_AppearMain, but calls the sub-screen appear animation.
                m_info.AppearSub();
            }

            // 終了待ち
            if (m_info != null)
            {
                while (m_info.isPlayTransition)
                {
                    yield return null;
                }
            }

            // 画面推移中カウント
            SubTransitionCount();
        }

        /// <summary>
        /// サブ画面終了開始時呼ばれるコルーチン.
        /// </summary>
        protected override IEnumerator Co_LeaveSub()
        {
            // 画面推移中カウント
            AddTransitionCount();

            if (m_info != null)
            {
                // Sub-screen exit; unlike Co_LeaveMain it does not close the character status
                // window.
                m_info.LeaveSub();
            }

            // 終了待ち
            if (m_info != null)
            {
                while (m_info.isPlayTransition)
                {
                    yield return null;
                }
            }

            // 画面推移中カウント
            SubTransitionCount();
        }

        /// <summary>
        /// 表示開始時呼ばれるコルーチン.
        /// </summary>
        protected override IEnumerator Co_Show()
        {
            // 画面推移中カウント
            AddTransitionCount();

            if (m_info != null)
            {
                // Show and Hide below follow the same call-then-poll pattern as the appear and
                // leave coroutines.
                m_info.Show();
            }

            // 終了待ち
            if (m_info != null)
            {
                while (m_info.isPlayTransition)
                {
                    yield return null;
                }
            }

            // 画面推移中カウント
            SubTransitionCount();
        }

        /// <summary>
        /// 非表示開始時呼ばれるコルーチン.
        /// </summary>
        protected override IEnumerator Co_Hide()
        {
            // 画面推移中カウント
            AddTransitionCount();

            if (m_info != null)
            {
                m_info.Hide();
            }

            // 終了待ち
            if (m_info != null)
            {
                while (m_info.isPlayTransition)
                {
                    yield return null;
                }
            }

            // 画面推移中カウント
            SubTransitionCount();
        }

        /// <summary>
        /// 3Dプレイヤー管理をセットする
        /// </summary>
        /// <param name="_playerMgr">3Dプレイヤー管理</param>
        public void SetPlayerMgr(DyPlayerManager _playerMgr)
        {
            // The manager is kept here for model lookups and also handed to the controller, so
            // both use the same set of loaded players.
            m_playerMgr = _playerMgr;

            m_formCtrl.SetPlayerMgr(m_playerMgr);
        }

        /// <summary>
        /// ユーザー編成キャラクターリストをセットする
        /// </summary>
        /// <param name="_dataList">キャラクターデータリスト</param>
        public void SetUserCharacterList(List<CharacterData> _dataList)
        {
            // The list is cleared even when _dataList is null, so passing null leaves no user
            // characters and nothing will be loaded or shown.
            m_userCharaList.Clear();

            if (_dataList != null)
            {
                // AddRange copies the element references, so later changes to the caller's list do
                // not change which characters this screen loads.
                m_userCharaList.AddRange(_dataList);
            }
        }

        /// <summary>
        /// ユーザー編成データをセットする
        /// </summary>
        /// <param name="_data">ユーザー編成データ</param>
        public void SetUserFormationData(PvpFormationData _data)
        {
            // m_userFormData stays the same instance across calls; it is cleared and then filled
            // from _data, and stays empty when _data is null.
            m_userFormData.Clear();

            if (_data != null)
            {
                _data.CopyTo(m_userFormData);
            }

            // The controller gets this field's instance, so later RefreshFormation calls change
            // the data the controller already holds.
            m_formCtrl.SetFormationData(m_userFormData);
        }

        /// <summary>
        /// 編成設定
        /// </summary>
        public FormationSetting formationSetting
        {
            get
            {
                return m_formationSetting;
            }

            set
            {
                // Setting the value here also updates the controller, so both read positions from
                // the same FormationSetting.
                m_formationSetting = value;

                m_formCtrl.formationSetting = m_formationSetting;
            }
        }

        /// <summary>
        /// 効果音設定ファイル
        /// </summary>
        public OpenEventSoundSetting soundSetting { get; set; }

        /// <summary>
        /// 相手キャラクターリストをセットする
        /// </summary>
        /// <param name="_dataList">キャラクターデータリスト</param>
        public void SetEnemyCharacterList(List<PvpCharacterData> _dataList)
        {
            // Same handling as SetUserCharacterList: null clears the rival list, and the list is
            // later passed to m_info.RefreshEnemy in Co_Rebuild.
            m_rivalCharaList.Clear();

            if (_dataList != null)
            {
                m_rivalCharaList.AddRange(_dataList);
            }
        }

        /// <summary>
        /// カメラクラス
        /// </summary>
        public FormCamera formCamera { get { return m_camera; } }

        /// <summary>
        /// 編成コントロール実行可否
        /// </summary>
        public bool isEnableExecCtrl
        {
            get
            {
                // Passes straight through to the controller, so touch handling can be paused
                // without changing any state in this class.
                return m_formCtrl.isEnableExec;
            }
            set
            {
                m_formCtrl.isEnableExec = value;
            }
        }

        /// <summary>
        /// 編成データをコピーする
        /// </summary>
        /// <param name="_data">コピー先</param>
        /// <remarks>プレイヤーID -> 編成情報</remarks>
        public void CopyToFormationData(PvpFormationData _data)
        {
            // Reads from the controller rather than m_userFormData, so the result includes
            // positions the player has moved characters to.
            m_formCtrl.CopyToFormationData(_data);
        }

        /// <summary>
        /// 再構築
        /// </summary>
        public void Rebuild()
        {
            // Fire-and-forget; callers can watch isRefreshing_ to know when the rebuild has
            // finished.
            StartCoroutine(Co_Rebuild());
        }

        /// <summary>
        /// 再構築コルーチン
        /// </summary>
        private IEnumerator Co_Rebuild()
        {
            // 更新中
            isRefreshing_ = true;

            // モデルロード
            LoadModels();
            // ロード完了待ち
            while (!m_isLoadedModel)
            {
                // m_isLoadedModel turns true only at the end of Co_LoadModels, so everything below
                // can rely on the camera, grids, ranges and rank items existing.
                yield return null;
            }

            // Short is given to the info UI as the starting mode; the camera is then switched to
            // whatever mode the info reports as current.
            FormCamera.CameraMode defMode = FormCamera.CameraMode.Short;

            // Resets the UI to no selection (-1) and turns the guide off, so a rebuild starts from
            // a clean screen.
            m_info.RefreshEnemy(m_rivalCharaList);
            m_info.RefreshSelectCharacter(-1);
            m_info.RefreshCameraMode(defMode);
            m_info.SetEnableGuide(false);

            // グリッド使用可能にする
            m_gridAssetObj.obj.SetActive(true);

            // カメラを初期位置に
            m_camera.SwitchCameraMode(m_info.crntCameraMode, 0.0f);

            // The selection grid stays hidden until a character is touched; OnCallback_BeginTouch
            // shows it.
            SetVisibleSelectGrid(false);
            // Character models were left inactive by Co_LoadCharaModels and are turned on here,
            // after the camera and grids are ready.
            SetVisibleAllChara(true);

            // The 3D canvas holds the rank items parented in Co_LoadRangeRanks, so it is turned on
            // once they exist.
            DyScene.Instance.SetActiveCanvas3D(true);

            // 更新完了
            isRefreshing_ = false;
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void Delete()
        {
            // Like Rebuild, runs in the background and clears isRefreshing_ when done.
            StartCoroutine(Co_Delete());
        }

        /// <summary>
        /// 削除コルーチン
        /// </summary>
        private IEnumerator Co_Delete()
        {
            // 更新中
            isRefreshing_ = true;

            // モデル破棄
            UnloadModels();
            // ロード完了待ち
            while (!m_isLoadedModel)
            {
                // Co_UnloadModels also sets m_isLoadedModel to true when it finishes, so this wait
                // ends once unloading is complete.
                yield return null;
            }

            // Both the 3D canvas and the 3D UI camera are turned off after the models are gone.
            DyScene.Instance.SetActiveCanvas3D(false);
            DyScene.Instance.SetActive3DUICamera(false);

            // 更新完了
            isRefreshing_ = false;
        }

        /// <summary>
        /// 編成データのリフレッシュ
        /// </summary>
        /// <param name="_data">編成データ</param>
        public void RefreshFormation(PvpFormationData _data)
        {
            // Only the stored formation data is replaced; null leaves it empty, and nothing else
            // happens whether or not models are loaded.
            m_userFormData.Clear();

            if (_data != null)
            {
                _data.CopyTo(m_userFormData);
            }

            if (!m_isLoadedModel)
            {
                return;
            }

        }

        /// <summary>
        /// モデルロード系関数を強制終了させる
        /// </summary>
        private void ForceKillLoadModelTask()
        {
            // モデルロード
            if (m_workLoadModels != null)
            {
                // Each inner step is started with its own StartCoroutine, so stopping the outer
                // load or unload would not stop a step already running. Each tracked step is
                // therefore stopped separately.
                StopCoroutine(m_workLoadModels);
                m_workLoadModels = null;
            }
            // モデルアンロード
            if (m_workUnloadModels != null)
            {
                StopCoroutine(m_workUnloadModels);
                m_workUnloadModels = null;
            }
            // キャラクタモデル
            if (m_workCharaModels != null)
            {
                StopCoroutine(m_workCharaModels);
                m_workCharaModels = null;
            }
            // グリッドモデル
            if (m_workGridModels != null)
            {
                StopCoroutine(m_workGridModels);
                m_workGridModels = null;
            }
            // カメラ作成
            if (m_workCamera != null)
            {
                StopCoroutine(m_workCamera);
                m_workCamera = null;
            }
            // レンジ作成
            if (m_workRanges != null)
            {
                StopCoroutine(m_workRanges);
                m_workRanges = null;
            }
        }

        /// <summary>
        /// モデルをロードする
        /// </summary>
        public void LoadModels()
        {
            // Any load or unload already running is stopped first, so two passes never fill or
            // free the same assets at once.
            ForceKillLoadModelTask();
            // The enumerator is kept so ForceKillLoadModelTask can stop this exact pass later.
            m_workLoadModels = Co_LoadModels();
            StartCoroutine(m_workLoadModels);
        }

        /// <summary>
        /// モデルロードコルーチン
        /// </summary>
        private IEnumerator Co_LoadModels()
        {
            // Marks the pass as running; Co_Rebuild polls this flag until the last step below sets
            // it back.
            m_isLoadedModel = false;

            // カメラ制作
            m_workCamera = Co_CreateCamera();
            // The camera is built first because Co_LoadRangeRanks points each rank item's
            // billboard at m_camera, and the controller needs the camera for touch handling.
            yield return StartCoroutine(m_workCamera);
            m_workCamera = null;

            // キャラモデル
            m_workCharaModels = Co_LoadCharaModels();
            // Each step's field is set to null after it ends, so ForceKillLoadModelTask only stops
            // steps that are still running.
            yield return StartCoroutine(m_workCharaModels);
            m_workCharaModels = null;

            // グリッド
            m_workGridModels = Co_LoadGridModels();
            // The grids load after the character models, so their loadedCallback swaps do not
            // overlap with player-manager loading.
            yield return StartCoroutine(m_workGridModels);
            m_workGridModels = null;

            // レンジ
            m_workRanges = Co_LoadRanges();
            // Ranges are keyed by the weapon category of each user character, so m_userCharaList
            // must already be set.
            yield return StartCoroutine(m_workRanges);
            m_workRanges = null;

            // レンジランキング
            m_workRangeRanks = Co_LoadRangeRanks();
            // Rank items come last because they need the camera created at the start of this pass.
            yield return StartCoroutine(m_workRangeRanks);
            m_workRangeRanks = null;

            m_workLoadModels = null;
            // Set only when every step has completed; if the pass is stopped midway the flag stays
            // false.
            m_isLoadedModel = true;
        }

        /// <summary>
        /// モデルをアンロードする
        /// </summary>
        public void UnloadModels()
        {
            // Stops any running load first, so unloading never overlaps with assets still being
            // filled in.
            ForceKillLoadModelTask();

            // モデルアンロード
            m_workUnloadModels = Co_UnloadModels();
            StartCoroutine(m_workUnloadModels);
        }

        /// <summary>
        /// モデルアンロードコルーチン
        /// </summary>
        public IEnumerator Co_UnloadModels()
        {
            // The flag is false while unloading and set to true again at the end; Co_Delete waits
            // for that.
            m_isLoadedModel = false;

            // キャラグリッド
            m_workGridModels = Co_UnloadGridModels();
            // Grids are released first; each step below frees one asset group in turn.
            yield return StartCoroutine(m_workGridModels);
            m_workGridModels = null;

            // レンジランキング
            m_workRangeRanks = Co_UnloadRangeRanks();
            // Rank items are freed before the camera is destroyed, because their billboards are
            // pointed back at the main camera during unload.
            yield return StartCoroutine(m_workRangeRanks);
            m_workRangeRanks = null;

            // レンジ
            m_workRanges = Co_UnloadRanges();
            yield return StartCoroutine(m_workRanges);
            m_workRanges = null;

            // キャラモデル
            m_workCamera = Co_UnloadCharaModels();
            // The character model step is tracked in m_workCamera, so ForceKillLoadModelTask can
            // still stop it.
            yield return StartCoroutine(m_workCamera);
            m_workCamera = null;

            // カメラ破棄
            m_workCamera = Co_DestroyCamera();
            // The camera goes last, after every object that targeted it has been released.
            yield return StartCoroutine(m_workCamera);
            m_workCamera = null;

            m_workUnloadModels = null;
            // Marks the unload as finished so the waiting loop in Co_Delete can end.
            m_isLoadedModel = true;
        }

        /// <summary>
        /// キャラモデルロード用コルーチン
        /// </summary>
        private IEnumerator Co_LoadCharaModels()
        {
            // Without a player manager or setting nothing can be loaded or placed, so the step
            // ends at once and the pass continues.
            if ((m_playerMgr == null) || (formationSetting == null))
            {
                yield break;
            }

            // ロード完了待ち
            while (m_playerMgr.IsLoading)
            {
                // Waits for any load the manager already has in progress before sending a new
                // request.
                yield return null;
            }

            var loadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
            var loadCharaList = new List<int>();
            // Builds one load request per user character from its equipped weapon and worn
            // costume, and collects the ids in the same order.
            for (int memIdx = 0; memIdx < m_userCharaList.Count; ++memIdx)
            {
                var charaData = m_userCharaList[memIdx];

                var loadInfo = new DyPlayerManager.CharaLoadInfo();
                // The owner id comes from the worn dress's owner, not the character itself.
                loadInfo.charaId = charaData.id;
                loadInfo.ownerId = charaData.status.wearDressOwnerID;
                loadInfo.weaponId = charaData.status.equipWeaponID;
                loadInfo.weaponLv = charaData.status.equipWeaponLv;
                loadInfo.costumeId = charaData.status.wearDressID;
                loadInfo.costumeLv = charaData.status.wearDressLv;

                loadInfoList.Add(loadInfo);
                loadCharaList.Add(loadInfo.charaId);
            }

            // ロード実行
            if (0 < loadInfoList.Count)
            {
                // The load is only requested when there is at least one character; an empty list
                // skips straight to the unload step.
                m_playerMgr.Load(loadInfoList, 10, -1);
                while (m_playerMgr.IsLoading)
                {
                    yield return null;
                }
            }

            // 不要なキャラ破棄
            m_playerMgr.UnloadWithOut(loadCharaList);

            // 編成実行
            for (int memIdx = 0; memIdx < m_userCharaList.Count; ++memIdx)
            {
                var charaID = m_userCharaList[memIdx].id;
                // Characters the manager could not provide are skipped. Each one found is hidden,
                // shows its weapon, is placed at its grid position and is turned 180 degrees about
                // the Y axis.
                var dyPlayer = m_playerMgr.GetPlayerScript(charaID);
                if (null != dyPlayer)
                {
                    // Stays at the origin when there is no setting to turn the stored grid
                    // position into a vector.
                    var pos = Vector3.zero;
                    if (formationSetting != null)
                    {
                        // Takes the stored grid position for this character from m_userFormData
                        // and turns it into a local vector through the setting.
                        var posData = m_userFormData.GetPosData(charaID);
                        pos = formationSetting.GetPositionVec(posData);
                    }

                    // 通常非表示
                    dyPlayer.SetActive(false);

                    // 武器表示
                    dyPlayer.SetDisplayWeapon(true);

                    // 位置
                    dyPlayer.transform.localPosition = pos;

                    // 方向
                    dyPlayer.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
                }
            }
        }

        /// <summary>
        /// キャラモデルアンロード用コルーチン
        /// </summary>
        private IEnumerator Co_UnloadCharaModels()
        {
            // Nothing is released here; the models are kept in the player manager, which
            // Co_LoadCharaModels narrows to the current list on the next load.
            yield break;
        }

        /// <summary>
        /// 全キャラの表示切り替え
        /// </summary>
        private void SetVisibleAllChara(bool _isVisible)
        {
            // Enables every user character found in the manager and starts its looping standby
            // motion.
            for (int ii = 0; ii < m_userCharaList.Count; ++ii)
            {
                var charaID = m_userCharaList[ii].id;
                var dyPlayer = m_playerMgr.GetPlayerScript(charaID);
                if (null != dyPlayer)
                {
                    dyPlayer.SetActive(true);

                    // The motion name uses the last two digits of the id, zero-padded: for id
                    // 1203, 1203 % 100 = 3, which gives "standby_03".
                    dyPlayer.SetMotion(string.Format("standby_{0:D2}", charaID % 100), 0.0f, true, 0.0f);
                }
            }
        }

        /// <summary>
        /// グリッドモデルロード用コルーチン
        /// </summary>
        private IEnumerator Co_LoadGridModels()
        {
            // The grid load must not start while another GameAssetManager load is still running,
            // because loadedCallback is reassigned just below.
            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }

            // ロード
            GameAssetManager.Instance.loadedCallback = LoadedGrid;
            // isLoad is set before Load is called, so LoadedGrid accepts the result even if the
            // callback fires while Load is still running.
            m_gridAssetObj = new AssetObj<GameObject>();
            m_gridAssetObj.isLoad = true;
            // The returned hash is kept so Co_UnloadGridModels can release this asset later.
            m_gridAssetObj.assetHash = GameAssetManager.Instance.Load(GameAssetManager.FileType.PvpFormationGrid, 0, 0);

            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }
            // Assigned only after the first load has finished, so the normal grid result is never
            // delivered to LoadedSelectGrid.
            GameAssetManager.Instance.loadedCallback = LoadedSelectGrid;
            m_selectGridAssetObj = new AssetObj<GameObject>();
            m_selectGridAssetObj.isLoad = true;
            // The selection grid is the same file type as the normal grid, requested with the
            // index 1 instead of 0.
            m_selectGridAssetObj.assetHash = GameAssetManager.Instance.Load(GameAssetManager.FileType.PvpFormationGrid, 1, 0);

            // Waits for the selection grid too, so both instances exist when the load pass
            // continues.
            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }
        }

        /// <summary>
        /// グリッドモデルアンロード用コルーチン
        /// </summary>
        private IEnumerator Co_UnloadGridModels()
        {
            // Each grid is released only if a load was requested, then its entry is set to null so
            // a later load starts fresh.
            if (m_gridAssetObj != null)
            {
                if (m_gridAssetObj.isLoad)
                {
                    // The asset is released by its hash, and the scene instance made in the load
                    // callback is destroyed separately.
                    GameAssetManager.Instance.Unload(m_gridAssetObj.assetHash, true);
                    if (m_gridAssetObj.inst != null)
                    {
                        Destroy(m_gridAssetObj.inst);
                        m_gridAssetObj.inst = null;
                    }

                    // The flag and hash are reset before the entry is dropped, so a load callback
                    // that still holds this entry will ignore its result.
                    m_gridAssetObj.isLoad = false;
                    m_gridAssetObj.assetHash = 0;
                }

                m_gridAssetObj = null;
            }

            if (m_selectGridAssetObj != null)
            {
                if (m_selectGridAssetObj.isLoad)
                {
                    GameAssetManager.Instance.Unload(m_selectGridAssetObj.assetHash, true);
                    if (m_selectGridAssetObj.inst != null)
                    {
                        Destroy(m_selectGridAssetObj.inst);
                        m_selectGridAssetObj.inst = null;
                    }

                    m_selectGridAssetObj.isLoad = false;
                    m_selectGridAssetObj.assetHash = 0;
                }

                m_selectGridAssetObj = null;
            }

            yield break;
        }

        /// <summary>
        /// グリッドが読み込まれた時呼ばれるコールバック
        /// </summary>
        /// <param name="objlist">インスタンスリスト</param>
        private IEnumerator LoadedGrid(Object[] objlist)
        {
            // The result is ignored if the grid was unloaded or never requested before the
            // callback ran.
            if (m_gridAssetObj == null)
            {
                yield break;
            }

            if (!m_gridAssetObj.isLoad)
            {
                yield break;
            }

            // Only the first loaded object is used, as the prefab to instantiate.
            var prefab = objlist[0] as GameObject;
            m_gridAssetObj.inst = GameObject.Instantiate(prefab);
            m_gridAssetObj.obj = m_gridAssetObj.inst;
            // The grid starts inactive; Co_Rebuild turns it on once the whole load pass is done.
            m_gridAssetObj.inst.SetActive(false);

            yield return null;
        }

        /// <summary>
        /// グリッドが読み込まれた時呼ばれるコールバック
        /// </summary>
        /// <param name="objlist">インスタンスリスト</param>
        private IEnumerator LoadedSelectGrid(Object[] objlist)
        {
            if (m_selectGridAssetObj == null)
            {
                yield break;
            }

            if (!m_selectGridAssetObj.isLoad)
            {
                yield break;
            }

            var prefab = objlist[0] as GameObject;
            m_selectGridAssetObj.inst = GameObject.Instantiate(prefab);
            m_selectGridAssetObj.obj = m_selectGridAssetObj.inst;
            // Starts hidden; SetVisibleSelectGrid shows it when a character is touched.
            m_selectGridAssetObj.inst.SetActive(false);

            yield return null;
        }

        /// <summary>
        /// 選択グリッド表示切り替え
        /// </summary>
        private void SetVisibleSelectGrid(bool _isVisible)
        {
            // Does nothing until LoadedSelectGrid has made an instance, so calls made during
            // loading are ignored.
            if (m_selectGridAssetObj == null)
            {
                return;
            }
            if (m_selectGridAssetObj.inst == null)
            {
                return;
            }

            // Only the instance's active state changes; the asset stays loaded.
            m_selectGridAssetObj.inst.SetActive(_isVisible);
        }

        /// <summary>
        /// 選択グリッド座標変更
        /// </summary>
        private void SetSelectGridPosition(Vector3 _pos)
        {
            if (m_selectGridAssetObj == null)
            {
                return;
            }
            if (m_selectGridAssetObj.inst == null)
            {
                return;
            }

            // The position is local, in the same space as the character positions the setting
            // returns.
            m_selectGridAssetObj.inst.transform.localPosition = _pos;
        }

        /// <summary>
        /// 選択グリッド座標変更
        /// </summary>
        private void SetSelectGridNearestGridPosition(Vector3 _pos)
        {
            // Without a setting there is no grid to snap to, so the selection grid stays where it
            // is.
            if (formationSetting == null)
            {
                return;
            }

            // The nearest grid cell is written into the reused m_tempGridPvpPos, which is then
            // turned back into a vector, so the marker snaps to a cell instead of following the
            // character's exact position.
            formationSetting.GetNearPostion(_pos, m_tempGridPvpPos);

            SetSelectGridPosition(formationSetting.GetPositionVec(m_tempGridPvpPos));
        }

        /// <summary>
        /// 選択グリッド座標用ポジション
        /// </summary>
        private PvpPosition m_tempGridPvpPos = new PvpPosition();

        /// <summary>
        /// レンジアセットを格納する辞書
        /// </summary>
        private Dictionary<WeaponType, AssetObj<FormRangeItem>> m_rangeDic = new Dictionary<WeaponType, AssetObj<FormRangeItem>>();

        /// <summary>
        /// レンジモデルロード用コルーチン
        /// </summary>
        private IEnumerator Co_LoadRanges()
        {
            // Waits for any other asset load so the loadedCallback swap below applies to this
            // range load only.
            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }

            // Loads one range asset per weapon category: three characters using two categories
            // result in two loads.
            for (int memIdx = 0; memIdx < m_userCharaList.Count; ++memIdx)
            {
                var charaData = m_userCharaList[memIdx];
                var type = charaData.status.weaponCategory;
                // Categories already present, from this loop or an earlier pass, are skipped.
                if (m_rangeDic.ContainsKey(type))
                {
                    continue;
                }

                // The entry is added before loading, so a second character with the same category
                // is skipped even while the first load is still running.
                var ao = new AssetObj<FormRangeItem>();
                m_rangeDic.Add(type, ao);

                // ロード
                m_targetRangeAssetObj = ao;
                // LoadedRange writes into m_targetRangeAssetObj, so that field and the callback
                // must be set before Load is called.
                GameAssetManager.Instance.loadedCallback = LoadedRange;
                m_targetRangeAssetObj.isLoad = true;
                // The weapon category value selects which range file is loaded.
                m_targetRangeAssetObj.assetHash = GameAssetManager.Instance.Load(GameAssetManager.FileType.PvpFormationRange, (int)type);

                // Each range load is awaited before the next one starts, because all of them share
                // m_targetRangeAssetObj.
                while (GameAssetManager.Instance.isLoading)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// レンジモデルアンロード用コルーチン
        /// </summary>
        private IEnumerator Co_UnloadRanges()
        {
            // Releases every loaded range asset and destroys its instance; entries whose isLoad is
            // false are only dropped from the dictionary.
            foreach (var ao in m_rangeDic.Values)
            {
                if (ao.isLoad)
                {
                    GameAssetManager.Instance.Unload(ao.assetHash, true);
                    if (ao.inst != null)
                    {
                        Destroy(ao.inst);
                        ao.inst = null;
                    }

                    ao.isLoad = false;
                    ao.assetHash = 0;
                }
            }

            // The dictionary is emptied so the next load pass requests every category again.
            m_rangeDic.Clear();

            yield break;
        }

        /// <summary>
        /// ターゲットとなるレンジアセットオブジェクト
        /// </summary>
        private AssetObj<FormRangeItem> m_targetRangeAssetObj = null;

        /// <summary>
        /// レンジが読み込まれた時呼ばれるコールバック
        /// </summary>
        /// <param name="objlist">インスタンスリスト</param>
        private IEnumerator LoadedRange(Object[] objlist)
        {
            // The target is null when no range load is pending, for example after an earlier
            // callback already handled it.
            if (m_targetRangeAssetObj == null)
            {
                yield break;
            }

            if (!m_targetRangeAssetObj.isLoad)
            {
                yield break;
            }

            // The loaded prefab is copied into the scene, and a FormRangeItem component is added
            // to the copy; that component is what GetRangeObj returns.
            var prefab = objlist[0] as GameObject;
            m_targetRangeAssetObj.inst = GameObject.Instantiate(prefab);
            m_targetRangeAssetObj.obj = m_targetRangeAssetObj.inst.AddComponent<FormRangeItem>();
            m_targetRangeAssetObj.inst.SetActive(false);
            // The target is cleared after use, so a later callback cannot write into the same
            // entry again.
            m_targetRangeAssetObj = null;

            yield return null;
        }

        /// <summary>
        /// レンジ座標変更
        /// </summary>
        private void SetRangePosition(WeaponType _type, Vector3 _pos)
        {
            // Nothing happens for a category that has no loaded range.
            AssetObj<FormRangeItem> ao = null;
            if (m_rangeDic.TryGetValue(_type, out ao))
            {
                // Only x and z come from _pos; the range keeps its current height, so it moves
                // along the floor with the character.
                m_tempRangePos = ao.inst.transform.localPosition;
                m_tempRangePos.x = _pos.x;
                m_tempRangePos.z = _pos.z;
                ao.inst.transform.localPosition = m_tempRangePos;
            }
        }

        /// <summary>
        /// レンジ更新用テンポラリベクター
        /// </summary>
        private Vector3 m_tempRangePos = Vector3.zero;

        /// <summary>
        /// レンジのオブジェクトを取得する
        /// </summary>
        /// <param name="_type">武器カテゴリ</param>
        /// <returns>レンジのオブジェクト</returns>
        private FormRangeItem GetRangeObj(WeaponType _type)
        {
            // Returns null for a category that was never loaded, and also when the entry exists
            // but its callback has not set obj yet.
            AssetObj<FormRangeItem> ao = null;
            m_rangeDic.TryGetValue(_type, out ao);
            // Callers check for null, as RefreshRangePowerRankPos does.
            return ao != null ? ao.obj : null;
        }

        /// <summary>
        /// レンジランキングロード用コルーチン
        /// </summary>
        private IEnumerator Co_LoadRangeRanks()
        {
            // A fixed pool of five rank items is created; RefreshRangePowerRankPos shows only as
            // many as the current range has nodes.
            int count = 5;
            for (int i = 0; i < count; ++i)
            {
                FormRangePowerRankItem item = null;
                // The load callback runs before the yield returns, so item is set for the code
                // below; the prefab is assumed to carry a FormRangePowerRankItem.
                yield return StartCoroutine(Co_LoadUIObjectPref(global::LandeLor.Game.Common.UIAssetManager.Type.PvpFormRangePowerRank, loadObj =>
                {
                    item = loadObj.GetComponent<FormRangePowerRankItem>();
                },
                    true));

                // カメラに追随させる
                var billboard = item.GetComponent<DyBillboard>();
                // If the billboard component exists, the item turns toward the formation camera
                // created at the start of this load pass.
                if (billboard != null)
                {
                    billboard.SetTarget(m_camera.transform);
                }

                // 親をつける
                item.transform.SetParent(DyScene.Instance.GetCanvas3D.transform);

                // Items start hidden until a character is touched and their positions are
                // refreshed.
                item.isVisible = false;
                m_rangePowerRankList.Add(item);
            }
        }

        /// <summary>
        /// レンジランキングアンロード用コルーチン
        /// </summary>
        private IEnumerator Co_UnloadRangeRanks()
        {
            // Each item is detached, its billboard pointed back at the main camera, and its prefab
            // freed, before the formation camera is destroyed later in the unload pass.
            for (int i = 0; i < m_rangePowerRankList.Count; ++i)
            {
                var item = m_rangePowerRankList[i];
                item.transform.SetParent(null, false);

                var billboard = item.GetComponent<DyBillboard>();
                if (billboard != null)
                {
                    billboard.SetTarget(UnityEngine.Camera.main.transform);
                }

                yield return StartCoroutine(Co_FreePrefab(global::LandeLor.Game.Common.UIAssetManager.Type.PvpFormRangePowerRank, item.gameObject));
            }

            // The pool is emptied so the next load pass creates five new items.
            m_rangePowerRankList.Clear();
        }

        /// <summary>
        /// ランキング情報
        /// </summary>
        private List<FormRangePowerRankItem> m_rangePowerRankList = new List<FormRangePowerRankItem>();

        /// <summary>
        /// ランキング座標内ノード更新
        /// </summary>
        public void RefreshRangePowerRankPos(WeaponType _type)
        {
            // Nothing changes when the category has no loaded range, so rank items keep their last
            // state.
            var ro = GetRangeObj(_type);
            if (ro != null)
            {
                for (int i = 0; i < m_rangePowerRankList.Count; ++i)
                {
                    var rankItem = m_rangePowerRankList[i];
                    // Item i is shown only if the range has a node i: with nodeCount 3, items 0 to
                    // 2 are placed and items 3 and 4 are hidden. Nodes past the fifth have no
                    // item.
                    rankItem.isVisible = (i < ro.nodeCount);
                    if (rankItem.isVisible)
                    {
                        FormRangeItem.RangeRankNode node = ro.GetNode(i);
                        rankItem.SetRank(node.rank);
                        Vector3 pos = node.node.position;
                        // Each marker sits at its node's world position plus the setting's offset.
                        pos += formationSetting.paramOffsetPos;
                        rankItem.rectTransform.position = pos;
                    }
                }
            }
        }

        /// <summary>
        /// 編成時ポジキャラクターカメラ生成用コルーチン
        /// </summary>
        private IEnumerator Co_CreateCamera()
        {
            // Without a setting there is no camera; m_camera keeps its previous value and the
            // controller gets no new camera.
            if (formationSetting == null)
            {
                yield break;
            }

            // A new camera object is built in code for the formation view, separate from the
            // scene's main camera.
            var go = new GameObject("PvP_FormCamera");
            var cam = go.AddComponent<UnityEngine.Camera>();
            m_camera = go.AddComponent<FormCamera>();

            cam.clearFlags = CameraClearFlags.Nothing;
            // The camera draws only the Player and FX2 layers, and with no clearing it draws over
            // whatever was rendered before it.
            cam.cullingMask = (1 << LayerMask.NameToLayer("Player")) |
                              (1 << LayerMask.NameToLayer("FX2"));
            cam.gameObject.SetActive(true);

            // カメラの設定
            cam.orthographic = formationSetting.cameraOrtho;
            // The starting size is the long size, and position and rotation come from the
            // setting's camera transform.
            cam.orthographicSize = formationSetting.cameraLongSize;
            cam.depth = formationSetting.cameraDepth;
            cam.transform.localPosition = formationSetting.cameraTrans.position;
            cam.transform.localRotation = Quaternion.Euler(formationSetting.cameraTrans.rotate);

            // 編成設定
            m_camera.formationSetting = formationSetting;
            // The controller gets the new camera, which it needs for touch handling.
            m_formCtrl.SetCamera(m_camera);
        }

        /// <summary>
        /// 編成時ポジキャラクターカメラ破棄用コルーチン
        /// </summary>
        private IEnumerator Co_DestroyCamera()
        {
            // Clears the camera's setting reference before destroying it; the controller's
            // reference is cleared as well, even when there was no camera.
            if (null != m_camera)
            {
                m_camera.formationSetting = null;
                GameObject.Destroy(m_camera.gameObject);
                m_camera = null;
            }

            m_formCtrl.SetCamera(null);

            yield break;
        }

        /// <summary>
        /// タッチキャラクター制御開始時コールバック
        /// </summary>
        /// <param name="_charaID">キャラクターID</param>
        public void OnCallback_BeginTouch(int _charaID)
        {
            // Touches on ids that the manager cannot find are ignored, and no forward callback is
            // raised.
            DyPlayer dyPlayer = GetPlayer(_charaID);
            if (dyPlayer == null)
            {
                return;
            }

            // The UI selection uses the player's own CharacterID, which is also used for the
            // weapon lookup below.
            m_info.RefreshSelectCharacter(dyPlayer.CharacterID);

            var weaponCategory = DyUtility.GetCharaWeaponCategory(dyPlayer.CharacterID);
            // Only the range of the touched character's weapon category stays visible; all others
            // are hidden.
            foreach (var kvp in m_rangeDic)
            {
                kvp.Value.inst.SetActive(kvp.Key == weaponCategory);
            }
            // Range, rank markers and selection grid are moved to the character's current spot
            // before the camera starts following it.
            SetRangePosition(weaponCategory, dyPlayer.transform.localPosition);
            RefreshRangePowerRankPos(weaponCategory);
            SetVisibleSelectGrid(true);

            // Snaps the selection marker to the grid cell nearest the touched character.
            SetSelectGridNearestGridPosition(dyPlayer.transform.localPosition);

            // While the character is held, the camera follows it; OnCallback_EndTouch stops that.
            if (m_camera != null)
            {
                m_camera.SetTraceObject(dyPlayer.gameObject);
            }

            // キャラに触れたときのコールバック
            if (onCallbackBeginTouchChara != null)
            {
                onCallbackBeginTouchChara(_charaID);
            }
        }

        /// <summary>
        /// タッチキャラクター制御終了時コールバック
        /// </summary>
        /// <param name="_charaID">キャラクターID</param>
        public void OnCallback_EndTouch(int _charaID)
        {
            // Stops following the released character; the range and selection grid stay where they
            // are.
            if (m_camera != null)
            {
                m_camera.ClearTraceObject();
            }

            // Forwarded with the id the controller reported.
            if (onCallbackEndTouchChara != null)
            {
                onCallbackEndTouchChara(_charaID);
            }
        }

        /// <summary>
        /// 操作できるキャラクタを選択
        /// </summary>
        /// <param name="_charaID">キャラクターID</param>
        public void OnCallback_Select(int _charaID)
        {
            // キャラが選択されたときのコールバック
            if (onCallbackSelectChara != null)
            {
                // Only forwards the event; selection visuals are set in OnCallback_BeginTouch.
                onCallbackSelectChara(_charaID);
            }
        }

        /// <summary>
        /// キャラを移動させたときのコールバック
        /// </summary>
        public void OnCallback_Move()
        {
            // The moved character is read from the controller, since this callback carries no id.
            if (m_formCtrl.crntPlayer == null)
            {
                return;
            }

            // The id from the controller is looked up again in the player manager, and the call
            // returns if it is not found.
            var charaID = m_formCtrl.crntPlayer.CharacterID;
            var dyPlayer = GetPlayer(charaID);
            if (dyPlayer == null)
            {
                return;
            }

            // Keeps the range, rank markers and snapped selection grid under the character as it
            // is dragged.
            var weaponCategory = DyUtility.GetCharaWeaponCategory(dyPlayer.CharacterID);
            SetRangePosition(weaponCategory, dyPlayer.transform.localPosition);
            RefreshRangePowerRankPos(weaponCategory);

            SetSelectGridNearestGridPosition(dyPlayer.transform.localPosition);
            
            // キャラを移動させたときのコールバック
            if (onCallbackMove != null)
            {
                onCallbackMove();
            }
        }

        /// <summary>
        /// グリッドにキャラが引っ付く時のコールバック
        /// </summary>
        public void OnCallback_BeginAdsorb()
        {
            // 効果音再生
            if (soundSetting != null)
            {
                // The snap sound is looked up by name and played only when the sound setting
                // contains it; either way the event is forwarded.
                var setting = soundSetting.GetSoundSetting("SE_SetPos");
                if (setting != null)
                {
                    OpenEventSoundSetting.PlaySimple(soundSetting, setting);
                }
            }
            
            // グリッドにキャラが引っ付く時のコールバック
            if (onCallbackBeginAdsorb != null)
            {
                onCallbackBeginAdsorb();
            }
        }

        /// <summary>
        /// グリッドにキャラが引っ付いた時のコールバック
        /// </summary>
        public void OnCallback_EndAdsorb()
        {
            // グリッドにキャラが引っ付いた時のコールバック
            if (onCallbackEndAdsorb != null)
            {
                onCallbackEndAdsorb();
            }
        }

        /// <summary>
        /// カメラ切り替えボタン
        /// </summary>
        public void OnClick_CameraMode(FormCamera.CameraMode _mode)
        {
            if (m_camera != null)
            {
                // Uses 0.2 seconds when no setting is present; otherwise the setting's switch time
                // applies.
                float swTime = 0.2f;
                if (formationSetting != null)
                {
                    swTime = formationSetting.cameraSwitchTime;
                }

                // With no camera, only the forward callback runs.
                m_camera.SwitchCameraMode(_mode, swTime);
            }

            // カメラを切り替えたときのコールバック
            if (onClickCameraMode != null)
            {
                onClickCameraMode(_mode);
            }
        }

        /// <summary>
        /// 確定ボタン
        /// </summary>
        public void OnClick_Decide()
        {
            // 確定ボタンを押したときのコールバック
            if (onClickDecide != null)
            {
                // Forwards the info's decide button to subscribers; nothing is saved here, and
                // callers can read the positions with CopyToFormationData.
                onClickDecide();
            }
        }

        /// <summary>
        /// アセット保持用オブジェクト
        /// </summary>
        private class AssetObj<T> where T : Object
        {
            /// <summary>
            /// Marks a requested load; load callbacks ignore results for entries whose flag is
            /// false.
            /// </summary>
            public bool isLoad;
            /// <summary>
            /// Handle returned by GameAssetManager.Load and passed back to Unload; reset to 0 after
            /// release.
            /// </summary>
            public int assetHash;
            /// <summary>
            /// Scene instance created in the load callback and destroyed on unload.
            /// </summary>
            public GameObject inst;
            /// <summary>
            /// Typed handle: for the grids it is the instance itself, for ranges the added
            /// FormRangeItem component.
            /// </summary>
            public T obj;
        }
        
        /// <summary>
        /// プレイヤースクリプトを取得する
        /// </summary>
        /// <param name="_charaID">キャラクターID</param>
        /// <returns>プレイヤースクリプト</returns>
        private DyPlayer GetPlayer(int _charaID)
        {
            // Returns null when no manager is set, so touch callbacks that arrive after Co_Clear
            // do nothing.
            if (m_playerMgr != null)
            {
                return m_playerMgr.GetPlayerScript(_charaID);
            }
            return null;
        }
        
        /// <summary>
        /// キャラクターステータス
        /// </summary>
        /// <param name="_charaID">キャラクターID</param>
        public void UpdateCharacterStatusWindow(int _charaID)
        {
            CharacterData chara = null;
            // Finds the user's CharacterData for the id; with an empty list chara stays null.
            for (var i = 0; i < m_userCharaList.Count; ++i)
            {
                chara = m_userCharaList[i];
                if (chara.id == _charaID)
                {
                    break;
                }
            }

            // The status builder is created on first use and kept until Co_Clear.
            if (m_charaStatusMaking == null)
            {
                m_charaStatusMaking = new PvpCharacterStatusMaking();
            }
            // Create is called on every request, and the PvP data for the id is then read from the
            // builder.
            m_charaStatusMaking.Create(true);
            m_charaDataPvP = m_charaStatusMaking.GetCharacterData(_charaID);

            // The window receives both the user's CharacterData and the PvP data for the same id.
            m_info.CharaStatusWindow.SetCharacterData(chara, m_charaDataPvP);

            // A hidden window is opened with its appear animation; an open one only refreshes its
            // contents.
            if (!m_info.CharaStatusWindow.isVisible)
            {
                m_info.CharaStatusWindow.Appear();
            }
            else
            {
                m_info.CharaStatusWindow.Refresh();
            }
        }
    }
}
