/*
 * Support-selection screen shown before a training starts. It shows the chosen training's name,
 * level and cost, the character to train with a 3D model, its training history, and a support
 * panel for picking a support character and item. Callers push data through the Set methods and
 * then call Rebuild or the Select methods. These write text right away and set m_doRefresh, which
 * Update turns into one RefreshAll per frame. RefreshAll cancels running loads, refreshes the
 * panel, then loads and poses the model with a costume taken from the training data or the chosen
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class TrnSprtSelView : UIObject
    {
        //--------------------------------
        // UI参照.
        //--------------------------------
        [SerializeField]
        private Text m_uiTrainingName;       // トレーニング名.
        [SerializeField]
        private Text m_uiTrainingLv;         // トレーニングレベル.
        [SerializeField]
        private Text m_uiCharaName;          // 育成するキャラ名.
        [SerializeField]
        private Text m_uiCharaLevel;         // 育成するキャラLV.
        [SerializeField]
        private TrnTrainingHistoryView m_uiHistory;     // これまで育成してきたキャラおよびサポートキャラでおくれるスキル一覧.
        [SerializeField]
        private TrnChrSelCharaListItem m_uiSelectChara; // 選択したトレーニング実行キャラ.
        [SerializeField]
        private TrnSupportView m_uiSupport;
        [SerializeField]
        private List<ManualNumberDigit> m_uiCostList;   // トレーニングコスト.

        [SerializeField]
        private List<TrnSprtSelViewBtnParts> m_btnPartsList;

        //--------------------------------
        // インスタンス変数.
        //--------------------------------
        private NetCharacterTrainingData m_charaTrainingData;
        private NetTrainingData m_trainingData;

        /// <summary>
        /// Dirty flag. Several changes in one frame may set it, but they lead to a single
        /// RefreshAll in the next Update.
        /// </summary>
        private bool m_doRefresh;
        /// <summary>
        /// Handles of the running refresh coroutines, kept so RefreshAll and ForceKillLoadModelTask
        /// can stop them. Each is set to null when its step ends normally.
        /// </summary>
        private IEnumerator m_workAllRefresh;
        private IEnumerator m_workRefreshUI;
        private IEnumerator m_workRefreshModel;

        /// <summary>
        /// -1 means no training character is chosen. charaName, charaLvText and Co_RefreshModel all
        /// resolve it against m_charaDataList.
        /// </summary>
        public int m_selectedTrainingCharacterID = -1;

        /// <summary>
        /// Own list filled by SetCharacterDataList, so later changes to the caller's list do not
        /// affect it.
        /// </summary>
        private List<CharacterData> m_charaDataList = new List<CharacterData>();

        //------------------------------------
        // コールバック.
        //------------------------------------
        /// <summary>
        /// サポートキャラクターストーリー会話へ遷移.
        /// </summary>
        /// <value>The on click support character.</value>
        public Action onClickSupportCharacter { get; set; }
        /// <summary>
        /// サポートキャラ選択ヘルプウィンドウ表示.
        /// </summary>
        /// <value>The on click support help.</value>
        public Action onClickSupportHelp { get; set; }
        /// <summary>
        /// サポートキャラアイテムアイコンタップ.
        /// </summary>
        /// <value>The on click item.</value>
        public Action<int> onClickItem { get; set; }
        /// <summary>
        /// 能力回復タップ.
        /// </summary>
        /// <value>The on click cure.</value>
        public Action<int> onClickCure { get; set; }
        /// <summary>
        /// トレーニング開始.
        /// </summary>
        /// <value>The on click start training.</value>
        public Action onClickStartTraining { get; set; }
        /// <summary>
        /// キャラ絞り込み.ソート.
        /// </summary>
        /// <value>The on click filter sort.</value>
        public Action onClickFilterSort { get; set; }

        //----------------------------------------------------
        // UIObject実装.
        //----------------------------------------------------

        /// <summary>
        /// 更新時処理.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            // データが書き換わっていたら表示に反映.
            if (m_doRefresh)
            {
                // RefreshAll restarts the whole chain, so a change that arrives while a load is
                // running replaces that load rather than waiting behind it.
                RefreshAll();
                m_doRefresh = false;
            }
        }

        /// <summary>
        /// 破棄時処理.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // シーン終了時にキャラクター表示を消す.
            if (DyScene.Instance != null)
            {
                // Hides the player models when this view is destroyed. Skipped when the scene
                // instance no longer exists.
                DyScene.Instance.PlayerManager.SetActive(false);
            }
        }

        /// <summary>
        /// レイアウトの初期化.
        /// </summary>
        /// <param name="layout">Layout.</param>
        /// <param name="uvMan">Uv man.</param>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // Stored in the inherited m_animInOutAbs; the cast leaves it null if the found view is
            // not an AbsoluteLayout.
            m_animInOutAbs = layout.FindViewByExId("root_1_support_select_support_item") as AbsoluteLayout;

            return true;
        }
        /// <summary>
        /// 初期化.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            // The sub-views are set up first because the resets below call into them through
            // UpdateDisplay and SelectItem.
            yield return StartCoroutine(Co_SetupSupport());
            yield return StartCoroutine(Co_SetupSelectCharacter());

            // After the reset no training character, training or character list is set. The texts
            // become empty, the cost shows 0, and SelectSupportItem(-1) queues a refresh that
            // loads no model.
            m_selectedTrainingCharacterID = -1;
            m_charaDataList.Clear();
            m_charaTrainingData = null;
            m_trainingData = null;
            RefreshBaseInfo();
            SelectSupportCharacter(-1, false);
            SelectSupportItem(-1);

            SetImpossibleDecideButton(true);            // 決定ボタンをinactiveにする.

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            // Stops pending refresh coroutines first, so none of them touches the sub-views while
            // they are being cleared.
            ForceKillLoadModelTask();

            m_uiSupport.Clear();
            while (!m_uiSupport.doRefreshing) { yield return null; }

            // 全体処理が終わる前に自前で呼ばないとOnDisableが効かなくてバグる
            yield return StartCoroutine(m_uiSelectChara.Co_Clear());

            SubRefreshCount();
        }
        

        public void ForceKillLoadModelTask()
        {
            // Clearing the flag keeps the next Update from starting a new refresh right after the
            // kill.
            m_doRefresh = false;

            if (m_workAllRefresh != null)
            {
                StopCoroutine(m_workAllRefresh);
                m_workAllRefresh = null;
            }

            if (m_workRefreshUI != null)
            {
                StopCoroutine(m_workRefreshUI);
                m_workRefreshUI = null;
            }

            if (m_workRefreshModel != null)
            {
                StopCoroutine(m_workRefreshModel);
                m_workRefreshModel = null;
            }
        }

        private IEnumerator Co_SetupSupport()
        {
            m_uiSupport.Setup(null);
            while (!m_uiSupport.isReady) { yield return null; }

            // Handed over between Setup and Restart. Later, OnClick_SupportItemCostume flips only
            // this view's property and queues a refresh.
            m_uiSupport.InitValidItemCostume(this.IsValidSupportItemCostume);

            m_uiSupport.Restart();
            while (!m_uiSupport.doRefreshing) { yield return null; }

            // The panel's taps go to this view's OnClick methods, which pass them on to the
            // owner's callbacks.
            m_uiSupport.onClickItem = OnClick_SupportItem;
            m_uiSupport.onClickItemCostume = OnClick_SupportItemCostume;
            m_uiSupport.onClickGuide = OnClick_SupportHelp;
            m_uiSupport.onClickSupportChara = OnClick_SupportCharacter;
        }

        private IEnumerator Co_SetupSelectCharacter()
        {
            m_uiSelectChara.Setup(null);
            while (!m_uiSelectChara.isReady) { yield return null; }

            m_uiSelectChara.Restart();
            while (m_uiSelectChara.doRefreshing) { yield return null; }

            m_uiSelectChara.onClickCure = OnClick_Cure;
            // The model camera and image stay off until Co_RefreshModel has loaded and placed a
            // character.
            m_uiSelectChara.modelCamera.gameObject.SetActive(false);
            m_uiSelectChara.modelImage.enabled = false;
        }

        //----------------------------------------------------
        // メソッド.
        //----------------------------------------------------

        /// <summary>
        /// サポートキャラクターへの練習タップ時に設定.
        /// </summary>
        /// <value>The selected support character I.</value>
        public int selectedSupportCharacterID
        {
            // Set only through SelectSupportCharacter; it is -1 after Co_Restart and Rebuild.
            get; 
            private set;
        }
        /// <summary>
        /// サポートアイテムへの練習タップ時に設定.
        /// </summary>
        /// <value>The selected support item I.</value>
        public int selectedSupportItemID
        {
            // Set only through SelectSupportItem. A value above 0 counts as an item when
            // Co_RefreshModel picks the costume.
            get; 
            private set;
        }

        /// <summary>
        /// コスチュームサポートです.コスチューム対応アイテムを使用しているか.
        /// </summary>
        public bool IsValidSupportItemCostume
        {
            // Flipped by OnClick_SupportItemCostume. Together with a positive item ID, it makes
            // the model use the item's costume.
            get;
            set;
        }

        /// <summary>
        /// 選択されているトレーニングの名称.
        /// </summary>
        public string trainingName
        {
            get
            {
                if (m_trainingData != null)
                {
                    return DyUtility.GetTrainingName(m_trainingData.id);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 選択されているトレーニングのレベルテキスト.
        /// </summary>
        public string trainingLvText
        {
            get
            {
                if (m_trainingData != null)
                {
                    // The level is shown as a plain number string; empty when no training is set.
                    return m_trainingData.level.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 選択されているトレーニングのコスト.
        /// </summary>
        public int trainingCost
        {
            get
            {
                if (m_trainingData != null)
                {
                    return m_trainingData.trainingCost;
                }
                // 0 when no training is set, which is what the cost digits show after Co_Restart.
                return 0;
            }
        }

        /// <summary>
        /// 育成するキャラの名称.
        /// </summary>
        public string charaName
        {
            get
            {
                // Resolved from the stored list on every read, so it follows
                // SetTrainingCharacterID and SetCharacterDataList without a separate update. Empty
                // when the lookup gives null.
                var charaData = this.GetCharacterData(m_selectedTrainingCharacterID);
                if (charaData != null)
                {
                    return LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFullName(charaData.id);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 育成するキャラのレベルテキスト.
        /// </summary>
        public string charaLvText
        {
            get
            {
                var charaData = this.GetCharacterData(m_selectedTrainingCharacterID);
                if (charaData != null)
                {
                    return DyUtility.GetLevelText(charaData.level);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// トレーニングするキャラのIDを設定.
        /// </summary>
        /// <param name="_id">Identifier.</param>
        public void SetTrainingCharacterID(int _id)
        {
            // Only stores the ID. The texts change on the next RefreshBaseInfo, and the model on
            // the next queued refresh.
            m_selectedTrainingCharacterID = _id;
        }

        /// <summary>
        /// キャラデータリストを設定.
        /// </summary>
        /// <param name="_dataList">Data list.</param>
        public void SetCharacterDataList(List<CharacterData> _dataList)
        {
            m_charaDataList.Clear();
            m_charaDataList.AddRange(_dataList);
        }

        /// <summary>
        /// キャラのトレーニングデータを設定.
        /// </summary>
        /// <param name="_data">Data.</param>
        public void SetCharacterTrainingData(NetCharacterTrainingData _data)
        {
            m_charaTrainingData = _data;
        }

        /// <summary>
        /// トレーニングデータを設定.
        /// </summary>
        /// <param name="_data">Data.</param>
        public void SetTrainingData(NetTrainingData _data)
        {
            m_trainingData = _data;
        }

        /// <summary>
        /// 現在の表示情報を元に再構築.
        /// </summary>
        public void Rebuild()
        {
            // Redraws the texts, resets both support selections to -1 and queues a model refresh,
            // so any support selection made before it is dropped.
            StartCoroutine(Co_Rebuild());
        }
        private IEnumerator Co_Rebuild()
        {
            // No yield comes before the end, so the flag is set and cleared within the Rebuild
            // call itself.
            isRefreshing_ = true;

            RefreshBaseInfo();
            SelectSupportCharacter(-1, false);
            SelectSupportItem(-1);
            m_doRefresh = true;

            isRefreshing_ = false;

            yield break;
        }

        /// <summary>
        /// 基本情報の更新.
        /// </summary>
        public void RefreshBaseInfo()
        {
            m_uiTrainingName.text = this.trainingName;
            m_uiTrainingLv.text = this.trainingLvText;
            m_uiCharaName.text = this.charaName;
            m_uiCharaLevel.text = this.charaLvText;
            m_uiHistory.charaTrainingData = m_charaTrainingData;
            m_uiHistory.UpdateDisplay();
            m_uiSelectChara.characterData = this.GetCharacterData(m_selectedTrainingCharacterID);
            m_uiSelectChara.UpdateDisplay();

            for (int i = 0; i < m_uiCostList.Count; ++i)
            {
                // Every digit display gets the same cost value, for example 0 when no training is
                // set.
                m_uiCostList[i].SetNumber(this.trainingCost, false);
            }
        }

        /// <summary>
        /// サポートキャラアイテムの更新.
        /// </summary>
        public void RefreshSupportItems()
        {
            m_uiSupport.UpdateDisplay();
        }

        /// <summary>
        /// サポートキャラを選択.
        /// </summary>
        /// <param name="_id">Identifier.</param>
        /// <param name="canChange">If set to <c>true</c> can change.</param>
        public void SelectSupportCharacter(int _id, bool canChange)
        {
            // The panel also receives the training character as the friendship base and the
            // current training. canChange is passed straight through.
            selectedSupportCharacterID = _id;
            m_uiSupport.canChange = canChange;
            m_uiSupport.charaData = this.GetCharacterData(selectedSupportCharacterID);
            m_uiSupport.friendshipBaseCharacterData = this.GetCharacterData(m_selectedTrainingCharacterID);
            m_uiSupport.trainingData = m_trainingData;
            m_uiSupport.UpdateDisplay();

            // The menu voice is requested on every call, including the -1 resets from Co_Restart
            // and Rebuild.
            LandeLor.Game.Common.MenuSerifDatabase.PlayMenuVoice(selectedSupportCharacterID, 114);
        }

        /// <summary>
        /// サポートアイテムを選択.
        /// </summary>
        /// <param name="_id">Identifier.</param>
        public void SelectSupportItem(int _id)
        {
            selectedSupportItemID = _id;
            m_uiSupport.SelectItem(_id);
            // A new item can change the costume and the voice, so a full refresh is queued.
            m_doRefresh = true;
        }

        /// <summary>
        /// 練習ボタンをインアクティブにする.
        /// </summary>
        /// <param name="_isImp">If set to <c>true</c> is imp.</param>
        public void SetImpossibleDecideButton(bool _isImp)
        {
            for (int i = 0; i < m_btnPartsList.Count; ++i)
            {
                var btn = m_btnPartsList[i];
                // Every Decide part in the list is updated, not just the first. With _isImp true
                // it is shown as untouchable and touch is disabled; with false it is forced to
                // idle and touch is enabled.
                if (btn.partsType == TrnSprtSelViewBtnParts.PartsType.Decide)
                {
                    if (_isImp)
                    {
                        btn.SetImpossibleTouch();
                    }
                    else
                    {
                        btn.ForceOffIdle();
                    }

                    btn.SetEnableTouch(!_isImp);
                }
            }
        }

        /// <summary>
        /// 全体更新実行.
        /// </summary>
        private void RefreshAll()
        {
            // Any earlier chain is stopped before a new one starts, so only the latest refresh
            // reaches the model step.
            if (m_workAllRefresh != null)
            {
                StopCoroutine(m_workAllRefresh);
            }
            if (m_workRefreshUI != null)
            {
                StopCoroutine(m_workRefreshUI);
                m_workRefreshUI = null;
            }
            if (m_workRefreshModel != null)
            {
                StopCoroutine(m_workRefreshModel);
                m_workRefreshModel = null;
            }

            m_workAllRefresh = Co_RefreshAll();
            StartCoroutine(m_workAllRefresh);
        }
        /// <summary>
        /// 全体更新.
        /// </summary>
        /// <returns>The refresh all.</returns>
        private IEnumerator Co_RefreshAll()
        {
            var playerMgr = DyScene.Instance.PlayerManager;
            var texLoader = LanbeTix.SingletonBehaviour<TextureLoader>.Instance;

            // Pending texture and model loads are cancelled, and the chain waits until the player
            // manager finishes cancelling before it loads again.
            texLoader.Cancel();
            playerMgr.LoadCancel();
            while (playerMgr.IsCanceling)
            {
                yield return null;
            }

            // UI表示更新.
            m_workRefreshUI = Co_RefreshUI();
            // The UI step, which updates and then yields one frame, finishes before the model step
            // starts.
            yield return StartCoroutine(m_workRefreshUI);
            m_workRefreshUI = null;

            // モデル更新.
            m_workRefreshModel = Co_RefreshModel();
            yield return StartCoroutine(m_workRefreshModel);
            m_workRefreshModel = null;

            m_workAllRefresh = null;
        }

        /// <summary>
        /// UI表示更新をします.
        /// </summary>
        /// <returns>The refresh user interface.</returns>
        private IEnumerator Co_RefreshUI()
        {
            m_uiSupport.UpdateDisplay();
            yield return null;
        }

        /// <summary>
        /// モデル表示更新.
        /// </summary>
        /// <returns>The refresh model.</returns>
        private IEnumerator Co_RefreshModel()
        {
            var playerMgr = DyScene.Instance.PlayerManager;
            var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

            // The model view stays hidden from here until the new model is placed.
            m_uiSelectChara.modelCamera.gameObject.SetActive(false);
            m_uiSelectChara.modelImage.enabled = false;

            // At most one character is loaded: the training character, when one is chosen.
            var loadInfoList = new List<DyPlayerManager.CharaLoadInfo>(1);
            var loadIDList = new List<int>(1);

            if (m_selectedTrainingCharacterID != -1)
            {
                var loadInfo = new DyPlayerManager.CharaLoadInfo();

                loadInfo.charaId = m_selectedTrainingCharacterID;
                loadInfo.ownerId = loadInfo.charaId;
                // For example, with item 5000001 and the toggle on, the costume comes from
                // DyTalkManager.GetTrainingCostume for this character, training and item. With
                // item -1 or the toggle off, it comes from the training data.
                if (0 < this.selectedSupportItemID
                    && this.IsValidSupportItemCostume)
                {
                    // 指定アイテムによるコスチューム.
                    DyTalkManager.GetTrainingCostume(m_selectedTrainingCharacterID, m_trainingData.id, m_trainingData.level, this.selectedSupportItemID
                        , out loadInfo.costumeId, out loadInfo.costumeLv);
                }
                else
                {
                    loadInfo.costumeId = m_trainingData.costumeID;
                    loadInfo.costumeLv = m_trainingData.costumeVersion;
                }

                loadInfoList.Add(loadInfo);
                loadIDList.Add(loadInfo.charaId);
            }

            if (0 < loadInfoList.Count)
            {
                // The loading indicator on the character item stays on while the manager loads.
                m_uiSelectChara.isEnableLoading = true;
                playerMgr.Load(loadInfoList, 6, -1);
                while (playerMgr.IsLoading) { yield return null; }
            }
            // Runs even when no character is chosen, in which case the ID list is empty.
            playerMgr.UnloadWithOut(loadIDList);

            if (m_selectedTrainingCharacterID != -1)
            {
                m_uiSelectChara.isEnableLoading = false;
                m_uiSelectChara.modelImage.enabled = true;
                var player = playerMgr.GetPlayerScript(m_selectedTrainingCharacterID);

                // キャラ.
                var camera = m_uiSelectChara.modelCamera;
                camera.gameObject.SetActive(true);
                // Camera and model transforms come from the school database, so the framing is the
                // same for every character.
                camera.transform.localPosition = sdb.trainingModelCamPosition;
                camera.transform.localRotation = Quaternion.Euler(sdb.trainingModelCamRotation);
                camera.fieldOfView = sdb.trainingModelCamFov;
                player.SetActive(true);
                player.transform.localPosition = sdb.trainingModelPosition;
                player.transform.localRotation = Quaternion.Euler(sdb.trainingModelRotation);
                // The motion name pads the ID to two digits: character 7 plays "idle_07", while
                // 123 plays "idle_123".
                player.SetMotion(string.Format("idle_{0:D2}", m_selectedTrainingCharacterID), 0.1f, true);

                // 選択アイテムに応じた会話を再生.
                int voiceID = -1;
                // Item 5000001 plays voice 115 and item 5000002 plays voice 116. Any other item,
                // including -1, plays no voice here.
                if (this.selectedSupportItemID == 5000001)
                {
                    voiceID = 115;
                }
                else if (this.selectedSupportItemID == 5000002)
                {
                    voiceID = 116;
                }

                if (voiceID != -1)
                {
                    LandeLor.Game.Common.MenuSerifDatabase.PlayMenuVoice(m_selectedTrainingCharacterID, voiceID);
                }

            }
        }

        private CharacterData GetCharacterData(int _id)
        {
            return DyUtility.GetCharacterData(m_charaDataList, _id);
        }

        //----------------------------------------------------
        // コールバック
        //----------------------------------------------------

        /// <summary>
        /// サポートキャラタップ時.
        /// </summary>
        public void OnClick_SupportCharacter()
        {
            // The OnClick methods only forward; an unset callback makes the tap a no-op.
            if (onClickSupportCharacter != null)
            {
                onClickSupportCharacter();
            }
        }

        /// <summary>
        /// サポートアイテムタップ時.
        /// </summary>
        public void OnClick_SupportItem(int itemID)
        {
            if (onClickItem != null)
            {
                onClickItem(itemID);
            }
        }

        /// <summary>
        /// コスチュームサポートON/OFF.
        /// </summary>
        public void OnClick_SupportItemCostume()
        {
            // Flipping the toggle changes which costume Co_RefreshModel picks, so a refresh is
            // queued.
            this.IsValidSupportItemCostume = !this.IsValidSupportItemCostume;
            m_doRefresh = true;
        }

        /// <summary>
        /// 能力回復タップ時.
        /// </summary>
        public void OnClick_Cure(int _charaID)
        {
            if (onClickCure != null)
            {
                onClickCure(_charaID);
            }
        }

        /// <summary>
        /// サポートキャラ選択ヘルプウィンドウ.
        /// </summary>
        public void OnClick_SupportHelp()
        {
            if (onClickSupportHelp != null)
            {
                onClickSupportHelp();
            }
        }

        /// <summary>
        /// トレーニング開始.
        /// </summary>
        public void OnClick_StartTraining()
        {
            // Reached from the Decide button part.
            if (onClickStartTraining != null)
            {
                onClickStartTraining();
            }
        }
    }
}
