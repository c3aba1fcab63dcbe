/*
 * Holds one row of the character table: an ID, a name and a type number, then seven stat groups,
 * then a skill number, four initial equipment IDs and five presentation values. Each stat group
 * holds a rate, a lower bound and an upper bound. Make fills all 34 fields from a byte buffer in
 * declaration order through one cursor passed by reference. Only the name is read as a string;
 * every other field is read as an int. The public properties read and write the backing fields
 * directly and check nothing, so the ranges noted in the field comments are not enforced here.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// キャラクターDB
	/// </summary>
	[Serializable]
	public class DbCharacter
	{
		/// <summary>
		/// キャラクターID
		/// </summary>
		[SerializeField]
		private int m_character_id;
		/// <summary>
		/// Filled by the first read in Make. Changing it through the setter afterwards changes only
		/// this object's value.
		/// </summary>
		public int character_id
		{
			set
			{
				m_character_id = value;
			}

			get
			{
				return m_character_id;
			}
		}
		/// <summary>
		/// キャラクター名
		/// </summary>
		[SerializeField]
		private string m_character_name;
		public string character_name
		{
			set
			{
				m_character_name = value;
			}

			get
			{
				return m_character_name;
			}
		}
		/// <summary>
		/// 登場機体(1～5)-master_disc.type
		/// </summary>
		[SerializeField]
		private int m_disc_type;
		/// <summary>
		/// The 1～5 range in the comment is checked neither by the setter nor by Make; any int read
		/// is stored.
		/// </summary>
		public int disc_type
		{
			set
			{
				m_disc_type = value;
			}

			get
			{
				return m_disc_type;
			}
		}
		/// <summary>
		/// HP補正率
		/// </summary>
		[SerializeField]
		private int m_rate_hp;
		/// <summary>
		/// Each stat group from here to max_fov follows one pattern: rate, then lower bound, then
		/// upper bound, and Make reads them consecutively in that order. The groups run hp, attack,
		/// defense, evasion, reload, precision and fov. This class stores the three numbers
		/// separately and never compares them, so a row with min greater than max is kept as it is.
		/// </summary>
		public int rate_hp
		{
			set
			{
				m_rate_hp = value;
			}

			get
			{
				return m_rate_hp;
			}
		}
		/// <summary>
		/// HP下限
		/// </summary>
		[SerializeField]
		private int m_min_hp;
		public int min_hp
		{
			set
			{
				m_min_hp = value;
			}

			get
			{
				return m_min_hp;
			}
		}
		/// <summary>
		/// HP上限
		/// </summary>
		[SerializeField]
		private int m_max_hp;
		public int max_hp
		{
			set
			{
				m_max_hp = value;
			}

			get
			{
				return m_max_hp;
			}
		}
		/// <summary>
		/// 攻撃成功度補正率
		/// </summary>
		[SerializeField]
		private int m_rate_attack;
		public int rate_attack
		{
			set
			{
				m_rate_attack = value;
			}

			get
			{
				return m_rate_attack;
			}
		}
		/// <summary>
		/// 攻撃成功度下限
		/// </summary>
		[SerializeField]
		private int m_min_attack;
		public int min_attack
		{
			set
			{
				m_min_attack = value;
			}

			get
			{
				return m_min_attack;
			}
		}
		/// <summary>
		/// 攻撃成功度上限
		/// </summary>
		[SerializeField]
		private int m_max_attack;
		public int max_attack
		{
			set
			{
				m_max_attack = value;
			}

			get
			{
				return m_max_attack;
			}
		}
		/// <summary>
		/// 防御度補正率
		/// </summary>
		[SerializeField]
		private int m_rate_defense;
		public int rate_defense
		{
			set
			{
				m_rate_defense = value;
			}

			get
			{
				return m_rate_defense;
			}
		}
		/// <summary>
		/// 防御度下限
		/// </summary>
		[SerializeField]
		private int m_min_defense;
		public int min_defense
		{
			set
			{
				m_min_defense = value;
			}

			get
			{
				return m_min_defense;
			}
		}
		/// <summary>
		/// 防御度上限
		/// </summary>
		[SerializeField]
		private int m_max_defense;
		public int max_defense
		{
			set
			{
				m_max_defense = value;
			}

			get
			{
				return m_max_defense;
			}
		}
		/// <summary>
		/// 回避度補正率
		/// </summary>
		[SerializeField]
		private int m_rate_evasion;
		public int rate_evasion
		{
			set
			{
				m_rate_evasion = value;
			}

			get
			{
				return m_rate_evasion;
			}
		}
		/// <summary>
		/// 回避度下限
		/// </summary>
		[SerializeField]
		private int m_min_evasion;
		public int min_evasion
		{
			set
			{
				m_min_evasion = value;
			}

			get
			{
				return m_min_evasion;
			}
		}
		/// <summary>
		/// 回避度上限
		/// </summary>
		[SerializeField]
		private int m_max_evasion;
		public int max_evasion
		{
			set
			{
				m_max_evasion = value;
			}

			get
			{
				return m_max_evasion;
			}
		}
		/// <summary>
		/// リロード速度補正率
		/// </summary>
		[SerializeField]
		private int m_rate_reload;
		public int rate_reload
		{
			set
			{
				m_rate_reload = value;
			}

			get
			{
				return m_rate_reload;
			}
		}
		/// <summary>
		/// リロード速度下限
		/// </summary>
		[SerializeField]
		private int m_min_reload;
		public int min_reload
		{
			set
			{
				m_min_reload = value;
			}

			get
			{
				return m_min_reload;
			}
		}
		/// <summary>
		/// リロード速度上限
		/// </summary>
		[SerializeField]
		private int m_max_reload;
		public int max_reload
		{
			set
			{
				m_max_reload = value;
			}

			get
			{
				return m_max_reload;
			}
		}
		/// <summary>
		/// 精密作業補正率
		/// </summary>
		[SerializeField]
		private int m_rate_precision;
		public int rate_precision
		{
			set
			{
				m_rate_precision = value;
			}

			get
			{
				return m_rate_precision;
			}
		}
		/// <summary>
		/// 精密作業下限
		/// </summary>
		[SerializeField]
		private int m_min_precision;
		public int min_precision
		{
			set
			{
				m_min_precision = value;
			}

			get
			{
				return m_min_precision;
			}
		}
		/// <summary>
		/// 精密作業上限
		/// </summary>
		[SerializeField]
		private int m_max_precision;
		public int max_precision
		{
			set
			{
				m_max_precision = value;
			}

			get
			{
				return m_max_precision;
			}
		}
		/// <summary>
		/// 視野補正率
		/// </summary>
		[SerializeField]
		private int m_rate_fov;
		public int rate_fov
		{
			set
			{
				m_rate_fov = value;
			}

			get
			{
				return m_rate_fov;
			}
		}
		/// <summary>
		/// 視野下限
		/// </summary>
		[SerializeField]
		private int m_min_fov;
		public int min_fov
		{
			set
			{
				m_min_fov = value;
			}

			get
			{
				return m_min_fov;
			}
		}
		/// <summary>
		/// 視野上限
		/// </summary>
		[SerializeField]
		private int m_max_fov;
		public int max_fov
		{
			set
			{
				m_max_fov = value;
			}

			get
			{
				return m_max_fov;
			}
		}
		/// <summary>
		/// スキル特性
		/// </summary>
		[SerializeField]
		private int m_skill_id;
		/// <summary>
		/// Read immediately after max_fov and before the four initial equipment IDs.
		/// </summary>
		public int skill_id
		{
			set
			{
				m_skill_id = value;
			}

			get
			{
				return m_skill_id;
			}
		}
		/// <summary>
		/// 初期装備武器-master_weapon.weapon.id
		/// </summary>
		[SerializeField]
		private int m_initial_weapon_id;
		/// <summary>
		/// This and the next three fields hold plain ID numbers. This class does no lookup into the
		/// tables named in their comments, so an ID with no matching row is stored without error.
		/// </summary>
		public int initial_weapon_id
		{
			set
			{
				m_initial_weapon_id = value;
			}

			get
			{
				return m_initial_weapon_id;
			}
		}
		/// <summary>
		/// 初期装備コスチューム-master_costume.costume.id
		/// </summary>
		[SerializeField]
		private int m_initial_costume_id;
		public int initial_costume_id
		{
			set
			{
				m_initial_costume_id = value;
			}

			get
			{
				return m_initial_costume_id;
			}
		}
		/// <summary>
		/// 初期装備アクセサリ-master_accessory.accessory.id
		/// </summary>
		[SerializeField]
		private int m_initial_accessory_id;
		public int initial_accessory_id
		{
			set
			{
				m_initial_accessory_id = value;
			}

			get
			{
				return m_initial_accessory_id;
			}
		}
		/// <summary>
		/// 初期装備ウィング-master_wing.wing.id
		/// </summary>
		[SerializeField]
		private int m_initial_wing_id;
		public int initial_wing_id
		{
			set
			{
				m_initial_wing_id = value;
			}

			get
			{
				return m_initial_wing_id;
			}
		}
		/// <summary>
		/// バストサイズ
		/// </summary>
		[SerializeField]
		private int m_bustSize;
		/// <summary>
		/// bustSize, clothSize, shotResponse, initialPosition and personality are the last five
		/// reads in Make, in that order, after initial_wing_id.
		/// </summary>
		public int bustSize
		{
			set
			{
				m_bustSize = value;
			}

			get
			{
				return m_bustSize;
			}
		}
		/// <summary>
		/// 衣装サイズ
		/// </summary>
		[SerializeField]
		private int m_clothSize;
		public int clothSize
		{
			set
			{
				m_clothSize = value;
			}

			get
			{
				return m_clothSize;
			}
		}
		/// <summary>
		/// 被弾反応
		/// </summary>
		[SerializeField]
		private int m_shotResponse;
		public int shotResponse
		{
			set
			{
				m_shotResponse = value;
			}

			get
			{
				return m_shotResponse;
			}
		}
		/// <summary>
		/// 基本表示位置
		/// </summary>
		[SerializeField]
		private int m_initialPosition;
		public int initialPosition
		{
			set
			{
				m_initialPosition = value;
			}

			get
			{
				return m_initialPosition;
			}
		}
		/// <summary>
		/// 典型性格
		/// </summary>
		[SerializeField]
		private int m_personality;
		public int personality
		{
			set
			{
				m_personality = value;
			}

			get
			{
				return m_personality;
			}
		}
		/// <summary>
		/// Reads 34 values field by field in declaration order. The second read is the only
		/// GetString call, and the other 33 are GetInt calls. Every call shares current by
		/// reference, so inserting, removing or reordering one line shifts every later field onto
		/// another field's data, and this method raises no error when that happens. For example,
		/// swapping the min_hp and max_hp lines would store each row's lower bound as max_hp and
		/// its upper bound as min_hp.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_character_id = DbLoader.GetInt(bytes, ref current);
			m_character_name = DbLoader.GetString(bytes, ref current);
			m_disc_type = DbLoader.GetInt(bytes, ref current);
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
			m_skill_id = DbLoader.GetInt(bytes, ref current);
			m_initial_weapon_id = DbLoader.GetInt(bytes, ref current);
			m_initial_costume_id = DbLoader.GetInt(bytes, ref current);
			m_initial_accessory_id = DbLoader.GetInt(bytes, ref current);
			m_initial_wing_id = DbLoader.GetInt(bytes, ref current);
			m_bustSize = DbLoader.GetInt(bytes, ref current);
			m_clothSize = DbLoader.GetInt(bytes, ref current);
			m_shotResponse = DbLoader.GetInt(bytes, ref current);
			m_initialPosition = DbLoader.GetInt(bytes, ref current);
			m_personality = DbLoader.GetInt(bytes, ref current);
		}
	}
}
