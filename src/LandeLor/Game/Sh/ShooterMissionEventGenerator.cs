/*
 * Runs a mission script. SetupXml reads stage settings, enemy allocation entries and an ordered
 * list of action and wave events from XML bytes. Start then steps through that list as a small
 * state machine driven by Update. Each event fires once its wait rule holds: a timer, full enemy
 * annihilation, or an external predicate. Action events arm the next timer, while wave events pass
 * through a standby callback, a short wait and a readiness check before their groups become
 * emitters. GroupCallback turns a group into per-enemy emitters, both emitter lists are advanced
 * every frame, and boss ids found while parsing are kept for queries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LandeLor.Game.Common;

#pragma warning disable 0429

namespace LandeLor.Game.Sh
{
    public class ShMissionEventGenerator
    {
        public enum WaveDisplayType
        {
            All = 0,
            RightQuestion,
        }

        private enum EventActionType
        {
            None = 0,
            UI,
        }


        /// <summary>
        /// Holds one kind of emitter. active is walked every frame, and remove collects emitters
        /// that finished during that pass so they are unlinked only after the loop, since a
        /// LinkedList cannot be changed while foreach walks it.
        /// </summary>
        class EmitterList
        {
            public LinkedList<ShMissionEmitter> active;
            public LinkedList<ShMissionEmitter> add;
            public LinkedList<ShMissionEmitter> remove;

            public EmitterList()
            {
                active = new LinkedList<ShMissionEmitter>();
                remove = new LinkedList<ShMissionEmitter>();
                add = new LinkedList<ShMissionEmitter>();
            }

            public void Clear()
            {
                active.Clear();
                remove.Clear();
                add.Clear();
            }

            public void Pause(bool paused)
            {
                foreach (var node in active)
                {
                    node.Pause(paused);
                }
            }
        }

        /// <summary>
        /// Events in XML order; once Start has run, mCurrentEventIndex points one past
        /// mCurrentEvent.
        /// </summary>
        private List<ShMissionEventData>     mEventList = new List<ShMissionEventData>();
        private List<ShMissionEnemyAllocData> mAllocList = new List<ShMissionEnemyAllocData>();
        private ShDemoTimer mGenerateTimer = new ShDemoTimer();

        private int mCurrentEventIndex = 0;

        /// <summary>
        /// totalWaveCount counts wave events parsed, generatedWaveCount counts waves actually
        /// emitted, and waveNumber is the 1-based number of the wave most recently announced by
        /// WaveCallback.
        /// </summary>
        public int totalWaveCount { get; private set; }
        public int generatedWaveCount { get; private set; }
        public int waveNumber { get; private set; }

        public int bossBgmId { get; private set; }
        public int mainBgmId { get; private set; }
        public int enemyAssetId { get; private set; }
        public bool bossDemoStart { get; private set; }
        public bool bossDemoEnd { get; private set; }

        public bool eventCaption { get; private set; }
        public bool defenceMode { get; private set; }
        public int schoolEndurance { get; private set; }

        public WaveDisplayType waveDisplayType { get; private set; }

        private Action mUpdate;
        /// <summary>
        /// Times the fixed 0.7 s gap between a wave's standby callback and its emission.
        /// </summary>
        private ShDemoTimer mEventWaitTimer = new ShDemoTimer();
        private ShMissionEventWaveData mNextWaveData;

        // BOSS出現出来順番
        private List<int> mBossAppearOrderIdList = new List<int>();
        // BOSS出現状況
        private Dictionary<int, int> mBossAppearIdDic = new Dictionary<int, int>();
        // 最後に出現するBOSSのID
        public int bossId { get { return LanbeTix.ListExtension.IsEmpty<int>(mBossAppearOrderIdList) ? (-1) : mBossAppearOrderIdList[mBossAppearOrderIdList.Count - 1]; } }
        // BOSS総数
        public int bossCount { get { return mBossAppearOrderIdList.Count; } }
        // BOSSが存在しているか
        public bool existBoss { get { return LanbeTix.ListExtension.IsEmpty<int>(mBossAppearOrderIdList) ? false : true; } }

        private EmitterList mGroupEmitter = new EmitterList();
        private EmitterList mPersonalEmitter = new EmitterList();

        /// <summary>
        /// The wait rule polled by Update_Execute; Start, ActionCallback, EmitWave and the
        /// annihilation rule swap it.
        /// </summary>
        private Func<bool> mNextConditionFunc;

        public ShMissionEventCallbacks callbacks { get; set; }

        public ShMissionEventGenerator()
        {
            mUpdate = Update_Idle;
            isPrepared = false;
            callbacks = new ShMissionEventCallbacks();
        }

        /// <summary>
        /// Set only by SetupXml; Start and ForEachAllocData do nothing until it is true.
        /// </summary>
        private bool isPrepared { get; set; }

        public bool paused { get; private set; }

        /// <summary>
        /// True only when neither the group list nor the per-enemy list has an active emitter.
        /// </summary>
        public bool isEmitterEmpty
        {
            get
            {
                if (!LanbeTix.ListExtension.IsEmpty<ShMissionEmitter>(mGroupEmitter.active)) return false;
                if (!LanbeTix.ListExtension.IsEmpty<ShMissionEmitter>(mPersonalEmitter.active)) return false;

                return true;
            }
        }
        public int activeGroupEmitterCount { get { return mGroupEmitter.active.Count; } }
        public int activePersonalEmitterCount { get { return mPersonalEmitter.active.Count; } }

        /// <summary>
        /// Clears the callback set first and then adds handlers, so repeated calls rebuild rather
        /// than stack them. ShEnemyController, ShMissionEventController and ShScene instances must
        /// exist. Within each kind, this class's own handlers are added before the controllers'.
        /// </summary>
        public void SetupCallback()
        {
            ShEnemyController enemyCtrl = ShEnemyController.Instance;
            ShMissionEventController eventCtrl = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance;

            callbacks.Clear();
            callbacks.AddAction(ActionCallback);
            callbacks.AddAction(eventCtrl.ActionCallback);

            // Waveのコールバック
            callbacks.AddWave(WaveCallback);
            callbacks.AddWave(enemyCtrl.MissionWaveCallback);

            // Groupのコールバック
            callbacks.AddGroup(GroupCallback);
            callbacks.AddGroup(eventCtrl.GroupCallback);
            callbacks.AddGroup(enemyCtrl.MissionGroupCallback);

            // Enemyのコールバック
            callbacks.AddEnemy(enemyCtrl.MissionEnemyCallback);
            
            // WaveStandByのコールバック
            callbacks.AddWaveStandby(eventCtrl.WaveStandbyCallback);
            // Unlike the other kinds this is a predicate: Update_NextEventWait holds the wave back
            // until it returns true.
            callbacks.AddWaveIsStandby(eventCtrl.WaveIsStandbyCallback);

            // Waveの準備完了のコールバック
            callbacks.AddWaveReady(eventCtrl.WaveReadyCallback);

            // Wave敵が全滅したコールバック
            callbacks.AddWaveDestroy(eventCtrl.WaveDestroyCallback);

            //# TUTORIAL用コールバック
            if (ShScene.Instance.isTutorial)
            {
                callbacks.AddWaveStandby(ShScene.Instance.tutorial.OnWaveStandby);
                callbacks.AddWaveReady(ShScene.Instance.tutorial.OnWaveReady);
                callbacks.AddWaveDestroy(ShScene.Instance.tutorial.OnWaveDestroy);
            }
        }

        /// <summary>
        /// Update skips everything while paused, and the flag is also pushed to every active
        /// emitter in both lists.
        /// </summary>
        public void Pause(bool paused_)
        {
            paused = paused_;
            mGroupEmitter.Pause(paused_);
            mPersonalEmitter.Pause(paused_);
        }

        /// <summary>
        /// Empties parsed data and emitters but leaves isPrepared, the event index and the state
        /// machine unchanged. SetupXml appends to these lists, so call Clear before loading again.
        /// </summary>
        public void Clear()
        {
            mBossAppearIdDic.Clear();
            mBossAppearOrderIdList.Clear();
            mEventList.Clear();
            mAllocList.Clear();
            mGroupEmitter.Clear();
            mPersonalEmitter.Clear();
        }

        /// <summary>
        /// Both sections come from one forward-only reader, env first, so env must precede game in
        /// the document. Comment and whitespace nodes are skipped, so the loops below do not see
        /// them.
        /// </summary>
        public void SetupXml(byte[] xmlBytes)
        {
            using (var ms = new System.IO.MemoryStream(xmlBytes))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;


                using (var reader = XmlReader.Create(ms, settings))
                {
                    ReadXmlEnvironment(reader);
                    ReadXmlGame(reader);
                }
            }
            // Set only after both sections are read; an exception while parsing leaves it false.
            isPrepared = true;
        }

        private void ReadXmlEnvironment(XmlReader reader)
        {
            // Values kept when there is no config element. schoolEndurance is 0 without config but
            // 10000 when config omits the attribute; enemyAssetId and defenceMode are not reset
            // here.
            bossBgmId = -1;
            mainBgmId = -1;
            bossDemoStart = true;
            bossDemoEnd = true;
            eventCaption = false;
            waveDisplayType = WaveDisplayType.All;
            schoolEndurance = 0;

            // Walks the children of env. The loop ends at the first end-element node, which with
            // self-closing children is the closing env tag.
            reader.ReadToFollowing("env");
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;

                // 環境
                if (reader.IsStartElement("config"))
                {
                    BattleDatabase bdb = LanbeTix.SingletonBehaviour<Database>.Instance.battle;
                    int stage;
                    int stageGimmick;
                    GetStage(reader, out stage, out stageGimmick);
                    // Missing life, attack and score attributes leave each enemy scale at 1.0.
                    float life = LanbeTix.XmlUtil.GetFloatAttribute(reader, "life", 1.0f);
                    float atk = LanbeTix.XmlUtil.GetFloatAttribute(reader, "attack", 1.0f);
                    float score = LanbeTix.XmlUtil.GetFloatAttribute(reader, "score", 1.0f);
                    string difficulty = LanbeTix.XmlUtil.GetStringAttribute(reader, "difficulty", "1.0,1.0,1.0");
                    LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.intermediateDemoId = LanbeTix.XmlUtil.GetIntAttribute(reader, "demo_mid", -1);
                    bdb.SetEnemyScale(life, atk, score, difficulty);
                    LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.stageId = stage;
                    LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.stageGimmickId = stageGimmick;

                    bossBgmId = LanbeTix.XmlUtil.GetIntAttribute(reader, "bgm_boss", -1);
                    mainBgmId = LanbeTix.XmlUtil.GetIntAttribute(reader, "bgm_main", -1);
                    bossDemoStart = LanbeTix.XmlUtil.GetBoolAttribute(reader, "boss_demo_start", true);
                    bossDemoEnd = LanbeTix.XmlUtil.GetBoolAttribute(reader, "boss_demo_end", true);
                    enemyAssetId = LanbeTix.XmlUtil.GetIntAttribute(reader, "en_asset", 0);
                    eventCaption = LanbeTix.XmlUtil.GetBoolAttribute(reader, "event_caption", false);
                    // The int is cast straight to WaveDisplayType: 0 is All and 1 is
                    // RightQuestion.
                    waveDisplayType = (WaveDisplayType)LanbeTix.XmlUtil.GetIntAttribute(reader, "wave_display", (int)WaveDisplayType.All);
                    defenceMode = LanbeTix.XmlUtil.GetBoolAttribute(reader, "defence_mode", false);
                    schoolEndurance = LanbeTix.XmlUtil.GetIntAttribute(reader, "school_endurance", 10000);
                }
                // 敵割当て設定
                else if (reader.IsStartElement("enemy"))
                {
                    ShMissionEnemyAllocData allocData = ShMissionEnemyAllocData.Create(reader);
                    mAllocList.Add(allocData);
                }
            }
        }

        /// <summary>
        /// Splits the stage attribute on commas: 3,2 gives stage 3 and gimmick 2, and a lone 5
        /// gives stage 5 and gimmick 0. int.TryParse writes 0 when it fails, so an unparsable first
        /// part yields stage 0, not the default 1.
        /// </summary>
        private void GetStage(XmlReader reader, out int stage, out int gimmick)
        {
            stage = 1;
            gimmick = 0;

            // ステージ編成
            string stageString = LanbeTix.XmlUtil.GetStringAttribute(reader, "stage", "1");
            string[] split = stageString.Split(',');
            int.TryParse(split[0], out stage);
            if (2 <= split.Length)
            {
                int.TryParse(split[1], out gimmick);
            }
        }

        /// <summary>
        /// Turns each node the loop reaches under game into one event, in document order. The type
        /// attribute selects Action or Wave, and time is the delay used before that event fires.
        /// </summary>
        private void ReadXmlGame(XmlReader reader)
        {
            totalWaveCount = 0;

            reader.ReadToFollowing("game");
            while (reader.Read())
            {
                // A closing event tag is skipped so reading goes on to the next event; any other
                // end tag, such as the closing game tag, stops parsing.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.LocalName == "event")
                    {
                        continue;
                    }
                    break;
                }

                // Wave生成情報
                MissionEventType eventType = (MissionEventType)LanbeTix.XmlUtil.GetIntAttribute(reader, "type", 0);
                float generateTime = LanbeTix.XmlUtil.GetFloatAttribute(reader, "time", 0.0f);
                ShMissionEventData eventData = null;
                switch (eventType)
                {
                    case MissionEventType.Action:
                        eventData = ShMissionEventData_Action.Create(reader, generateTime, callbacks);
                        break;
                    case MissionEventType.Wave:
                        // Groups and enemies are scanned here, so boss ids are known before the
                        // wave is ever emitted.
                        ShMissionEventWaveData waveData = ShMissionEventWaveData.Create(reader, generateTime, callbacks);
                        //# 各Waveをforeachで回して、ボスを見つける
                        waveData.ForEachGroup((groupData) =>
                        {
                            groupData.ForEachEnemy((eneData) =>
                            {
                                //# ボスが出現するリストに設定
                                if (eneData.IsBoss() == true)
                                {
                                    // ボスの出現した順番を覚えておく
                                    mBossAppearOrderIdList.Add(eneData.id);

                                    // ボスの出現人数を記録
                                    if (mBossAppearIdDic.ContainsKey(eneData.id) == false)
                                    {
                                        // The order list gets one entry per boss appearance and
                                        // the dictionary a count per id. For bosses 7, 7, 9 the
                                        // list is 7,7,9, giving bossCount 3 and bossId 9, and the
                                        // counts are 7:2 and 9:1.
                                        mBossAppearIdDic.Add(eneData.id, 1);
                                    }
                                    else
                                    {
                                        ++(mBossAppearIdDic[eneData.id]);
                                    }
                                }
                            });
                            return true;
                        });
                        eventData = waveData;
                        totalWaveCount++;
                        break;
                }
                mEventList.Add(eventData);
            }
        }

        public void ForEachAllocData(Action<ShMissionEnemyAllocData> func)
        {
            if (isPrepared == false) return;
            if (func == null) return;
            foreach (var data in mAllocList) func(data);
        }

        /// <summary>
        /// Restarts the script from the first event. It unpauses, loads the current and next events
        /// and arms the Time rule with the first event's delay. At least one event must have been
        /// read, since mCurrentEvent is used right after SetupNextEvent.
        /// </summary>
        public void Start()
        {
            if (isPrepared == false)
            {
                return;
            }
            Pause(false);
            mUpdate = Update_Execute;
            mCurrentEventIndex = 0;
            mNextConditionFunc = NextCondition_Time;
            generatedWaveCount = 0;
            SetupNextEvent();
            mGenerateTimer.Begin(mCurrentEvent.time);
        }

        /// <summary>
        /// Halts event processing and drops emitters but keeps the parsed events, so Start can run
        /// the script again from the beginning.
        /// </summary>
        public void Stop()
        {
            mUpdate = Update_Idle;
            mGroupEmitter.Clear();
            mPersonalEmitter.Clear();
        }

        /// <summary>
        /// The state step runs before the emitters, so groups added by EmitWave get their first
        /// Update in the same call.
        /// </summary>
        public void Update()
        {
            if (paused) return;
            mUpdate();

            UpdateEmission(mGroupEmitter);
            UpdateEmission(mPersonalEmitter);
        }

        private void Update_Idle()
        {
        }

        /// <summary>
        /// Polls the current wait rule and fires the current event once it holds; under
        /// EnemyAnnihilation the rule may first swap itself for a timer and return false.
        /// </summary>
        private void Update_Execute()
        {
            if (mNextConditionFunc())
            {
                GenerateEvent();
            }
        }
        /// <summary>
        /// Runs after WaveCallback. It waits out the 0.7 s timer and then re-polls the standby
        /// predicate every frame. Only when the predicate passes are the ready callback and
        /// EmitWave called, once, before control returns to Update_Execute.
        /// </summary>
        private void Update_NextEventWait()
        {
            // タイマー経過
            if (mEventWaitTimer.IsElapsed() == false)
            {
                return;
            }
            
            // 敵が全滅してからのコール。発生可能か判定させる。不可ならそのまま。
            if (callbacks.waveIsStandbyCallback != null)
            {
                if (callbacks.waveIsStandbyCallback(mNextWaveData) == false)
                {
                    return;
                }
            }

            // 次のWaveコール
            if (callbacks.waveReadyCallback != null)
            {
                callbacks.waveReadyCallback(mNextWaveData);
            }

            EmitWave();
            mUpdate = Update_Execute;
        }

        /// <summary>
        /// Callback runs before SetupNextEvent, so handlers such as ActionCallback still see the
        /// firing event as mCurrentEvent and its successor as mNextEvent.
        /// </summary>
        private void GenerateEvent()
        {
            string msg = "GenerateEvent[" + mCurrentEventIndex + "] " + mCurrentEvent.eventType + " time=" + mCurrentEvent.time.ToString("F1");

            mCurrentEvent.Callback();
            SetupNextEvent();
        }

        #region next condition
        public Func<bool> nextConditionFunction { get; set; }

        /// <summary>
        /// Used when a wave's next condition is Manual. It returns false while no predicate is set
        /// or any emitter is active, and otherwise defers to nextConditionFunction.
        /// </summary>
        bool NextCondition_Manual()
        {
            if (nextConditionFunction != null)
            {
                // ロック猫、2個目の猫が出てこないのは、次の条件を、全滅で待っているのに、外部から呼んでいる関係で、進まない為処理する
                if (isEmitterEmpty == false) { return false; }

                if (nextConditionFunction())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// First waits for both emitter lists to empty, then for the enemy controller's count to
        /// reach zero, and then fires the destroy callback. If mCurrentEvent, by now the event
        /// after the wave, has a positive time, a timer replaces this rule. For example, a time of
        /// 3.0 fires that event 3 s after the last enemy falls, while with time 0 it fires in the
        /// same frame.
        /// </summary>
        bool NextCondition_EnemyAnnihilation()
        {
            // 全滅条件がある場合、エミッターが空になるまでは、待機させる
            if (isEmitterEmpty == false) { return false; }

            // エミッター終了したら全滅チェック
            if (ShEnemyController.Instance.activeEnemyCount > 0)
            {
                return false; //　進まない　
            }

            // 全滅のコール
            if (callbacks.waveDestroyCallback != null)
            {
                callbacks.waveDestroyCallback();
            }

            // 存在していない場合次のウェーブが存在するならば、全滅条件の次ウェーブの時間指定で決まる時間を取得し
            // 時間で待つように切り替え
            if (mCurrentEvent != null && 0.0f < mCurrentEvent.time)
            {
                // タイマーをウェーブの設定時間設定
                mGenerateTimer.Begin(mCurrentEvent.time);
                mNextConditionFunc = NextCondition_Time;
                return false; //　進まない　
            }

            // 現在のイベントがNULLまたは時間が設定されていない⇒次のWaveデータに進む
            return true;
        }

        bool NextCondition_Time()
        {
            if (mGenerateTimer.IsElapsed())
            {
                return true;
            }
            return false;
        }
        #endregion


        /// <summary>
        /// Finished emitters are only queued during the loop and are unlinked afterwards through
        /// the node stored when they were added, which avoids a search. Entries in add are moved
        /// into active in the same deferred way.
        /// </summary>
        private void UpdateEmission(EmitterList el)
        {
            el.remove.Clear();
            el.add.Clear();


            foreach (var em in el.active)
            {
                // A true result means the emitter has finished and is dropped.
                if (em.Update())
                {
                    el.remove.AddLast(em);
                }
            }
            foreach (var em in el.add)
            {
                em.node = el.active.AddLast(em);
            }
            el.add.Clear();

            foreach (var em in el.remove)
            {
                el.active.Remove(em.node);
            }
            el.remove.Clear();
        }

        private ShMissionEventData GetCurrentEventData()
        {
            if (mCurrentEventIndex >= mEventList.Count) return null;
            return mEventList[mCurrentEventIndex];
        }

        /// <summary>
        /// Past the end it returns without change, leaving mCurrentEvent on the last event.
        /// Otherwise, with events A, B, C and index 0, it sets current to A, index to 1 and next to
        /// B.
        /// </summary>
        private void SetupNextEvent()
        {
            if (mCurrentEventIndex >= mEventList.Count) return;
            mCurrentEvent = GetCurrentEventData();
            mCurrentEventIndex++;
            mNextEvent = GetCurrentEventData();
        }

        ShMissionEventData mCurrentEvent;
        ShMissionEventData mNextEvent;

        public Action<ShMissionEventData_Action> actionCallback { get; set; }

        /// <summary>
        /// Runs while an action event fires. With no event after it the generator goes idle;
        /// otherwise the next event is armed with its own time as the delay, e.g. a time of 2.5
        /// fires it 2.5 s later.
        /// </summary>
        public void ActionCallback(ShMissionEventData_Action data)
        {
            if (mNextEvent == null)
            {
                mUpdate = Update_Idle;
                return;
            }
            mNextConditionFunc = NextCondition_Time;
            mGenerateTimer.Begin(mNextEvent.time);
        }

        /// <summary>
        /// Runs while a wave event fires. waveNumber is set before EmitWave raises
        /// generatedWaveCount, so the first wave is announced as 1. The wave is stored and emission
        /// is handed to Update_NextEventWait.
        /// </summary>
        public void WaveCallback(ShMissionEventWaveData data)
        {
            waveNumber = generatedWaveCount + 1;

            if (callbacks.waveStandbyCallback != null)
            {
                callbacks.waveStandbyCallback(data);
            }

            //次のWaveのタイマー
            mNextWaveData = data;
            mEventWaitTimer.Begin(0.7f);
            mUpdate = Update_NextEventWait;
        }

        /// <summary>
        /// Chooses how the event after this wave will be triggered, then creates one group emitter
        /// per group of the wave. For Time, mCurrentEvent already refers to the following event,
        /// because SetupNextEvent ran after the wave fired, so its time is a delay measured from
        /// emission.
        /// </summary>
        private void EmitWave()
        {
            switch (mNextWaveData.nextCondition)
            {
                case MissionNextEventCondition.Time:
                    mNextConditionFunc = NextCondition_Time;
                    mGenerateTimer.Begin(mCurrentEvent.time);
                    break;
                case MissionNextEventCondition.Manual:
                    mNextConditionFunc = NextCondition_Manual;
                    break;
                case MissionNextEventCondition.EnemyAnnihilation:
                    mNextConditionFunc = NextCondition_EnemyAnnihilation;
                    break;
            }

            mNextWaveData.ForEachGroup((groupData) =>
            {
                ShMissionEmitterGroup group = new ShMissionEmitterGroup(this, groupData);
                // The list node is kept on the emitter so UpdateEmission can unlink it directly.
                group.node = mGroupEmitter.active.AddLast(group);
                return true;
            });

            generatedWaveCount++;
        }

        /// <summary>
        /// Creates, emits and registers one per-enemy emitter for each enemy of the group; the
        /// personal list in UpdateEmission then advances them.
        /// </summary>
        public void GroupCallback(ShMissionWaveGroupData groupData)
        {
            groupData.ForEachEnemy((enemyData) =>
                {
                    ShMissionEmitterPersonal ep = new ShMissionEmitterPersonal(this, enemyData);
                    ep.Emit();
                    ep.node = mPersonalEmitter.active.AddLast(ep);
                });
        }

        /// <summary>
        /// 現在存在しているグループと存在していなくても、エミッターとして残っている情報を渡す。
        /// </summary>
        public bool IsExsitingTargetGroupSomething(int targetGroup)
        {
            // 現在存在しているグループの判定
            var isExistGroup = ShEnemyController.Instance.IsGroupExisting(targetGroup);

            // エミッター情報があるかの判定
            var hasEmitter = HasActiveTargetGroupEmitter(targetGroup);

            // A group counts as present while it has live enemies or while an emitter for it is
            // still active.
            if (isExistGroup == false && hasEmitter == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 引数に指定したグループ番号がENのエミッターに登録されているか
        /// </summary>
        /// <param name="targetGroup"></param>
        /// <returns></returns>
        public bool HasActiveTargetGroupEmitter(int targetGroup)
        {
            // Negative group numbers never match.
            if (0 > targetGroup)
            {
                return false;
            }

            // Group emitters match on their group id, and per-enemy emitters on the group id of
            // their enemy.
            foreach (ShMissionEmitterGroup group in mGroupEmitter.active)
            {
                if (group.groupData.id == targetGroup)
                {
                    return true;
                }
            }

            foreach (ShMissionEmitterPersonal group in mPersonalEmitter.active)
            {
                if (group.enemyData.groupId == targetGroup)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// BOSS出現IDリスト全てにaction関数の引数の設定をしてFor文
        /// </summary>
        /// <param name="action"></param>
        public void ForEachAppearBossIds(Action<int> action)
        {
            // Each distinct boss id is visited once, whatever its appearance count.
            foreach (int id in mBossAppearIdDic.Keys)
            {
                action(id);
            }
        }

        /// <summary>
        /// Cursor shared by FirstAppearBossId and NextAppearBossId. Call First before Next, and do
        /// not change the boss dictionary in between, because MoveNext on a Dictionary enumerator
        /// throws InvalidOperationException after a change.
        /// </summary>
        Dictionary<int, int>.Enumerator mAppearBossEnum;
        /// <summary>
        /// BOSS出現IDリスト取得の最初の呼び出し
        /// </summary>
        public int FirstAppearBossId()
        {
            mAppearBossEnum = mBossAppearIdDic.GetEnumerator();
            if (mAppearBossEnum.MoveNext())
            {
                return mAppearBossEnum.Current.Key;
            }
            // -1 marks an empty dictionary here, and in NextAppearBossId the end of the keys.
            return -1;
        }

        /// <summary>
        /// BOSS出現IDリスト取得の次の取得
        /// </summary>
        public int NextAppearBossId()
        {
            if (mAppearBossEnum.MoveNext())
            {
                return mAppearBossEnum.Current.Key;
            }
            return -1;
        }
    }
}
