/*
 * Holds one row of a call-line probability table: a character number followed by 21 string
 * targets. Make reads them in sequence from a byte buffer into an array that the constructor
 * allocates.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 呼び出しセリフ確率DB
	/// </summary>
	[Serializable]
	public class DbCall
	{
		/// <summary>
	    /// 21件
	    /// </summary>
		public const int TargetCount = 21;
		/// <summary>
		/// キャラ
		/// </summary>
		[SerializeField]
		private int m_Chara;
		public int Chara
		{
			set
			{
				m_Chara = value;
			}

			get
			{
				return m_Chara;
			}
		}
		[SerializeField]
		private string[] m_Target;
		/// <summary>
		/// Has no setter; callers change the array only through SetTarget or by writing into the
		/// returned reference.
		/// </summary>
		public string[] Target
		{
			get
			{
				return m_Target;
			}
		}
		public string GetTarget(int index) { return m_Target[index]; }
		public void SetTarget(int index, string value) { m_Target[index] = value; }
		public DbCall()
		{
			m_Target = new string[TargetCount];
		}
		/// <summary>
		/// Reads Chara first, then fills indexes 0 to 20 in order with one GetString call each,
		/// through the shared cursor.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_Chara = DbLoader.GetInt(bytes, ref current);
			for (int i = 0;i < TargetCount;++i)
			{
				m_Target[i] = DbLoader.GetString(bytes, ref current);
			}
		}
	}
}
