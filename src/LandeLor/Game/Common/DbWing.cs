/*
 * Holds one wing record as a Unity-serializable object and fills it from a binary buffer. Make
 * reads every field with DbLoader in a fixed order, passing the cursor by reference so reads
 * follow one another. Unlike DbWeapon it has no arrays, so the constructor does nothing and every
 * value is a scalar assigned directly. Each field is exposed through a plain get/set property.
 */
namespace LandeLor.Game.Common
{
    /// <summary>
    /// ウイング本体DB構造体.
    /// </summary>
    [System.Serializable]
    public class DbWing
    {
        /// <summary>
        /// Private fields carry SerializeField so Unity serializes them; the properties below pass
        /// values through unchecked.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_wing_id;

        /// <summary>
        /// Read second in Make; every later field starts wherever GetString leaves the cursor.
        /// </summary>
        [UnityEngine.SerializeField]
        private string m_wing_name;

        [UnityEngine.SerializeField]
        private int m_max_lv;

        /// <summary>
        /// equip1 and equip2 are read right after max_lv, while equipValue1 and equipValue2 come
        /// only after the fov triple, so the pairs are not adjacent in the data.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_equip1;

        [UnityEngine.SerializeField]
        private int m_equip2;

        [UnityEngine.SerializeField]
        private int m_rarity;

        [UnityEngine.SerializeField]
        private int m_rate_hp;

        [UnityEngine.SerializeField]
        private int m_min_hp;

        [UnityEngine.SerializeField]
        private int m_max_hp;

        /// <summary>
        /// Wing records carry an attack triple that DbWeapon does not; Make reads it between hp and
        /// defense.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_rate_attack;

        [UnityEngine.SerializeField]
        private int m_min_attack;

        [UnityEngine.SerializeField]
        private int m_max_attack;

        [UnityEngine.SerializeField]
        private int m_rate_defense;

        [UnityEngine.SerializeField]
        private int m_min_defense;

        [UnityEngine.SerializeField]
        private int m_max_defense;

        /// <summary>
        /// Evasion is read before reload here, the reverse of DbWeapon's order, so the two layouts
        /// differ at this point.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_rate_evasion;

        [UnityEngine.SerializeField]
        private int m_min_evasion;

        [UnityEngine.SerializeField]
        private int m_max_evasion;

        [UnityEngine.SerializeField]
        private int m_rate_reload;

        [UnityEngine.SerializeField]
        private int m_min_reload;

        [UnityEngine.SerializeField]
        private int m_max_reload;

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
        private int m_equipValue1;

        [UnityEngine.SerializeField]
        private int m_equipValue2;

        /// <summary>
        /// The two sale values are read together, after equipValue2.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_sale_TP;

        [UnityEngine.SerializeField]
        private int m_sale_Jewel;

        [UnityEngine.SerializeField]
        private int m_grade_group_id;

        [UnityEngine.SerializeField]
        private int m_grade_lv;

        /// <summary>
        /// Together with the next field, the last two values in the record.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_sale_high_rank_item_quantity;

        [UnityEngine.SerializeField]
        private int m_sale_low_rank_item_quantity;

        /// <summary>
        /// Empty because no field needs allocation: a plain new DbWing() has all ints at 0 and
        /// m_wing_name null until Make or a setter fills them.
        /// </summary>
        public DbWing()
        {

        }

        public int wing_id
        {
            get { return m_wing_id; }
            set { m_wing_id = value; }
        }

        public string wing_name
        {
            get { return m_wing_name; }
            set { m_wing_name = value; }
        }

        public int max_lv
        {
            get { return m_max_lv; }
            set { m_max_lv = value; }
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

        public int rate_attack
        {
            get { return m_rate_attack; }
            set { m_rate_attack = value; }
        }

        public int min_attack
        {
            get { return m_min_attack; }
            set { m_min_attack = value; }
        }

        public int max_attack
        {
            get { return m_max_attack; }
            set { m_max_attack = value; }
        }

        public int rate_defense
        {
            get { return m_rate_defense; }
            set { m_rate_defense = value; }
        }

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

        public int rate_evasion
        {
            get { return m_rate_evasion; }
            set { m_rate_evasion = value; }
        }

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

        public int rate_precision
        {
            get { return m_rate_precision; }
            set { m_rate_precision = value; }
        }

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
        /// Reads 35 values: the ID, the name, then 33 ints. The order is max_lv, equip1, equip2 and
        /// rarity, then seven rate/min/max triples (21 ints), then equipValue1 and equipValue2, the
        /// two sale values, the two grade values and the two quantities. current holds the end
        /// position when the call returns.
        /// </summary>
        public void Make(byte[] bytes, ref int current)
        {
            // Every read except the name uses GetInt, so each numeric wing field has int width in
            // the data.
            m_wing_id = DbLoader.GetInt(bytes, ref current);
            m_wing_name = DbLoader.GetString(bytes, ref current);
            m_max_lv = DbLoader.GetInt(bytes, ref current);
            m_equip1 = DbLoader.GetInt(bytes, ref current);
            m_equip2 = DbLoader.GetInt(bytes, ref current);
            m_rarity = DbLoader.GetInt(bytes, ref current);
            // Seven triples follow, each as rate, min, max: hp, attack, defense, evasion, reload,
            // precision, fov.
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
            m_rate_reload = DbLoader.GetInt(bytes, ref current);
            m_min_reload = DbLoader.GetInt(bytes, ref current);
            m_max_reload = DbLoader.GetInt(bytes, ref current);
            m_rate_precision = DbLoader.GetInt(bytes, ref current);
            m_min_precision = DbLoader.GetInt(bytes, ref current);
            m_max_precision = DbLoader.GetInt(bytes, ref current);
            m_rate_fov = DbLoader.GetInt(bytes, ref current);
            m_min_fov = DbLoader.GetInt(bytes, ref current);
            m_max_fov = DbLoader.GetInt(bytes, ref current);
            // The equip values come only after all triples, apart from equip1 and equip2.
            m_equipValue1 = DbLoader.GetInt(bytes, ref current);
            m_equipValue2 = DbLoader.GetInt(bytes, ref current);
            m_sale_TP = DbLoader.GetInt(bytes, ref current);
            m_sale_Jewel = DbLoader.GetInt(bytes, ref current);
            m_grade_group_id = DbLoader.GetInt(bytes, ref current);
            m_grade_lv = DbLoader.GetInt(bytes, ref current);
            m_sale_high_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
            // Final read of the record; current now points just past this value.
            m_sale_low_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
        }
    }
}
