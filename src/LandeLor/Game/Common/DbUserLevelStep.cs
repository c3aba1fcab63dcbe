/*
 * Holds four ints, type, rate, min and max, which Make reads in that order from one shared cursor.
 * Plain get/set properties expose them.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbUserLevelStep
	{
		public int type
		{
			get
			{
				return this.m_type;
			}
			set
			{
				this.m_type = value;
			}
		}
		public int rate
		{
			get
			{
				return this.m_rate;
			}
			set
			{
				this.m_rate = value;
			}
		}
		public int min
		{
			get
			{
				return this.m_min;
			}
			set
			{
				this.m_min = value;
			}
		}
		public int max
		{
			get
			{
				return this.m_max;
			}
			set
			{
				this.m_max = value;
			}
		}
		/// <summary>
		/// Values are stored exactly as read; nothing here checks that min is at most max or that
		/// rate falls in any range.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			this.m_type = DbLoader.GetInt(bytes, ref current);
			this.m_rate = DbLoader.GetInt(bytes, ref current);
			this.m_min = DbLoader.GetInt(bytes, ref current);
			this.m_max = DbLoader.GetInt(bytes, ref current);
		}
		[SerializeField]
		private int m_type;
		[SerializeField]
		private int m_rate;
		[SerializeField]
		private int m_min;
		[SerializeField]
		private int m_max;
	}
}
