/*
 * Holds one skill record read from a byte buffer: three ints, four shorts, and three short arrays
 * of 6, 6 and 5 entries. Make fills every field by passing one cursor through DbLoader calls. The
 * properties and the indexed Get/Set methods then read or change the stored values. The class is
 * marked serializable and its private fields carry SerializeField, so Unity can store the record.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbSkill
	{
		public int skill_id
		{
			get
			{
				return this.m_skill_id;
			}
			set
			{
				this.m_skill_id = value;
			}
		}
		public int skill_type
		{
			get
			{
				return this.m_skill_type;
			}
			set
			{
				this.m_skill_type = value;
			}
		}
		public int rarity
		{
			get
			{
				return this.m_rarity;
			}
			set
			{
				this.m_rarity = value;
			}
		}
		public short conditionTarget
		{
			get
			{
				return this.m_conditionTarget;
			}
			set
			{
				this.m_conditionTarget = value;
			}
		}
		public short condition
		{
			get
			{
				return this.m_condition;
			}
			set
			{
				this.m_condition = value;
			}
		}
		public short compareValue
		{
			get
			{
				return this.m_compareValue;
			}
			set
			{
				this.m_compareValue = value;
			}
		}
		public short effectTarget
		{
			get
			{
				return this.m_effectTarget;
			}
			set
			{
				this.m_effectTarget = value;
			}
		}
		/// <summary>
		/// Returns the live array, not a copy, so callers can change its six entries. There is no
		/// setter, so the array instance stays the one the constructor made.
		/// </summary>
		public short[] effect1
		{
			get
			{
				return this.m_effect1;
			}
		}
		/// <summary>
		/// The index must be 0 to 5; any other value throws IndexOutOfRangeException from the array
		/// access.
		/// </summary>
		public short GetEffect1(int index)
		{
			return this.m_effect1[index];
		}
		public void SetEffect1(int index, short value)
		{
			this.m_effect1[index] = value;
		}
		public short[] effect2
		{
			get
			{
				return this.m_effect2;
			}
		}
		public short GetEffect2(int index)
		{
			return this.m_effect2[index];
		}
		public void SetEffect2(int index, short value)
		{
			this.m_effect2[index] = value;
		}
		public short[] time
		{
			get
			{
				return this.m_time;
			}
		}
		public short GetTime(int index)
		{
			return this.m_time[index];
		}
		public void SetTime(int index, short value)
		{
			this.m_time[index] = value;
		}
		/// <summary>
		/// Reads fields in the order they sit in the data: skill_id, skill_type, rarity, then the
		/// four shorts, then 6 + 6 + 5 shorts for the arrays, which is 21 shorts after the 3 ints.
		/// All calls share one cursor, so swapping any two of them puts values in the wrong fields.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			this.m_skill_id = DbLoader.GetInt(bytes, ref current);
			this.m_skill_type = DbLoader.GetInt(bytes, ref current);
			this.m_rarity = DbLoader.GetInt(bytes, ref current);
			this.m_conditionTarget = DbLoader.GetShort(bytes, ref current);
			this.m_condition = DbLoader.GetShort(bytes, ref current);
			this.m_compareValue = DbLoader.GetShort(bytes, ref current);
			this.m_effectTarget = DbLoader.GetShort(bytes, ref current);
			// Writes into the arrays the constructor allocated rather than creating new ones.
			for (int i = 0; i < 6; i++)
			{
				this.m_effect1[i] = DbLoader.GetShort(bytes, ref current);
			}
			for (int j = 0; j < 6; j++)
			{
				this.m_effect2[j] = DbLoader.GetShort(bytes, ref current);
			}
			for (int k = 0; k < 5; k++)
			{
				this.m_time[k] = DbLoader.GetShort(bytes, ref current);
			}
		}
		[SerializeField]
		private int m_skill_id;
		[SerializeField]
		private int m_skill_type;
		[SerializeField]
		private int m_rarity;
		[SerializeField]
		private short m_conditionTarget;
		[SerializeField]
		private short m_condition;
		[SerializeField]
		private short m_compareValue;
		[SerializeField]
		private short m_effectTarget;
		[SerializeField]
		private short[] m_effect1;
		[SerializeField]
		private short[] m_effect2;
		[SerializeField]
		private short[] m_time;
		/// <summary>
		/// The constructor and Make spell these sizes as literals, so a change of size has to be
		/// made in all three places.
		/// </summary>
		public const int effect1Count = 6;
		public const int effect2Count = 6;
		public const int timeCount = 5;
		public DbSkill()
		{
			this.m_effect1 = new short[6];
			this.m_effect2 = new short[6];
			this.m_time = new short[5];
		}
	}
}
