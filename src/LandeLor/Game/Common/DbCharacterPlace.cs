/*
 * Holds one row of a character-placement table: a place number and 21 integer rates. Make reads
 * them in sequence into an array that the constructor allocates.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// キャラクター配置場所DB
	/// </summary>
	[Serializable]
	public class DbCharacterPlace
	{
		/// <summary>
	    /// 21件
	    /// </summary>
		public const int RateCount = 21;
		/// <summary>
		/// 配置場所-master_character_place.id
		/// </summary>
		[SerializeField]
		private int m_Place;
		public int Place
		{
			set
			{
				m_Place = value;
			}

			get
			{
				return m_Place;
			}
		}
		[SerializeField]
		private int[] m_Rate;
		/// <summary>
		/// Has no setter, but the array returned is the live one, so writing into it, or calling
		/// SetRate with an index from 0 to 20, changes this record.
		/// </summary>
		public int[] Rate
		{
			get
			{
				return m_Rate;
			}
		}
		public int GetRate(int index) { return m_Rate[index]; }
		public void SetRate(int index, int value) { m_Rate[index] = value; }
		public DbCharacterPlace()
		{
			m_Rate = new int[RateCount];
		}
		/// <summary>
		/// Reads Place first, then 21 GetInt calls fill m_Rate from index 0 to 20 through the
		/// shared cursor.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_Place = DbLoader.GetInt(bytes, ref current);
			for (int i = 0;i < RateCount;++i)
			{
				m_Rate[i] = DbLoader.GetInt(bytes, ref current);
			}
		}
	}
}
