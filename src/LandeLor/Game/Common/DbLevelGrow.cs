/*
 * Loads one level-growth row: an int level followed by 21 floats read into an array that the
 * constructor allocates.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbLevelGrow
	{
		public const int rateCount = 21;

		[SerializeField]
		protected int m_lv;
		public int lv{ get{ return m_lv; } set{ m_lv = value; } }

		[SerializeField]
		protected float[] m_rate;
		public float[] rate { get{ return m_rate; } }
		public float GetRate(int index) { return m_rate[index]; }
		public void SetRate(int index, float value) { m_rate[index] = value; }

		public DbLevelGrow()
		{
			m_rate = new float[rateCount];
		}

		public void Make(byte[] bytes, ref int current)
		{
			m_lv = DbLoader.GetInt(bytes, ref current);
			// This reads exactly rateCount floats into slots 0 to 20. GetRate and SetRate throw
			// for any index outside that range.
			for (int i = 0; i < rateCount; ++i) m_rate[i] = DbLoader.GetFloat(bytes, ref current);
		}
	}
}
