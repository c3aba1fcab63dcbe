/*
 * Holds one training record: three ints, six arrays of three ints each, and a final event_id. Make
 * fills them from a byte buffer in that order through one shared cursor, 22 ints in all (3 + 6 × 3
 * + 1). The constructor allocates the arrays once, and they are exposed both as live references
 * and through indexed Get/Set methods.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbTraining
	{
		public int training_id
		{
			get
			{
				return this.m_training_id;
			}
			set
			{
				this.m_training_id = value;
			}
		}
		public int cost
		{
			get
			{
				return this.m_cost;
			}
			set
			{
				this.m_cost = value;
			}
		}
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
		/// <summary>
		/// Returns the array itself, so writes through it change this record. Without a setter, the
		/// reference cannot be swapped.
		/// </summary>
		public int[] power
		{
			get
			{
				return this.m_power;
			}
		}
		/// <summary>
		/// Valid indexes are 0 to 2, here and for every other three-entry array; any other index
		/// throws IndexOutOfRangeException.
		/// </summary>
		public int GetPower(int index)
		{
			return this.m_power[index];
		}
		public void SetPower(int index, int value)
		{
			this.m_power[index] = value;
		}
		public int[] physical
		{
			get
			{
				return this.m_physical;
			}
		}
		public int GetPhysical(int index)
		{
			return this.m_physical[index];
		}
		public void SetPhysical(int index, int value)
		{
			this.m_physical[index] = value;
		}
		public int[] mental
		{
			get
			{
				return this.m_mental;
			}
		}
		public int GetMental(int index)
		{
			return this.m_mental[index];
		}
		public void SetMental(int index, int value)
		{
			this.m_mental[index] = value;
		}
		public int[] girl_power
		{
			get
			{
				return this.m_girl_power;
			}
		}
		public int GetGirl_power(int index)
		{
			return this.m_girl_power[index];
		}
		public void SetGirl_power(int index, int value)
		{
			this.m_girl_power[index] = value;
		}
		public int[] exp
		{
			get
			{
				return this.m_exp;
			}
		}
		public int GetExp(int index)
		{
			return this.m_exp[index];
		}
		public void SetExp(int index, int value)
		{
			this.m_exp[index] = value;
		}
		public int[] emission
		{
			get
			{
				return this.m_emission;
			}
		}
		public int GetEmission(int index)
		{
			return this.m_emission[index];
		}
		public void SetEmission(int index, int value)
		{
			this.m_emission[index] = value;
		}
		public int event_id
		{
			get
			{
				return this.m_event_id;
			}
			set
			{
				this.m_event_id = value;
			}
		}
		/// <summary>
		/// Call order fixes the layout: training_id, cost, skill_id, then all three power values,
		/// all three physical values, and so on through emission, with event_id last. Each block is
		/// read whole before the next starts, so values are not interleaved by index.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			this.m_training_id = DbLoader.GetInt(bytes, ref current);
			this.m_cost = DbLoader.GetInt(bytes, ref current);
			this.m_skill_id = DbLoader.GetInt(bytes, ref current);
			for (int i = 0; i < 3; i++)
			{
				this.m_power[i] = DbLoader.GetInt(bytes, ref current);
			}
			for (int j = 0; j < 3; j++)
			{
				this.m_physical[j] = DbLoader.GetInt(bytes, ref current);
			}
			for (int k = 0; k < 3; k++)
			{
				this.m_mental[k] = DbLoader.GetInt(bytes, ref current);
			}
			for (int l = 0; l < 3; l++)
			{
				this.m_girl_power[l] = DbLoader.GetInt(bytes, ref current);
			}
			for (int m = 0; m < 3; m++)
			{
				this.m_exp[m] = DbLoader.GetInt(bytes, ref current);
			}
			for (int n = 0; n < 3; n++)
			{
				this.m_emission[n] = DbLoader.GetInt(bytes, ref current);
			}
			// Read after the eighteen array ints, so it sits at the end of the record rather than
			// next to the other scalar ids.
			this.m_event_id = DbLoader.GetInt(bytes, ref current);
		}
		[SerializeField]
		private int m_training_id;
		[SerializeField]
		private int m_cost;
		[SerializeField]
		private int m_skill_id;
		[SerializeField]
		private int[] m_power;
		[SerializeField]
		private int[] m_physical;
		[SerializeField]
		private int[] m_mental;
		[SerializeField]
		private int[] m_girl_power;
		[SerializeField]
		private int[] m_exp;
		[SerializeField]
		private int[] m_emission;
		[SerializeField]
		private int m_event_id;
		/// <summary>
		/// These counts match the literal 3 used in the constructor and in the loops in Make. The
		/// loops do not read these constants, so a size change must be made in each place.
		/// </summary>
		public const int powerCount = 3;
		public const int physicalCount = 3;
		public const int mentalCount = 3;
		public const int girl_powerCount = 3;
		public const int expCount = 3;
		public const int emissionCount = 3;
		public DbTraining()
		{
			this.m_power = new int[3];
			this.m_physical = new int[3];
			this.m_mental = new int[3];
			this.m_girl_power = new int[3];
			this.m_exp = new int[3];
			this.m_emission = new int[3];
		}
	}
}
