/*
 * Computes a character's battle stats from database rows for the character's level and for four
 * equipped items (weapon, dress, accessory, wing). It layers condition modifiers, full-power and
 * arousal multipliers, friendship factors, event equipment effects and flat boosts on those rows.
 * Setting an ID or level property looks up and caches the matching level row from the Database
 * singleton, and every stat property reads those cached rows again on each call. The net* values
 * carry only the raw row figures (plus the friendship factor for dress and accessory), while the
 * plain and total* values add condition, multiplier and effect scaling. ApplyEquipEffect reads the
 * current equipment IDs and levels and keeps the effect rows that scale stats and add score, and
 * CopyTo moves the state into another instance through the same setters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// Holds no computed stat: every total is rebuilt from the cached level rows, the public
    /// coefficient fields and the stored effect data each time it is read, so a change to any of
    /// those inputs shows up at once in every stat property.
    /// </summary>
    public class CharacterStatusData
    {
        /// <summary>
        /// Optional link read only by GetFriendlyCoef to get friendship levels; while it is null,
        /// dress and accessory stats get no friendship factor.
        /// </summary>
        private CharacterData m_charaData = null;

        /// <summary>
        /// isNew is carried over by CopyTo but is not read by any calculation in this class.
        /// </summary>
        public bool isNew = false;
        /// <summary>
        /// Chooses the row of schoolConfig.conditionParamCoef that scales the character's own
        /// stats; it has no effect while eventCondition is anything other than None.
        /// </summary>
        public LandeLor.Game.Dy.DyConst.Condition condition = LandeLor.Game.Dy.DyConst.Condition.Normal;
        /// <summary>
        /// When not None, this replaces condition as the scaling source and applies the single
        /// eventConditionParamCoef percentage, whichever non-None value it holds.
        /// </summary>
        public LandeLor.Game.Dy.DyConst.EventCondition eventCondition = LandeLor.Game.Dy.DyConst.EventCondition.None;
        /// <summary>
        /// flagArousal is not read by the stat calculations and is not copied by CopyTo; arousal
        /// scaling comes from netArousalCoef instead.
        /// </summary>
        public bool flagArousal = false;

        /// <summary>
        /// Backing fields for the ID and level properties; -1 marks an empty ID, and the setters
        /// compare against these before deciding whether to query the database again.
        /// </summary>
        private int m_characterID = -1;
        private int m_characterLv = 0;
        private int m_characterExp = 0;
        private int m_equipWeaponID = -1;
        private int m_equipWeaponLv = 0;
        /// <summary>
        /// The dress and accessory owner IDs are set directly and are not derived from the equipped
        /// IDs; GetFriendlyCoef uses them to pick a friendship factor, and nothing here updates
        /// them when equipDressID or equipAccessoryID changes.
        /// </summary>
        public int equipDressOwnerID = -1;
        private int m_equipDressLv = 0;
        private int m_equipDressID = -1;
        public int equipAccessoryOwnerID = -1;
        private int m_equipAccessoryID = -1;
        private int m_equipAccessoryLv = 0;
        private int m_equipWingID = -1;
        private int m_equipWingLv = 0;
        /// <summary>
        /// The wear* IDs and levels are separate from the equip* slots; in calculations only
        /// wearDressOwnerID and wearAccessoryOwnerID read them.
        /// </summary>
        public int wearDressID = -1;
        public int wearDressLv = 1;
        public int wearAccessoryID = -1;
        public int wearAccessoryLv = 1;
        /// <summary>
        /// Built by the characterID and characterLv setters from the level row; CopyTo later
        /// overwrites it with the source's instance.
        /// </summary>
        private SkillData m_uniqueSkill = null;
        /// <summary>
        /// The list object itself is never replaced; CopyTo clears and refills the target's own
        /// list.
        /// </summary>
        private List<SkillData> m_characterSkillList = new List<SkillData>();
        /// <summary>
        /// Fixed-point multipliers where 10000 stands for 1.0, converted by GetCharaStatusUpCoef;
        /// ClearCharaStatusUpCoef resets both to 10000.
        /// </summary>
        public int netFullPowerCoef = 10000;
        public int netArousalCoef = 10000;
        /// <summary>
        /// Flat additions applied last in both total* and netTotal* stats and untouched by any
        /// coefficient; boostAttack is added to the overall, near and far attack totals alike.
        /// </summary>
        public float boostHP = 0.0f;
        public float boostAttack = 0.0f;
        public float boostDefense = 0.0f;
        public float boostEvasion = 0.0f;
        public float boostReload = 0.0f;
        public float boostPrecision = 0.0f;
        public float boostFOV = 0.0f;

        /// <summary>
        /// Event effect rows stored by ApplyEquipEffect and cleared by ClearEquipEffect; while one
        /// is null, its slot's parameter coefficient falls back to 1.0 and it adds nothing to the
        /// score bonus.
        /// </summary>
        EquipEffectData m_weaponEffData = null;
        EquipEffectData m_costumeEffData = null;
        EquipEffectData m_accessoryEffData = null;
        EquipEffectData m_wingEffData = null;

         /// <summary>
         /// Creates an instance with no CharacterData link, which leaves every friendship factor at
         /// 1.0.
         /// </summary>
         public CharacterStatusData() : this(null) {}

        /// <summary>
        /// All other state starts at its field defaults; the level row caches stay null until an ID
        /// or level setter runs.
        /// </summary>
        public CharacterStatusData(CharacterData _charaData)
        {
            m_charaData = _charaData;
        }

        //===============================================
        // public static:

        public static float GetConditionStatusCoef(LandeLor.Game.Dy.DyConst.Condition _condition)
        {
            var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.school.schoolConfig;
            // Maps the condition to a zero-based table row by subtracting one, so the enum member
            // whose value is 0 has no row and gets 1.0.
            int index = (int)_condition - 1;
            // Any index outside the table, below zero or past its end, yields a neutral 1.0
            // instead of throwing.
            if (0 <= index && index < dbConfig.conditionParamCoef.Length)
            {
                // Table entries are percentages: an entry of 120 gives 1.2 and an entry of 80
                // gives 0.8.
                float value = dbConfig.conditionParamCoef[index];
                return value / 100.0f;
            }
            return 1.0f;
        }

        public static float GetEventConditionStatusCoef(LandeLor.Game.Dy.DyConst.EventCondition _condition)
        {
            var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.school.schoolConfig;
            // None short-circuits to 1.0, and every other event condition shares the one
            // configured percentage, so 150 becomes 1.5.
            if( _condition == LandeLor.Game.Dy.DyConst.EventCondition.None)
            {
                return 1.0f;
            }
            // The percentage is read from the configuration on every call and is not cached.
            float value = dbConfig.eventConditionParamCoef;
            return value / 100.0f;
        }
        
        public static float CalcAddedConditionParamValue(LandeLor.Game.Dy.DyConst.Condition _condition, float _value)
        {
            // Scales a raw stat by the condition coefficient; 200 with a coefficient of 1.1
            // returns 220.
            return _value * GetConditionStatusCoef(_condition);
        }

        public static float CalcAddedEventConditionParamValue(LandeLor.Game.Dy.DyConst.EventCondition _condition, float _value)
        {
            // Same as the condition version but with the event-condition coefficient, so with None
            // the value comes back unchanged.
            return _value * GetEventConditionStatusCoef(_condition);
        }

        //===============================================
        // キャラデータ：

        /// <summary>キャラID</summary>
        public int characterID
        {
            // Queries the level row only when nothing is cached yet or the ID actually changes,
            // pairing the new ID with the currently stored level; assigning the same ID again
            // keeps the cached row.
            set
            {
                if( charaLvData == null || m_characterID != value )
                {
                    // A null result clears the cache, so the next assignment of any ID or level,
                    // even an unchanged one, retries the lookup.
                    charaLvData = LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetLvData(value, m_characterLv);
                    if (charaLvData != null)
                    {
                        // The unique skill is rebuilt from the row only when a row was found; on a
                        // null row m_uniqueSkill keeps whatever it held before.
                        m_uniqueSkill = new SkillData(charaLvData.uniqueSkillID);
                        m_uniqueSkill.level = charaLvData.uniqueSkillLv;
                    }
                }
                // Stored after the lookup so the comparison above still sees the previous ID.
                m_characterID = value;
            }
            get { return m_characterID; }
        }
        /// <summary>キャラレベル</summary>
        public int characterLv
        {
            // Mirrors the ID setter but pairs the new level with the stored m_characterID. When
            // both change, the first setter queries with one old value and the second fetches the
            // final pair, so the cached row ends up right in either order at the cost of a second
            // query.
            set
            {
                if( charaLvData == null || m_characterLv != value )
                {
                    charaLvData = LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetLvData(m_characterID, value);
                    if (charaLvData != null)
                    {
                        m_uniqueSkill = new SkillData(charaLvData.uniqueSkillID);
                        m_uniqueSkill.level = charaLvData.uniqueSkillLv;
                    }
                }
                m_characterLv = value;
            }
            get { return m_characterLv; }
        }
        /// <summary>キャラ経験値</summary>
        public int characterExp
        {
            // Experience is only stored; no level row is derived from it here.
            set { m_characterExp = value; }
            get { return m_characterExp; }
        }
        /// <summary>キャラレベルデータ</summary>
        public CharacterLvData charaLvData { get; private set; }

        //===============================================
        // 装備データ：

        /// <summary>装備武器ID</summary>
        public int equipWeaponID
        {
            // Same caching rule as characterID: the weapon row is refetched only when the cache is
            // empty or the ID changes, using the stored weapon level.
            set
            {
                if (equipWeaponLvData == null || m_equipWeaponID != value)
                {
                    equipWeaponLvData = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetLvData(value, m_equipWeaponLv);
                }
                m_equipWeaponID = value;
            }
            get { return m_equipWeaponID; }
        }
        /// <summary>装備武器レベル</summary>
        public int equipWeaponLv
        {
            // Refetches with the stored weapon ID, so after both weapon properties change the row
            // matches the final ID and level pair whichever is set first.
            set
            {
                if (equipWeaponLvData == null || m_equipWeaponLv != value)
                {
                    equipWeaponLvData = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetLvData(m_equipWeaponID, value);
                }
                m_equipWeaponLv = value;
            }
            get { return m_equipWeaponLv; }
        }
        /// <summary>装備武器レベルデータ</summary>
        public WeaponLvData equipWeaponLvData { get; private set; }

        /// <summary>装備衣装ID</summary>
        public int equipDressID
        {
            // Dress slot, same caching rule, queried from the dress table with the stored dress
            // level.
            set
            {
                if (equipDressLvData == null || m_equipDressID != value)
                {
                    equipDressLvData = LanbeTix.SingletonBehaviour<Database>.Instance.dress.GetLvData(value, m_equipDressLv);
                }
                m_equipDressID = value;
            }
            get { return m_equipDressID; }
        }
        /// <summary>装備衣装レベル</summary>
        public int equipDressLv
        {
            // Pairs the new level with the stored dress ID; a null row makes every dress stat 0.
            set
            {
                if (equipDressLvData == null || m_equipDressLv != value)
                {
                    equipDressLvData = LanbeTix.SingletonBehaviour<Database>.Instance.dress.GetLvData(m_equipDressID, value);
                }
                m_equipDressLv = value;
            }
            get { return m_equipDressLv; }
        }
        /// <summary>装備衣装レベルデータ</summary>
        public DressLvData equipDressLvData { get; private set; }

        /// <summary>装備アクセサリID</summary>
        public int equipAccessoryID
        {
            // Accessory slot, same caching rule, queried from the accessory table with the stored
            // accessory level.
            set
            {
                if (equipAccessoryLvData == null || m_equipAccessoryID != value)
                {
                    equipAccessoryLvData = LanbeTix.SingletonBehaviour<Database>.Instance.accessory.GetLvData(value, m_equipAccessoryLv);
                }
                m_equipAccessoryID = value;
            }
            get { return m_equipAccessoryID; }
        }
        /// <summary>装備アクセサリレベル</summary>
        public int equipAccessoryLv
        {
            // Pairs the new level with the stored accessory ID; a null row makes every accessory
            // stat 0.
            set
            {
                if (equipAccessoryLvData == null || m_equipAccessoryLv != value)
                {
                    equipAccessoryLvData = LanbeTix.SingletonBehaviour<Database>.Instance.accessory.GetLvData(m_equipAccessoryID, value);
                }
                m_equipAccessoryLv = value;
            }
            get { return m_equipAccessoryLv; }
        }
        /// <summary>装備アクセサリレベルデータ</summary>
        public AccessoryLvData equipAccessoryLvData { get; private set; }

        /// <summary>装備ウイングID</summary>
        public int equipWingID
        {
            // Wing slot, same caching rule, queried from the wing table with the stored wing
            // level.
            set
            {
                if (equipWingLvData == null || m_equipWingID != value)
                {
                    equipWingLvData = LanbeTix.SingletonBehaviour<Database>.Instance.wing.GetLvData(value, m_equipWingLv);
                }
                m_equipWingID = value;
            }
            get { return m_equipWingID; }
        }
        /// <summary>装備ウイングレベル</summary>
        public int equipWingLv
        {
            // Pairs the new level with the stored wing ID; a null row makes every wing stat 0.
            set
            {
                if (equipWingLvData == null || m_equipWingLv != value)
                {
                    equipWingLvData = LanbeTix.SingletonBehaviour<Database>.Instance.wing.GetLvData(m_equipWingID, value);
                }
                m_equipWingLv = value;
            }
            get { return m_equipWingLv; }
        }
        /// <summary>装備ウイングレベルデータ</summary>
        public WingLvData equipWingLvData { get; private set; }

        /// <summary>装備衣装オーナーID</summary>
        public int wearDressOwnerID
        {
            get
            {
                // Queries the dress table on every read and returns -1 when wearDressID has no
                // entry.
                var db = LanbeTix.SingletonBehaviour<Database>.Instance.dress.GetDbData(wearDressID);
                return (db != null) ? db.owner_id : -1;
            }
        }
        /// <summary>装備アクセサリオーナーID</summary>
        public int wearAccessoryOwnerID
        {
            get
            {
                // Queries the accessory table on every read and returns -1 when wearAccessoryID
                // has no entry.
                var db = LanbeTix.SingletonBehaviour<Database>.Instance.accessory.GetDbData(wearAccessoryID);
                return (db != null) ? db.owner_id : -1;
            }
        }
        /// <summary>武器カテゴリ</summary>
        public WeaponType weaponCategory
        {
            get
            {
                // Derived from characterID alone, not from the equipped weapon.
                return LandeLor.Game.Dy.DyUtility.GetCharaWeaponCategory(characterID);
            }
        }
        /// <summary>固有スキルID</summary>
        public int uniqueSkillID { get { return (m_uniqueSkill != null) ? m_uniqueSkill.id : -1; } }
        /// <summary>固有スキルレベル</summary>
        public int uniqueSkillLv { get { return (m_uniqueSkill != null) ? m_uniqueSkill.level : 0; } }
        /// <summary>必殺技</summary>
        public int finisherValue
        {
            get
            {
                // Reads the weapon table entry for the equipped weapon and has the database
                // compute the power at the equipped level; the result is 0 when the ID has no
                // entry.
                var db = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetDbData(equipWeaponID);
                return (db != null) ? LanbeTix.SingletonBehaviour<Database>.Instance.weapon.MakeCurrentSpPower(db, equipWeaponLv) : 0;
            }
        }
        /// <summary>固有スキル</summary>
        public SkillData uniqueSkill { get { return m_uniqueSkill; } }
        /// <summary>取得スキルリスト</summary>
        public List<SkillData> characterSkillList { get { return m_characterSkillList; } }

        //===============================================
        // ステータス：

        public float totalCharaStatusUpCoef { get { return fullPowerCoef * arousalCoef; } }
        /// <summary>全力倍率（アクティブユニット用）</summary>
        public float fullPowerCoef { get { return GetCharaStatusUpCoef(netFullPowerCoef); } }
        /// <summary>発情倍率（アクティブユニット用）</summary>
        public float arousalCoef { get { return GetCharaStatusUpCoef(netArousalCoef); } }
        /// <summary>全力かどうか（アクティブユニット用）</summary>
        public bool isFullPower { get { return IsValueCharaStatusUp(netFullPowerCoef); } }
        /// <summary>発情かどうか（アクティブユニット用）</summary>
        public bool isArousal { get { return IsValueCharaStatusUp(netArousalCoef); } }
        /// <summary>全力倍率、発情倍率を１にする（アクティブユニット用）</summary>
        public void ClearCharaStatusUpCoef()
        {
            // Resets both to 10000, which makes fullPowerCoef and arousalCoef 1.0 and isFullPower
            // and isArousal false.
            netFullPowerCoef = 10000;
            netArousalCoef   = 10000;
        }
        private bool IsValueCharaStatusUp(int _netValue)
        {
            // Strictly greater: exactly 10000 counts as no boost, and a value below 10000 reports
            // false while still scaling stats down through the coefficient.
            return 10000 < _netValue;
        }
        private float GetCharaStatusUpCoef(int _netValue)
        {
            // Converts fixed-point to a factor, so 15000 gives 1.5. Each total* stat multiplies
            // the condition-scaled character value by fullPowerCoef times arousalCoef, then adds
            // equipment and boost: charaHP 1000 with 15000 and 12000 gives 1000 × 1.5 × 1.2 = 1800
            // before equipHP and boostHP. The netTotal* stats skip both multipliers and the
            // condition scaling.
            return _netValue / 10000.0f;
        }

        /// <summary>最終HP</summary>
        public float totalHP { get { return charaHP * totalCharaStatusUpCoef + equipHP + boostHP; } }
        /// <summary>最終攻撃力</summary>
        public float totalAttack { get { return charaAttack * totalCharaStatusUpCoef + equipAttack + boostAttack; } }
        /// <summary>最終近距離攻撃力</summary>
        public float totalAttackNear { get { return charaAttackNear * totalCharaStatusUpCoef + equipAttackNear + boostAttack; } }
        /// <summary>最終遠距離攻撃力</summary>
        public float totalAttackFar { get { return charaAttackFar * totalCharaStatusUpCoef + equipAttackFar + boostAttack; } }
        /// <summary>最終防御力</summary>
        public float totalDefense { get { return charaDefense * totalCharaStatusUpCoef + equipDefense + boostDefense; } }
        /// <summary>最終回避</summary>
        public float totalEvasion { get { return charaEvasion * totalCharaStatusUpCoef + equipEvasion + boostEvasion; } }
        /// <summary>最終リロード</summary>
        public float totalReload { get { return charaReload * totalCharaStatusUpCoef + equipReload + boostReload; } }
        /// <summary>最終命中</summary>
        public float totalPrecision { get { return charaPrecision * totalCharaStatusUpCoef + equipPrecision + boostPrecision; } }
        /// <summary>最終視界</summary>
        public float totalFOV { get { return charaFOV * totalCharaStatusUpCoef + equipFOV + boostFOV; } }

        /// <summary>条件付きの最終HP</summary>
        public float netTotalHP { get { return netCharaHP + netEquipHP + boostHP; } }
        /// <summary>条件付きの最終攻撃力</summary>
        public float netTotalAttack { get { return netCharaAttack + netEquipAttack + boostAttack; } }
        /// <summary>条件付きの最終近距離攻撃力</summary>
        public float netTotalAttackNear { get { return netCharaAttackNear + netEquipAttackNear + boostAttack; } }
        /// <summary>条件付きの最終遠距離攻撃力</summary>
        public float netTotalAttackFar { get { return netCharaAttackFar + netEquipAttackFar + boostAttack; } }
        /// <summary>条件付きの最終防御力</summary>
        public float netTotalDefense { get { return netCharaDefense + netEquipDefense + boostDefense; } }
        /// <summary>条件付きの最終回避</summary>
        public float netTotalEvasion { get { return netCharaEvasion + netEquipEvasion + boostEvasion; } }
        /// <summary>条件付きの最終リロード</summary>
        public float netTotalReload { get { return netCharaReload + netEquipReload + boostReload; } }
        /// <summary>条件付きの最終命中</summary>
        public float netTotalPrecision { get { return netCharaPrecision + netEquipPrecision + boostPrecision; } }
        /// <summary>条件付きの最終視界</summary>
        public float netTotalFOV { get { return netCharaFOV + netEquipFOV + boostFOV; } }

        /// <summary>キャラHP</summary>
        public float charaHP { get { return CalcAddedConditionParamValueImp(netCharaHP); } }
        /// <summary>キャラ攻撃力</summary>
        public float charaAttack { get { return CalcAddedConditionParamValueImp(netCharaAttack); } }
        /// <summary>キャラ近距離攻撃力</summary>
        public float charaAttackNear { get { return CalcAddedConditionParamValueImp(netCharaAttackNear); } }
        /// <summary>キャラ遠距離攻撃力</summary>
        public float charaAttackFar { get { return CalcAddedConditionParamValueImp(netCharaAttackFar); } }
        /// <summary>キャラ防御力</summary>
        public float charaDefense { get { return CalcAddedConditionParamValueImp(netCharaDefense); } }
        /// <summary>キャラ回避</summary>
        public float charaEvasion { get { return CalcAddedConditionParamValueImp(netCharaEvasion); } }
        /// <summary>キャラリロード</summary>
        public float charaReload { get { return CalcAddedConditionParamValueImp(netCharaReload); } }
        /// <summary>キャラ命中</summary>
        public float charaPrecision { get { return CalcAddedConditionParamValueImp(netCharaPrecision); } }
        /// <summary>キャラ視界</summary>
        public float charaFOV { get { return CalcAddedConditionParamValueImp(netCharaFOV); } }
        /// <summary>
        /// Uses exactly one scaling source: a non-None eventCondition wins and condition is
        /// ignored, otherwise condition's table row applies. Only the character's own stats pass
        /// through here; equipment stats never get condition scaling.
        /// </summary>
        private float CalcAddedConditionParamValueImp(float _param)
        {
            if (eventCondition != LandeLor.Game.Dy.DyConst.EventCondition.None)
                return CalcAddedEventConditionParamValue(eventCondition, _param);
            return CalcAddedConditionParamValue(condition, _param);
        }

        /// <summary>条件付きのキャラHP</summary>
        public float netCharaHP { get { return (charaLvData != null) ? charaLvData.hp : 0.0f; } }
        /// <summary>条件付きのキャラ攻撃力</summary>
        public float netCharaAttack { get { return (charaLvData != null) ? charaLvData.attack : 0.0f; } }
        /// <summary>条件付きのキャラ近距離攻撃力</summary>
        public float netCharaAttackNear { get { return (netCharaAttack); } }
        /// <summary>条件付きのキャラ遠距離攻撃力</summary>
        public float netCharaAttackFar { get { return (netCharaAttack); } }
        /// <summary>条件付きのキャラ防御力</summary>
        public float netCharaDefense { get { return (charaLvData != null) ? charaLvData.defense : 0.0f; } }
        /// <summary>条件付きのキャラ回避</summary>
        public float netCharaEvasion { get { return (charaLvData != null) ? charaLvData.evasion : 0.0f; } }
        /// <summary>条件付きのキャラリロード</summary>
        public float netCharaReload { get { return (charaLvData != null) ? charaLvData.reload : 0.0f; } }
        /// <summary>条件付きのキャラ命中</summary>
        public float netCharaPrecision { get { return (charaLvData != null) ? charaLvData.precision : 0.0f; } }
        /// <summary>条件付きのキャラ視界</summary>
        public float netCharaFOV { get { return (charaLvData != null) ? charaLvData.fov : 0.0f; } }

        /// <summary>装備HP</summary>
        public float equipHP { get { return weaponHP + dressHP + accessoryHP + wingHP; } }
        /// <summary>装備攻撃力</summary>
        public float equipAttack { get { return equipAttackFar; } }
        /// <summary>装備近距離攻撃力</summary>
        public float equipAttackNear { get { return weaponAttackNear + dressAttackNear + accessoryAttackNear + wingAttackNear; } }
        /// <summary>装備遠距離攻撃力</summary>
        public float equipAttackFar { get { return weaponAttackFar + dressAttackFar + accessoryAttackFar + wingAttackFar; } }
        /// <summary>装備防御力</summary>
        public float equipDefense { get { return weaponDefense + dressDefense + accessoryDefense + wingDefense; } }
        /// <summary>装備回避</summary>
        public float equipEvasion { get { return weaponEvasion + dressEvasion + accessoryEvasion + wingEvasion; } }
        /// <summary>装備リロード</summary>
        public float equipReload { get { return weaponReload + dressReload + accessoryReload + wingReload; } }
        /// <summary>装備命中</summary>
        public float equipPrecision { get { return weaponPrecision + dressPrecision + accessoryPrecision + wingPrecision; } }
        /// <summary>装備視界</summary>
        public float equipFOV { get { return weaponFOV + dressFOV + accessoryFOV + wingFOV; } }

        /// <summary>条件付きの装備HP</summary>
        public float netEquipHP { get { return netWeaponHP + netDressHP + netAccessoryHP + netWingHP; } }
        /// <summary>条件付きの装備攻撃力</summary>
        public float netEquipAttack { get { return netEquipAttackFar; } }
        /// <summary>条件付きの装備近距離攻撃力</summary>
        public float netEquipAttackNear { get { return netWeaponAttackNear + netDressAttackNear + netAccessoryAttackNear + netWingAttackNear; } }
        /// <summary>条件付きの装備遠距離攻撃力</summary>
        public float netEquipAttackFar { get { return netWeaponAttackFar + netDressAttackFar + netAccessoryAttackFar + netWingAttackFar; } }
        /// <summary>条件付きの装備防御力</summary>
        public float netEquipDefense { get { return netWeaponDefense + netDressDefense + netAccessoryDefense + netWingDefense; } }
        /// <summary>条件付きの装備回避</summary>
        public float netEquipEvasion { get { return netWeaponEvasion + netDressEvasion + netAccessoryEvasion + netWingEvasion; } }
        /// <summary>条件付きの装備リロード</summary>
        public float netEquipReload { get { return netWeaponReload + netDressReload + netAccessoryReload + netWingReload; } }
        /// <summary>条件付きの装備命中</summary>
        public float netEquipPrecision { get { return netWeaponPrecision + netDressPrecision + netAccessoryPrecision + netWingPrecision; } }
        /// <summary>条件付きの装備視界</summary>
        public float netEquipFOV { get { return netWeaponFOV + netDressFOV + netAccessoryFOV + netWingFOV; } }

        /// <summary>武器HP</summary>
        public float weaponHP { get { return netWeaponHP * weaponParamCoef; } }
        /// <summary>武器攻撃力</summary>
        public float weaponAttack { get { return weaponAttackFar; } }
        /// <summary>武器近距離攻撃力</summary>
        public float weaponAttackNear { get { return netWeaponAttackNear * weaponParamCoef; } }
        /// <summary>武器遠距離攻撃力</summary>
        public float weaponAttackFar { get { return netWeaponAttackFar * weaponParamCoef; } }
        /// <summary>武器防御力</summary>
        public float weaponDefense { get { return netWeaponDefense * weaponParamCoef; } }
        /// <summary>武器回避</summary>
        public float weaponEvasion { get { return netWeaponEvasion * weaponParamCoef; } }
        /// <summary>武器リロード</summary>
        public float weaponReload { get { return netWeaponReload * weaponParamCoef; } }
        /// <summary>武器命中</summary>
        public float weaponPrecision { get { return netWeaponPrecision * weaponParamCoef; } }
        /// <summary>武器視界</summary>
        public float weaponFOV { get { return netWeaponFOV * weaponParamCoef; } }

        /// <summary>条件付きの武器HP</summary>
        public float netWeaponHP { get { return (equipWeaponLvData != null) ? equipWeaponLvData.hp : 0.0f; } }
        /// <summary>条件付きの武器攻撃力</summary>
        public float netWeaponAttack { get { return netWeaponAttackFar; } }
        /// <summary>条件付きの武器近距離攻撃力</summary>
        public float netWeaponAttackNear { get { return (equipWeaponLvData != null) ? equipWeaponLvData.attackNear : 0.0f; } }
        /// <summary>条件付きの武器遠距離攻撃力</summary>
        public float netWeaponAttackFar { get { return (equipWeaponLvData != null) ? equipWeaponLvData.attackFar : 0.0f; } }
        /// <summary>条件付きの武器防御力</summary>
        public float netWeaponDefense { get { return (equipWeaponLvData != null) ? equipWeaponLvData.defense : 0.0f; } }
        /// <summary>条件付きの武器回避</summary>
        public float netWeaponEvasion { get { return (equipWeaponLvData != null) ? equipWeaponLvData.evasion : 0.0f; } }
        /// <summary>条件付きの武器リロード</summary>
        public float netWeaponReload { get { return (equipWeaponLvData != null) ? equipWeaponLvData.reload : 0.0f; } }
        /// <summary>条件付きの武器命中</summary>
        public float netWeaponPrecision { get { return (equipWeaponLvData != null) ? equipWeaponLvData.precision : 0.0f; } }
        /// <summary>条件付きの武器視界</summary>
        public float netWeaponFOV { get { return (equipWeaponLvData != null) ? equipWeaponLvData.fov : 0.0f; } }
        /// <summary>条件付きの武器ステータスアップ率</summary>
        public float weaponParamCoef { get { return (m_weaponEffData != null) ? m_weaponEffData.parameterUpCoef : 1.0f; } }

        /// <summary>衣装HP</summary>
        public float dressHP { get { return netDressHP * dressParamCoef; } }
        /// <summary>衣装攻撃力</summary>
        public float dressAttack { get { return dressAttackFar; } }
        /// <summary>衣装近距離攻撃力</summary>
        public float dressAttackNear { get { return netDressAttackNear * dressParamCoef; } }
        /// <summary>衣装遠距離攻撃力</summary>
        public float dressAttackFar { get { return netDressAttackFar * dressParamCoef; } }
        /// <summary>衣装防御力</summary>
        public float dressDefense { get { return netDressDefense * dressParamCoef; } }
        /// <summary>衣装回避</summary>
        public float dressEvasion { get { return netDressEvasion * dressParamCoef; } }
        /// <summary>衣装リロード</summary>
        public float dressReload { get { return netDressReload * dressParamCoef; } }
        /// <summary>衣装命中</summary>
        public float dressPrecision { get { return netDressPrecision * dressParamCoef; } }
        /// <summary>衣装視界</summary>
        public float dressFOV { get { return netDressFOV * dressParamCoef; } }

        /// <summary>条件付きの衣装HP</summary>
        public float netDressHP
        {
            get
            {
                // Dress and accessory rows are multiplied by their owner's friendship factor at
                // the net level, so even netTotal* includes it, while weapon and wing rows are
                // used raw. The non-net dress stats then multiply by dressParamCoef: a row hp of
                // 300, a factor of 1.1 and a coefficient of 1.5 give 300 × 1.1 × 1.5 = 495.
                float param = (equipDressLvData != null) ? equipDressLvData.hp : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装攻撃力</summary>
        public float netDressAttack { get { return netDressAttackFar; } }
        /// <summary>条件付きの衣装近距離攻撃力</summary>
        public float netDressAttackNear
        {
            get
            {
                // Equipment rows hold separate near and far attack columns, while the character's
                // own near and far attack both equal its single attack value. The overall equip
                // and per-item attack properties reuse the far figures, so near attack only
                // reaches totalAttackNear and netTotalAttackNear.
                float param = (equipDressLvData != null) ? equipDressLvData.attackNear : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装遠距離攻撃力</summary>
        public float netDressAttackFar
        {
            get
            {
                float param = (equipDressLvData != null) ? equipDressLvData.attackFar : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装防御力</summary>
        public float netDressDefense
        {
            get
            {
                // The friendship factor is looked up again on every read of each dress stat.
                float param = (equipDressLvData != null) ? equipDressLvData.defense : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装回避</summary>
        public float netDressEvasion
        {
            get
            {
                float param = (equipDressLvData != null) ? equipDressLvData.evasion : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装リロード</summary>
        public float netDressReload
        {
            get
            {
                float param = (equipDressLvData != null) ? equipDressLvData.reload : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装命中</summary>
        public float netDressPrecision
        {
            get
            {
                float param = (equipDressLvData != null) ? equipDressLvData.precision : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装視界</summary>
        public float netDressFOV
        {
            get
            {
                float param = (equipDressLvData != null) ? equipDressLvData.fov : 0.0f;
                return param * GetFriendlyCoef(equipDressOwnerID);
            }
        }
        /// <summary>条件付きの衣装ステータスアップ率</summary>
        public float dressParamCoef { get { return (m_costumeEffData != null) ? m_costumeEffData.parameterUpCoef : 1.0f; } }

        /// <summary>アクセサリHP</summary>
        public float accessoryHP { get { return netAccessoryHP * accessoryParamCoef; } }
        /// <summary>アクセサリ攻撃力</summary>
        public float accessoryAttack { get { return accessoryAttackFar; } }
        /// <summary>アクセサリ近距離攻撃力</summary>
        public float accessoryAttackNear { get { return netAccessoryAttackNear * accessoryParamCoef; } }
        /// <summary>アクセサリ遠距離攻撃力</summary>
        public float accessoryAttackFar { get { return netAccessoryAttackFar * accessoryParamCoef; } }
        /// <summary>アクセサリ防御力</summary>
        public float accessoryDefense { get { return netAccessoryDefense * accessoryParamCoef; } }
        /// <summary>アクセサリ回避</summary>
        public float accessoryEvasion { get { return netAccessoryEvasion * accessoryParamCoef; } }
        /// <summary>アクセサリリロード</summary>
        public float accessoryReload { get { return netAccessoryReload * accessoryParamCoef; } }
        /// <summary>アクセサリ命中</summary>
        public float accessoryPrecision { get { return netAccessoryPrecision * accessoryParamCoef; } }
        /// <summary>アクセサリ視界</summary>
        public float accessoryFOV { get { return netAccessoryFOV * accessoryParamCoef; } }

        /// <summary>条件付きのアクセサリHP</summary>
        public float netAccessoryHP
        {
            get
            {
                // Same pattern as the dress stats, using equipAccessoryOwnerID and, in the non-net
                // properties, accessoryParamCoef; a missing row gives 0 whatever the factor.
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.hp : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリ攻撃力</summary>
        public float netAccessoryAttack { get { return netAccessoryAttackFar; } }
        /// <summary>条件付きのアクセサリ近距離攻撃力</summary>
        public float netAccessoryAttackNear
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.attackNear : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリ遠距離攻撃力</summary>
        public float netAccessoryAttackFar
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.attackFar : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリ防御力</summary>
        public float netAccessoryDefense
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.defense : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリ回避</summary>
        public float netAccessoryEvasion
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.evasion : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリリロード</summary>
        public float netAccessoryReload
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.reload : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリ命中</summary>
        public float netAccessoryPrecision
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.precision : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリ視界</summary>
        public float netAccessoryFOV
        {
            get
            {
                float param = (equipAccessoryLvData != null) ? equipAccessoryLvData.fov : 0.0f;
                return param * GetFriendlyCoef(equipAccessoryOwnerID);
            }
        }
        /// <summary>条件付きのアクセサリステータスアップ率</summary>
        public float accessoryParamCoef { get { return (m_accessoryEffData != null) ? m_accessoryEffData.parameterUpCoef : 1.0f; } }

        /// <summary>ウイングHP</summary>
        public float wingHP { get { return netWingHP * wingParamCoef; } }
        /// <summary>ウイング攻撃力</summary>
        public float wingAttack { get { return wingAttackFar; } }
        /// <summary>ウイング近距離攻撃力</summary>
        public float wingAttackNear { get { return netWingAttackNear * wingParamCoef; } }
        /// <summary>ウイング遠距離攻撃力</summary>
        public float wingAttackFar { get { return netWingAttackFar * wingParamCoef; } }
        /// <summary>ウイング防御力</summary>
        public float wingDefense { get { return netWingDefense * wingParamCoef; } }
        /// <summary>ウイング回避</summary>
        public float wingEvasion { get { return netWingEvasion * wingParamCoef; } }
        /// <summary>ウイングリロード</summary>
        public float wingReload { get { return netWingReload * wingParamCoef; } }
        /// <summary>ウイング命中</summary>
        public float wingPrecision { get { return netWingPrecision * wingParamCoef; } }
        /// <summary>ウイング視界</summary>
        public float wingFOV { get { return netWingFOV * wingParamCoef; } }

        /// <summary>条件付きのウイングHP</summary>
        public float netWingHP { get { return (equipWingLvData != null) ? equipWingLvData.hp : 0.0f; } }
        /// <summary>条件付きのウイング攻撃力</summary>
        public float netWingAttack { get { return netWingAttackFar; } }
        /// <summary>条件付きのウイング近距離攻撃力</summary>
        public float netWingAttackNear { get { return (equipWingLvData != null) ? equipWingLvData.attackNear : 0.0f; } }
        /// <summary>条件付きのウイング遠距離攻撃力</summary>
        public float netWingAttackFar { get { return (equipWingLvData != null) ? equipWingLvData.attackFar : 0.0f; } }
        /// <summary>条件付きのウイング防御力</summary>
        public float netWingDefense { get { return (equipWingLvData != null) ? equipWingLvData.defense : 0.0f; } }
        /// <summary>条件付きのウイング回避</summary>
        public float netWingEvasion { get { return (equipWingLvData != null) ? equipWingLvData.evasion : 0.0f; } }
        /// <summary>条件付きのウイングリロード</summary>
        public float netWingReload { get { return (equipWingLvData != null) ? equipWingLvData.reload : 0.0f; } }
        /// <summary>条件付きのウイング命中</summary>
        public float netWingPrecision { get { return (equipWingLvData != null) ? equipWingLvData.precision : 0.0f; } }
        /// <summary>条件付きのウイング視界</summary>
        public float netWingFOV { get { return (equipWingLvData != null) ? equipWingLvData.fov : 0.0f; } }
        /// <summary>条件付きのウイングステータスアップ率</summary>
        public float wingParamCoef { get { return (m_wingEffData != null) ? m_wingEffData.parameterUpCoef : 1.0f; } }

        //------------------------------
        // その他：

        /// <summary>親密度補正を取得する</summary>
        private float GetFriendlyCoef(int _charaID)
        {
            // Starts neutral; the factor only applies to gear with an owner other than this
            // character, and only while a CharacterData link exists.
            float retVal = 1.0f;
            // An owner of -1 means no owner, and an owner equal to this character's own ID gives
            // no bonus.
            if (_charaID != -1 && _charaID != characterID && m_charaData != null)
            {
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.school.schoolConfig;
                // The friendship level for the owner's ID comes from the linked CharacterData.
                int level = m_charaData.GetFriendlyLevel(_charaID);
                // Clamps the level so that 0 or below reads the first entry and anything past the
                // table reads the last: with five entries, level 9 becomes 5 and uses index 4.
                level = Mathf.Clamp(level, 1, dbConfig.friendEquipCoef.Length);
                // Entries are percentages, so 110 gives 1.1.
                retVal = dbConfig.friendEquipCoef[level - 1] / 100.0f;
            }
            return retVal;
        }

        /// <summary>随伴時の補正計算後HP</summary>
        public float supportHP
        {
            get
            {
                // Scales the final HP by a per-mille rate and caps it: a totalHP of 5000 with
                // supportRate[0] at 200 gives 1000, which Clamp then keeps within 0 and
                // supportMax[0]; a negative result becomes 0.
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.battle.config;
                float value = totalHP * dbConfig.supportRate[0] / 1000;
                value = Mathf.Clamp(value, 0, dbConfig.supportMax[0]);
                return value;
            }
        }
        /// <summary>随伴時の補正計算後攻撃力</summary>
        public float supportAttack
        {
            get
            {
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.battle.config;
                // Index 1 of supportRate and supportMax belongs to attack; totalAttack is used, so
                // only the far-attack equipment figures are included.
                float value = totalAttack * dbConfig.supportRate[1] / 1000;
                value = Mathf.Clamp(value, 0, dbConfig.supportMax[1]);
                return value;
            }
        }
        /// <summary>随伴時の補正計算後防御力</summary>
        public float supportDefense
        {
            get
            {
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.battle.config;
                // Index 2 of both tables belongs to defense.
                float value = totalDefense * dbConfig.supportRate[2] / 1000;
                value = Mathf.Clamp(value, 0, dbConfig.supportMax[2]);
                return value;
            }
        }
        /// <summary>随伴時の補正計算後回避</summary>
        public float supportEvasion
        {
            get
            {
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.battle.config;
                // Index 3 of both tables belongs to evasion.
                float value = totalEvasion * dbConfig.supportRate[3] / 1000;
                value = Mathf.Clamp(value, 0, dbConfig.supportMax[3]);
                return value;
            }
        }
        /// <summary>随伴時の補正計算後リロード</summary>
        public float supportReload
        {
            get
            {
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.battle.config;
                // Index 4 of both tables belongs to reload.
                float value = totalReload * dbConfig.supportRate[4] / 1000;
                value = Mathf.Clamp(value, 0, dbConfig.supportMax[4]);
                return value;
            }
        }
        /// <summary>随伴時の補正計算後命中</summary>
        public float supportPrecision
        {
            get
            {
                var dbConfig = LanbeTix.SingletonBehaviour<Database>.Instance.battle.config;
                // Index 5 of both tables belongs to precision; FOV has no support value.
                float value = totalPrecision * dbConfig.supportRate[5] / 1000;
                value = Mathf.Clamp(value, 0, dbConfig.supportMax[5]);
                return value;
            }
        }

        /// <summary>装備効果を適用する</summary>
        public void ApplyEquipEffect(int _eventID, long _crntTime)
        {
            // Clearing first means an event ID of 0 or below leaves no effect data, and a new
            // event never mixes with the previous event's rows.
            ClearEquipEffect();

            if (0 < _eventID)
            {
                var schoolDB = LanbeTix.SingletonBehaviour<Database>.Instance.school;
                // Each slot is looked up with its current ID and level plus the given time, so the
                // equipment has to be set before this call; a slot with no matching effect stays
                // null.
                m_weaponEffData = schoolDB.GetEquipEffect(_eventID, equipWeaponID, equipWeaponLv, _crntTime);
                m_costumeEffData = schoolDB.GetEquipEffect(_eventID, equipDressID, equipDressLv, _crntTime);
                m_accessoryEffData = schoolDB.GetEquipEffect(_eventID, equipAccessoryID, equipAccessoryLv, _crntTime);
                m_wingEffData = schoolDB.GetEquipEffect(_eventID, equipWingID, equipWingLv, _crntTime);
            }
        }

        /// <summary>装備効果を解除する</summary>
        public void ClearEquipEffect()
        {
            // After this every *ParamCoef returns 1.0 and GetBattleEffectScoreUpCoef returns 0.
            m_weaponEffData = null;
            m_costumeEffData = null;
            m_accessoryEffData = null;
            m_wingEffData = null;
        }

        /// <summary>得点倍率取得</summary>
        public int GetBattleEffectScoreUpCoef()
        {
            // Sums the flat scoreUpPure of the stored effects only, so it reflects the last
            // ApplyEquipEffect call; a weapon effect of 10 and a wing effect of 5 with no dress or
            // accessory effect give 15.
            int score = 0;
            if (m_weaponEffData != null)
            {
                score += m_weaponEffData.scoreUpPure;
            }
            if(m_costumeEffData != null)
            {
                score += m_costumeEffData.scoreUpPure;
            }
            if(m_accessoryEffData != null)
            {
                score += m_accessoryEffData.scoreUpPure;
            }
            if(m_wingEffData != null)
            {
                score += m_wingEffData.scoreUpPure;
            }

            return score;
        }

        /// <summary>装備能力の集計</summary>
        public int GetEquipTotalEffectPure(int _eventID, EquipEffectType _type)
        {
            // Unlike ApplyEquipEffect, this queries fresh rows each time, passes 0 as the time and
            // stores nothing, so it works without a prior ApplyEquipEffect and leaves the applied
            // effects unchanged.
            int pure = 0;
            // An event ID of 0 or below returns 0 at once without any lookup.
            if( 0 < _eventID )
            {
                var schoolDB = LanbeTix.SingletonBehaviour<Database>.Instance.school;
                EquipEffectData effData = null;
                effData = schoolDB.GetEquipEffect(_eventID, equipWeaponID, equipWeaponLv, 0);
                if (effData != null)
                    pure += effData.GetPure(_type);
                effData = schoolDB.GetEquipEffect(_eventID, equipDressID, equipDressLv, 0);
                if (effData != null)
                    pure += effData.GetPure(_type);
                effData = schoolDB.GetEquipEffect(_eventID, equipAccessoryID, equipAccessoryLv, 0);
                if (effData != null)
                    pure += effData.GetPure(_type);
                effData = schoolDB.GetEquipEffect(_eventID, equipWingID, equipWingLv, 0);
                if (effData != null)
                    pure += effData.GetPure(_type);
            }
            return pure;
        }

        /// <summary>装備が何かしらの効果を持っているかどうか</summary>
        public bool IsExistAnyEquipEffect(int _eventID)
        {
            // Checks every effect type except the one whose value is 0 and returns true on the
            // first type whose four-slot total is positive; each iteration repeats the four
            // database lookups.
            for(int i=1; i < LanbeTix.Utility.EnumCount<EquipEffectType>(); i++ )
            {
                var type = (EquipEffectType)i;
                if (0 < GetEquipTotalEffectPure(_eventID, type))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies by assignment through the public setters, so the target re-queries its own level
        /// rows instead of sharing the source's cached rows.
        /// </summary>
        public void CopyTo( CharacterStatusData to )
        {
            // characterExp and flagArousal are not among the copied values, so the target keeps
            // its own.
            to.isNew = isNew;
            to.condition = condition;
            to.eventCondition =eventCondition;
            // The CharacterData link is shared, so both instances read friendship levels from the
            // same object.
            to.m_charaData = m_charaData;
            // Runs the target's setter, which looks up the row with the target's old level until
            // characterLv is assigned on the next line.
            to.characterID = characterID;
            to.characterLv = characterLv;
            // All equipment IDs are set before their levels; as with the character, the level
            // setters below fetch the rows for the final pairs.
            to.equipWeaponID = equipWeaponID;
            to.equipDressID = equipDressID;
            to.equipAccessoryID = equipAccessoryID;
            to.equipWingID = equipWingID;
            to.equipWeaponLv = equipWeaponLv;
            to.equipDressLv = equipDressLv;
            to.equipAccessoryLv = equipAccessoryLv;
            to.equipWingLv = equipWingLv;
            to.wearDressID = wearDressID;
            to.wearDressLv = wearDressLv;
            to.wearAccessoryID = wearAccessoryID;
            to.wearAccessoryLv = wearAccessoryLv;
            to.boostHP = boostHP;
            to.boostAttack = boostAttack;
            to.boostDefense = boostDefense;
            to.boostEvasion = boostEvasion;
            to.boostPrecision = boostPrecision;
            to.boostReload = boostReload;
            to.boostFOV = boostFOV;
            // Multipliers and owner IDs are plain fields copied as values.
            to.netFullPowerCoef = netFullPowerCoef;
            to.netArousalCoef = netArousalCoef;
            to.equipDressOwnerID = equipDressOwnerID;
            to.equipAccessoryOwnerID = equipAccessoryOwnerID;
            // Assigned after the setters, so the target shares the source's SkillData instance and
            // the one its setters built is dropped.
            to.m_uniqueSkill = m_uniqueSkill;
            // The target keeps its own list object but holds the same SkillData elements as the
            // source.
            to.characterSkillList.Clear();
            to.characterSkillList.AddRange(characterSkillList);
            // Effect rows are shared references, so the target carries the source's applied
            // effects without calling ApplyEquipEffect.
            to.m_weaponEffData = m_weaponEffData;
            to.m_costumeEffData = m_costumeEffData;
            to.m_accessoryEffData = m_accessoryEffData;
            to.m_wingEffData = m_wingEffData;
        }        
    }
}
