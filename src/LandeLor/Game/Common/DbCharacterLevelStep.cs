/*
 * Holds one row of a per-character level-step table: a character ID followed by five groups
 * (skill, effort, exp, hp, def). Each group holds a rate, a lower bound and an upper bound. Make
 * fills all 16 int fields from a byte buffer in declaration order through a cursor passed by
 * reference.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// キャラクターレベル段階DB
	/// </summary>
	[Serializable]
	public class DbCharacterLevelStep
	{
		/// <summary>
		/// キャラクターID
		/// </summary>
		[SerializeField]
		private int m_character_id;
		/// <summary>
		/// Shares its name with DbCharacter.character_id, but this class holds only the number and
		/// does no lookup.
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
		/// スキル補正率
		/// </summary>
		[SerializeField]
		private int m_rate_skill;
		/// <summary>
		/// Every group from here to max_def is laid out rate, min, max. Nothing in this class
		/// compares min with max or applies the rate.
		/// </summary>
		public int rate_skill
		{
			set
			{
				m_rate_skill = value;
			}

			get
			{
				return m_rate_skill;
			}
		}
		/// <summary>
		/// スキル下限
		/// </summary>
		[SerializeField]
		private int m_min_skill;
		public int min_skill
		{
			set
			{
				m_min_skill = value;
			}

			get
			{
				return m_min_skill;
			}
		}
		/// <summary>
		/// スキル上限
		/// </summary>
		[SerializeField]
		private int m_max_skill;
		public int max_skill
		{
			set
			{
				m_max_skill = value;
			}

			get
			{
				return m_max_skill;
			}
		}
		/// <summary>
		/// 筋力補正率
		/// </summary>
		[SerializeField]
		private int m_rate_effort;
		public int rate_effort
		{
			set
			{
				m_rate_effort = value;
			}

			get
			{
				return m_rate_effort;
			}
		}
		/// <summary>
		/// 筋力下限
		/// </summary>
		[SerializeField]
		private int m_min_effort;
		public int min_effort
		{
			set
			{
				m_min_effort = value;
			}

			get
			{
				return m_min_effort;
			}
		}
		/// <summary>
		/// 筋力上限
		/// </summary>
		[SerializeField]
		private int m_max_effort;
		public int max_effort
		{
			set
			{
				m_max_effort = value;
			}

			get
			{
				return m_max_effort;
			}
		}
		/// <summary>
		/// 経験値補正率
		/// </summary>
		[SerializeField]
		private int m_rate_exp;
		/// <summary>
		/// The exp group sits between effort and hp, so Make reads it as the eighth to tenth
		/// values.
		/// </summary>
		public int rate_exp
		{
			set
			{
				m_rate_exp = value;
			}

			get
			{
				return m_rate_exp;
			}
		}
		/// <summary>
		/// 経験値下限
		/// </summary>
		[SerializeField]
		private int m_min_exp;
		public int min_exp
		{
			set
			{
				m_min_exp = value;
			}

			get
			{
				return m_min_exp;
			}
		}
		/// <summary>
		/// 経験値上限
		/// </summary>
		[SerializeField]
		private int m_max_exp;
		public int max_exp
		{
			set
			{
				m_max_exp = value;
			}

			get
			{
				return m_max_exp;
			}
		}
		/// <summary>
		/// HP補正率
		/// </summary>
		[SerializeField]
		private int m_rate_hp;
		/// <summary>
		/// The hp group here is separate from DbCharacter's rate_hp, min_hp and max_hp; this class
		/// neither reads nor changes those.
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
		/// 耐久性補正率
		/// </summary>
		[SerializeField]
		private int m_rate_def;
		public int rate_def
		{
			set
			{
				m_rate_def = value;
			}

			get
			{
				return m_rate_def;
			}
		}
		/// <summary>
		/// 耐久性下限
		/// </summary>
		[SerializeField]
		private int m_min_def;
		public int min_def
		{
			set
			{
				m_min_def = value;
			}

			get
			{
				return m_min_def;
			}
		}
		/// <summary>
		/// 耐久性上限
		/// </summary>
		[SerializeField]
		private int m_max_def;
		public int max_def
		{
			set
			{
				m_max_def = value;
			}

			get
			{
				return m_max_def;
			}
		}
		/// <summary>
		/// Performs exactly 16 GetInt calls and no string reads, so each row's data in the buffer
		/// must be 16 integers in this order. Because current is shared by reference, dropping one
		/// read would make every later field take the value meant for the next one. For example,
		/// dropping the rate_effort read would give rate_effort the value meant for min_effort, and
		/// max_def would take whatever follows the row.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_character_id = DbLoader.GetInt(bytes, ref current);
			m_rate_skill = DbLoader.GetInt(bytes, ref current);
			m_min_skill = DbLoader.GetInt(bytes, ref current);
			m_max_skill = DbLoader.GetInt(bytes, ref current);
			m_rate_effort = DbLoader.GetInt(bytes, ref current);
			m_min_effort = DbLoader.GetInt(bytes, ref current);
			m_max_effort = DbLoader.GetInt(bytes, ref current);
			m_rate_exp = DbLoader.GetInt(bytes, ref current);
			m_min_exp = DbLoader.GetInt(bytes, ref current);
			m_max_exp = DbLoader.GetInt(bytes, ref current);
			m_rate_hp = DbLoader.GetInt(bytes, ref current);
			m_min_hp = DbLoader.GetInt(bytes, ref current);
			m_max_hp = DbLoader.GetInt(bytes, ref current);
			m_rate_def = DbLoader.GetInt(bytes, ref current);
			m_min_def = DbLoader.GetInt(bytes, ref current);
			m_max_def = DbLoader.GetInt(bytes, ref current);
		}
	}
}
