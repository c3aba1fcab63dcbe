/*
 * Defines three Unity-serializable record types, for accessories, battle configuration and
 * enemies, and each is filled from a packed binary table by its Make method. Make reads every
 * field in a fixed order through DbLoader and passes the shared cursor current by ref. As a
 * result, one record's last read leaves current just past that record, and a loader can create
 * records and call Make in a loop until the cursor reaches the end of its slice. The types that
 * hold arrays size them in the constructor from public constants, and Make then fills those arrays
 * in place, so the constants, the allocations and the read loops have to agree. The properties
 * only expose or overwrite the values that were loaded.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// アクセサリDB
    /// </summary>
    [Serializable]
    public class DbAccessory
    {
        /// <summary>アクセサリID</summary>
        [SerializeField]
        private int m_accessory_id;
        /// <summary>アクセ名称</summary>
        [SerializeField]
        private string m_accessory_name;
        /// <summary>成長限界(Lv)</summary>
        [SerializeField]
        private int m_max_lv;
        /// <summary>装備対象1</summary>
        [SerializeField]
        private int m_equip1;
        /// <summary>装備対象2</summary>
        [SerializeField]
        private int m_equip2;
        /// <summary>レアリティ</summary>
        [SerializeField]
        private int m_rarity;
        /// <summary>専用対象</summary>
        [SerializeField]
        private int m_owner_id;
        /// <summary>乗算HP値</summary>
        [SerializeField]
        private int m_rate_hp;
        /// <summary>最小HPボーナス</summary>
        [SerializeField]
        private int m_min_hp;
        /// <summary>最大HPボーナス</summary>
        [SerializeField]
        private int m_max_hp;
        /// <summary>乗算攻撃力値</summary>
        [SerializeField]
        private int m_rate_attack;
        /// <summary>最小攻撃力ボーナス</summary>
        [SerializeField]
        private int m_min_attack;
        /// <summary>最大攻撃力ボーナス</summary>
        [SerializeField]
        private int m_max_attack;
        /// <summary>乗算耐久力値</summary>
        [SerializeField]
        private int m_rate_defense;
        /// <summary>最小耐久力ボーナス</summary>
        [SerializeField]
        private int m_min_defense;
        /// <summary>最大耐久力ボーナス</summary>
        [SerializeField]
        private int m_max_defense;
        /// <summary>乗算回避力値</summary>
        [SerializeField]
        private int m_rate_evasion;
        /// <summary>最小回避力ボーナス</summary>
        [SerializeField]
        private int m_min_evasion;
        /// <summary>最大回避力ボーナス</summary>
        [SerializeField]
        private int m_max_evasion;
        /// <summary>乗算リロード値(ATS用)</summary>
        [SerializeField]
        private int m_rate_reload;
        /// <summary>最小リロードボーナス(ATS用)</summary>
        [SerializeField]
        private int m_min_reload;
        /// <summary>最大リロードボーナス(ATS用)</summary>
        [SerializeField]
        private int m_max_reload;
        /// <summary>乗算精度値(ATS用)</summary>
        [SerializeField]
        private int m_rate_precision;
        /// <summary>最小精度ボーナス(ATS用)</summary>
        [SerializeField]
        private int m_min_precision;
        /// <summary>最大精度ボーナス(ATS用)</summary>
        [SerializeField]
        private int m_max_precision;
        /// <summary>乗算視認距離値(ATS用)</summary>
        [SerializeField]
        private int m_rate_fov;
        /// <summary>最小視認距離ボーナス(ATS用)</summary>
        [SerializeField]
        private int m_min_fov;
        /// <summary>最大視認距離ボーナス(ATS用)</summary>
        [SerializeField]
        private int m_max_fov;
        /// <summary>装備ボーナス値1</summary>
        [SerializeField]
        private int m_equipValue1;
        /// <summary>装備ボーナス値2</summary>
        [SerializeField]
        private int m_equipValue2;
        /// <summary>売却時TP価格</summary>
        [SerializeField]
        private int m_sale_TP;
        /// <summary>売却時Jewel価格</summary>
        [SerializeField]
        private int m_sale_Jewel;
        /// <summary>グレード群ID</summary>
        [SerializeField]
        private int m_grade_group_id;
        /// <summary>グレードLV</summary>
        [SerializeField]
        private int m_grade_lv;

        /// <summary>
        /// Make reads this as the second-to-last int of each accessory record, right after
        /// m_grade_lv.
        /// </summary>
        [SerializeField]
        private int m_sale_high_rank_item_quantity;

        /// <summary>
        /// This is the last value of the accessory record; once it is read, current sits just past
        /// this record in the byte array.
        /// </summary>
        [SerializeField]
        private int m_sale_low_rank_item_quantity;

        /// <summary>
        /// アクセサリID
        /// </summary>
        public int accessory_id
        {
            // The getter and setter touch only this object's field, and a later Make call
            // overwrites any value set here with what it reads from the bytes.
            get { return m_accessory_id; }
            set { m_accessory_id = value; }
        }
        /// <summary>
        /// アクセ名称
        /// </summary>
        public string accessory_name
        {
            // accessory_name is the only text field of the record and is read by
            // DbLoader.GetString; every other accessory value is read as an int.
            get { return m_accessory_name; }
            set { m_accessory_name = value; }
        }
        /// <summary>
        /// 成長限界(Lv)
        /// </summary>
        public int max_lv
        {
            // Make reads this third, directly after the name.
            get { return m_max_lv; }
            set { m_max_lv = value; }
        }
        /// <summary>
        /// 装備対象1
        /// </summary>
        public int equip1
        {
            get { return m_equip1; }
            set { m_equip1 = value; }
        }
        /// <summary>
        /// 装備対象2
        /// </summary>
        public int equip2
        {
            get { return m_equip2; }
            set { m_equip2 = value; }
        }
        /// <summary>
        /// ﾚｱﾘﾃｨ
        /// </summary>
        public int rarity
        {
            get { return m_rarity; }
            set { m_rarity = value; }
        }
        /// <summary>
        /// 専用対象
        /// </summary>
        public int owner_id
        {
            get { return m_owner_id; }
            set { m_owner_id = value; }
        }
        /// <summary>
        /// 乗算HP値
        /// </summary>
        public int rate_hp
        {
            // rate_hp, min_hp and max_hp are three adjacent ints in the record, in that order,
            // like every other stat group.
            get { return m_rate_hp; }
            set { m_rate_hp = value; }
        }
        /// <summary>
        /// 最小HPﾎﾞｰﾅｽ
        /// </summary>
        public int min_hp
        {
            get { return m_min_hp; }
            set { m_min_hp = value; }
        }
        /// <summary>
        /// 最大HPﾎﾞｰﾅｽ
        /// </summary>
        public int max_hp
        {
            get { return m_max_hp; }
            set { m_max_hp = value; }
        }
        /// <summary>
        /// 乗算攻撃力値
        /// </summary>
        public int rate_attack
        {
            get { return m_rate_attack; }
            set { m_rate_attack = value; }
        }
        /// <summary>
        /// 最小攻撃力ﾎﾞｰﾅｽ
        /// </summary>
        public int min_attack
        {
            get { return m_min_attack; }
            set { m_min_attack = value; }
        }
        /// <summary>
        /// 最大攻撃力ﾎﾞｰﾅｽ
        /// </summary>
        public int max_attack
        {
            get { return m_max_attack; }
            set { m_max_attack = value; }
        }
        /// <summary>
        /// 乗算耐久力値
        /// </summary>
        public int rate_defense
        {
            get { return m_rate_defense; }
            set { m_rate_defense = value; }
        }
        /// <summary>
        /// 最小耐久力ﾎﾞｰﾅｽ
        /// </summary>
        public int min_defense
        {
            get { return m_min_defense; }
            set { m_min_defense = value; }
        }
        /// <summary>
        /// 最大耐久力ﾎﾞｰﾅｽ
        /// </summary>
        public int max_defense
        {
            get { return m_max_defense; }
            set { m_max_defense = value; }
        }
        /// <summary>
        /// 乗算回避力値
        /// </summary>
        public int rate_evasion
        {
            get { return m_rate_evasion; }
            set { m_rate_evasion = value; }
        }
        /// <summary>
        /// 最小回避力ﾎﾞｰﾅｽ
        /// </summary>
        public int min_evasion
        {
            get { return m_min_evasion; }
            set { m_min_evasion = value; }
        }
        /// <summary>
        /// 最大回避力ﾎﾞｰﾅｽ
        /// </summary>
        public int max_evasion
        {
            get { return m_max_evasion; }
            set { m_max_evasion = value; }
        }
        /// <summary>
        /// 乗算リロード値(ATS用)
        /// </summary>
        public int rate_reload
        {
            get { return m_rate_reload; }
            set { m_rate_reload = value; }
        }
        /// <summary>
        /// 最小リロードﾎﾞｰﾅｽ(ATS用)
        /// </summary>
        public int min_reload
        {
            get { return m_min_reload; }
            set { m_min_reload = value; }
        }
        /// <summary>
        /// 最大リロードﾎﾞｰﾅｽ(ATS用)
        /// </summary>
        public int max_reload
        {
            get { return m_max_reload; }
            set { m_max_reload = value; }
        }
        /// <summary>
        /// 乗算精度値(ATS用)
        /// </summary>
        public int rate_precision
        {
            get { return m_rate_precision; }
            set { m_rate_precision = value; }
        }
        /// <summary>
        /// 最小精度ﾎﾞｰﾅｽ(ATS用)
        /// </summary>
        public int min_precision
        {
            get { return m_min_precision; }
            set { m_min_precision = value; }
        }
        /// <summary>
        /// 最大精度ﾎﾞｰﾅｽ(ATS用)
        /// </summary>
        public int max_precision
        {
            get { return m_max_precision; }
            set { m_max_precision = value; }
        }
        /// <summary>
        /// 乗算視認距離値(ATS用)
        /// </summary>
        public int rate_fov
        {
            get { return m_rate_fov; }
            set { m_rate_fov = value; }
        }
        /// <summary>
        /// 最小視認距離ﾎﾞｰﾅｽ(ATS用)
        /// </summary>
        public int min_fov
        {
            get { return m_min_fov; }
            set { m_min_fov = value; }
        }
        /// <summary>
        /// 最大視認距離ﾎﾞｰﾅｽ(ATS用)
        /// </summary>
        public int max_fov
        {
            get { return m_max_fov; }
            set { m_max_fov = value; }
        }
        /// <summary>
        /// 装備ボーナス値1
        /// </summary>
        public int equipValue1
        {
            get { return m_equipValue1; }
            set { m_equipValue1 = value; }
        }
        /// <summary>
        /// 装備ボーナス値2
        /// </summary>
        public int equipValue2
        {
            get { return m_equipValue2; }
            set { m_equipValue2 = value; }
        }
        /// <summary>
        /// 売却時TP価格
        /// </summary>
        public int sale_TP
        {
            // sale_TP and sale_Jewel are read back to back in Make, after the two equip bonus
            // values.
            get { return m_sale_TP; }
            set { m_sale_TP = value; }
        }
        /// <summary>
        /// 売却時Jewel価格
        /// </summary>
        public int sale_Jewel
        {
            get { return m_sale_Jewel; }
            set { m_sale_Jewel = value; }
        }

        /// <summary>
        /// グレード群ID
        /// </summary>
        public int grade_group_id
        {
            // This is paired with grade_lv, and both are read just before the two quantity fields.
            get { return m_grade_group_id; }
            set { m_grade_group_id = value; }
        }

        /// <summary>
        /// グレードLV
        /// </summary>
        public int grade_lv
        {
            get { return m_grade_lv; }
            set { m_grade_lv = value; }
        }

        public int sale_high_rank_item_quantity
        {
            // Plain pass-through to m_sale_high_rank_item_quantity, with no conversion or range
            // check.
            get { return m_sale_high_rank_item_quantity; }
            set { m_sale_high_rank_item_quantity = value; }
        }

        public int sale_low_rank_item_quantity
        {
            get { return m_sale_low_rank_item_quantity; }
            set { m_sale_low_rank_item_quantity = value; }
        }

        /// <summary>
        /// データ作成
        /// </summary>
        public void Make(byte[] bytes, ref int current)
        {
            // Reads the 36 values of one accessory record, 35 ints and one string, strictly in
            // field declaration order. Inserting, removing or reordering a line here shifts every
            // later field onto the wrong bytes.
            m_accessory_id = DbLoader.GetInt(bytes, ref current);
            // This is the only string read, and it sits between the id and max_lv in the layout.
            m_accessory_name = DbLoader.GetString(bytes, ref current);
            m_max_lv = DbLoader.GetInt(bytes, ref current);
            m_equip1 = DbLoader.GetInt(bytes, ref current);
            m_equip2 = DbLoader.GetInt(bytes, ref current);
            m_rarity = DbLoader.GetInt(bytes, ref current);
            m_owner_id = DbLoader.GetInt(bytes, ref current);
            // Seven stat groups follow: HP, attack, defense, evasion, reload, precision and fov.
            // Each group is three ints in the order rate, min bonus and max bonus.
            m_rate_hp = DbLoader.GetInt(bytes, ref current);
            m_min_hp = DbLoader.GetInt(bytes, ref current);
            m_max_hp = DbLoader.GetInt(bytes, ref current);
            m_rate_attack = DbLoader.GetInt(bytes, ref current);
            m_min_attack = DbLoader.GetInt(bytes, ref current);
            m_max_attack = DbLoader.GetInt(bytes, ref current);
            m_rate_defense = DbLoader.GetInt(bytes, ref current);
            m_min_defense = DbLoader.GetInt(bytes, ref current);
            m_max_defense = DbLoader.GetInt(bytes, ref current);
            m_rate_evasion = DbLoader.GetInt(bytes, ref current);
            m_min_evasion = DbLoader.GetInt(bytes, ref current);
            m_max_evasion = DbLoader.GetInt(bytes, ref current);
            // The reload, precision and fov groups keep the same rate/min/max order as the four
            // groups before them.
            m_rate_reload = DbLoader.GetInt(bytes, ref current);
            m_min_reload = DbLoader.GetInt(bytes, ref current);
            m_max_reload = DbLoader.GetInt(bytes, ref current);
            m_rate_precision = DbLoader.GetInt(bytes, ref current);
            m_min_precision = DbLoader.GetInt(bytes, ref current);
            m_max_precision = DbLoader.GetInt(bytes, ref current);
            m_rate_fov = DbLoader.GetInt(bytes, ref current);
            m_min_fov = DbLoader.GetInt(bytes, ref current);
            m_max_fov = DbLoader.GetInt(bytes, ref current);
            // After the seven stat groups come eight closing ints: two equip bonus values, two
            // sale prices, the grade pair and two quantities.
            m_equipValue1 = DbLoader.GetInt(bytes, ref current);
            m_equipValue2 = DbLoader.GetInt(bytes, ref current);
            m_sale_TP = DbLoader.GetInt(bytes, ref current);
            m_sale_Jewel = DbLoader.GetInt(bytes, ref current);
            m_grade_group_id = DbLoader.GetInt(bytes, ref current);
            m_grade_lv = DbLoader.GetInt(bytes, ref current);
            // These are the final two reads, and current now marks where the next accessory
            // record, if any, begins.
            m_sale_high_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
            m_sale_low_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
        }
    }

    /// <summary>
    /// バトル設定DB
    /// </summary>
    [Serializable]
    public class DbBattleConfig
    {
        /// <summary>
        /// Each Count constant sets both the length of its array in the constructor and how many
        /// values Make reads into it. Changing one therefore alters the binary position expected
        /// for every field read after that table.
        /// </summary>
        public const int attackEffCount = 5; // 属性相性
        public const int memberAttackRatioCount = 5; // 編成数ボーナス
        public const int spComboBonusCount = 11; // リミットコンボLvアップ値バフテーブル
        public const int supportRateCount = 6; // 残留値参照テーブル
        public const int supportMaxCount = 6; // タイトルアップ時最大値参照テーブル
        /// <summary>
        /// This is the largest table, 40 ints, and Make reads it right after the two short scalars
        /// energyAllocRate and spScoreBonusRate.
        /// </summary>
        public const int lifeBonusTableCount = 40; // 耐久力ボーナス
        public const int avoidBonusTableCount = 4; // 回避力ボーナス

        //==========================数値系==========================
        /// <summary>属性相性</summary>
        [SerializeField]
        private int[] m_attackEff;
        /// <summary>編成数ボーナス</summary>
        [SerializeField]
        private int[] m_memberAttackRatio;
        /// <summary>クリティカル倍率</summary>
        [SerializeField]
        private short m_criticalRatio;
        /// <summary>クリティカル調整値</summary>
        [SerializeField]
        private short m_criticalAdjust;
        /// <summary>命中率調整値</summary>
        [SerializeField]
        private short m_evasionAdjust;
        /// <summary>ﾘﾐｯﾄｺﾝﾎﾞLvｱｯﾌﾟ値ﾊﾞﾌﾃｰﾌﾞﾙ</summary>
        [SerializeField]
        private short[] m_spComboBonus;
        /// <summary>残留値参照ﾃｰﾌﾞﾙ</summary>
        [SerializeField]
        private short[] m_supportRate;
        /// <summary>ﾀｲﾄﾙｱｯﾌﾟ時最大値参照ﾃｰﾌﾞﾙ</summary>
        [SerializeField]
        private short[] m_supportMax;
        /// <summary>ｴﾈﾙｷﾞｰ分配時倍率</summary>
        [SerializeField]
        private short m_energyAllocRate;
        /// <summary>SPｽｺｱﾎﾞｰﾅｽ導入率</summary>
        [SerializeField]
        private short m_spScoreBonusRate;
        /// <summary>耐久力ボーナス</summary>
        [SerializeField]
        private int[] m_lifeBonusTable;
        /// <summary>回避力ボーナス</summary>
        [SerializeField]
        private int[] m_avoidBonusTable;
        /// <summary>撃破原点からの距離</summary>
        [SerializeField]
        private int m_defenceLineZ;
        /// <summary>命中係数最小時補正率</summary>
        [SerializeField]
        private int m_accuracyHitMinRate;
        /// <summary>命中係数最大時補正率</summary>
        [SerializeField]
        private int m_accuracyHitMaxRate;
        /// <summary>命中率最小値</summary>
        [SerializeField]
        private int m_accuracyMin;
        /// <summary>命中率最大値</summary>
        [SerializeField]
        private int m_accuracyMax;
        /// <summary>命中補正値</summary>
        [SerializeField]
        private int m_accuracyBonusRatio;

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ<see cref="DbBattleConfig"/>
        /// </summary>
        public DbBattleConfig()
        {
            // The arrays are allocated here at their fixed sizes because Make only writes into
            // them by index and never creates them.
            m_attackEff = new int[attackEffCount];
            m_memberAttackRatio = new int[memberAttackRatioCount];
            m_spComboBonus = new short[spComboBonusCount];
            m_supportRate = new short[supportRateCount];
            m_supportMax = new short[supportMaxCount];
            m_lifeBonusTable = new int[lifeBonusTableCount];
            m_avoidBonusTable = new int[avoidBonusTableCount];
        }

        //============================ﾌﾟﾛﾊﾟﾃｨ
        /// <summary>
        /// 属性相性
        /// </summary>
        public int[] attackEff
        {
            // Returns the live array, not a copy, so callers that write through it change this
            // config. There is no setter for the array reference itself.
            get { return m_attackEff; }
        }
        /// <summary>
        /// 属性相性を取得する
        /// </summary>
        /// <param name="index">番号</param>
        public int GetAttackEff(int index)
        {
            // Indexes straight into the array, so the valid indices are 0 to attackEffCount-1,
            // which is 0..4. For example, GetAttackEff(5) throws IndexOutOfRangeException.
            return m_attackEff[index];
        }

        /// <summary>
        /// 属性相性を設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetAttackEff(int index, int value)
        {
            // Writes in place with the same 0..4 range, and the value lasts until the next Make
            // call reloads the table.
            m_attackEff[index] = value;
        }

        /// <summary>
        /// 編成数ボーナス
        /// </summary>
        public int[] memberAttackRatio
        {
            get { return m_memberAttackRatio; }
        }
        /// <summary>
        /// 編成数ボーナスを取得する
        /// </summary>
        /// <param name="index">番号</param>
        public int GetMemberAttackRatio(int index)
        {
            // Same pattern as GetAttackEff, applied to memberAttackRatio and valid for indices
            // 0..4.
            return m_memberAttackRatio[index];
        }

        /// <summary>
        /// 編成数ボーナスを設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetMemberAttackRatio(int index, int value)
        {
            m_memberAttackRatio[index] = value;
        }

        /// <summary>
        /// クリティカル倍率
        /// </summary>
        public short criticalRatio
        {
            // This is held as a short to match the GetShort read in Make, so a caller must cast an
            // int value explicitly before assigning it.
            get { return m_criticalRatio; }
            set { m_criticalRatio = value; }
        }
        /// <summary>
        /// クリティカル調整値
        /// </summary>
        public short criticalAdjust
        {
            get { return m_criticalAdjust; }
            set { m_criticalAdjust = value; }
        }
        /// <summary>
        /// 命中率調整値
        /// </summary>
        public short evasionAdjust
        {
            get { return m_evasionAdjust; }
            set { m_evasionAdjust = value; }
        }
        /// <summary>
        /// ﾘﾐｯﾄｺﾝﾎﾞLvｱｯﾌﾟ値ﾊﾞﾌﾃｰﾌﾞﾙ
        /// </summary>
        public short[] spComboBonus
        {
            get { return m_spComboBonus; }
        }
        /// <summary>
        /// ﾘﾐｯﾄｺﾝﾎﾞLvｱｯﾌﾟ値ﾊﾞﾌﾃｰﾌﾞﾙを取得する
        /// </summary>
        /// <param name="index">番号</param>
        public short GetSpComboBonus(int index)
        {
            // Valid indices are 0..10, because spComboBonusCount is 11.
            return m_spComboBonus[index];
        }

        /// <summary>
        /// ﾘﾐｯﾄｺﾝﾎﾞLvｱｯﾌﾟ値ﾊﾞﾌﾃｰﾌﾞﾙを設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetSpComboBonus(int index, short value)
        {
            m_spComboBonus[index] = value;
        }

        /// <summary>
        /// 残留値参照ﾃｰﾌﾞﾙ
        /// </summary>
        public short[] supportRate
        {
            // Live array of 6 shorts, shared with any caller that keeps the reference.
            get { return m_supportRate; }
        }
        /// <summary>
        /// 残留値参照ﾃｰﾌﾞﾙを取得する
        /// </summary>
        /// <param name="index">番号</param>
        public short GetSupportRate(int index)
        {
            // Valid indices are 0..5. supportRate and supportMax both have 6 entries, but they are
            // separate arrays read one after the other.
            return m_supportRate[index];
        }

        /// <summary>
        /// 残留値参照ﾃｰﾌﾞﾙを設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetSupportRate(int index, short value)
        {
            m_supportRate[index] = value;
        }

        /// <summary>
        /// ﾀｲﾄﾙｱｯﾌﾟ時最大値参照ﾃｰﾌﾞﾙ
        /// </summary>
        public short[] supportMax
        {
            get { return m_supportMax; }
        }
        /// <summary>
        /// ﾀｲﾄﾙｱｯﾌﾟ時最大値参照ﾃｰﾌﾞﾙを取得する
        /// </summary>
        /// <param name="index">番号</param>
        public short GetSupportMax(int index)
        {
            return m_supportMax[index];
        }

        /// <summary>
        /// ﾀｲﾄﾙｱｯﾌﾟ時最大値参照ﾃｰﾌﾞﾙを設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetSupportMax(int index, short value)
        {
            m_supportMax[index] = value;
        }

        /// <summary>
        /// ｴﾈﾙｷﾞｰ分配時倍率
        /// </summary>
        public short energyAllocRate
        {
            get { return m_energyAllocRate; }
            set { m_energyAllocRate = value; }
        }
        /// <summary>
        /// SPｽｺｱﾎﾞｰﾅｽ導入率
        /// </summary>
        public short spScoreBonusRate
        {
            get { return m_spScoreBonusRate; }
            set { m_spScoreBonusRate = value; }
        }
        /// <summary>
        /// 耐久力ボーナス
        /// </summary>
        public int[] lifeBonusTable
        {
            // Live 40-entry array, indexed 0..39.
            get { return m_lifeBonusTable; }
        }
        /// <summary>
        /// 耐久力ボーナスを取得する
        /// </summary>
        /// <param name="index">番号</param>
        public int GetLifeBonusTable(int index)
        {
            // Valid indices are 0..39; any other index throws IndexOutOfRangeException.
            return m_lifeBonusTable[index];
        }

        /// <summary>
        /// 耐久力ボーナスを設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetLifeBonusTable(int index, int value)
        {
            m_lifeBonusTable[index] = value;
        }

        /// <summary>
        /// 回避力ボーナス
        /// </summary>
        public int[] avoidBonusTable
        {
            get { return m_avoidBonusTable; }
        }
        /// <summary>
        /// 回避力ボーナスを取得する
        /// </summary>
        /// <param name="index">番号</param>
        public int GetAvoidBonusTable(int index)
        {
            // Valid indices are 0..3, from avoidBonusTableCount.
            return m_avoidBonusTable[index];
        }

        /// <summary>
        /// 回避力ボーナスを設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetAvoidBonusTable(int index, int value)
        {
            m_avoidBonusTable[index] = value;
        }

        /// <summary>
        /// 撃破原点からの距離
        /// </summary>
        public int defenceLineZ
        {
            // This is the first of the six int scalars read at the end of Make.
            get { return m_defenceLineZ; }
            set { m_defenceLineZ = value; }
        }
        /// <summary>
        /// 命中係数最小時補正率
        /// </summary>
        public int accuracyHitMinRate
        {
            get { return m_accuracyHitMinRate; }
            set { m_accuracyHitMinRate = value; }
        }
        /// <summary>
        /// 命中係数最大時補正率
        /// </summary>
        public int accuracyHitMaxRate
        {
            get { return m_accuracyHitMaxRate; }
            set { m_accuracyHitMaxRate = value; }
        }
        /// <summary>
        /// 命中率最小値
        /// </summary>
        public int accuracyMin
        {
            get { return m_accuracyMin; }
            set { m_accuracyMin = value; }
        }
        /// <summary>
        /// 命中率最大値
        /// </summary>
        public int accuracyMax
        {
            get { return m_accuracyMax; }
            set { m_accuracyMax = value; }
        }
        /// <summary>
        /// 命中補正値
        /// </summary>
        public int accuracyBonusRatio
        {
            get { return m_accuracyBonusRatio; }
            set { m_accuracyBonusRatio = value; }
        }

        /// <summary>
        /// ﾊﾞｲﾅﾘから作成
        /// </summary>
        public void Make(byte[] bytes, ref int current)
        {
            // Reads the whole config as one record of 88 values, 60 ints and 28 shorts. They are
            // grouped as two int tables of 5, 3 short scalars, short tables of 11, 6 and 6, 2
            // short scalars, int tables of 40 and 4, and then 6 int scalars.
            for (int i = 0; i < attackEffCount; i++)
            {
                m_attackEff[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < memberAttackRatioCount; i++)
            {
                m_memberAttackRatio[i] = DbLoader.GetInt(bytes, ref current);
            }
            // Three short scalars sit between the two leading int tables and the three short
            // tables. The reader for each field has to match how that field is stored, or every
            // later value is read from the wrong place.
            m_criticalRatio = DbLoader.GetShort(bytes, ref current);
            m_criticalAdjust = DbLoader.GetShort(bytes, ref current);
            m_evasionAdjust = DbLoader.GetShort(bytes, ref current);
            for (int i = 0; i < spComboBonusCount; i++)
            {
                m_spComboBonus[i] = DbLoader.GetShort(bytes, ref current);
            }
            for (int i = 0; i < supportRateCount; i++)
            {
                m_supportRate[i] = DbLoader.GetShort(bytes, ref current);
            }
            for (int i = 0; i < supportMaxCount; i++)
            {
                m_supportMax[i] = DbLoader.GetShort(bytes, ref current);
            }
            // energyAllocRate and spScoreBonusRate are the last shorts in the record; everything
            // read after them is an int.
            m_energyAllocRate = DbLoader.GetShort(bytes, ref current);
            m_spScoreBonusRate = DbLoader.GetShort(bytes, ref current);
            for (int i = 0; i < lifeBonusTableCount; i++)
            {
                m_lifeBonusTable[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < avoidBonusTableCount; i++)
            {
                m_avoidBonusTable[i] = DbLoader.GetInt(bytes, ref current);
            }
            // Six int scalars close the record, starting with defenceLineZ, and current ends just
            // past accuracyBonusRatio.
            m_defenceLineZ = DbLoader.GetInt(bytes, ref current);
            m_accuracyHitMinRate = DbLoader.GetInt(bytes, ref current);
            m_accuracyHitMaxRate = DbLoader.GetInt(bytes, ref current);
            m_accuracyMin = DbLoader.GetInt(bytes, ref current);
            m_accuracyMax = DbLoader.GetInt(bytes, ref current);
            m_accuracyBonusRatio = DbLoader.GetInt(bytes, ref current);
        }
    }

    /// <summary>
    /// 敵キャラDB
    ///  </summary>
    [Serializable]
    public class DbBattleEnemy
    {
        /// <summary>
        /// Sets the length of m_attrEff and the number of sbytes Make reads into it after killSE.
        /// </summary>
        public const int attrEffCount = 8;

        //========== 数値系 ==========
        /// <summary>ID</summary>
        [SerializeField]
        private int m_id;
        /// <summary>名称</summary>
        [SerializeField]
        private string m_name;
        /// <summary>耐久力</summary>
        [SerializeField]
        private int m_life;
        /// <summary>衝突(味方接触)時ダメージ</summary>
        [SerializeField]
        private int m_crash_damage;
        /// <summary>
        /// Make reads this as the fifth value of the record, after m_crash_damage, and m_rateDamage
        /// follows it.
        /// </summary>
        [SerializeField]
        private int m_schoolDamage;
        /// <summary>
        /// This is the sixth value of the record, read with GetInt between m_schoolDamage and
        /// m_itemType.
        /// </summary>
        [SerializeField]
        private int m_rateDamage;
        /// <summary>獲得ｱｲﾃﾑ種別</summary>
        [SerializeField]
        private int m_itemType;
        /// <summary>基礎ｽｺｱ</summary>
        [SerializeField]
        private int m_baseScore;
        /// <summary>必殺ｽｷﾙﾊﾟﾀｰﾝ</summary>
        [SerializeField]
        private int m_spSkill;
        /// <summary>戦術ｽｷﾙﾊﾟﾀｰﾝ</summary>
        [SerializeField]
        private int m_techSkill;
        /// <summary>撃破時演出確率</summary>
        [SerializeField]
        private int m_deadActionRate;
        /// <summary>エフェクトスケール</summary>
        [SerializeField]
        private int m_fxScale;
        /// <summary>表示スケール</summary>
        [SerializeField]
        private short m_dispScale;
        /// <summary>防御系ｺﾝｽﾃﾙ補正率</summary>
        [SerializeField]
        private short m_avoidConstumeRate;
        /// <summary>無効の時の演出の選択</summary>
        [SerializeField]
        private int m_InvalidHitFxType;

        //========== bit系 ==========
        /// <summary>撃破時SE</summary>
        [SerializeField]
        private sbyte m_killSE;
        /// <summary>弾属性相性</summary>
        [SerializeField]
        private sbyte[] m_attrEff;
        /// <summary>ﾌﾗｸﾞ</summary>
        [SerializeField]
        private int m_flags1;

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ<see cref="DbBattleEnemy"/>
        /// </summary>
        public DbBattleEnemy()
        {
            // Only the attribute table needs allocating here; Make fills its 8 entries by index.
            m_attrEff = new sbyte[attrEffCount];
        }

//================プロパティ================
        /// <summary>
        /// ID
        /// </summary>
        public int id
        {
            // As in the other records, the setters change only the loaded copy, and a later Make
            // call overwrites them.
            get { return m_id; }
            set { m_id = value; }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        /// <summary>
        /// 耐久力
        /// </summary>
        public int life
        {
            get { return m_life; }
            set { m_life = value; }
        }
        /// <summary>
        /// 衝突(味方接触)時ダメージ
        /// </summary>
        public int crash_damage
        {
            get { return m_crash_damage; }
            set { m_crash_damage = value; }
        }
        public int schoolDamage
        {
            get { return m_schoolDamage; }
            set { m_schoolDamage = value; }
        }
        public int rateDamage
        {
            get { return m_rateDamage; }
            set { m_rateDamage = value; }
        }
        /// <summary>
        /// 獲得ｱｲﾃﾑ種別
        /// </summary>
        public int itemType
        {
            get { return m_itemType; }
            set { m_itemType = value; }
        }
        /// <summary>
        /// 基礎ｽｺｱ
        /// </summary>
        public int baseScore
        {
            get { return m_baseScore; }
            set { m_baseScore = value; }
        }
        /// <summary>
        /// 必殺ｽｷﾙﾊﾟﾀｰﾝ
        /// </summary>
        public int spSkill
        {
            get { return m_spSkill; }
            set { m_spSkill = value; }
        }
        /// <summary>
        /// 戦術ｽｷﾙﾊﾟﾀｰﾝ
        /// </summary>
        public int techSkill
        {
            get { return m_techSkill; }
            set { m_techSkill = value; }
        }
        /// <summary>
        /// 撃破時演出確率
        /// </summary>
        public int deadActionRate
        {
            get { return m_deadActionRate; }
            set { m_deadActionRate = value; }
        }
        /// <summary>
        /// エフェクトスケール
        /// </summary>
        public int fxScale
        {
            get { return m_fxScale; }
            set { m_fxScale = value; }
        }

        /// <summary>
        /// 表示スケール
        /// </summary>
        public short dispScale
        {
            // This is a short, matching the GetShort read in Make.
            get { return m_dispScale; }
            set { m_dispScale = value; }
        }

        /// <summary>
        /// 防御系ｺﾝｽﾃﾙ補正率
        /// </summary>
        public short avoidConstumeRate
        {
            get { return m_avoidConstumeRate; }
            set { m_avoidConstumeRate = value; }
        }

        /// <summary>
        /// 無効の時の演出の選択。
        /// </summary>
        public int InvalidHitFxType
        {
            // Stored as an int and read between avoidConstumeRate and killSE.
            get { return m_InvalidHitFxType; }
            set { m_InvalidHitFxType = value; }
        }
        /// <summary>
        /// 撃破時SE
        /// </summary>
        public sbyte killSE
        {
            // This is a signed byte, so it holds values from -128 to 127.
            get { return m_killSE; }
            set { m_killSE = value; }
        }
        /// <summary>
        /// 弾属性相性
        ///</summary>
        public sbyte[] attrEff
        {
            // Returns the live 8-element array, so changes made through it affect this enemy.
            get { return m_attrEff; }
        }
        /// <summary>
        /// 弾属性相性を取得する
        /// </summary>
        /// <param name="index">番号</param>
        public sbyte GetAttrEff(int index)
        {
            // Valid indices are 0..7; any other index throws IndexOutOfRangeException.
            return m_attrEff[index];
        }

        /// <summary>
        /// 弾属性相性を設定する
        /// </summary>
        /// <param name="index">番号</param>
        /// <param name="value">値</param>
        public void SetAttrEff(int index, sbyte value)
        {
            m_attrEff[index] = value;
        }

        /// <summary>
        /// ﾌﾗｸﾞ
        /// </summary>
        public int flags1
        {
            // Make reads this as the final int of the record, after the attribute table.
            get { return m_flags1; }
            set { m_flags1 = value; }
        }

        /// <summary>
        /// ﾊﾞｲﾅﾘから作成
        /// </summary>
        public void Make(byte[] bytes, ref int current)
        {
            // Reads 25 values per enemy in field declaration order: one string, 13 ints, 2 shorts
            // and 9 sbytes.
            m_id = DbLoader.GetInt(bytes, ref current);
            m_name = DbLoader.GetString(bytes, ref current);
            m_life = DbLoader.GetInt(bytes, ref current);
            m_crash_damage = DbLoader.GetInt(bytes, ref current);
            m_schoolDamage = DbLoader.GetInt(bytes, ref current);
            m_rateDamage = DbLoader.GetInt(bytes, ref current);
            m_itemType = DbLoader.GetInt(bytes, ref current);
            m_baseScore = DbLoader.GetInt(bytes, ref current);
            m_spSkill = DbLoader.GetInt(bytes, ref current);
            m_techSkill = DbLoader.GetInt(bytes, ref current);
            m_deadActionRate = DbLoader.GetInt(bytes, ref current);
            m_fxScale = DbLoader.GetInt(bytes, ref current);
            // The two shorts come between fxScale and InvalidHitFxType, and their reader must stay
            // GetShort or every later value is misaligned.
            m_dispScale = DbLoader.GetShort(bytes, ref current);
            m_avoidConstumeRate = DbLoader.GetShort(bytes, ref current);
            m_InvalidHitFxType = DbLoader.GetInt(bytes, ref current);
            // From here the values narrow to sbyte: first killSE, then the 8 attribute entries,
            // and then the closing flags int.
            m_killSE = DbLoader.GetSbyte(bytes, ref current);
            for (int i = 0; i < attrEffCount; i++)
            {
                m_attrEff[i] = DbLoader.GetSbyte(bytes, ref current);
            }
            // This is the last read of the record, and it leaves current at the next enemy record
            // or at the end of the slice.
            m_flags1 = DbLoader.GetInt(bytes, ref current);
        }
    }
}
