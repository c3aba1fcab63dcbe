/*
 * Holds one weapon record as a Unity-serializable object and fills it from a binary buffer. Make
 * reads every field through DbLoader, passing the cursor by reference so each read starts where
 * the previous one left off, which makes the read order the record's binary layout. Eight stats
 * are stored as three-element int arrays. The constructor allocates them and Make fills them in
 * place, so Make needs a constructed instance. Scalars use plain get/set properties. The arrays
 * are exposed as read-only references plus indexed Get/Set helpers.
 */
namespace LandeLor.Game.Common
{
    /// <summary>
    /// ウエポンDB構造体.
    /// </summary>
    [System.Serializable]
    public class DbWeapon
    {
        /// <summary>
        /// Private fields carry SerializeField so Unity serializes them and shows them in the
        /// Inspector; the public properties below read and write them directly and add no checks.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_weapon_id;

        /// <summary>
        /// Filled second in Make, straight after the ID, so every later field is read from wherever
        /// GetString leaves the cursor.
        /// </summary>
        [UnityEngine.SerializeField]
        private string m_weapon_name;

        /// <summary>
        /// Declared as short and read with GetShort; changing this type means changing the read
        /// call in Make, because the width must match the data.
        /// </summary>
        [UnityEngine.SerializeField]
        private short m_weaponGroup;

        [UnityEngine.SerializeField]
        private int m_weapon_type;

        [UnityEngine.SerializeField]
        private int m_weapon_type_index;

        [UnityEngine.SerializeField]
        private int m_weapon_proc_id;

        [UnityEngine.SerializeField]
        private int m_bullet_id;

        /// <summary>
        /// The only signed byte field, read with GetSbyte, so it holds -128 to 127; the byte fields
        /// that follow hold 0 to 255.
        /// </summary>
        [UnityEngine.SerializeField]
        private sbyte m_fireSE;

        /// <summary>
        /// hit_type, lockon and spSE are read back to back with GetByte, between fireSE and the two
        /// shorts spSkillProgram and spCutSceneID.
        /// </summary>
        [UnityEngine.SerializeField]
        private byte m_hit_type;

        [UnityEngine.SerializeField]
        private byte m_lockon;

        [UnityEngine.SerializeField]
        private byte m_spSE;

        [UnityEngine.SerializeField]
        private short m_spSkillProgram;

        [UnityEngine.SerializeField]
        private short m_spCutSceneID;

        /// <summary>
        /// 弾数
        /// </summary>
        public const int bulletCountCount = 3;

        /// <summary>
        /// Allocated with bulletCountCount (3) slots by the constructor; Make writes slots 0 to 2
        /// into this same array instead of creating a new one.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] m_bulletCount;

        /// <summary>
        /// リロード
        /// </summary>
        public const int reloadCount = 3;

        /// <summary>
        /// Same shape as m_bulletCount: three ints, allocated once in the constructor and filled by
        /// index.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] m_reload;

        /// <summary>
        /// 近攻
        /// </summary>
        public const int nearPowerCount = 3;

        [UnityEngine.SerializeField]
        private int[] m_nearPower;

        /// <summary>
        /// 遠攻
        /// </summary>
        public const int farPowerCount = 3;

        /// <summary>
        /// Read as its own block of three ints, directly after the nearPower block.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] m_farPower;

        /// <summary>
        /// 速射
        /// </summary>
        public const int rapidCount = 3;

        [UnityEngine.SerializeField]
        private int[] m_rapid;

        /// <summary>
        /// 貫通
        /// </summary>
        public const int piercingCount = 3;

        [UnityEngine.SerializeField]
        private int[] m_piercing;

        /// <summary>
        /// SP攻
        /// </summary>
        public const int spPowerCount = 3;

        /// <summary>
        /// Last of the seven blocks read before spDamageRatio.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] m_spPower;

        /// <summary>
        /// A short read in Make between the spPower and critical blocks; it is the only scalar
        /// inside the run of array blocks, so moving its read shifts every later value.
        /// </summary>
        [UnityEngine.SerializeField]
        private short m_spDamageRatio;

        /// <summary>
        /// クリティカル
        /// </summary>
        public const int criticalCount = 3;

        /// <summary>
        /// Read after spDamageRatio; the last three-element block in the record.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] m_critical;

        [UnityEngine.SerializeField]
        private int m_attack_attr;

        [UnityEngine.SerializeField]
        private int m_skill_id;

        [UnityEngine.SerializeField]
        private int m_rarity;

        /// <summary>
        /// The rate/min/max triples for hp, defense, reload, evasion, precision and fov are read in
        /// that order, each as rate, then min, then max. Nothing here checks that min is not above
        /// max.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_rate_hp;

        [UnityEngine.SerializeField]
        private int m_min_hp;

        [UnityEngine.SerializeField]
        private int m_max_hp;

        [UnityEngine.SerializeField]
        private int m_rate_defense;

        [UnityEngine.SerializeField]
        private int m_min_defense;

        [UnityEngine.SerializeField]
        private int m_max_defense;

        [UnityEngine.SerializeField]
        private int m_rate_reload;

        [UnityEngine.SerializeField]
        private int m_min_reload;

        [UnityEngine.SerializeField]
        private int m_max_reload;

        [UnityEngine.SerializeField]
        private int m_rate_evasion;

        [UnityEngine.SerializeField]
        private int m_min_evasion;

        [UnityEngine.SerializeField]
        private int m_max_evasion;

        [UnityEngine.SerializeField]
        private int m_rate_precision;

        [UnityEngine.SerializeField]
        private int m_min_precision;

        [UnityEngine.SerializeField]
        private int m_max_precision;

        [UnityEngine.SerializeField]
        private int m_rate_fov;

        [UnityEngine.SerializeField]
        private int m_min_fov;

        [UnityEngine.SerializeField]
        private int m_max_fov;

        [UnityEngine.SerializeField]
        private int m_max_lv;

        [UnityEngine.SerializeField]
        private int m_attackMotRequest;

        /// <summary>
        /// equip1, equip2, equipValue1 and equipValue2 are four consecutive ints in Make, read in
        /// that order.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_equip1;

        [UnityEngine.SerializeField]
        private int m_equip2;

        [UnityEngine.SerializeField]
        private int m_equipValue1;

        [UnityEngine.SerializeField]
        private int m_equipValue2;

        [UnityEngine.SerializeField]
        private int m_sale_TP;

        [UnityEngine.SerializeField]
        private int m_sale_Jewel;

        /// <summary>
        /// Present only in the weapon record; DbWing has no counterpart to this field.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_chara_id;

        [UnityEngine.SerializeField]
        private int m_grade_group_id;

        [UnityEngine.SerializeField]
        private int m_grade_lv;

        /// <summary>
        /// Together with the next field, the last two values of the record; the high-rank quantity
        /// is read before the low-rank one.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_sale_high_rank_item_quantity;

        [UnityEngine.SerializeField]
        private int m_sale_low_rank_item_quantity;

        /// <summary>
        /// Allocates every stat array at its constant length so the indexed accessors and Make can
        /// write into them. With all constants at 3, each array starts as {0, 0, 0}.
        /// </summary>
        public DbWeapon()
        {
            m_bulletCount = new int[bulletCountCount];
            m_reload = new int[reloadCount];
            m_nearPower = new int[nearPowerCount];
            m_farPower = new int[farPowerCount];
            m_rapid = new int[rapidCount];
            m_piercing = new int[piercingCount];
            m_spPower = new int[spPowerCount];
            m_critical = new int[criticalCount];
        }

        /// <summary>
        /// ID.
        /// </summary>
        public int weapon_id
        {
            get { return m_weapon_id; }
            set { m_weapon_id = value; }
        }

        /// <summary>
        /// 名前.
        /// </summary>
        public string weapon_name
        {
            get { return m_weapon_name; }
            set { m_weapon_name = value; }
        }

        /// <summary>
        /// ウエポングループ.
        /// </summary>
        public short weaponGroup
        {
            get { return m_weaponGroup; }
            set { m_weaponGroup = value; }
        }

        public int weapon_type
        {
            get { return m_weapon_type; }
            set { m_weapon_type = value; }
        }

        public int weapon_type_index
        {
            get { return m_weapon_type_index; }
            set { m_weapon_type_index = value; }
        }

        public int weapon_proc_id
        {
            get { return m_weapon_proc_id; }
            set { m_weapon_proc_id = value; }
        }

        public int bullet_id
        {
            get { return m_bullet_id; }
            set { m_bullet_id = value; }
        }

        public sbyte fireSE
        {
            get { return m_fireSE; }
            set { m_fireSE = value; }
        }

        public byte hit_type
        {
            get { return m_hit_type; }
            set { m_hit_type = value; }
        }

        public byte lockon
        {
            get { return m_lockon; }
            set { m_lockon = value; }
        }

        public byte spSE
        {
            get { return m_spSE; }
            set { m_spSE = value; }
        }

        public short spSkillProgram
        {
            get { return m_spSkillProgram; }
            set { m_spSkillProgram = value; }
        }

        public short spCutSceneID
        {
            get { return m_spCutSceneID; }
            set { m_spCutSceneID = value; }
        }

        /// <summary>
        /// 弾数
        /// </summary>
        public int[] bulletCount
        {
            // Returns the internal array itself, not a copy, so writes through it change this
            // record. There is no setter, so callers cannot swap in a different array through this
            // property.
            get { return m_bulletCount; }
        }

        /// <summary>
        /// For arrays made by the constructor the valid indexes are 0 to 2; GetBulletCount(3) or a
        /// negative index throws IndexOutOfRangeException.
        /// </summary>
        public int GetBulletCount(int index)
        {
            return m_bulletCount[index];
        }

        /// <summary>
        /// Writes one slot in place. SetBulletCount(2, 30) sets the last slot; SetBulletCount(3,
        /// 30) throws, because the array has only three slots.
        /// </summary>
        public void SetBulletCount(int index, int value)
        {
            m_bulletCount[index] = value;
        }

        /// <summary>
        /// リロード
        /// </summary>
        public int[] reload
        {
            // Same pattern as bulletCount: the getter hands out the shared array and the helpers
            // below index it in the range 0 to 2.
            get { return m_reload; }
        }

        /// <summary>
        /// Reads one slot of the shared reload array; any index outside 0 to 2 throws.
        /// </summary>
        public int GetReload(int index)
        {
            return m_reload[index];
        }

        public void SetReload(int index, int value)
        {
            m_reload[index] = value;
        }

        /// <summary>
        /// 近攻
        /// </summary>
        public int[] nearPower
        {
            // Hands out the shared array; writes through it affect this record directly.
            get { return m_nearPower; }
        }

        public int GetNearPower(int index)
        {
            return m_nearPower[index];
        }

        /// <summary>
        /// Writes into the same array the nearPower property returns, so both views always agree.
        /// </summary>
        public void SetNearPower(int index, int value)
        {
            m_nearPower[index] = value;
        }

        /// <summary>
        /// 遠攻
        /// </summary>
        public int[] farPower
        {
            get { return m_farPower; }
        }

        public int GetFarPower(int index)
        {
            return m_farPower[index];
        }

        public void SetFarPower(int index, int value)
        {
            m_farPower[index] = value;
        }

        /// <summary>
        /// 速射
        /// </summary>
        public int[] rapid
        {
            // Shared reference, like the other stat arrays; there is no setter.
            get { return m_rapid; }
        }

        public int GetRapid(int index)
        {
            return m_rapid[index];
        }

        public void SetRapid(int index, int value)
        {
            m_rapid[index] = value;
        }

        /// <summary>
        /// 貫通
        /// </summary>
        public int[] piercing
        {
            get { return m_piercing; }
        }

        public int GetPiercing(int index)
        {
            return m_piercing[index];
        }

        public void SetPiercing(int index, int value)
        {
            m_piercing[index] = value;
        }

        /// <summary>
        /// SP攻
        /// </summary>
        public int[] spPower
        {
            // Shared reference to the array Make fills last before spDamageRatio.
            get { return m_spPower; }
        }

        public int GetSpPower(int index)
        {
            return m_spPower[index];
        }

        public void SetSpPower(int index, int value)
        {
            m_spPower[index] = value;
        }

        /// <summary>
        /// Typed short, not int, to match the GetShort read in Make.
        /// </summary>
        public short spDamageRatio
        {
            get { return m_spDamageRatio; }
            set { m_spDamageRatio = value; }
        }

        /// <summary>
        /// クリティカル
        /// </summary>
        public int[] critical
        {
            // Shared reference to the three-slot critical array.
            get { return m_critical; }
        }

        public int GetCritical(int index)
        {
            return m_critical[index];
        }

        public void SetCritical(int index, int value)
        {
            m_critical[index] = value;
        }

        /// <summary>
        /// 属性攻撃.
        /// </summary>
        public int attack_attr
        {
            get { return m_attack_attr; }
            set { m_attack_attr = value; }
        }

        public int skill_id
        {
            get { return m_skill_id; }
            set { m_skill_id = value; }
        }

        /// <summary>
        /// レアリティ.
        /// </summary>
        public int rarity
        {
            get { return m_rarity; }
            set { m_rarity = value; }
        }

        public int rate_hp
        {
            get { return m_rate_hp; }
            set { m_rate_hp = value; }
        }

        public int min_hp
        {
            get { return m_min_hp; }
            set { m_min_hp = value; }
        }

        public int max_hp
        {
            get { return m_max_hp; }
            set { m_max_hp = value; }
        }

        public int rate_defense
        {
            get { return m_rate_defense; }
            set { m_rate_defense = value; }
        }

        /// <summary>
        /// 防御.
        /// </summary>
        public int min_defense
        {
            get { return m_min_defense; }
            set { m_min_defense = value; }
        }

        public int max_defense
        {
            get { return m_max_defense; }
            set { m_max_defense = value; }
        }

        public int rate_reload
        {
            get { return m_rate_reload; }
            set { m_rate_reload = value; }
        }

        public int min_reload
        {
            get { return m_min_reload; }
            set { m_min_reload = value; }
        }

        public int max_reload
        {
            get { return m_max_reload; }
            set { m_max_reload = value; }
        }

        public int rate_evasion
        {
            get { return m_rate_evasion; }
            set { m_rate_evasion = value; }
        }

        /// <summary>
        /// 回避.
        /// </summary>
        public int min_evasion
        {
            get { return m_min_evasion; }
            set { m_min_evasion = value; }
        }

        public int max_evasion
        {
            get { return m_max_evasion; }
            set { m_max_evasion = value; }
        }

        public int rate_precision
        {
            get { return m_rate_precision; }
            set { m_rate_precision = value; }
        }

        /// <summary>
        /// 命中.
        /// </summary>
        public int min_precision
        {
            get { return m_min_precision; }
            set { m_min_precision = value; }
        }

        public int max_precision
        {
            get { return m_max_precision; }
            set { m_max_precision = value; }
        }

        public int rate_fov
        {
            get { return m_rate_fov; }
            set { m_rate_fov = value; }
        }

        /// <summary>
        /// 索敵.
        /// </summary>
        public int min_fov
        {
            get { return m_min_fov; }
            set { m_min_fov = value; }
        }

        public int max_fov
        {
            get { return m_max_fov; }
            set { m_max_fov = value; }
        }

        public int max_lv
        {
            get { return m_max_lv; }
            set { m_max_lv = value; }
        }

        public int attackMotRequest
        {
            get { return m_attackMotRequest; }
            set { m_attackMotRequest = value; }
        }

        public int equip1
        {
            get { return m_equip1; }
            set { m_equip1 = value; }
        }

        public int equip2
        {
            get { return m_equip2; }
            set { m_equip2 = value; }
        }

        public int equipValue1
        {
            get { return m_equipValue1; }
            set { m_equipValue1 = value; }
        }

        public int equipValue2
        {
            get { return m_equipValue2; }
            set { m_equipValue2 = value; }
        }

        /// <summary>
        /// 残骸を売却したときの売却価値(ティアプリ).
        /// </summary>
        public int sale_TP
        {
            get { return m_sale_TP; }
            set { m_sale_TP = value; }
        }

        /// <summary>
        /// 残骸を売却したときの売却価値(ジュエル).
        /// </summary>
        public int sale_Jewel
        {
            get { return m_sale_Jewel; }
            set { m_sale_Jewel = value; }
        }

        public int chara_id
        {
            get { return m_chara_id; }
            set { m_chara_id = value; }
        }

        public int grade_group_id
        {
            get { return m_grade_group_id; }
            set { m_grade_group_id = value; }
        }

        public int grade_lv
        {
            get { return m_grade_lv; }
            set { m_grade_lv = value; }
        }

        public int sale_high_rank_item_quantity
        {
            get { return m_sale_high_rank_item_quantity; }
            set { m_sale_high_rank_item_quantity = value; }
        }

        public int sale_low_rank_item_quantity
        {
            get { return m_sale_low_rank_item_quantity; }
            set { m_sale_low_rank_item_quantity = value; }
        }

        /// <summary>
        /// Fills this record from bytes starting at current. Because current is passed by
        /// reference, it holds wherever the last read left it once the call returns, so a caller
        /// can go on to the next record in the same buffer. Field order and width must match the
        /// data exactly; one extra or missing read misaligns every value after it.
        /// </summary>
        public void Make(byte[] bytes, ref int current)
        {
            // ID first, then the name; together they set the start point for all later reads.
            m_weapon_id = DbLoader.GetInt(bytes, ref current);
            m_weapon_name = DbLoader.GetString(bytes, ref current);
            m_weaponGroup = DbLoader.GetShort(bytes, ref current);
            m_weapon_type = DbLoader.GetInt(bytes, ref current);
            m_weapon_type_index = DbLoader.GetInt(bytes, ref current);
            m_weapon_proc_id = DbLoader.GetInt(bytes, ref current);
            m_bullet_id = DbLoader.GetInt(bytes, ref current);
            // The width sequence here is one sbyte, three bytes, then two shorts, each read with
            // the matching DbLoader helper.
            m_fireSE = DbLoader.GetSbyte(bytes, ref current);
            m_hit_type = DbLoader.GetByte(bytes, ref current);
            m_lockon = DbLoader.GetByte(bytes, ref current);
            m_spSE = DbLoader.GetByte(bytes, ref current);
            m_spSkillProgram = DbLoader.GetShort(bytes, ref current);
            m_spCutSceneID = DbLoader.GetShort(bytes, ref current);

            // Each stat is its own block of three ints, not interleaved by index: the data holds
            // bulletCount[0], [1], [2], then reload[0] to [2], and so on. The seven blocks up to
            // spPower take 21 ints before the spDamageRatio short.
            for (int i = 0; i < bulletCountCount; i++)
            {
                // Assigns into the array made by the constructor; an instance whose array is
                // shorter than three slots would throw here.
                m_bulletCount[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < reloadCount; i++)
            {
                m_reload[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < nearPowerCount; i++)
            {
                m_nearPower[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < farPowerCount; i++)
            {
                m_farPower[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < rapidCount; i++)
            {
                m_rapid[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < piercingCount; i++)
            {
                m_piercing[i] = DbLoader.GetInt(bytes, ref current);
            }
            for (int i = 0; i < spPowerCount; i++)
            {
                m_spPower[i] = DbLoader.GetInt(bytes, ref current);
            }
            // Sits between spPower and critical in the data, so it must be read exactly here.
            m_spDamageRatio = DbLoader.GetShort(bytes, ref current);
            // Three more ints, bringing the array total to 24.
            for (int i = 0; i < criticalCount; i++)
            {
                m_critical[i] = DbLoader.GetInt(bytes, ref current);
            }
            // From here to the end every value is an int, read in the order the fields are
            // declared.
            m_attack_attr = DbLoader.GetInt(bytes, ref current);
            m_skill_id = DbLoader.GetInt(bytes, ref current);
            m_rarity = DbLoader.GetInt(bytes, ref current);
            // The six rate/min/max triples follow as 18 ints: hp, defense, reload, evasion,
            // precision, fov.
            m_rate_hp = DbLoader.GetInt(bytes, ref current);
            m_min_hp = DbLoader.GetInt(bytes, ref current);
            m_max_hp = DbLoader.GetInt(bytes, ref current);
            m_rate_defense = DbLoader.GetInt(bytes, ref current);
            m_min_defense = DbLoader.GetInt(bytes, ref current);
            m_max_defense = DbLoader.GetInt(bytes, ref current);
            m_rate_reload = DbLoader.GetInt(bytes, ref current);
            m_min_reload = DbLoader.GetInt(bytes, ref current);
            m_max_reload = DbLoader.GetInt(bytes, ref current);
            m_rate_evasion = DbLoader.GetInt(bytes, ref current);
            m_min_evasion = DbLoader.GetInt(bytes, ref current);
            m_max_evasion = DbLoader.GetInt(bytes, ref current);
            m_rate_precision = DbLoader.GetInt(bytes, ref current);
            m_min_precision = DbLoader.GetInt(bytes, ref current);
            m_max_precision = DbLoader.GetInt(bytes, ref current);
            m_rate_fov = DbLoader.GetInt(bytes, ref current);
            m_min_fov = DbLoader.GetInt(bytes, ref current);
            m_max_fov = DbLoader.GetInt(bytes, ref current);
            // max_lv and attackMotRequest come straight after the fov triple.
            m_max_lv = DbLoader.GetInt(bytes, ref current);
            m_attackMotRequest = DbLoader.GetInt(bytes, ref current);
            m_equip1 = DbLoader.GetInt(bytes, ref current);
            m_equip2 = DbLoader.GetInt(bytes, ref current);
            m_equipValue1 = DbLoader.GetInt(bytes, ref current);
            m_equipValue2 = DbLoader.GetInt(bytes, ref current);
            // The two sale values are read before chara_id and the grade fields.
            m_sale_TP = DbLoader.GetInt(bytes, ref current);
            m_sale_Jewel = DbLoader.GetInt(bytes, ref current);
            m_chara_id = DbLoader.GetInt(bytes, ref current);
            m_grade_group_id = DbLoader.GetInt(bytes, ref current);
            m_grade_lv = DbLoader.GetInt(bytes, ref current);
            m_sale_high_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
            // Final read of the record; current now points just past this value.
            m_sale_low_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
        }
    }
}
