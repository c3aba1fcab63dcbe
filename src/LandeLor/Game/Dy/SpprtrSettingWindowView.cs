/*
 * Drives a popup in which the player picks which team slot a support character from another user
 * fills. Co_Restart builds five cameras with render textures, then binds each list item to the
 * texture with the same index; Co_Clear tears them down again. Rebuild and Refresh copy the given
 * team, redraw the item texts, grey-out and touch states, and place each member's model in front
 * of its own camera. Rebuild also restarts the background load of the supporter model. That model
 * is registered with the player manager under its character ID plus 1000 and is shown only after
 * the load completes. Item clicks and the decide and cancel button parts report back through the
 * three public actions.
 */
namespace LandeLor.Game.Dy
{
    using Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTix;
    using LanbeTix.Gfx;

    //--- ダミープレイヤーサポート設定 ---
    public class SpprtrSettingWindowView : UIObject
    {
        #region Public Property
        /// <summary>
        /// Raised with the clicked item's position and character ID; a click does nothing while
        /// this is unset.
        /// </summary>
        public Action<int, int> onClickChara { get; set; }
        public Action onClickDecide { get; set; }
        public Action onClickCancel { get; set; }
        #endregion

        #region Unity Events
        protected override void Update()
        {
            base.Update();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // The base result is ignored and true is always returned; m_animInOutAbs is null if
            // the found view is not an AbsoluteLayout.
            base.InitializeFromLayout(layout, uvMan);

            // レイアウトのルートを記憶
            m_animInOutAbs = layout.FindViewByExId("root_support_set_pop_pop") as LanbeTix.Gfx.AbsoluteLayout;

            return true;
        }

        #region Co
        public override IEnumerator Co_Restart()
        {
            // Rendering data must exist before the items are set up, because Co_SetupCharaItem
            // gives each item the render texture of the same index; the Add/SubRefreshCount pair
            // brackets the whole rebuild.
            AddRefreshCount();

            // レンダリング関連データを生成
            yield return StartCoroutine(Co_SetupRenderingData());

            // キャラ情報の描画
            yield return StartCoroutine(Co_SetupCharaItem());

            // Cleared so that RefreshPosition keeps the supporter model hidden until a new
            // Co_LoadSupporter run finishes.
            m_doneLoadSupporter = false;

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            // ３Ｄモデルの読み込み処理を停止
            ForceKillLoadModelTask();

            // レンダリング関連データを棄却
            if (m_modelCameraList != null)
            {
                // Each camera's target texture is detached before its prefab is freed; the
                // textures themselves are destroyed in the next loop.
                for (int i = 0; i < m_modelCameraList.Count; i++)
                {
                    m_modelCameraList[i].targetTexture = null;
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MenuModelCamera, m_modelCameraList[i].gameObject));
                    m_modelCameraList[i].gameObject.SetActive(false);
                }
                m_modelCameraList.Clear();
                m_modelCameraList = null;
            }

            if (m_modelRenderTextureList != null)
            {
                for (int i = 0; i < m_modelRenderTextureList.Count; i++)
                {
                    UnityEngine.Object.Destroy(m_modelRenderTextureList[i]);
                }
                m_modelRenderTextureList.Clear();
                m_modelRenderTextureList = null;
            }

            //--- キャラクター情報クリア ---
            for (int i = 0; i < m_charaItemList.Count; ++i)
            {
                FrmTeamCharaListItem charaItem = m_charaItemList[i];
                yield return StartCoroutine(charaItem.Co_Clear());
            }

            SubRefreshCount();
        }

        // サポートキャラロード処理強制中断
        public void ForceKillLoadModelTask()
        {
            // Does nothing when no load is running, and nulling the field makes repeated calls
            // harmless.
            if (m_workLoadSupporter != null)
            {
                StopCoroutine(m_workLoadSupporter);
                m_workLoadSupporter = null;
            }
        }

        // レンダリング関連データ生成
        private IEnumerator Co_SetupRenderingData()
        {
            // 生成数を確保
            m_modelCameraList = new List<Camera>(5);
            // Exactly five cameras and textures are made; every texture takes its size from the
            // first item's model image and has a 24-bit depth buffer.
            m_modelRenderTextureList = new List<RenderTexture>(5);

            Vector3 offset = Vector3.zero;

            for (int i = 0; i < 5; ++i)
            {
                //--- キャラクター描画データ生成 ---
                // テクスチャサイズ取得
                Vector2 texSize = m_charaItemList[0].modelImage.rectTransform.sizeDelta;

                // レンダリング用テクスチャ生成
                RenderTexture renderTex = new RenderTexture((int)texSize.x, (int)texSize.y, 24);
                renderTex.enableRandomWrite = false;

                // カメラ生成
                SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
                GameObject obj = null;
                // LoadPrefab reports through a callback, so the loop polls each frame until the
                // callback has delivered the camera object.
                GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.MenuModelCamera, (GameObject loadObj) =>
                {
                    obj = loadObj;
                });

                while (obj == null)
                {
                    yield return null;
                }

                // カメラの設定
                Camera cam = obj.GetComponent<Camera>();
                cam.targetTexture = renderTex;
                cam.transform.localPosition = sdb.formationModelCamPosition + offset;
                cam.transform.localRotation = Quaternion.Euler(sdb.formationModelCamRotation);
                cam.fieldOfView = (float)sdb.formationModelCamFov;
                // Cameras start inactive; RefreshPosition enables each one once its slot is
                // placed.
                cam.gameObject.SetActive(false);

                // Each camera sits 10 units further along x than the previous one, so camera i
                // starts at x offset 10*i (40 for the fifth); RefreshPosition puts model i at the
                // same offset so each camera frames only its own model.
                offset.x += 10f;

                // 親を UIAssetManager に変更
                cam.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);
                m_modelCameraList.Add(cam);
                m_modelRenderTextureList.Add(renderTex);

            }
        }

        // キャラリスト生成
        private IEnumerator Co_SetupCharaItem()
        {
            // Needs at least as many render textures as items, so Co_SetupRenderingData must have
            // run first; each item waits for isReady before its own restart.
            for (int i = 0; i < m_charaItemList.Count; ++i)
            {
                //--- キャラクター情報生成 ---
                FrmTeamCharaListItem charaItem = m_charaItemList[i];
                charaItem.Setup(null);
                while (!charaItem.isReady)
                {
                    yield return null;
                }

                yield return StartCoroutine(charaItem.Co_Restart());
                // The image stays hidden until RefreshPosition has posed the matching model and
                // enables it.
                charaItem.modelImage.enabled = false;
                charaItem.modelImage.texture = m_modelRenderTextureList[i];
                // The list index is stored as the item's position, and the item's clicks are
                // routed to OnClick_Position.
                charaItem.position = i;
                charaItem.onClickPosition = OnClick_Position;
            }
        }
        #endregion

        // プレイヤーマネージャ取得
        public void SetPlayerManager(DyPlayerManager _dyPlayerMgr)
        {
            m_dyPlayerMgr = _dyPlayerMgr;
        }

        // キャラクターデータリストを設定
        public void SetCharacterDataList(List<CharacterData> _dataList)
        {
            m_charaDataList = _dataList;
        }

        // サポーターデータを設定
        public void SetSupporterData(OtherUserData _supporterData)
        {
            // Builds a displayable CharacterData from the supporter's status, with a Normal
            // condition. Co_LoadSupporter, Co_ClearSetting and RefreshPosition dereference
            // m_supporterData, so this must be called before them.
            m_supporterData = _supporterData;
            m_supporterCharaData = new CharacterData();
            m_supporterCharaData.id = m_supporterData.characterStatus.characterID;
            m_supporterCharaData.level = m_supporterData.characterStatus.characterLv;
            m_supporterCharaData.condition = DyConst.Condition.Normal;
            m_supporterData.characterStatus.CopyTo(m_supporterCharaData.status);
        }

        #region Public Member
        // 更新中かのチェック
        public bool isRefreshing { get { return m_isRefreshing; } }

        // 再構築
        public void Rebuild(TeamData _teamData)
        {
            StartCoroutine(Co_Rebuild(_teamData));
        }

        // 再構築
        private IEnumerator Co_Rebuild(TeamData _teamData)
        {
            // Nothing here yields before the end, so the coroutine runs to completion inside
            // StartCoroutine and isRefreshing is false again by the time Rebuild returns.
            m_isRefreshing = true;

            // チームデータを設定
            _teamData.CopyTo(m_teamData);

            // UI更新
            RefreshUI();

            // キャラロード処理を中断
            ForceKillLoadModelTask();

            // サポートキャラロード開始
            m_workLoadSupporter = Co_LoadSupporter();
            // Any earlier supporter load is stopped before this one starts, so only one runs at a
            // time. RefreshPosition below runs before the load ends; the supporter appears when
            // Co_LoadSupporter calls RefreshPosition again.
            StartCoroutine(m_workLoadSupporter);

            //--- モデル情報更新 ---
            RefreshPosition();

            m_isRefreshing = false;

            yield break;

        }

        // 更新
        public void Refresh(TeamData _teamData)
        {
            StartCoroutine(Co_Refresh(_teamData));
        }

        private IEnumerator Co_Refresh(TeamData _teamData)
        {
            // Same as Co_Rebuild but without restarting the supporter load, so a changed guest
            // slot uses whatever supporter model is already loaded.
            m_isRefreshing = true;

            // チームデータを設定
            _teamData.CopyTo(m_teamData);

            // UI更新
            RefreshUI();

            //--- モデル情報更新 ---
            RefreshPosition();

            m_isRefreshing = false;

            yield break;
        }

        // キャラ設定を解除
        public void ClearSetting()
        {
            StartCoroutine(Co_ClearSetting());
        }

        // キャラ設定を解除
        private IEnumerator Co_ClearSetting()
        {
            m_isRefreshing = true;

            // ３Ｄモデルの読み込み処理を停止
            ForceKillLoadModelTask();
            // Pending loads are cancelled and awaited before any model is touched; this is the
            // only refresh here that spans frames, so isRefreshing stays true meanwhile.
            m_dyPlayerMgr.LoadCancel();
            while (m_dyPlayerMgr.IsCanceling)
            {
                yield return null;
            }

            for (int i = 0; i < m_teamData.GetPositionNum(); ++i)
            {
                // チームからキャラクターを外す
                int charaID = m_teamData.GetCharacterID(i);
                DyPlayer dyPlayer = null;
                if (charaID != -1)
                {
                    // プレイヤー取得
                    dyPlayer = m_dyPlayerMgr.GetPlayerScript(charaID);
                }

                // プレイヤー設定
                if (dyPlayer != null)
                {
                    dyPlayer.SetActive(true);
                    // Each team member is shown again in its ready motion, e.g. character 7 plays
                    // "ready_00_07".
                    dyPlayer.SetMotion(string.Format("ready_00_{0:D2}", charaID), 0.0f, true, 1.0f);
                }
            }

            // サポーターのBGもアンロード
            int supportCharaID = m_supporterData.characterStatus.characterID;
            // The supporter is looked up under its character ID plus 1000, the key
            // Co_LoadSupporter loads it with, e.g. 12 becomes 1012.
            DyPlayer supportDyPlayer = m_dyPlayerMgr.GetPlayerScript(supportCharaID + 1000);
            if (supportDyPlayer != null)
            {
                m_dyPlayerMgr.Unload(supportDyPlayer.CharacterID);
            }

            m_isRefreshing = false;

        }

        // 支援キャラロード中
        private IEnumerator Co_LoadSupporter()
        {
            // Waits for any running load to end before queuing its own request.
            while (m_dyPlayerMgr.IsLoading)
            {
                // ロード中は待機.
                yield return null;
            }

            //--- キャラロード ---
            List<DyPlayerManager.CharaLoadInfo> loadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
            DyPlayerManager.CharaLoadInfo loadInfo = new DyPlayerManager.CharaLoadInfo();
            loadInfo.charaId = m_supporterData.characterStatus.characterID;
            // The supporter is registered under character ID plus 1000, the key that
            // RefreshPosition and Co_ClearSetting look it up by.
            loadInfo.charaId += 1000;
            loadInfo.weaponId = m_supporterData.characterStatus.equipWeaponID;
            loadInfo.weaponLv = m_supporterData.characterStatus.equipWeaponLv;
            loadInfo.costumeId = m_supporterData.characterStatus.wearDressID;
            loadInfo.costumeLv = m_supporterData.characterStatus.wearDressLv;
            loadInfo.ownerId = DyUtility.GetEquipOwnerID(loadInfo.costumeId);
            loadInfoList.Add(loadInfo);
            m_dyPlayerMgr.Load(loadInfoList, 3, -1);

            while (m_dyPlayerMgr.IsLoading)
            {
                // ロード中は待機.
                yield return null;
            }

            // The flag allows RefreshPosition to show the supporter, and the call below places it
            // now that the model exists.
            m_doneLoadSupporter = true;

            // 位置更新
            RefreshPosition();
        }

        // キャラ情報の表示を更新
        private void RefreshUI()
        {
            //--- テキスト ---
            if (m_uiTitle != null)
            {
                m_uiTitle.text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "supporter_setting_window_title");
            }
            if (m_uiMessage != null)
            {
                m_uiMessage.text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "supporter_setting_window_message");
            }

            //--- キャラクター情報 ---
            for (int i = 0; i < m_charaItemList.Count; i++)
            {
                FrmTeamCharaListItem charaItem = m_charaItemList[i];

                // Items beyond the team's position count are left as they were.
                if (i < m_teamData.GetPositionNum())
                {
                    bool isLeader = (i == m_teamData.leaderPosition);
                    bool isGuest = (i == m_teamData.guestPosition);

                    CharacterData charaData = null;

                    // The guest slot shows the supporter's data; other slots look up the owned
                    // character, and an empty slot (-1) or an unknown ID leaves charaData null.
                    if (isGuest)
                    {
                        charaData = m_supporterCharaData;
                    }
                    else
                    {
                        int charaID = m_teamData.GetCharacterID(i);
                        if (charaID != -1)
                        {
                            charaData = GetCharacterData(charaID);
                        }
                    }

                    // A character counts as usable if it is not in the apraxia condition or is
                    // attending; a null charaData is never usable, so empty slots are greyed out.
                    bool isUse = false;
                    if (charaData != null)
                    {
                        isUse |= !charaData.isApraxiaCondition;
                        isUse |= charaData.IsAttendance;
                    }

                    charaItem.isLeader = (i == m_teamData.leaderPosition);
                    // Leader, unusable and index-2 slots are greyed out. Leader, guest and index-2
                    // slots take no touch and show no select guide, and only the guest shows the
                    // supporter guide.
                    charaItem.isGrayOut = isLeader || !isUse || i == 2;
                    charaItem.eventID = LanbeTix.SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID;
                    charaItem.charaData = charaData;
                    charaItem.UpdateDisplay();
                    charaItem.SetEnableSelectGuide(!isGuest && !isLeader && i != 2);
                    charaItem.SetEnableSupporterGuide(isGuest);
                    charaItem.SetEnableTouch(!isGuest && !isLeader && i != 2);
                }
            }

            //--- ボタン情報 ---
            for (int i = 0; i < m_btnPartsList.Count; i++)
            {
                SpprtrSettingWindowViewBtnParts btnParts = m_btnPartsList[i];
                if (btnParts.partsType == SpprtrSettingWindowViewBtnParts.PartsType.Decide)
                {
                    // The first Decide part is enabled only once a guest position is set (not -1);
                    // the loop stops after that part.
                    if (m_teamData.guestPosition != -1)
                    {
                        btnParts.ForceOffIdle();
                        btnParts.SetEnableTouch(true);
                    }
                    else
                    {
                        btnParts.SetImpossibleTouch();
                        btnParts.SetEnableTouch(false);
                    }
                    break;
                }
            }
        }

        // ポジション情報のみ更新
        public void RefreshPosition()
        {
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

            Vector3 offsetPos = Vector3.zero;
            // Cameras and items are indexed by position, so the team's position count must not
            // exceed either list (five cameras).
            for (int i = 0; i < m_teamData.GetPositionNum(); ++i)
            {
                Camera cam = m_modelCameraList[i];

                // 支援キャラのポジションかどうか
                bool isSupport = (i == m_teamData.guestPosition);

                // 通常キャラクター設定
                int charaID = m_teamData.GetCharacterID(i);
                DyPlayer dyPlayer = null;
                if (charaID != -1)
                {
                    dyPlayer = m_dyPlayerMgr.GetPlayerScript(charaID);
                }

                if (dyPlayer != null)
                {
                    // A team member standing in the guest slot is hidden so the supporter model
                    // can take that place.
                    dyPlayer.SetActive(!isSupport);
                    dyPlayer.SetDisplayWeapon(true);
                    // Position is the base position plus the per-slot adjustment plus 10 along x
                    // per slot, e.g. slot 2 is shifted 20, matching camera 2.
                    dyPlayer.transform.localPosition = sdb.formationModelPosition + sdb.formationModelAdjustPosition[i] + offsetPos;
                    dyPlayer.transform.localRotation = Quaternion.Euler(sdb.formationModelRotation);
                    dyPlayer.SetMotion(string.Format("ready_00_{0:D2}", charaID), 0.01f, true, 1.0f);
                }

                // 支援
                if (isSupport)
                {
                    // サポーター設定
                    charaID = m_supporterData.characterStatus.characterID;

                    dyPlayer = m_dyPlayerMgr.GetPlayerScript(charaID + 1000);

                    // The supporter is shown only after Co_LoadSupporter has finished, and its
                    // sortie voice plays on every refresh in which it is shown.
                    if (dyPlayer != null
                        && m_doneLoadSupporter)
                    {
                        dyPlayer.SetActive(true);
                        dyPlayer.SetDisplayWeapon(true);
                        dyPlayer.transform.localPosition = sdb.formationModelPosition + sdb.formationModelAdjustPosition[i] + offsetPos;
                        dyPlayer.transform.localRotation = Quaternion.Euler(sdb.formationModelRotation);
                        dyPlayer.SetMotion(string.Format("ready_00_{0:D2}", charaID), 0.01f, true, 0.0f);

                        FrmConst.PlayVoiceSortie(charaID, DyConst.Condition.Normal, 0);
                    }
                }

                // 立ち絵
                cam.gameObject.SetActive(true);
                cam.transform.localPosition = sdb.formationModelCamPosition + offsetPos;
                cam.transform.localRotation = Quaternion.Euler(sdb.formationModelCamRotation);
                cam.fieldOfView = sdb.formationModelCamFov;
                m_charaItemList[i].modelImage.enabled = true;
                m_charaItemList[i].loadItem.isEnabled = false;

                offsetPos.x += 10f;
            }
        }

        private CharacterData GetCharacterData(int _id)
        {
            // Linear search that returns the first entry with the ID, or null when none matches.
            for (int i = 0; i < m_charaDataList.Count; ++i)
            {
                if (m_charaDataList[i].id == _id)
                {
                    return m_charaDataList[i];
                }
            }
            return null;
        }
        #endregion
        #region OnClick event thunks
        public void OnClick_Position(int _position, int _charaID)
        {
            // Forwards the click to the listener and ignores it when none is set.
            if (onClickChara != null)
            {
                onClickChara(_position, _charaID);
            }
        }

        public void OnClick_Decide()
        {
            if (onClickDecide != null)
            {
                onClickDecide();
            }
        }

        public void OnClick_Cancel()
        {
            if (onClickCancel != null)
            {
                onClickCancel();
            }
        }
        #endregion

        #region Field
        [SerializeField] private Text m_uiTitle;
        [SerializeField] private Text m_uiMessage;
        [SerializeField] private List<FrmTeamCharaListItem> m_charaItemList;
        [SerializeField] private List<SpprtrSettingWindowViewBtnParts> m_btnPartsList;

        private DyPlayerManager m_dyPlayerMgr;
        private List<Camera> m_modelCameraList;
        private List<RenderTexture> m_modelRenderTextureList;

        private List<CharacterData> m_charaDataList;

        private OtherUserData m_supporterData;
        private CharacterData m_supporterCharaData;

        private IEnumerator m_workLoadSupporter;
        private bool m_doneLoadSupporter = false;

        // モデルのポジションのテーブル(2.1.3.0.4)
        private readonly int[] POSITION_TABLE = { 2, 1, 3, 0, 4 };
        #endregion

        #region Private Member
        private TeamData m_teamData = new TeamData();
        private bool m_isRefreshing = false;
        #endregion
    }
}
