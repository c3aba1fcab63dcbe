/*
 * Holds school-scene master data and runtime state in a Unity ScriptableObject. The Load*Database
 * methods each parse packed binary records from the byte range that a DbPackFileInfo gives. They
 * build sorted event arrays, alias lists, a config object, lunch settings and a big-event
 * dictionary, and the lookup methods search those structures. Next to the parsed data sit
 * server-fed lists such as eventList and the notify lists, sort and filter preferences kept in
 * PlayerPrefs, school-festival members, equip effects and a saved menu-return stack. The home big
 * event ties much of this together: UpdateHomeBigEventSetting picks an event from eventList using
 * the loaded settings. Lunch lookups, pickup counts, guest counts and active-character selection
 * then read currentHomeBigEvent or currentHomeBigEventData. Each loader must run before the
 * lookups that read its results, and Initialize creates the notify lists, which are null until
 * then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Dy;
using LandeLor.Net;

namespace LandeLor.Game.Common
{
    #region SchoolDatabse.
    /// <summary>
    /// OnEnable resets a set of runtime fields whenever Unity enables this asset, so those fields
    /// do not carry values across that point.
    /// </summary>
    public class SchoolDatabase : ScriptableObject
    {
        /// <summary>
        /// OnEnable sets this to false; apart from that, callers set it.
        /// </summary>
        public bool IsFromQuest { get; set; }
        /// <summary>
        /// True whenever eventBattleID holds a non-empty string; ClearEventGenerate empties the ID
        /// and turns this false.
        /// </summary>
        public bool IsFriendEventBattle
        {
            get
            {
                return !string.IsNullOrEmpty(this.eventBattleID);
            }
        }

        /// <summary>
        /// Linear scan of eventList that returns the first entry whose eventID matches. It returns
        /// null when nothing matches, so callers must check the result.
        /// </summary>
        public NetEventData GetBigEventData(int bigEventID)
        {
            for (int i = 0; i < this.eventList.Count; ++i)
            {
                NetEventData ed = this.eventList[i];

                if (ed.eventID == bigEventID)
                    return ed;
            }
            return null;
        }

        /// <summary>
        /// Clears the generation counter and the battle ID in one call, so IsFriendEventBattle
        /// reads false right afterwards.
        /// </summary>
        public void ClearEventGenerate()
        {
            this.eventGenerate = 0;
            this.eventBattleID = string.Empty;
        }

        /// <summary>
        /// Resets per-session flags when Unity enables the asset. eventGenerate becomes 0 here even
        /// though its field initializer is -1, and the home big event goes back to -1 with no data.
        /// </summary>
        private void OnEnable()
        {
            this.eventGenerate = 0;
            this.IsFromQuest = false;
            this.isBannerDisplay = true;

            this.chaseChara = -1;

            // Drops any saved return menu, any reserved return menu, their argument lists and the
            // stored transition stack.
            this.ClearReturnMenuFromShooter();

            this.isNotifyTutorialFinish = false;
            this.isNotifyInfomation = true;
            this.ResetHomeBigEventSetting();
        }

        /// <summary>
        /// Reads the saved operation info from PlayerPrefs first, then rebuilds the facial table
        /// and replaces the three notify lists with new empty lists. Calling it again discards any
        /// notify data gathered since the last call.
        /// </summary>
        public void Initialize()
        {
            LoadOperationInfo();

            // PlayMenuFacialMotion indexes this table by character ID modulo 100. The 20 entries
            // cover remainders 0 to 19, and only index 16 holds a non-empty pair. A remainder of
            // 20 or more falls outside the table and is skipped by the bounds check there.
            this.m_menuFacialList.Clear();
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>("e_00_v_02_Loop", "m1_00_v_00_Loop"));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            this.m_menuFacialList.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));

            // Only the festival member list is cleared; the festival point, card and bonus-date
            // properties keep their values.
            ClearSchoolFes();

            // The notify lists stay null until this point. IsWithinEventCampaign and
            // IsAnyWithinEventCampaign check for null so they can run before Initialize.
            this.notifyActiveEventList = new List<NetEventData>();
            this.notifyInfoList = new List<NetEventNotifyData>();
            this.notifyCampaignList = new List<NetEventCampaignData>();
        }
        
        /// <summary>
        /// Initial capacity for each bucket list only; a list grows past 256 if the data holds more
        /// records.
        /// </summary>
        const int EVENT_SETTING_DB_COUNT = 256;
        /// <summary>
        /// NormalTalk records at or above this priority go to the "first" bucket. A priority of
        /// 10000 lands there, and 9999 goes to the regular bucket.
        /// </summary>
        const int FIRST_PRIORITY = 10000;

        /// <summary>
        /// Parses every record between fileInfo.offset and fileInfo.end, sorts each record into one
        /// of six buckets and replaces all six public arrays. A null fileInfo returns early and
        /// leaves the previous arrays untouched.
        /// </summary>
        public void LoadEventSettingDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null) { return; }

            List<SchoolEventData> normalTalk = new List<SchoolEventData>(EVENT_SETTING_DB_COUNT);
            List<SchoolEventData> normalTalkFirst = new List<SchoolEventData>(EVENT_SETTING_DB_COUNT);
            List<SchoolEventData> specialEv = new List<SchoolEventData>(EVENT_SETTING_DB_COUNT);
            List<SchoolEventData> commuMulti = new List<SchoolEventData>(EVENT_SETTING_DB_COUNT);
            List<SchoolEventData> eventPvpCommuMulti = new List<SchoolEventData>(EVENT_SETTING_DB_COUNT);
            List<SchoolEventData> eventPvpNormalTalk = new List<SchoolEventData>(EVENT_SETTING_DB_COUNT);

            for (int i = fileInfo.offset; i < fileInfo.end;)
            {
                DbEventSetting ev = new DbEventSetting();
                // Make reads one record and moves i forward by ref. The loop has no increment of
                // its own, so this call is what lets the loop progress, including for records
                // later dropped by continue.
                ev.Make(bytes, ref i);

                SchoolEventData sed = new SchoolEventData();
                sed.SetFromDB(ev);

                // Invalid records are skipped after i has already moved past them, so parsing
                // continues with the next record.
                if (!sed.isValid) { continue; }

                // The folder type derived from the ID picks the bucket. IDs in any folder other
                // than the three checked below are read but stored nowhere.
                EventID.Folder type = EventID.GetFolderType(sed.ID);

                if (type == EventID.Folder.SpecialEvent)
                {
                    specialEv.Add(sed);
                }
                else if (type == EventID.Folder.NormalTalk)
                {
                    // PvP talk records go to their own array whatever their priority, so
                    // FIRST_PRIORITY applies only to non-PvP talk.
                    if (sed.isPvP)
                    {
                        eventPvpNormalTalk.Add(sed);
                    }
                    else
                    {
                        if (sed.priority >= FIRST_PRIORITY)
                        {
                            normalTalkFirst.Add(sed);
                        }
                        else
                        {
                            normalTalk.Add(sed);
                        }
                    }
                }
                else if (type == EventID.Folder.CommuMulti)
                {
                    if (sed.isPvP)
                    {
                        eventPvpCommuMulti.Add(sed);
                    }
                    else
                    {
                        commuMulti.Add(sed);
                    }
                }
            }
            // Each bucket is sorted with SortCompare before it becomes an array. GetEventData
            // searches linearly, so the sort order matters only to callers that walk the arrays in
            // order.
            normalTalk.Sort(SchoolEventData.SortCompare);
            this.normalTalkData = normalTalk.ToArray();

            normalTalkFirst.Sort(SchoolEventData.SortCompare);
            this.normalTalkFirstData = normalTalkFirst.ToArray();

            eventPvpNormalTalk.Sort(SchoolEventData.SortCompare);
            this.normalTalkPvpData = eventPvpNormalTalk.ToArray();

            specialEv.Sort(SchoolEventData.SortCompare);
            this.specialEventData = specialEv.ToArray();

            commuMulti.Sort(SchoolEventData.SortCompare);
            this.commuMultiData = commuMulti.ToArray();

            eventPvpCommuMulti.Sort(SchoolEventData.SortCompare);
            this.commuMultiPvpData = eventPvpCommuMulti.ToArray();
        }

        #region poplate event data

        /// <summary>
        /// These arrays stay null until LoadEventSettingDatabase runs with a non-null fileInfo.
        /// </summary>
        public SchoolEventData[] normalTalkData;
        public SchoolEventData[] normalTalkFirstData;
        public SchoolEventData[] normalTalkPvpData;
        public SchoolEventData[] specialEventData;
        public SchoolEventData[] commuMultiData;
        public SchoolEventData[] commuMultiPvpData;

        /// <summary>
        /// Returns the first entry whose ID equals eventID, or null when none does. edList must not
        /// be null, because its Length is read directly.
        /// </summary>
        public static SchoolEventData GetEventData(SchoolEventData[] edList, int eventID)
        {
            for (int i = 0; i < edList.Length; i++)
            {
                if (edList[i].ID == eventID) { return edList[i]; }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Alias rows in file order; GetEventMotionName walks them front to back.
        /// </summary>
        public List<DbEventMotionAlias> eventMotionAliasDatabase;

        public void LoadEventMotionAliasDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null) { return; }

            // Each load builds a new list, so earlier aliases do not survive a reload.
            this.eventMotionAliasDatabase = new List<DbEventMotionAlias>(64);
            for (int i = fileInfo.offset; i < fileInfo.end;)
            {
                DbEventMotionAlias d = new DbEventMotionAlias();
                d.Make(bytes, ref i);

                this.eventMotionAliasDatabase.Add(d);
            }
        }

        /// <summary>
        /// Resolves a motion alias to a character-specific motion name. If no usable name is found,
        /// the alias itself is returned, so callers always get a non-null string when alias is
        /// non-null.
        /// </summary>
        public string GetEventMotionName(string alias, int chara)
        {
            // Event characters skip the alias table and use the alias text as the motion name.
            if (Character.IsEventCharacter((Character.Enum)chara))
            {
                return alias;
            }

            // The ID is mapped to its original character first, so variant IDs share that
            // character's alias rows.
            chara = CharacterLoader.GetOriginalCharaId(chara);

            // An original ID of 99 reads the alias column for ID 0.
            if (chara == 99)
            {
                chara = 0;
            }

            for (int i = 0; i < this.eventMotionAliasDatabase.Count; ++i)
            {
                DbEventMotionAlias m = this.eventMotionAliasDatabase[i];

                // Only the first row with a matching alias is used. If that row gives an empty
                // name for this character, the loop breaks and the alias is returned, rather than
                // looking at later rows with the same alias.
                if (m.Alias.Equals(alias))
                {
                    string name = m.GetNameList(chara);

                    if (!name.Equals(string.Empty))
                    {
                        return name;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return alias;
        }

        /// <summary>
        /// These four wrappers pass fixed alias keys. When no row matches, the key itself comes
        /// back, for example "default_idle".
        /// </summary>
        public string GetDefaultIdleMotionName(int chara)
        {
            return GetEventMotionName("default_idle", chara);
        }

        public string GetDefaultChairMotionName(int chara)
        {
            return GetEventMotionName("default_chair", chara);
        }

        public string GetDefaultWalkMotionName(int chara)
        {
            return GetEventMotionName("default_walk", chara);
        }

        public string GetDefaultRunMotionName(int chara)
        {
            return GetEventMotionName("default_run", chara);
        }

        public DbSchoolConfig schoolConfig;

        public void LoadSchoolConfigDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null) { return; }

            // A new config object is built for each record in the range, so when the range holds
            // several records the last one wins.
            for (int i = fileInfo.offset; i < fileInfo.end;)
            {
                this.schoolConfig = new DbSchoolConfig();
                this.schoolConfig.Make(bytes, ref i);
            }

            // Copies the resume-watch time into the game-wide timeout watcher after parsing. The
            // range must hold at least one record so that schoolConfig is set here.
            GameManager.Instance.resumeTimeoutWatcher.TimeoutSecond = this.schoolConfig.resumeWatchTime;
        }

        /// <summary>
        /// Turns an integer stored in thousandths into a float, for example 1500 → 1.5f and 250 →
        /// 0.25f.
        /// </summary>
        public static float GetSchoolConfigFixedDecimal(int config)
        {
            float ret = config * 0.001f;
            return ret;
        }

        #region lunch setting
        /// <summary>
        /// Settings in file order; GetLunchSetting scans them from the end so that later rows take
        /// precedence.
        /// </summary>
        private LunchSetting[] m_lunchSetting;

        /// <summary>
        /// Works in two passes: first it parses all raw records into a temporary list, then it
        /// wraps each one in a LunchSetting, sized exactly to the record count. A null fileInfo
        /// leaves the previous array in place.
        /// </summary>
        public void LoadLunchSettingDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null) { return; }

            List<DbLunchSetting> tmp = new List<DbLunchSetting>(32);
            for (int i = fileInfo.offset; i < fileInfo.end;)
            {
                DbLunchSetting item = new DbLunchSetting();
                item.Make(bytes, ref i);
                tmp.Add(item);
            }

            m_lunchSetting = new LunchSetting[tmp.Count];
            for (int i = 0; i < tmp.Count; i++)
            {
                LunchSetting item = new LunchSetting(tmp[i]);
                m_lunchSetting[i] = item;
            }
        }
        /// <summary>
        /// Scans backwards and returns the last row that matches the lunch ID under the current
        /// home big event. For example, rows [id 5 with no event list, id 5 restricted to event 12]
        /// return the restricted row while event 12 is current, and the unrestricted row otherwise.
        /// It returns null when no row matches.
        /// </summary>
        private LunchSetting GetLunchSetting(int id)
        {
            int bigEventId = this.currentHomeBigEvent;

            for (int i = m_lunchSetting.Length - 1; i >= 0; --i)
            {
                LunchSetting s = m_lunchSetting[i];

                if (s.IsMatch(id, bigEventId))
                {
                    return s;
                }
            }

            return null;
        }
        /// <summary>
        /// Chooses a lunch ID, then filters it by the current home big event through
        /// GetLunchSetting. Characters whose original ID is 99 use the fixed ID 6011; all others
        /// read lunchID from the character database. The result can be null.
        /// </summary>
        public LunchSetting GetLunchSettingFromCharacter(int chara)
        {
            int lunchId;

            if (CharacterLoader.GetOriginalCharaId(chara) == 99)
            {
                lunchId = 6011;
            }
            else
            {
                CharacterData data = LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetData_(chara);
                lunchId = data.lunchID;
            }

            return GetLunchSetting(lunchId);
        }
        #endregion

        #region setup data
        public bool[] eventCustomFlag;
        #endregion

        #region battle flag
        /// <summary>
        /// A non-empty value makes IsFriendEventBattle true; ClearEventGenerate empties it.
        /// </summary>
        public string eventBattleID;
        #endregion

        public DyConst.MeetingType meetingType;
        public bool paidSalary;

        #region operation info
        
        /// <summary> フィルタリングキー(Chara). </summary>
        public DataConst.FilterKey charaFilterKey = DataConst.FilterKey.None;

        /// <summary> ソートキー(Chara). </summary>
        public DataConst.SortKey charaSortKey = DataConst.SortKey.Level;

        /// <summary> ソートオーダー(Chara). </summary>
        public DataConst.SortOrder charaSortOrder = DataConst.SortOrder.Desc;

        /// <summary> フィルタリングキー(Equip). </summary>
        public DataConst.FilterKey equipFilterKey = DataConst.FilterKey.None;

        /// <summary> ソートキー(Equip). </summary>
        public DataConst.SortKey equipSortKey = DataConst.SortKey.Get;

        /// <summary> ソートオーダー(Equip). </summary>
        public DataConst.SortOrder equipSortOrder = DataConst.SortOrder.Desc;

        /// <summary> フィルタリングキー(Closet). </summary>
        public DataConst.FilterKey closetFilterKey = DataConst.FilterKey.None;

        /// <summary> ソートキー(Closet). </summary>
        public DataConst.SortKey closetSortKey = DataConst.SortKey.Get;

        /// <summary> ソートオーダー(Closet). </summary>
        public DataConst.SortOrder closetSortOrder = DataConst.SortOrder.Desc;

        /// <summary> フィルタリングキー(Crystal). </summary>
        public DataConst.FilterKey crystalFilterKey = DataConst.FilterKey.None;
        
        /// <summary> ソートキー(Crystal). </summary>
        public DataConst.SortKey crystalSortKey = DataConst.SortKey.Get;

        /// <summary> ソートオーダー(Crystal). </summary>
        public DataConst.SortOrder crystalSortOrder = DataConst.SortOrder.Asc;
        
        /// <summary> 現在編集中のチーム. </summary>
        public int teamIndex = 0;
        
        /// <summary> 応援コメント. </summary>
        public string cheerComment = string.Empty;

        /// <summary> バトル時の難易度. </summary>
        public DyConst.DifficultyType battleDifficulty = DyConst.DifficultyType.Normal;

        /// <summary>
        /// 操作履歴をクリアする
        /// </summary>
        public void ClearOperationInfo()
        {
            // Restores the same defaults that LoadOperationInfo uses as fallbacks. Only the
            // in-memory fields change; PlayerPrefs keep the old values until SaveOperationInfo
            // runs.
            this.charaFilterKey = DataConst.FilterKey.None;
            this.charaSortKey = DataConst.SortKey.Level;
            this.charaSortOrder = DataConst.SortOrder.Desc;

            this.equipFilterKey = DataConst.FilterKey.None;
            this.equipSortKey = DataConst.SortKey.Get;
            this.equipSortOrder = DataConst.SortOrder.Desc;

            this.closetFilterKey = DataConst.FilterKey.None;
            this.closetSortKey = DataConst.SortKey.Get;
            this.closetSortOrder = DataConst.SortOrder.Desc;

            this.crystalFilterKey = DataConst.FilterKey.None;
            this.crystalSortKey = DataConst.SortKey.Get;
            this.crystalSortOrder = DataConst.SortOrder.Asc;

            this.cheerComment = string.Empty;

            this.teamIndex = 0;

            this.battleDifficulty = DyConst.DifficultyType.Normal;
        }

        /// <summary>
        /// 操作履歴を読み込む
        /// </summary>
        public void LoadOperationInfo()
        {
            // Each key reads with the same default that ClearOperationInfo sets, so a missing key
            // and a cleared state give the same values. Stored integers are cast straight back to
            // their enum types.
            this.charaFilterKey = (DataConst.FilterKey)PlayerPrefs.GetInt("CharaFilterKey", (int)DataConst.FilterKey.None);
            this.charaSortKey = (DataConst.SortKey)PlayerPrefs.GetInt("CharaSortKey", (int)DataConst.SortKey.Level);
            this.charaSortOrder = (DataConst.SortOrder)PlayerPrefs.GetInt("CharaSortOrder", (int)DataConst.SortOrder.Desc);

            this.equipFilterKey = (DataConst.FilterKey)PlayerPrefs.GetInt("EquipFilterKey", (int)DataConst.FilterKey.None);
            this.equipSortKey = (DataConst.SortKey)PlayerPrefs.GetInt("EquipSortKey", (int)DataConst.SortKey.Get);
            this.equipSortOrder = (DataConst.SortOrder)PlayerPrefs.GetInt("EquipSortOrder", (int)DataConst.SortOrder.Desc);

            this.closetFilterKey = (DataConst.FilterKey)PlayerPrefs.GetInt("ClosetFilterKey", (int)DataConst.FilterKey.None);
            this.closetSortKey = (DataConst.SortKey)PlayerPrefs.GetInt("ClosetSortKey", (int)DataConst.SortKey.Get);
            this.closetSortOrder = (DataConst.SortOrder)PlayerPrefs.GetInt("ClosetSortOrder", (int)DataConst.SortOrder.Desc);

            this.crystalFilterKey = (DataConst.FilterKey)PlayerPrefs.GetInt("CrystalFilterKey", (int)DataConst.FilterKey.None);
            this.crystalSortKey = (DataConst.SortKey)PlayerPrefs.GetInt("CrystalSortKey", (int)DataConst.SortKey.Get);
            this.crystalSortOrder = (DataConst.SortOrder)PlayerPrefs.GetInt("CrystalSortOrder", (int)DataConst.SortOrder.Asc);

            this.cheerComment = PlayerPrefs.GetString("CheerComment", string.Empty);

            this.teamIndex = PlayerPrefs.GetInt("TeamIndex", 0);

            this.battleDifficulty = (DyConst.DifficultyType)PlayerPrefs.GetInt("BattleDifficulty", (int)DyConst.DifficultyType.Normal);
        }

        /// <summary>
        /// 操作履歴を保存する
        /// </summary>
        public void SaveOperationInfo()
        {
            // Key names here must match LoadOperationInfo exactly, or saved values will not be
            // read back.
            PlayerPrefs.SetInt("CharaFilterKey", (int)this.charaFilterKey);
            PlayerPrefs.SetInt("CharaSortKey", (int)this.charaSortKey);
            PlayerPrefs.SetInt("CharaSortOrder", (int)this.charaSortOrder);

            PlayerPrefs.SetInt("EquipFilterKey", (int)this.equipFilterKey);
            PlayerPrefs.SetInt("EquipSortKey", (int)this.equipSortKey);
            PlayerPrefs.SetInt("EquipSortOrder", (int)this.equipSortOrder);

            PlayerPrefs.SetInt("ClosetFilterKey", (int)this.closetFilterKey);
            PlayerPrefs.SetInt("ClosetSortKey", (int)this.closetSortKey);
            PlayerPrefs.SetInt("ClosetSortOrder", (int)this.closetSortOrder);

            PlayerPrefs.SetInt("CrystalFilterKey", (int)this.crystalFilterKey);
            PlayerPrefs.SetInt("CrystalSortKey", (int)this.crystalSortKey);
            PlayerPrefs.SetInt("CrystalSortOrder", (int)this.crystalSortOrder);

            PlayerPrefs.SetString("CheerComment", this.cheerComment);

            PlayerPrefs.SetInt("TeamIndex", this.teamIndex);

            PlayerPrefs.SetInt("BattleDifficulty", (int)this.battleDifficulty);

            // Flushes PlayerPrefs to storage at once instead of waiting for the application to
            // quit.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// メニューで表情モーションを再生
        /// </summary>
        public void PlayMenuFacialMotion(DyPlayer _player)
        {
            // The character ID is reduced modulo 100, so 1216 gives 16. In C# a negative ID gives
            // a negative remainder, which the bounds check below rejects.
            int c = _player.CharacterID % 100;

            if (0 <= c && c < this.m_menuFacialList.Count)
            {
                KeyValuePair<string, string> pair = this.m_menuFacialList[c];
            }
        }

        /// <summary> 表情モーションのリスト. </summary>
        private List<KeyValuePair<string, string>> m_menuFacialList = new List<KeyValuePair<string, string>>();
        #endregion

        #region big event
        #region big event
        /// <summary>
        /// Replaces the whole settings dictionary with one entry per record, keyed by record ID.
        /// Dictionary.Add throws ArgumentException on a repeated ID. The big-event lookups below
        /// need this to have run, because they read the dictionary directly.
        /// </summary>
        public void LoadBigEventSettingDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null) { return; }

            this.m_dicBigEventSetting = new Dictionary<int, BigEventSetting>(32);

            for (int i = fileInfo.offset; i < fileInfo.end;)
            {
                DbBigEventSetting d = new DbBigEventSetting();
                d.Make(bytes, ref i);

                BigEventSetting be = new BigEventSetting(d);

                m_dicBigEventSetting.Add(d.ID, be);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID. This includes the -1 and 0 that currentHomeBigEvent
        /// holds when no event is selected.
        /// </summary>
        public BigEventSetting GetBigEventSetting(int bigEventID)
        {
            BigEventSetting s;

            if (m_dicBigEventSetting.TryGetValue(bigEventID, out s))
            {
                return s;
            }

            return null;
        }
        /// <summary>
        /// Looks up the setting for the event currently chosen for the home screen.
        /// </summary>
        public BigEventSetting GetBigEventSetting()
        {
            return GetBigEventSetting(this.currentHomeBigEvent);
        }

        /// <summary>
        /// Only positive IDs count as a selected event. Both -1 (nothing available) and 0 (switched
        /// off, or set to null) read as false.
        /// </summary>
        public bool IsValidHomeBigEvent
        {
            get
            {
                return this.currentHomeBigEvent > 0;
            }
        }

        /// <summary>
        /// -1 with null data is the state meaning that no home big event is known.
        /// </summary>
        public void ResetHomeBigEventSetting()
        {
            this.currentHomeBigEvent = -1;
            this.currentHomeBigEventData = null;
        }

        /// <summary>
        /// ホームで有効な設定を持つ中で最も優先度の高い大型イベントを返す
        /// </summary>
        public NetEventData GetValidHomeBigEventData()
        {
            // prio starts at -1 and the comparison is strict, so a setting needs prio ≥ 0 to be
            // chosen, and on a tie the earlier entry in eventList is kept. For example, with [A
            // prio 5, B prio 5, C prio 8], all home-valid, the result is C; without C it is A.
            int prio = -1;
            NetEventData result = null;

            for (int i = 0; i < this.eventList.Count; ++i)
            {
                NetEventData ed = this.eventList[i];
                BigEventSetting s;

                if (m_dicBigEventSetting.TryGetValue(ed.eventID, out s) && s.IsValidHome && prio < s.prio)
                {
                    prio = s.prio;
                    result = ed;
                }
            }
            return result;
        }

        public void UpdateHomeBigEventSetting()
        {
            // The best home-valid event is picked before the current state is looked at.
            NetEventData ed = GetValidHomeBigEventData();

            // currentHomeBigEvent is 0 only after ChangeHomeBigEventSetting(null). If the best
            // event offers a switch button, the method returns early and leaves the state at 0, so
            // a home event that was switched off stays off.
            if (this.currentHomeBigEvent == 0 && ed != null)
            {
                BigEventSetting s = GetBigEventSetting(ed.eventID);
                if (s != null && s.IsSwitchableHome)
                {
                    return;
                }
            }

            if (ed != null)
            {
                ChangeHomeBigEventSetting(ed);
            }
            else
            {
                // ChangeHomeBigEventSetting(null) stores 0, which is then overwritten with -1.
                // This keeps "no event available" apart from "switched off".
                ChangeHomeBigEventSetting(null);
                this.currentHomeBigEvent = -1;
            }
        }

        /// <summary>
        /// Stores the event data and its ID together so they cannot disagree; null stores ID 0. It
        /// does not check whether a BigEventSetting exists for the event.
        /// </summary>
        public void ChangeHomeBigEventSetting(NetEventData ed)
        {
            this.currentHomeBigEventData = ed;
            if (ed != null)
            {
                this.currentHomeBigEvent = this.currentHomeBigEventData.eventID;
            }
            else
            {
                this.currentHomeBigEvent = 0;
            }
        }

        /// <summary>
        /// Maps big-event ID to its decoded setting; null until LoadBigEventSettingDatabase runs.
        /// </summary>
        [SerializeField]
        private Dictionary<int, BigEventSetting> m_dicBigEventSetting;

        /// <summary>
        /// Decoded form of one DbBigEventSetting row. Its getters combine the fields into the
        /// home-screen feature flags that IsValidHome tests.
        /// </summary>
        public class BigEventSetting
        {
            public int prio;
            public int changeButton;

            public SchoolEventData.eEventType eventType;
            public Character.Enum guest;
            public int pickupMin;
            public int pickupMax;
            public List<DyConst.ePlace[]> changeBG;
            public DyConst.ePlace depressBG;
            public bool isActive;

            /// <summary>
            /// changeButton is assigned before eventType is parsed because the parsing reads
            /// IsSwitchableHome, which depends on changeButton.
            /// </summary>
            public BigEventSetting(DbBigEventSetting db)
            {
                this.prio = db.Prio;
                this.changeButton = db.ChangeButton;
                this.pickupMin = db.PickupMin;
                this.pickupMax = db.PickupMax;

                // A negative Guest leaves the guest as Empty, which makes IsExistHomeGuest false.
                this.guest = Character.Enum.Empty;
                if (db.Guest >= 0)
                {
                    this.guest = (Character.Enum)db.Guest;
                }

                // An empty EventType string leaves eventType at Normal and isActive false.
                this.eventType = SchoolEventData.eEventType.Normal;
                if (!string.IsNullOrEmpty(db.EventType))
                {
                    // For switchable settings the value starts from 0 instead of Normal, so only
                    // the parsed tokens make up eventType.
                    if (this.IsSwitchableHome) { this.eventType = 0; }

                    // EventType is a '_'-separated list of tokens. A token that GetEventType maps
                    // to Active sets isActive instead of being added; every other token is OR-ed
                    // in, so eventType is a flag combination.
                    string[] t = db.EventType.Split('_');
                    for (int i = 0; i < t.Length; ++i)
                    {
                        SchoolEventData.eEventType type = SchoolEventData.GetEventType(t[i]);
                        if (type == SchoolEventData.eEventType.Active)
                        {
                            isActive = true;
                        }
                        else
                        {
                            this.eventType |= type;
                        }
                    }
                }

                // ChangeBG is a comma-separated list of "from_to" place numbers. For example,
                // "3_5,7_8" becomes the pairs [3,5] and [7,8]. Each entry needs two integer parts,
                // and int.Parse throws on non-numeric text.
                if (!string.IsNullOrEmpty(db.ChangeBG))
                {
                    string[] cs = db.ChangeBG.Split(',');
                    this.changeBG = new List<DyConst.ePlace[]>(cs.Length);

                    for (int i = 0; i < cs.Length; ++i)
                    {
                        string[] bg = cs[i].Split('_');

                        DyConst.ePlace pFrom = (DyConst.ePlace)(int.Parse(bg[0]));
                        DyConst.ePlace pTo = (DyConst.ePlace)(int.Parse(bg[1]));
                        this.changeBG.Add(new DyConst.ePlace[2] { pFrom, pTo });
                    }
                }
                else
                {
                    // An empty list rather than null, so IsChangeBG can read Count without a null
                    // check.
                    this.changeBG = new List<DyConst.ePlace[]>(0);
                }

                // A negative DepressBG falls back to CLASS_ROOM.
                this.depressBG = DyConst.ePlace.CLASS_ROOM;
                if (db.DepressBG >= 0)
                {
                    this.depressBG = (DyConst.ePlace)db.DepressBG;
                }
            }

            #region getter
            /// <summary>
            /// ホームでの告知や切り替えボタンの設定等が存在するか. 
            /// </summary>
            public bool IsValidHome
            {
                // True when any one of the six home features is configured.
                // GetValidHomeBigEventData considers only settings for which this holds. The
                // non-short-circuit | evaluates all six getters, none of which changes state.
                get
                {
                    bool flags = this.IsExistHomeEvent | this.IsSwitchableHome | this.IsExistHomeActiveEvent | this.IsExistHomeGuest | this.IsChangeBG | this.IsPickupPoint;

                    return flags;
                }
            }

            /// <summary>
            /// 告知が存在するか. 
            /// </summary>
            public bool IsExistHomeEvent
            {
                // True when parsing left eventType at anything other than Normal.
                get
                {
                    return this.eventType != SchoolEventData.eEventType.Normal;
                }
            }

            /// <summary>
            /// 切り替えボタンの設定が存在するか. 
            /// </summary>
            public bool IsSwitchableHome
            {
                get
                {
                    // Any changeButton of 0 or more counts as a configured button; only negative
                    // values mean there is none.
                    return this.changeButton >= 0;
                }
            }

            /// <summary>
            /// ホームでのイベントが存在するか
            /// </summary>
            public bool IsExistHomeActiveEvent
            {
                get
                {
                    // Set only in the constructor, when an EventType token maps to Active.
                    return isActive;
                }
            }

            /// <summary>
            /// ゲストの設定が存在するか
            /// </summary>
            public bool IsExistHomeGuest
            {
                get
                {
                    return this.guest != Character.Enum.Empty;
                }
            }

            /// <summary>
            /// 背景の差し替えが存在するか
            /// </summary>
            public bool IsChangeBG
            {
                get
                {
                    // changeBG is non-null after the constructor, so its Count can be read
                    // directly.
                    return this.changeBG.Count > 0;
                }
            }

            /// <summary>
            /// ピックアップポイントの設定があるか
            /// </summary>
            public bool IsPickupPoint
            {
                get
                {
                    // Both bounds must be positive; for example, min 0 with max 30 gives false.
                    return pickupMin > 0 && pickupMax > 0;
                }
            }
            #endregion
        }
        #endregion

        #region lunch
        /// <summary>
        /// Decoded lunch row: one item type per Item slot, a motion type, and an optional list of
        /// big events that the row is limited to.
        /// </summary>
        public class LunchSetting
        {
            public enum Item : int
            {
                Main = 0,
                Sub,
                TableWare,
            }

            /// <summary>
            /// Number of Item values. It sets the size of typeList and how many Model entries the
            /// constructor reads.
            /// </summary>
            public static readonly int ITEM_COUNT = LanbeTix.Utility.EnumCount<Item>();

            public enum MotionType
            {
                Box = 0,
                Bread,
                Banana,
                Candy,
            }

            private class Data
            {
                public DyEventItemManager.eType[] typeList;
                public MotionType motionType;
            }

            private Data m_data;

            int m_id;
            /// <summary>
            /// Stays null when the record has no BigEventID text; IsMatch treats null as "any
            /// event".
            /// </summary>
            int[] m_bigEventID;

            /// <summary>
            /// Reads the first ITEM_COUNT entries of db.Model as item types, so the record must
            /// hold at least that many.
            /// </summary>
            public LunchSetting(DbLunchSetting db)
            {
                this.m_id = db.ID;

                this.m_data = new Data();
                this.m_data.typeList = new DyEventItemManager.eType[ITEM_COUNT];
                for (int i = 0; i < ITEM_COUNT; i++)
                {
                    this.m_data.typeList[i] = (DyEventItemManager.eType)db.Model[i];
                }

                this.m_data.motionType = (MotionType)db.Motion;

                if (!string.IsNullOrEmpty(db.BigEventID))
                {
                    // BigEventID is a comma-separated list of integers, for example "12,34" → [12,
                    // 34]. int.Parse throws on any other text.
                    string[] tmp = db.BigEventID.Split(',');
                    this.m_bigEventID = new int[tmp.Length];
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        this.m_bigEventID[i] = int.Parse(tmp[i]);
                    }
                }
            }

            /// <summary>
            /// The lunch ID must match first. A row with an event list matches only when bigEventID
            /// is in that list; a row without one matches any event. For example, a list [12]
            /// matches 12 but not the default -1.
            /// </summary>
            public bool IsMatch(int lunchID, int bigEventID = -1)
            {
                if (lunchID != this.m_id) { return false; }

                if (this.m_bigEventID != null)
                {
                    for (int i = 0; i < this.m_bigEventID.Length; i++)
                    {
                        if (this.m_bigEventID[i] == bigEventID) { return true; }
                    }
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Replaces the three lunch placeholder types with the types set for slots 0, 1 and 2.
            /// Any other type is returned unchanged.
            /// </summary>
            public DyEventItemManager.eType GetItemType(DyEventItemManager.eType itemType)
            {
                if (itemType == DyEventItemManager.eType.lunch_item_0) { itemType = this.m_data.typeList[0]; }
                else if (itemType == DyEventItemManager.eType.lunch_item_1) { itemType = this.m_data.typeList[1]; }
                else if (itemType == DyEventItemManager.eType.lunch_tableware) { itemType = this.m_data.typeList[2]; }

                return itemType;
            }

            public MotionType GetMotionType()
            {
                return this.m_data.motionType;
            }
        }
        #endregion
        #endregion

        #region main menu
        /// <summary> ドラッグポインタのサイズ. </summary>
        public float dragPonterSize = 8.0f;

        /// <summary> UI の有効な色. </summary>
        public Color selectableColor = new Color(1.00f, 1.00f, 1.00f, 1.00f);

        /// <summary> UI の無効な色. </summary>
        public Color dimmedColor = new Color(0.50f, 0.50f, 0.50f, 1.00f);

        /// <summary> メインメニューのカメラの FOV. </summary>
        public float strategyCameraFov = 60.0f;

        /// <summary> メインメニューのカメラの位置. </summary>
        public Vector3 strategyCameraPosition = Vector3.zero;

        /// <summary> メインメニューのカメラの回転. </summary>
        public Vector3 strategyCameraRotation = Vector3.zero;

        /// <summary> メインメニューのメンバーの位置. </summary>
        public Vector3[] strategyCharaPosition = new Vector3[5];

        /// <summary> メインメニューのメンバーの回転. </summary>
        public Vector3[] strategyCharaRotation = new Vector3[5];

        /// <summary> フォーメーションのモデルカメラの FOV. </summary>
        public float formationModelCamFov = 60.0f;

        /// <summary> フォーメーションのモデルカメラの位置. </summary>
        public Vector3 formationModelCamPosition = Vector3.zero;

        /// <summary> フォーメーションのモデルカメラの回転. </summary>
        public Vector3 formationModelCamRotation = Vector3.zero;

        /// <summary> フォーメーションのモデルの位置. </summary>
        public Vector3 formationModelPosition = Vector3.zero;

        /// <summary> フォーメーションのモデルの回転. </summary>
        public Vector3 formationModelRotation = Vector3.zero;

        /// <summary> フォーメーションのモデルの位置調整. </summary>
        public Vector3[] formationModelAdjustPosition = new Vector3[5];
        #endregion

        #region Training Menu
        /// <summary> トレーニングメニューのモデルカメラの FOV. </summary>
        public float trainingModelCamFov = 60.0f;

        /// <summary> トレーニングメニューのモデルカメラの位置. </summary>
        public Vector3 trainingModelCamPosition = Vector3.zero;

        /// <summary> トレーニングメニューのモデルカメラの回転. </summary>
        public Vector3 trainingModelCamRotation = Vector3.zero;

        /// <summary> トレーニングメニューのモデルカメラの背景色. </summary>
        public Color trainingModelCamClearColor = new Color(0.50f, 0.50f, 0.50f, 0.00f);

        /// <summary> トレーニングメニューのサポートのモデルカメラの FOV. </summary>
        public float trainingSupportModelCamFov = 60.0f;

        /// <summary> トレーニングメニューのサポートのモデルカメラの位置. </summary>
        public Vector3 trainingSupportModelCamPosition = Vector3.zero;

        /// <summary> トレーニングメニューのサポートのモデルカメラの回転. </summary>
        public Vector3 trainingSupportModelCamRotation = Vector3.zero;

        /// <summary> トレーニングメニューのサポートのモデルカメラの背景色. </summary>
        public Color trainingSupportModelCamClearColor = new Color(0.50f, 0.50f, 0.50f, 0.00f);

        /// <summary> トレーニングメニューのモデルの位置. </summary>
        public Vector3 trainingModelPosition = Vector3.zero;

        /// <summary> トレーニングメニューのモデルの回転. </summary>
        public Vector3 trainingModelRotation = Vector3.zero;
        #endregion
        
        #region Sortie
        public SortieData sortieData = new SortieData();
        public JoinOpenEventData joinOpenEventData = new JoinOpenEventData();
        public SortieResultData sortieResultData = new SortieResultData();
        #endregion Sortie

        #region 学園祭
        public const int SCHOOL_FES_MEMBER_MAX_COUNT = 3;
        public const int SCHOOL_FES_MOB_MAX_COUNT = 2;

        public int schoolFesEventPoint { get; set; }
        public int haveSchoolFesCard { get; set; }
        public long schoolFesBonusEndDate { get; set; }

        /// <summary>
        /// Member IDs in insertion order, without duplicates, because AddSchoolFesMember checks
        /// before adding.
        /// </summary>
        List<int> m_schoolFesMemberList = new List<int>();

        /// <summary>
        /// メンバーのリストをクリアする
        /// </summary>
        public void ClearSchoolFes()
        {
            // Clears only the members; the festival counters are left as they are.
            m_schoolFesMemberList.Clear();
        }

        public int SchoolFesMemberCount { get { return m_schoolFesMemberList.Count;} }

        /// <summary>
        /// Returns -1 for any index outside the list, including every index while the list is
        /// empty.
        /// </summary>
        public int GetSchoolFesMember(int _index)
        {
            if (0 <= _index && _index < m_schoolFesMemberList.Count)
            {
                return m_schoolFesMemberList[_index];
            }
            return -1;
        }

        /// <summary>
        /// An ID already in the list is ignored, so repeated calls add it once.
        /// </summary>
        public void AddSchoolFesMember(int _id)
        {
            if (!IsExistSchoolFesMember(_id))
            {
                m_schoolFesMemberList.Add(_id);
            }
        }

        /// <summary>
        /// Does nothing when the ID is absent; because IDs are unique, Remove takes out the only
        /// copy.
        /// </summary>
        public void RemoveSchoolFesMember(int _id)
        {
            if (IsExistSchoolFesMember(_id))
            {
                m_schoolFesMemberList.Remove(_id);
            }
        }

        public bool IsExistSchoolFesMember(int _id)
        {
            return m_schoolFesMemberList.Contains(_id);
        }

        public void ClearEquipEffects()
        {
            // Removes every stored effect for every equip ID.
            m_equipEffDic.Clear();
        }

        /// <summary>
        /// Effects grouped by equipID. One list can hold entries for several events, levels and
        /// periods, which the getters filter.
        /// </summary>
        Dictionary<int, List<EquipEffectData>> m_equipEffDic = new Dictionary<int, List<EquipEffectData>>();

        /// <summary>
        /// 装備効果の保存
        /// </summary>
        public bool AddEquipEffect(EquipEffectData _data)
        {
            // A null argument adds nothing and returns false. Otherwise the entry is appended to
            // its equip ID's list, creating the list on first use, and nothing is deduplicated.
            if (_data != null)
            {
                List<EquipEffectData> list = null;

                if (!m_equipEffDic.TryGetValue(_data.equipID, out list))
                {
                    list = new List<EquipEffectData>();
                    m_equipEffDic.Add(_data.equipID, list);
                }

                list.Add(_data);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first stored effect that matches the event, equip ID and level and whose
        /// period contains the given time, or null.
        /// </summary>
        public EquipEffectData GetEquipEffect(int _eventID, int _id, int _lv, long _crntTime = 0L)
        {
            EquipEffectData data = null;

            List<EquipEffectData> list = null;
            if (m_equipEffDic.TryGetValue(_id, out list))
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    EquipEffectData d = list[i];
                    if (_eventID == d.eventID && _id == d.equipID && _lv == d.equipLv)
                    {
                        // A time of 0 or less means "now"; the current Unix time is fetched only
                        // once a candidate matches, and reused for later entries.
                        if (_crntTime <= 0L)
                        {
                            _crntTime = LanbeTix.Utility.GetCurrentUnixTime();
                        }

                        if (d.IsWithinPeriod(_crntTime))
                        {
                            data = d;
                            break;
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Fills the caller's list with the effects for this equip ID and level whose period
        /// contains the time, and returns true only when at least one was added.
        /// </summary>
        public bool GetEquipEffectList(int _id, int _lv, List<EquipEffectData> _list, long _crntTime = 0L)
        {
            if (_list == null) { return false; }

            // The caller's list is cleared even when the ID has no entries, so a false result
            // always comes with an empty list.
            _list.Clear();

            List<EquipEffectData> list = null;
            if (m_equipEffDic.TryGetValue(_id, out list))
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    EquipEffectData d = list[i];
                    if (_id == d.equipID && _lv == d.equipLv)
                    {
                        if (_crntTime <= 0L)
                        {
                            _crntTime = LanbeTix.Utility.GetCurrentUnixTime();
                        }

                        if (d.IsWithinPeriod(_crntTime))
                        {
                            _list.Add(d);
                        }
                    }
                }
            }

            return (0 < _list.Count);
        }

        /// <summary>
        /// Same as the overload above but ignores the level, so every in-period effect for the
        /// equip ID is collected.
        /// </summary>
        public bool GetEquipEffectList(int _id, List<EquipEffectData> _list, long _crntTime = 0L)
        {
            if (_list == null) { return false; }

            _list.Clear();

            List<EquipEffectData> list = null;
            if (m_equipEffDic.TryGetValue(_id, out list))
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    EquipEffectData d = list[i];
                    if (_id == d.equipID)
                    {
                        if (_crntTime <= 0L)
                        {
                            _crntTime = LanbeTix.Utility.GetCurrentUnixTime();
                        }

                        if (d.IsWithinPeriod(_crntTime))
                        {
                            _list.Add(d);
                        }
                    }
                }
            }

            return (0 < _list.Count);
        }
        #endregion

        #region　アクティブイベント

        public GchTempDatabase gchTempDatabase = new GchTempDatabase();
        public EnhTempDatabase enhTempDatabase = new EnhTempDatabase();

        /// <summary>現在のホーム告知イベントの情報. </summary>
        public NetEventData currentHomeBigEventData;

        /// <summary>選択されているホーム告知イベントのID. </summary>
        public int currentHomeBigEvent = -1;

        /// <summary>選択されているホーム告知イベントが持つアクティブイベントの対象キャラID. </summary>
        public int currentHomeBigEventActiveCharacter = -1;

        /// <summary>イベント告知で開始可能なイベントのリスト。</summary>
        public List<NetEventData> notifyActiveEventList { get; private set; }

        /// <summary>イベント告知で開催中イベント情報の達成条件の情報。</summary>
        public List<NetEventNotifyData> notifyInfoList { get; private set; }

        /// <summary>イベント告知のキャンペーン情報。</summary>
        public List<NetEventCampaignData> notifyCampaignList { get; private set; }

        /// <summary>
        /// Returns 現在のピックアップ用のポイントの数(設定の範囲でランダム).
        /// ネットの情報も更新されるため、真っ先に呼ばれる想定.
        /// </summary>
        public int GetCurrentBigEventPickupItemCount()
        {
            // Returns 0 when there is no current event, it is not open, or it has no quantity
            // left.
            if (this.currentHomeBigEventData == null) { return 0; }
            if (!this.currentHomeBigEventData.IsOpen) { return 0; }
            if (this.currentHomeBigEventData.getItemQuantity <= 0) { return 0; }

            BigEventSetting eventSetting = this.GetBigEventSetting(this.currentHomeBigEvent);

            // Returns 0 when the event has no setting or no positive pickup range.
            if (eventSetting == null || !eventSetting.IsPickupPoint) { return 0; }

            // NOTE: 小数切り捨て的な。
            int count = UnityEngine.Random.Range(eventSetting.pickupMin / 10, eventSetting.pickupMax / 10 + 1);
            // The bounds are divided by 10 and the roll is multiplied back, so results are
            // multiples of 10. For example, min 25 and max 47 give Range(2, 5), whose integer
            // upper bound is exclusive, so the roll is 2 to 4 and the count is 20, 30 or 40.
            count *= 10;

            // Caps the count at the remaining quantity: a roll of 40 with 30 left gives 30.
            count = Mathf.Min(this.currentHomeBigEventData.getItemQuantity, count);

            // Each call uses up part of the event's quantity, so later calls draw from what
            // remains and return 0 once it reaches 0.
            this.currentHomeBigEventData.getItemQuantity -= count;

            return count;
        }

        /// <summary>
        /// 告知イベントが持つアクティブイベントの対象になるメンバーを選出する
        /// </summary>
        public void SelectCurrentBigEventActiveCharacter()
        {
            // Reset first so that every early return leaves -1, meaning no character.
            this.currentHomeBigEventActiveCharacter = -1;

            if (this.currentHomeBigEventData == null || !this.currentHomeBigEventData.isActiveEvent) { return; }

            BigEventSetting eventSetting = this.GetBigEventSetting(this.currentHomeBigEvent);

            if (eventSetting == null || !eventSetting.IsExistHomeActiveEvent) { return; }

            // Only these two event IDs choose a character; any other active event leaves the value
            // at -1.
            if (this.currentHomeBigEventData.eventID == 1001)
            {   // スイカ。
                this.currentHomeBigEventActiveCharacter = DyActiveSuika.SelectCharacter();
            }
            else if (this.currentHomeBigEventData.eventID == 1021)
            {   // ハロウィン。
                this.currentHomeBigEventActiveCharacter = DyActiveTrickOrTreat.SelectCharacter();
            }
        }

        /// <summary>
        /// Gives the guest character through chara and returns the guest count from the event data.
        /// Both stay Empty and 0 when there is no current event or no guest setting.
        /// </summary>
        public int GetCurrentBigEventHomeGuestCount(out Character.Enum chara)
        {
            int count = 0;
            chara = Character.Enum.Empty;

            if (this.currentHomeBigEventData != null)
            {
                BigEventSetting eventSetting = this.GetBigEventSetting(this.currentHomeBigEvent);
                if (eventSetting != null && eventSetting.IsExistHomeGuest)
                {
                    chara = eventSetting.guest;
                    count = this.currentHomeBigEventData.guestCharacterQuantity;
                }
            }
            return count;
        }

        /// <summary>
        /// 開始タイミングが条件を満たすキャンペーンが存在するか。
        /// </summary>
        /// <param name="_type">キャンペーンの種類</param>
        public bool IsWithinEventCampaign(NetEventCampaignData.CampaignType _type)
        {
            // Only the first campaign of the requested type is tested. The method returns that
            // campaign's period check without looking at later entries of the same type.
            if (this.notifyCampaignList != null)
            {
                for (int i = 0; i < this.notifyCampaignList.Count; ++i)
                {
                    NetEventCampaignData campaign = this.notifyCampaignList[i];
                    if (_type == campaign.campaignType)
                    {
                        return LanbeTix.Utility.IsWithinPeriod(TimeUtility.GetCurrentTime(), campaign.beginDate, campaign.endDate);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 開始タイミングが条件を満たすキャンペーンがひとつでも存在するか。
        /// </summary>
        public bool IsAnyWithinEventCampaign()
        {
            // True as soon as any campaign's period contains the current time; false for a null or
            // empty list.
            if (this.notifyCampaignList != null)
            {
                for (int i = 0; i < this.notifyCampaignList.Count; ++i)
                {
                    NetEventCampaignData campaign = this.notifyCampaignList[i];
                    if (LanbeTix.Utility.IsWithinPeriod(TimeUtility.GetCurrentTime(), campaign.beginDate, campaign.endDate))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region トレーニング
        /// <summary>
        /// ネットから取得したトレーニング情報
        /// </summary>
        public List<NetVoluntarilyTrainingData> voluntarilyTrainingList = new List<NetVoluntarilyTrainingData>();
        #endregion

        /// <summary>
        /// ホーム告知のデータ
        /// </summary>
        public List<NetEventBannerData> eventBannerList = new List<NetEventBannerData>();
        /// <summary>
        /// 大型イベントのデータ
        /// </summary>
        public List<NetEventData> eventList = new List<NetEventData>();

        /// <summary>
        /// 現在のイベント生成状況
        /// </summary>
        public int eventGenerate = -1;

        /// <summary>
        /// Starts at the enum value cast from TIME_COUNT - 1.
        /// </summary>
        public DyConst.eTime currentTime = (DyConst.eTime)(DyConst.TIME_COUNT - 1);

        /// <summary>
        /// Capacity only; the list can hold more than five IDs.
        /// </summary>
        public List<int> meetingMember = new List<int>(5);

        public List<int> entryCharaList = new List<int>(20);

        #region 追いかけられイベント
        /// <summary>
        /// 追いかけられイベントのキャラ
        /// </summary>
        public int chaseChara = -1;
        #endregion

        #region 通常イベントコミュの部室を表示するかどうかのフラグ
        /// <summary>
        /// 通常イベントコミュの部室を表示するかどうかのフラグ
        /// </summary>
        public bool isBannerDisplay = true;
        #endregion

        #region ブラウザ経由での遷移先
        /// <summary>
        /// True once SetReturnMenuFromShooter has stored a menu, until a clear.
        /// </summary>
        public bool IsExistReturnMenu { get { return this.returnMenu != UIAssetManager.Type.UNDEFINED; } }

        public UIAssetManager.Type returnMenu { get { return this.m_returnMenu; } }
        public UIAssetManager.Type reserveReturnMenu { get { return this.m_reserveReturnMenu; } }
        /// <summary>
        /// ToArray builds a new array on each read, so changing it does not change the stored
        /// arguments.
        /// </summary>
        public object[] returnMenuArgs { get { return this.m_returnMenuArgs.ToArray(); } }
        public object[] reserveReturnMenuArgs { get { return this.m_reserveReturnMenuArgs.ToArray(); } }

        /// <summary>
        /// 保存したメニュー履歴をTransitionRootに反映
        /// </summary>
        public void SetReturnMenuFromShooterMenuStack()
        {
            // Assigns the saved stack object itself to TransitionRoot; after
            // ClearReturnMenuFromShooter it assigns null.
            TransitionRoot.transitionHistory = m_transitionStack;
        }

        public void ClearReturnMenuFromShooter()
        {
            // Resets the return and reserve states together, including both argument lists.
            this.m_transitionStack = null;
            this.m_returnMenu = UIAssetManager.Type.UNDEFINED;
            this.m_returnMenuArgs.Clear();
            this.m_reserveReturnMenu = UIAssetManager.Type.UNDEFINED;
            this.m_reserveReturnMenuArgs.Clear();
        }

        /// <summary>
        /// ゲーム内遷移の復帰先を設定する
        /// </summary>
        /// <param name="_menu">復帰先のメニュー</param>
        /// <param name="_args">メニュー引数</param>
        public void SetReturnMenuFromShooter(UIAssetManager.Type _menu, object[] _args = null)
        {
            // Stores the return menu and snapshots the current transition history. Earlier return
            // arguments are replaced, not added to.
            this.m_returnMenu = _menu;
            this.m_returnMenuArgs.Clear();
            // Stack.CopyTo writes items from top to bottom, and pushing them back from last to
            // first rebuilds the same order. For example, history A (top), B, C gives the array
            // [A,B,C]; pushing C, B, A leaves A on top again.
            UIAssetManager.Type[] ary = new UIAssetManager.Type[TransitionRoot.transitionHistory.Count];
            TransitionRoot.transitionHistory.CopyTo(ary, 0);
            m_transitionStack = new Stack<UIAssetManager.Type>(TransitionRoot.transitionHistory.Count);
            for (int i = 0; i < ary .Length; i++)
            {
                m_transitionStack.Push(ary[(ary.Length - 1) -i]);
            }
            // With null args the argument list stays empty.
            if (_args != null)
            {
                this.m_returnMenuArgs.AddRange(_args);
            }
        }

        /// <summary>
        /// ゲーム内遷移の復帰先を予約する
        /// </summary>
        /// <param name="_menu">復帰先のメニュー</param>
        /// <param name="_args">メニュー引数</param>
        public void SetReserveReturnMenuFromShooter(UIAssetManager.Type _menu, object[] _args = null)
        {
            // Arguments are appended without clearing, so repeated reserve calls build up
            // arguments until ApplyReserveReturnMenuFromShooter clears them.
            this.m_reserveReturnMenu = _menu;
            if (_args != null)
            {
                this.m_reserveReturnMenuArgs.AddRange(_args);
            }
        }

        /// <summary>
        /// ゲーム内遷移の復帰先を設定する<br />
        /// <para>予約している復帰先が存在する場合は、予約を適用してから予約を解除する。</para>
        /// </summary>
        public void ApplyReserveReturnMenuFromShooter()
        {
            // Only a real reservation is applied. It goes through SetReturnMenuFromShooter, so the
            // transition history is snapshotted at the time of this call.
            if (this.m_reserveReturnMenu != UIAssetManager.Type.UNDEFINED)
            {
                SetReturnMenuFromShooter(this.m_reserveReturnMenu, this.m_reserveReturnMenuArgs.ToArray());
            }
            // The reservation is cleared whether or not one existed, so it is applied at most
            // once.
            this.m_reserveReturnMenu = UIAssetManager.Type.UNDEFINED;
            this.m_reserveReturnMenuArgs.Clear();
        }

        /// <summary> 復帰時に戻すメニューの遷移履歴のスタック. </summary>
        private Stack<UIAssetManager.Type> m_transitionStack;

        /// <summary> ゲーム内遷移の復帰先. </summary>
        private UIAssetManager.Type m_returnMenu = UIAssetManager.Type.UNDEFINED;

        /// <summary> ゲーム内遷移の復帰先引数. </summary>
        private List<object> m_returnMenuArgs = new List<object>();

        /// <summary> ゲーム内遷移の予約. </summary>
        private UIAssetManager.Type m_reserveReturnMenu = UIAssetManager.Type.UNDEFINED;

        /// <summary> ゲーム内遷移の予約引数. </summary>
        private List<object> m_reserveReturnMenuArgs = new List<object>();
        #endregion

        /// <summary>
        /// チュートリアルの遷移情報
        /// </summary>
        public bool isNotifyTutorialFinish = false;

        /// <summary>
        /// インフォメーションを常に検知するか
        /// </summary>
        public bool isNotifyInfomation = true;
    }
    #endregion
}
