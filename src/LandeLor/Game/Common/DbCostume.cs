/*
 * Holds one costume record that is filled from a binary table buffer by Make, then read or changed
 * through the property pairs. Make reads all 46 scalar fields and a 20-int taste block in one
 * fixed order, each through a DbLoader call that shares a single cursor. The constructor must run
 * before Make, because Make writes into the taste array that the constructor allocates. Unity can
 * also serialize the object through its protected [SerializeField] backing fields.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbCostume
	{
		/// <summary>
		/// Sets both the length of the taste array made in the constructor and the number of ints
		/// Make reads for it, so it has to agree with the layout of the data being loaded.
		/// </summary>
		public const int tasteCount = 20;

		/// <summary>
		/// Each protected m_ field is serialized by Unity because of [SerializeField], and the
		/// public property beside it reads or writes it directly with no range check or validation.
		/// </summary>
		[SerializeField]
		protected int m_costume_id;
		public int costume_id{ get{ return m_costume_id; } set{ m_costume_id = value; } }

		[SerializeField]
		protected string m_costume_name;
		public string costume_name{ get{ return m_costume_name; } set{ m_costume_name = value; } }

		[SerializeField]
		protected int m_training_id;
		public int training_id{ get{ return m_training_id; } set{ m_training_id = value; } }

		[SerializeField]
		protected int m_training_item_id;
		public int training_item_id{ get{ return m_training_item_id; } set{ m_training_item_id = value; } }

		[SerializeField]
		protected int m_skill_id;
		public int skill_id{ get{ return m_skill_id; } set{ m_skill_id = value; } }

		[SerializeField]
		protected int m_max_lv;
		public int max_lv{ get{ return m_max_lv; } set{ m_max_lv = value; } }

		[SerializeField]
		protected int m_equip1;
		public int equip1{ get{ return m_equip1; } set{ m_equip1 = value; } }

		[SerializeField]
		protected int m_equip2;
		public int equip2{ get{ return m_equip2; } set{ m_equip2 = value; } }

		[SerializeField]
		protected int m_rarity;
		public int rarity{ get{ return m_rarity; } set{ m_rarity = value; } }

		[SerializeField]
		protected int m_owner_id;
		public int owner_id{ get{ return m_owner_id; } set{ m_owner_id = value; } }

		[SerializeField]
		protected int m_bodyAssetId;
		public int bodyAssetId{ get{ return m_bodyAssetId; } set{ m_bodyAssetId = value; } }

		[SerializeField]
		protected int m_headAssetId;
		public int headAssetId{ get{ return m_headAssetId; } set{ m_headAssetId = value; } }

		/// <summary>
		/// This is the only short in the record. Make reads it with GetShort between two int reads,
		/// so its width moves the cursor position for every field read after it.
		/// </summary>
		[SerializeField]
		protected short m_accessoryNode;
		public short accessoryNode{ get{ return m_accessoryNode; } set{ m_accessoryNode = value; } }

		[SerializeField]
		protected int m_passiveSkill;
		public int passiveSkill{ get{ return m_passiveSkill; } set{ m_passiveSkill = value; } }

		/// <summary>
		/// The stat fields come in triples of rate, min and max for hp, attack, defense, evasion,
		/// reload, precision and fov, and Make reads them in exactly this declaration order.
		/// </summary>
		[SerializeField]
		protected int m_rate_hp;
		public int rate_hp{ get{ return m_rate_hp; } set{ m_rate_hp = value; } }

		[SerializeField]
		protected int m_min_hp;
		public int min_hp{ get{ return m_min_hp; } set{ m_min_hp = value; } }

		[SerializeField]
		protected int m_max_hp;
		public int max_hp{ get{ return m_max_hp; } set{ m_max_hp = value; } }

		[SerializeField]
		protected int m_rate_attack;
		public int rate_attack{ get{ return m_rate_attack; } set{ m_rate_attack = value; } }

		[SerializeField]
		protected int m_min_attack;
		public int min_attack{ get{ return m_min_attack; } set{ m_min_attack = value; } }

		[SerializeField]
		protected int m_max_attack;
		public int max_attack{ get{ return m_max_attack; } set{ m_max_attack = value; } }

		[SerializeField]
		protected int m_rate_defense;
		public int rate_defense{ get{ return m_rate_defense; } set{ m_rate_defense = value; } }

		[SerializeField]
		protected int m_min_defense;
		public int min_defense{ get{ return m_min_defense; } set{ m_min_defense = value; } }

		[SerializeField]
		protected int m_max_defense;
		public int max_defense{ get{ return m_max_defense; } set{ m_max_defense = value; } }

		[SerializeField]
		protected int m_rate_evasion;
		public int rate_evasion{ get{ return m_rate_evasion; } set{ m_rate_evasion = value; } }

		[SerializeField]
		protected int m_min_evasion;
		public int min_evasion{ get{ return m_min_evasion; } set{ m_min_evasion = value; } }

		[SerializeField]
		protected int m_max_evasion;
		public int max_evasion{ get{ return m_max_evasion; } set{ m_max_evasion = value; } }

		[SerializeField]
		protected int m_rate_reload;
		public int rate_reload{ get{ return m_rate_reload; } set{ m_rate_reload = value; } }

		[SerializeField]
		protected int m_min_reload;
		public int min_reload{ get{ return m_min_reload; } set{ m_min_reload = value; } }

		[SerializeField]
		protected int m_max_reload;
		public int max_reload{ get{ return m_max_reload; } set{ m_max_reload = value; } }

		[SerializeField]
		protected int m_rate_precision;
		public int rate_precision{ get{ return m_rate_precision; } set{ m_rate_precision = value; } }

		[SerializeField]
		protected int m_min_precision;
		public int min_precision{ get{ return m_min_precision; } set{ m_min_precision = value; } }

		[SerializeField]
		protected int m_max_precision;
		public int max_precision{ get{ return m_max_precision; } set{ m_max_precision = value; } }

		[SerializeField]
		protected int m_rate_fov;
		public int rate_fov{ get{ return m_rate_fov; } set{ m_rate_fov = value; } }

		[SerializeField]
		protected int m_min_fov;
		public int min_fov{ get{ return m_min_fov; } set{ m_min_fov = value; } }

		[SerializeField]
		protected int m_max_fov;
		public int max_fov{ get{ return m_max_fov; } set{ m_max_fov = value; } }

		/// <summary>
		/// The property returns the array object itself, not a copy, so writing through it changes
		/// this costume. GetTaste and SetTaste index it directly and throw IndexOutOfRangeException
		/// for any index outside 0 to 19.
		/// </summary>
		[SerializeField]
		protected int[] m_taste;
		public int[] taste { get{ return m_taste; } }
		public int GetTaste(int index) { return m_taste[index]; }
		public void SetTaste(int index, int value) { m_taste[index] = value; }

		[SerializeField]
		protected int m_equipValue1;
		public int equipValue1{ get{ return m_equipValue1; } set{ m_equipValue1 = value; } }

		[SerializeField]
		protected int m_equipValue2;
		public int equipValue2{ get{ return m_equipValue2; } set{ m_equipValue2 = value; } }

		[SerializeField]
		protected int m_sale_TP;
		public int sale_TP{ get{ return m_sale_TP; } set{ m_sale_TP = value; } }

		[SerializeField]
		protected int m_sale_Jewel;
		public int sale_Jewel{ get{ return m_sale_Jewel; } set{ m_sale_Jewel = value; } }

		[SerializeField]
		protected int m_procFlag;
		public int procFlag{ get{ return m_procFlag; } set{ m_procFlag = value; } }

		[SerializeField]
		protected int m_grade_group_id;
		public int grade_group_id{ get{ return m_grade_group_id; } set{ m_grade_group_id = value; } }

		[SerializeField]
		protected int m_grade_lv;
		public int grade_lv{ get{ return m_grade_lv; } set{ m_grade_lv = value; } }

		[SerializeField]
		protected int m_sale_high_rank_item_quantity;
		public int sale_high_rank_item_quantity{ get{ return m_sale_high_rank_item_quantity; } set{ m_sale_high_rank_item_quantity = value; } }

		[SerializeField]
		protected int m_sale_low_rank_item_quantity;
		public int sale_low_rank_item_quantity{ get{ return m_sale_low_rank_item_quantity; } set{ m_sale_low_rank_item_quantity = value; } }

		/// <summary>
		/// Only the taste array is created here. The other fields keep their defaults (0, or null
		/// for the name) until Make or a setter assigns them.
		/// </summary>
		public DbCostume()
		{
			m_taste = new int[tasteCount];
		}

		/// <summary>
		/// Each DbLoader call reads from bytes at current, and because current is passed by ref,
		/// every read continues from the point the previous read reached. After the call returns,
		/// current stands just past this record, so a caller can hand the same cursor to the next
		/// object's Make. Reordering or skipping a line here shifts every later field and misreads
		/// the rest of the buffer.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_costume_id = DbLoader.GetInt(bytes, ref current);
			// The name is read with GetString, so the cursor moves by however much that call
			// consumes before training_id is read.
			m_costume_name = DbLoader.GetString(bytes, ref current);
			m_training_id = DbLoader.GetInt(bytes, ref current);
			m_training_item_id = DbLoader.GetInt(bytes, ref current);
			m_skill_id = DbLoader.GetInt(bytes, ref current);
			m_max_lv = DbLoader.GetInt(bytes, ref current);
			m_equip1 = DbLoader.GetInt(bytes, ref current);
			m_equip2 = DbLoader.GetInt(bytes, ref current);
			m_rarity = DbLoader.GetInt(bytes, ref current);
			m_owner_id = DbLoader.GetInt(bytes, ref current);
			m_bodyAssetId = DbLoader.GetInt(bytes, ref current);
			m_headAssetId = DbLoader.GetInt(bytes, ref current);
			m_accessoryNode = DbLoader.GetShort(bytes, ref current);
			m_passiveSkill = DbLoader.GetInt(bytes, ref current);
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
			// This fills the array that already exists, slots 0 to 19 in order, and reads exactly
			// tasteCount ints whatever was stored before.
			for (int i = 0; i < tasteCount; ++i) m_taste[i] = DbLoader.GetInt(bytes, ref current);
			m_equipValue1 = DbLoader.GetInt(bytes, ref current);
			m_equipValue2 = DbLoader.GetInt(bytes, ref current);
			m_sale_TP = DbLoader.GetInt(bytes, ref current);
			m_sale_Jewel = DbLoader.GetInt(bytes, ref current);
			m_procFlag = DbLoader.GetInt(bytes, ref current);
			m_grade_group_id = DbLoader.GetInt(bytes, ref current);
			m_grade_lv = DbLoader.GetInt(bytes, ref current);
			m_sale_high_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
			// This is the final field of the record, so the cursor now points at whatever follows
			// it in the buffer.
			m_sale_low_rank_item_quantity = DbLoader.GetInt(bytes, ref current);
		}
	}
}
