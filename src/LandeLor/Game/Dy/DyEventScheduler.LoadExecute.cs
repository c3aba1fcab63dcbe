/*
 * Loads every asset an event needs, then starts its script. Execute sets the loading flags and
 * starts Coroutine_Load. That coroutine loads, in fixed order: each event's bundle, then
 * characters, the place model, effect and item pools, fixed weapons, flying units, voices, a sound
 * bank and optional UI prefabs. Loads go through the shared GameAssetManager singleton, whose
 * single loadedCallback is pointed at LoadedData, LoadedWeapon, LoadedFlyUnit or
 * LoadedPrincessDoor just before each load. The code waits on isLoading before changing that
 * callback and the fields it reads. Request dictionaries, lists and flags are cleared at the start
 * of loading and read only after every event bundle has loaded. The private Execute runs a script
 * section through CoroutineExecute plus a per-frame selection poller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// イベントスケジューラ
    /// </summary>
    public partial class DyEventScheduler : MonoBehaviour
    {
        /// <summary>
        /// Scans CharaLoadInfo in order and sets isHighModel on the first entry whose charaId
        /// matches, then stops; with no match nothing changes.
        /// </summary>
        private void SetCharacterHighLow(int chara,bool isHigh)
        {	
			for(int i = 0 ; i < this.m_group.CharaLoadInfo.Count ; ++i)
			{
				var clI = this.m_group.CharaLoadInfo[i];
				if(clI.charaId == chara)
				{
					clI.isHighModel = isHigh;
					break;
				}
			}
        }

        /// <summary>
        /// エフェクトを作成します
        /// </summary>
        private void InitializeEffect()
        {
            // 固定プールを作成する
            foreach (var pair in m_dicEffectRequestCount)
            {
                // Each key is an effect type and each value is how many instances its pool should
                // hold.
                int index = pair.Key;
                int count = pair.Value;

                // Keys below 1000 are treated as built-in DyFxManager.eType values. Larger keys
                // get no fixed pool here and are handled only through the custom register below.
                if (index < 1000)
                {
                    DyScene.Instance.FxManager.CreatePool((DyFxManager.eType)index, count);
                }
            }

            // カスタムを作成する
            foreach (var pair in m_dicCustomEffectRegister)
            {
                DyFxParticleObject fx = pair.Key;
                int                type = pair.Value;

                // The custom effect's pool size comes from the same request-count dictionary,
                // keyed by its type, so every registered custom type needs a count entry or the
                // indexer throws KeyNotFoundException.
                int count = m_dicEffectRequestCount[type];

                DyScene.Instance.FxManager.CreatePool(fx, count, type);
            }
            
            // Emptying the register once pools exist means a custom effect gets one pool per load;
            // Coroutine_Load also clears it before the next load.
            m_dicCustomEffectRegister.Clear();
        }
        
        /// <summary>
        /// エフェクトを解放します
        /// </summary>
        private void FinalizeEffect()
        {
            // 固定プールを解放する
            foreach (var pair in m_dicEffectRequestCount)
            {
                // Disposes by every requested key, including the custom types of 1000 and above
                // that were pooled through the custom loop.
                int type = pair.Key;

                DyScene.Instance.FxManager.DisposePool(type);
            }

            m_dicEffect.Clear();
        }
        
        /// <summary>
        /// アイテムを作成します
        /// </summary>
        private IEnumerator InitializeItem()
        {
            foreach (var req in m_dicItemRequestCount)
            {
                // Creates item pools one after another, because each CreatePool is yielded before
                // the next starts. The callback collects each asset bundle so FinalizeItem can
                // unload it later.
                yield return DyScene.Instance.EventItemManager.CreatePool(req.Key, req.Value,(ab)=>{
                    m_listItemAssetBundle.Add(ab);
                    return;
                });
            }
        }
        
        /// <summary>
        /// アイテムを解放します
        /// </summary>
        private void FinalizeItem()
        {
            foreach (var pair in m_dicItemRequestCount)
            {
                // Pools are disposed by the same keys used to create them in InitializeItem,
                // before the bundles they came from are unloaded.
                DyScene.Instance.EventItemManager.DisposePool(pair.Key);
            }
            m_dicItem.Clear();
            for(int i=0;i<m_listItemAssetBundle.Count;i++)
            {
                // Unloads every bundle gathered by the CreatePool callbacks in InitializeItem and
                // AddItemInExecute; the list is then emptied so a later finalize does not unload
                // them twice.
                DyScene.Instance.EventItemManager.Unload(m_listItemAssetBundle[i],false);
            }
            m_listItemAssetBundle.Clear();
        }

        /// <summary>
        /// 実行中にアイテムを作成します
        /// </summary>
        public IEnumerator AddItemInExecute(DyEventItemManager.eType type,int count = 1)
        {
            //eType.NONEは0として解釈されてしまい0リクエスト、その結果loadしていないのにdisposePoolする難が起きるので飛ばす
            if(type != DyEventItemManager.eType.NONE)
            {
                // The value returned by AddItemCount, not the raw enum value, becomes the pool key
                // passed to CreatePool.
                int _intType = AddItemCount((int)type,count);
                yield return DyScene.Instance.EventItemManager.CreatePool(_intType, count, (ab)=>{
                    m_listItemAssetBundle.Add(ab);
                    return;
                });
            }
            // Set on every call, including when type is NONE and no pool was created.
            m_isItemTypeConvertInExecute = true;
        }

        /// <summary>
        /// 読み込んで実行します
        /// </summary>
        public void Execute(int[] eventIDs, bool isAutoStart = true, ProgressInfo progressInfo = null)
        {
            // Both flags are raised before the coroutine starts, so callers see loading and
            // executing from this frame on. The progress info is kept for StartEvent to resume
            // from its section.
            IsLoading = true;
            this.m_isExecuting = true;
            m_inputProgressInfo = progressInfo;
            StartCoroutine(Coroutine_Load(eventIDs, isAutoStart));
        }

        public void Execute(int eventID, bool isAutoStart = true, ProgressInfo progressInfo = null)
        {
            // Wraps a single event id in a one-element array so both overloads share the same load
            // path.
            Execute(new int[]{eventID}, isAutoStart, progressInfo);
        }

        /// <summary>
        /// 中断したところから実行開始
        /// </summary>
        public void StartEvent()
        {
            // Clears inner state and restores default body sizes before any section runs, so a
            // restart does not inherit the previous run's state.
            ResetInner();

            SetCharacterDefaultBodySize();
            
            // With saved progress, resumes at its section; the private Execute then turns on rapid
            // skip because m_inputProgressInfo is set. Otherwise it runs the empty-named section
            // and returns early if the main script has none.
            if(m_inputProgressInfo != null)
            {
                Execute(CurrentScriptData.m_main, m_inputProgressInfo.section);
            }else{
                Execute(CurrentScriptData.m_main, String.Empty,false);
            }
        }

        public void CancelEvent()
        {
            // Only the execute coroutine is stopped here; m_coroutineSelection keeps polling, and
            // the private Execute reuses it on the next run.
            if(m_coroutineExecute != null)
            {
                StopCoroutine(m_coroutineExecute);
                m_coroutineExecute = null;
            }

            m_isExecuting = false;

            ResetInner();

            SetCharacterDefaultBodySize();

            // Hides the place model, which the private Execute shows whenever a place is set.
            DyScene.Instance.SetActivePlaceModel(false);
        }

        //ロードのコルーチン
        private IEnumerator Coroutine_Load(int[] eventIDs, bool isAutoStart)
        {
            //スクリプトシーケンスとは直接的に関係のない部分の初期化
            m_fukidashiCount    = 1;
            // These containers accumulate requests during a load, so they must start empty or
            // pools and models from the previous event would be requested again.
            m_dicItemRequestCount.Clear();
            m_dicEffectRequestCount.Clear();
            m_dicCustomEffectRegister.Clear();
            m_isSetPosition = false;
                
            m_isUseStoryTitle   = false;
            m_isUsePrincessTitle = false;
            m_isUsePrincessDoor = false;
            m_isUseSubTitle = false;
            m_isUseExtraSe = false;
            m_messageBankName = null;

            m_scriptData.Clear();
            m_memberToScript.Clear();

            m_useBankList.Clear();
            m_dicFixWeapon.Clear();
            m_flyUnitList.Clear();
            
            m_voiceFileList.Clear();
            
            // A fresh list per load holds the message bank names registered by LoadedData for this
            // set of events.
            m_messageBankList = new List<string>(378);

            //キャラロード情報の取得
            bool isCharaLoad = (m_group.Member != null) && (m_group.Member.Count > 0);
            // Builds load info from the database only when members exist and none was supplied
            // beforehand, so a caller-prepared CharaLoadInfo (for example one edited by
            // SetCharacterHighLow) is kept.
            if(isCharaLoad && m_group.CharaLoadInfo == null)
            {
                m_group.CharaLoadInfo  = DyPlayerManager.CreateCharaLoadInfoFromDB(m_group.Member);
            }

            //アニメーションのロード
            m_listAnimatorController = new List<RuntimeAnimatorController>(18);

            // Maps an event id to its index in m_scriptData, so the same id repeated in eventIDs
            // shares one loaded script instead of loading it again.
            var dicEventIDToScript = new Dictionary<int, int>(6);

            // startGroup stays -1 until the first non-zero id is processed. That first id then
            // decides the voice group, the big-event camera path and the sound bank.
            int startGroup = -1;
            int startEventID = 0;
            for(int e = 0; e < eventIDs.Length; e++)
            {
                int eventID = eventIDs[e];

                // An id of 0 loads nothing but still records -1, so positions in m_memberToScript
                // keep lining up with the caller's array.
                if(eventID == 0)
                {
                    m_memberToScript.Add(-1);    // テーブルと合わせるため無効値を入れる
                    continue;
                }

                // コピーされている場合はデータの再利用
                if(dicEventIDToScript.ContainsKey(eventID))
                {
                    // A repeated id records the index of the script already loaded for it; no
                    // second bundle is loaded.
                    m_memberToScript.Add(dicEventIDToScript[eventID]);  // テーブル登録
                    continue;
                }

                int group = EventID.GetGroup(eventID);
                if(startGroup < 0)
                {
                    startGroup = group;
                    startEventID = eventID;

                    // Only group 21 selects the PrincessAndButler voice group; every other first
                    // group selects School.
                    if(startGroup == 21)
                    {
                        m_voiceGroupID = LandeLor.Game.Common.GameSound.VoiceGroupID.PrincessAndButler;
                    }
                    else
                    {
                        m_voiceGroupID = LandeLor.Game.Common.GameSound.VoiceGroupID.School;
                    }
                }
                // Converts the event's folder into the asset manager's file type.
                EventID.Folder folder = EventID.GetFolderType(eventID);
                GameAssetManager.FileType fileType;
                if (folder == EventID.Folder.SpecialEvent)
                {
                    fileType = GameAssetManager.FileType.EventSpecial;
                }
                else if (folder == EventID.Folder.NormalTalk)
                {
                    fileType = GameAssetManager.FileType.EventNormalTalk;
                }
                else if (folder == EventID.Folder.Meeting)
                {
                    fileType = GameAssetManager.FileType.EventMeeting;
                }
                else if (folder == EventID.Folder.CommuSingle)
                {
                    fileType = GameAssetManager.FileType.EventCommuSingle;
                }
                else if (folder == EventID.Folder.CommuMulti)
                {
                    fileType = GameAssetManager.FileType.EventCommuMulti;
                }
                else if (folder == EventID.Folder.ShortEvent)
                {
                    fileType =  GameAssetManager.FileType.EventShortEvent;
                }
                else
                {
                    // An unrecognised folder ends the whole coroutine here. IsLoading stays true,
                    // and none of the later stages (characters, pools, StartEvent) run.
                    yield break;
                }

                // A new empty slot is appended, and m_loadingScriptData points at it so LoadedData
                // writes this event's scripts and bank names to the right index.
                m_scriptData.Add(new ScriptData());
                this.m_loadingScriptData = m_scriptData.Count - 1;
                dicEventIDToScript.Add(eventID, this.m_loadingScriptData);  // データがコピーされていた場合の操作用に登録

                // The entry at array position 0 adds no table entry when it loads a script. For
                // example, ids {A, 0, A} give m_memberToScript = [-1, 0].
                if(e > 0)
                {
                    m_memberToScript.Add(this.m_loadingScriptData);     // テーブル登録
                }

                //念のためロードは遅延させる
                while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}

                //ファイルロード
    			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = LoadedData;
                // Every bundle hash loaded for the event is collected in m_listAbHashCode.
                int hash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(fileType, eventID);
                m_listAbHashCode.Add(hash);

                // Waiting for the load to finish keeps m_loadingScriptData unchanged until
                // LoadedData has handled this bundle.
                while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}
                
                // AddChara groups load one extra bundle per member, passing the member id.
                // Negative member ids are skipped, and each load finishes before the next starts,
                // still routed to LoadedData.
                if(EventID.GetAssetBundleType(group) == EventID.AssetBundleType.AddChara)
                {
                    for(int j = 0 ; j < m_group.Member.Count ; ++j)
                    {
                        if(m_group.Member[j] < 0)continue;
    					hash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(fileType, eventID, m_group.Member[j]);
                        m_listAbHashCode.Add(hash);

                        while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}
                    }
                }
            }
                
            //キャラクター読込
            if(isCharaLoad)
            {                  
                // Characters load only after all event bundles, because the animator controllers
                // LoadedData buffered can only be assigned to players that exist.
                m_playerManager.UnloadByQueue(m_group.Member);
                m_playerManager.Load(m_group.CharaLoadInfo);        //ポジション情報を返すには読み込みの情報が必要
                //念のためロードは遅延させる
                while(m_playerManager.IsLoading) {yield return null;}

                // Players are reset and hidden until a script section shows them.
                m_playerManager.Reset();
                m_playerManager.SetActive(false);
                
    			SetAnimatorController();
            }
            // Animator controllers are only needed until SetAnimatorController has assigned them,
            // so the buffer is dropped after character loading.
            m_listAnimatorController.Clear();
            m_listAnimatorController = null;


            //背景モデル のロード
            if(m_group.Place != DyConst.ePlace.NONE)
            {
                // Replacements are cleared before and after the place load, so big-event
                // background swaps apply only to this load.
                DyScene.Instance.SchoolManager.ClearReplace();
                if(m_group.EventGroup == 10)
                {
                    var table = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
                    LandeLor.Game.Common.SchoolDatabase.BigEventSetting setting = table.GetBigEventSetting();
                    if(setting != null && setting.IsChangeBG)
                    {
                        for(int i = 0 ; i < setting.changeBG.Count ; ++i)
                        {
                            // Each changeBG entry is a pair whose element 0 is replaced by element
                            // 1 in the school manager.
                            DyScene.Instance.SchoolManager.SetReplace(setting.changeBG[i][0],setting.changeBG[i][1]);  
                        }
                    }
                }
				DyScene.Instance.LoadPlace(m_group.Place, m_group.PlaceTex);
                while(DyScene.Instance.IsPlaceLoading)
                {
                    yield return null;
                }
                // The place model stays hidden after loading; the private Execute shows it when a
                // section starts.
                DyScene.Instance.SetActivePlaceModel(false);
                DyScene.Instance.SchoolManager.ClearReplace();
            }else{
                DyScene.Instance.SetActivePlaceModel(false);
            }

            //エフェクトの作成
            InitializeEffect();
            
            //アイテムの作成
            yield return InitializeItem();

            //吹き出しの作成
            m_fukidashiManager.AddFukidashi(m_fukidashiCount);

            // Must run after LoadedData has instantiated the pos prefabs and before the camera is
            // set, because it writes m_group.CameraTrans.
            SetPosData(m_group.Place);
            
            // For big events (first group 10), an already set position passes only the camera
            // transform. Otherwise players and group are passed too.
            if(10 == startGroup)//ビッグの時
            {
                if(m_isSetPosition)
                {
                    m_cameraControl.SetCamera(m_group.CameraTrans);
                }else{
                    m_cameraControl.SetCamera(m_group.CameraTrans,this.m_playerManager,this.m_group);
                }
            }
            
            //武具のロード
            foreach(var fixWeaponCharaID in m_dicFixWeapon.Keys)
            {
    			// Each weapon load waits for an idle manager before changing the shared callback
    			// and m_loadFixWeapon, which LoadedWeapon reads.
    			while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}

                var fixWeapon = m_dicFixWeapon[fixWeaponCharaID];
                m_loadFixWeapon = fixWeapon;
                LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = LoadedWeapon;
                DbWeapon weapon = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.weapon.GetDbData(fixWeapon.weaponID);
                
                //custom liberty対応処理  ハイが無い武器はハイをロードしないだけ行うと非同期でローしてしまう為
                {
                    // The High-quality hash is computed and checked before loading. If that bundle
                    // is already loaded, isHi is true and this load's hash is not recorded.
                    int tempHash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.GetHash(LandeLor.Game.Common.GameAssetManager.FileType.Weapon, weapon.weapon_type, weapon.weapon_type_index, null, LandeLor.Game.Common.GameAssetManager.AssetQuality.High);
                    bool isHi = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.IsLoaded(tempHash);

                    //その後に取れないかもしれないマジックナンバーから直接ロードを行う
    				int hash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(LandeLor.Game.Common.GameAssetManager.FileType.Weapon, weapon.weapon_type, weapon.weapon_type_index);
                    if(!isHi)
                    {
                        m_listAbHashCode.Add(hash);
                    }
                }
                // Waiting here lets LoadedWeapon finish for this entry before the next iteration
                // overwrites m_loadFixWeapon.
                while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}
            }

            //空を飛ぶ子のモデルロード
            for(int i=0;i<this.m_flyUnitList.Count;i++)
            {
    			// Same pattern as weapons: wait, set m_loadFlyUnit for LoadedFlyUnit, then load.
    			while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}

                var flyUnit = this.m_flyUnitList[i];
                m_loadFlyUnit = flyUnit;
                LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = LoadedFlyUnit;
				int hash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(LandeLor.Game.Common.GameAssetManager.FileType.FlyUnit, flyUnit.modelID);
                // Several units can share a model id, so a hash already in the list is not added
                // again.
                if(!m_listAbHashCode.Contains(hash))
                {
                    m_listAbHashCode.Add(hash);
                }
                while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}
            }

            //ボイスのインストールを行う
            if(m_voiceFileList.Count > 0)
            {
                // Voice files are installed only when some were requested, and loading waits until
                // the install finishes.
                LandeLor.Game.Common.FileUpdateManager fileUpdateManager = LandeLor.Game.GameManager.Instance.fileUpdateManager;

                //ボイスをインストールする
                fileUpdateManager.Install(m_voiceFileList);
                while(fileUpdateManager.IsExecuting)
                {
                    yield return null;
                }
                // The voice-installed flag is true for any voice group except Battle.
                this.m_isVoiceInstall = this.m_voiceGroupID != LandeLor.Game.Common.GameSound.VoiceGroupID.Battle;
            }

            // Whether the first event uses the commu-single extra sound effects.
            bool isCommuSingle = EventID.IsUseCommuSingleExtraSE(startEventID);

            // A sound bank is considered only if extra SE is used, a net result is expected, the
            // event is commu-single, or a bank is forced.
            if(m_isUseExtraSe || IsCallNetResult || isCommuSingle || m_forceBank != DySoundManager.Bank.None)
            {
                // Priority order: a forced bank wins, then CommuSingle, then the first group. For
                // example, group 21 with no forced bank gives Princess, and groups 60 and 66 both
                // give Training. Any other group stays None, so no bank loads.
                DySoundManager.Bank bank = DySoundManager.Bank.None;
                if(m_forceBank != DySoundManager.Bank.None)
                {
                    bank = m_forceBank;
                }else if(isCommuSingle)
                {
                    bank = DySoundManager.Bank.CommuSingle;
                }else if(startGroup == 60)
                {
                    bank = DySoundManager.Bank.Training;
                }else if(startGroup == 21)
                {
                    bank = DySoundManager.Bank.Princess;
                }else if(startGroup == 62)
                {
                    bank = DySoundManager.Bank.Gacha;
                }else if(startGroup == 20 || startGroup == 22)
                {
                    bank = DySoundManager.Bank.Friend;
                }else if(startGroup == 64)
                {
                    bank = DySoundManager.Bank.LoginBonus;
                }else if(startGroup == 63)
                {
                    bank = DySoundManager.Bank.Entrance;
                }else if(startGroup == 66)
                {
                    bank = DySoundManager.Bank.Training;
                }
                
                if(bank != DySoundManager.Bank.None)
                {
                    // The bank is recorded in m_useBankList only after it has finished loading.
                    DyScene.Instance.SoundManager.LoadBank(bank);
                    while(DyScene.Instance.SoundManager.IsLoading)
                    {
                        yield return null;
                    }
                    m_useBankList.Add(bank);
                }
            }
            

            //ストーリータイトルの作成
            if (m_isUseStoryTitle)
            {
                // LoadPrefab reports through a callback, so obj stays null until it fires, and the
                // loop yields each frame until then.
                UnityEngine.GameObject obj = null;
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.StoryTitle, (go) => {
					obj = go;
                });
                while(obj == null)yield return null;

                // アルファASetting保存
                TransitionManager.SetCanvasBack(obj);

                // The story title uses SetCanvasBack, while the princess title and subtitle
                // windows below use SetCanvas.
                m_storyTitleUI = obj.GetComponent<StoryTitle>();
                m_storyTitleUI.Init();
            }

            //プリンセスタイトルの作成
            if (m_isUsePrincessTitle)
            {
                UnityEngine.GameObject obj = null;
                GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.PrincessTitle, (go) => {
                    obj = go;
                });
                while(obj == null)yield return null;

                // アルファASetting保存
                TransitionManager.SetCanvas(obj);

                m_princessTitleUI = obj.GetComponent<PrincessTitle>();
                m_princessTitleUI.Init();
            }

            //扉のロード
            if(m_isUsePrincessDoor)
            {
                //扉を読み込む
                LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = LoadedPrincessDoor;
                // The door bundle loads with index 0, and LoadedPrincessDoor receives its objects.
                m_listAbHashCode.Add(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(LandeLor.Game.Common.GameAssetManager.FileType.EventModel, 0));
    			while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading ){yield return null;}
            }

            //ビジュアルノベル用のウィンドウを作成する
            if(m_isUseSubTitle)
            {
                UnityEngine.GameObject obj = null;
                GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnSubText, (go) => {
                    obj = go;
                });
                while(obj == null)yield return null;
                
                // アルファASetting保存
                TransitionManager.SetCanvas(obj);

                // Only the CmnSubText component is kept.
                m_subTextUI = obj.GetComponent<CmnSubText>();
            }

            // With resume progress supplied, IsLoading is not cleared here and stays true.
            if(m_inputProgressInfo == null)
            {
                IsLoading = false;
            }
            
            // Without auto start, the caller must call StartEvent after loading.
            if(isAutoStart)
            {
                StartEvent();
            }
        }

        /// <summary>
        /// Sorts every object in a loaded event bundle by its name. The checks are substring tests
        /// in a fixed order, so a name caught by an earlier branch never reaches a later one. For
        /// example, "script_ch0003" also contains "ch" but is taken by the script branch, not the
        /// animator branch.
        /// </summary>
        private IEnumerator LoadedData(UnityEngine.Object[] objlist)
        {
            for (int i = 0; i < objlist.Length; ++i)
            {
                UnityEngine.Object obj = objlist[i];

                //メッセージ
                if (obj.name == "message")
                {
                    UnityEngine.TextAsset ta = obj as UnityEngine.TextAsset;
                    // The format string stays in m_messageBankName for later lookups. With
                    // m_loadingScriptData 1, the bank is "event01".
                    m_messageBankName = "event{0:D2}";
                    
                    string bankName = string.Format(m_messageBankName, m_loadingScriptData);
                    m_messageBankList.Add(bankName);
                    Singleton<MessageManager>.Instance.RegisterBank(bankName, ta.bytes);
                }
                else if (obj.name.Contains("message_ch"))
                {
                    UnityEngine.TextAsset ta = obj as UnityEngine.TextAsset;
                    // The number is read from the four characters right after the prefix, counted
                    // from the start of the name. For example, "message_ch0012" gives 12, and the
                    // bank name becomes "event01_0012" for script index 1.
                    int chara = GetTextNumber(obj.name, "message_ch", 4);

                    m_messageBankName = "event{0:D2}_{1:D4}";
                    string bankName = string.Format(m_messageBankName, m_loadingScriptData, chara);
                    m_messageBankList.Add(bankName);
                    Singleton<MessageManager>.Instance.RegisterBank(bankName, ta.bytes);
                }
                else if (obj.name.Contains("message_common_ch"))
                {
                    UnityEngine.TextAsset ta = obj as UnityEngine.TextAsset;
                    int chara = GetTextNumber(obj.name, "message_common_ch", 4);

                    // Common per-character banks use their own format without changing
                    // m_messageBankName, so the name stored by the branches above is kept.
                    string bankName = string.Format("event{0:D2}_common_{1:D4}", m_loadingScriptData, chara);
                    m_messageBankList.Add(bankName);
                    Singleton<MessageManager>.Instance.RegisterBank(bankName, ta.bytes);
                }
                //スクリプト
                else if (obj.name == "script")
                {
                    UnityEngine.TextAsset ta = obj as UnityEngine.TextAsset;
                    SchedulerBaseManager sbm = new SchedulerBaseManager();
                    // Each script asset is parsed into its own SchedulerBaseManager bound to this
                    // scheduler and stored in the slot of the event being loaded.
                    sbm.Create(this, ta.bytes);
                    m_scriptData[m_loadingScriptData].m_main = sbm;
                }
                else if (obj.name.Contains("script_ch"))
                {
                    UnityEngine.TextAsset ta = obj as UnityEngine.TextAsset;
                    int chara = GetTextNumber(obj.name, "script_ch", 4);
                    SchedulerBaseManager sbm = new SchedulerBaseManager();
                    sbm.Create(this, ta.bytes);
                    // Character scripts are stored under the character number read from the name.
                    m_scriptData[m_loadingScriptData].m_chara[chara] = sbm;
                }
                //アニメーター
				else if (obj.name.Contains("ch") || obj.name.Contains("fc") || obj.name.Contains("body") || obj.name.Contains("facial")
                    || obj.name.StartsWith("ce"))
                {
                    // Controllers are buffered, not applied, because players are loaded only
                    // later; SetAnimatorController applies them.
                    m_listAnimatorController.Add((RuntimeAnimatorController)obj);
                }
                //カメラアニメーター
                else if (obj.name.Contains("camera"))
                {
                    m_cameraAnimator.runtimeAnimatorController = (RuntimeAnimatorController)obj;
                }
                //ポジション
                else if (obj.name.Contains("pos"))
                {
                    // Instantiating adds "(Clone)" to the name, which SetPosData matches.
                    // Parenting with false keeps local values, so the positions are relative to
                    // the scheduler.
                    GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
                    m_posDataList.Add(go.transform);
                    go.transform.SetParent(transform, false);
                }
                //カスタムエフェクト
                else if (obj.name.Equals("DyFxCustomList"))
                {
                    m_customEffectList = (DyFxCustomList)obj;
                }
                else if(obj.name.StartsWith("tex"))
                {
                    // The list is padded with nulls up to the texture's number. For example, with
                    // 2 entries and "tex0005", indexes 2 to 5 are added and index 5 gets the
                    // texture.
                    int num = GetTextNumber(obj.name, "tex", 4);
                    int count = m_textureList.Count;
                    while(count < (num + 1))
                    {
                        m_textureList.Add(null);
                        count++;
                    }
                    m_textureList[num] = (Texture)obj;
                }
            }
            yield break;
        }

        /// <summary>
        /// アニメーターを設定します
        /// </summary>
        private void SetAnimatorController()
        {
            // Uses the same name order as LoadedData. "ch" and "fc" target one player by number,
            // "body" and "facial" go to every member found, and "ce" targets one event character.
            for (int i = 0; i < m_listAnimatorController.Count; ++i)
            {
                RuntimeAnimatorController con = m_listAnimatorController[i];
                //プレイヤーのなにか特殊モーション
                if(con.name.Contains("ch"))
                {
                    int no = GetTextNumber(con.name, "ch", 4);
                    DyPlayer player = m_playerManager.GetPlayerScript(no);
                    player.Model.bodyAnimator.runtimeAnimatorController = con;
                }
                else if(con.name.Contains("fc"))
                {
                    int no = GetTextNumber(con.name, "fc", 4);
                    DyPlayer player = m_playerManager.GetPlayerScript(no);
                    player.SetFacialAnimator(con);
                }
                //プレイヤー一般
                else if (con.name.Contains("body"))
                {
                    for (int j = 0; j < m_group.Member.Count; ++j)
                    {
                        // Members without a loaded player return null and are skipped.
                        DyPlayer player = m_playerManager.GetPlayerScript(m_group.Member[j]);
                        if (player != null)
                        {
                            player.Model.bodyAnimator.runtimeAnimatorController = con;
                        }
                    }
                }
                else if (con.name.Contains("facial"))
                {
                    for (int j = 0; j < m_group.Member.Count; ++j)
                    {
                        DyPlayer player = m_playerManager.GetPlayerScript(m_group.Member[j]);
                        if (player != null)
                        {
                            player.SetFacialAnimator(con);
                        }
                    }
                }
                //上記以外
                else if(con.name.StartsWith("ce"))
                {
                    int no = GetTextNumber(con.name, "ce", 4);
                    // The number from the name is converted to an event character id before
                    // lookup.
                    int id = Character.GetEventCharacterEnum(no);
                    DyEventCharacter player = m_playerManager.GetPlayerScriptBase(id) as DyEventCharacter;
                    player.SetBodyAnimator(con);
                }
            }
        }

        /// <summary>
        /// Takes digit characters from index prefix.Length, so the name must start with the prefix.
        /// For example, "ce0007" with prefix "ce" and 4 digits gives "0007", which is 7. Short
        /// names make Substring throw, and non-digits make int.Parse throw.
        /// </summary>
        private static int GetTextNumber(string name, string prefix, int digit)
        {
        	string str = name.Substring(prefix.Length, digit);
            int num = int.Parse(str);

            return num;
        }

        /// <summary>
        /// 武器をロードします
        /// </summary>
        private IEnumerator LoadedWeapon(UnityEngine.Object[] objlist)
        {
            //地味に子等でも武器を使うので(自分で概念作っておいてごり押ししてますが。。)
            //これは最初に当たるので処理が飛ばないんですに
            if(this.m_loadFixWeapon.charaID < 21)
            {
                // Character ids below 21 are players, whose model sets up the weapon and returns
                // the transforms to keep.
                DyPlayer player = m_playerManager.GetPlayerScript(this.m_loadFixWeapon.charaID);
			    player.SetDisplayWeapon(false);
			    m_loadFixWeapon.weaponList = player.Model.SetupWeaponReturnList((UnityEngine.GameObject)objlist[0]);
            }
            else
            {
                // Other characters get only the "weapon_R_m" part of the prefab. It is moved under
                // the scheduler before the clone is destroyed, because destroying a GameObject
                // also destroys its children.
                GameObject obj  = UnityEngine.Object.Instantiate(objlist[0]) as GameObject;
                Transform weapon = Utility.SearchGameObjectRecursively("weapon_R_m", obj.transform).transform;
                weapon.SetParent(this.transform, false);
                weapon.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(obj);

                //大回りしてるが子は今武器一つ持ち
                this.m_loadFixWeapon.weaponList = new List<Transform>(1);
                // Non-player characters hold a single weapon transform.
                this.m_loadFixWeapon.weaponList.Add(weapon);
            }
            yield return null;
        }
        
        /// <summary>
        /// 空を飛ぶ子のモデルをロードします
        /// </summary>
        private IEnumerator LoadedFlyUnit(UnityEngine.Object[] objlist)
        {
            // Only the first loaded object is used, as the flying-unit model of the character
            // recorded in m_loadFlyUnit.
            var charaID = this.m_loadFlyUnit.charaID;
            DyPlayer player = m_playerManager.GetPlayerScript(charaID);
            player.ModelController.SetupFlyUnitModel((UnityEngine.GameObject)objlist[0]);
            yield return null;
        }

        /// <summary>
        /// 扉をロードします
        /// </summary>
        private IEnumerator LoadedPrincessDoor(UnityEngine.Object[] objlist)
        {
            // The 3D UI camera is switched on, without copying, before the door is created and
            // initialised with it.
            DyScene.Instance.Enable3DUICameraCopy(false);
            DyScene.Instance.SetActive3DUICamera(true);
            GameObject obj = UnityEngine.Object.Instantiate(objlist[0]) as GameObject;
            m_princessDoor = obj.GetComponent<DyPrincessDoor>();
            m_princessDoor.Init(DyScene.Instance.Get3DUICamera);
            yield break;
        }
        
        /// <summary>
        /// 各ポジションデータを設定する
        /// </summary>
        private void SetPosData(DyConst.ePlace place)
        {
            // The target name is "pos" plus the place's enum name plus "(Clone)". Only the first
            // match is used; with no match the camera and point roots keep their previous values.
            string s = "pos" + DyScene.Instance.SchoolManager.GetPlaceEnumName(place) + "(Clone)";

            for (int i = 0; i < m_posDataList.Count; ++i)
            {
                Transform pos = m_posDataList[i];
                if(pos.name.Equals(s))
                {
                    m_cameraRoot = pos.Find("Camera");
                    m_pointRoot = pos.Find("Point");
                    m_group.CameraTrans = m_cameraRoot;
                    break;
                }
            }
        }

        /// <summary>
        /// メインスクリプトデータのセクションを実行します
        /// </summary>
        public void ExecuteSectionInMainScript(string section)
        {
            // Runs a named section of the current event's main script without rapid skip, unless
            // saved progress input is present.
            Execute(CurrentScriptData.m_main, section, false);
        }

        //進行情報をもとに、メインスクリプトデータのセクションを実行します
        public void ExecuteSectionInMainScript(ProgressInfo progressInfo)
        {
            // Storing the progress makes the private Execute start in rapid skip mode.
            m_inputProgressInfo = progressInfo;
            Execute(CurrentScriptData.m_main, progressInfo.section, false);
        }

        //設定範囲のセクションがはいっているかを判定します
        public bool IsExistSectionInMainScript(string section)
        {
            bool result = CurrentScriptData.m_main.IsExistSection(section);
            return result;
        }

        /// <summary>
        /// キャラクタースクリプトデータのセクションを実行します
        /// </summary>
        public void ExecuteSectionInCharacterScript(int charaIndex, string section)
        {
            // Limits the active characters to the one index, and switches message lookup to the
            // common per-character bank format used by LoadedData.
            m_charaList = new List<int>(1);
            m_charaList.Add(charaIndex);
            m_messageBankName = "event{0:D2}_common_{1:D4}";
            Execute(CurrentScriptData.m_chara[charaIndex], section, false);
        }

        /// <summary>
        /// メインスクリプトデータのセクションを即時実行します
        /// </summary>
        public void ImmediateExecuteInMainScript(string section)
        {
            // Runs the section at once through the script manager instead of the execute
            // coroutine.
            CurrentScriptData.m_main.ImmediateExecute(section, this);
        }

        /// <summary>
        /// 設定範囲のセクションがあるか
        /// </summary>
        public bool IsImmediateSectionInMainScript(string section)
        {
            return CurrentScriptData.m_main.IsImmediateSection(section);
        }

        /// <summary>
        /// Started once and never stopped by this code. Each frame it checks touches while a
        /// selection is open; a tap hitting a player whose selection maps to a section restarts
        /// execution of the current script there.
        /// </summary>
        private IEnumerator CoroutineSelection()
        {
            while (true)
            {
                if (this.m_isInSelection)
                {
                    DyPlayerManager.PlayerTouchInfo info = GetTouchInfo();
                
                    if(info != null)
                    {
                        bool isTap = DyConst.IsTap(info.touch);
                                    
                        if(isTap && info.IsHitPlayer)
                        {
                            string nextSelected = GetSelectedSection(info.player.CharacterID);

                            if(nextSelected != null)
                            {
                                Execute(m_executeSBM, nextSelected);
                            }
                        }
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void Execute(SchedulerBaseManager sbm, string sectionName = "", bool isSkip = false)
        {
            // The place model is shown even when the section check below returns early.
            if (m_group.Place != DyConst.ePlace.NONE)
            {
                DyScene.Instance.SetActivePlaceModel(true);
            }
            // An empty section name runs the unnamed section; if the script has none, execution
            // just ends.
            if (sectionName == string.Empty && !sbm.IsExistSection(string.Empty))
            {
                m_isExecuting = false;
                return;
            }

            m_executeSBM = sbm;

            // Any running section is stopped before its state is reset, so only one execute
            // coroutine runs at a time.
            if(m_coroutineExecute != null)
            {
                StopCoroutine(m_coroutineExecute);
            }
            
            m_dicSelection.Clear();
            m_isInSelection          = false;

            m_progressInfo.section   = sectionName;
            m_progressInfo.actionPos = 0;
            m_tapSkipTime            = 0f;
            m_isExecuting            = true;
            m_nextSection            = null;
            // Rapid skip is on when requested or when saved progress is present, so a resumed
            // event can advance to its saved point.
            m_isInRapidSkip          = isSkip || (m_inputProgressInfo != null);

            m_cameraNullCopy.ClearDestTransform();
            DisableCameraMotion();

            // The selection poller is created only once and then reused by later calls.
            if(m_coroutineSelection == null)
            {
                m_coroutineSelection = CoroutineSelection();
                StartCoroutine(m_coroutineSelection);
            }
            m_coroutineExecute = CoroutineExecute(sbm,sectionName);
            StartCoroutine(m_coroutineExecute);
        }
    }
}
