/*
 * Loads a motion alias record made of one alias string followed by exactly 21 name strings, which
 * fill an array allocated in the constructor.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbEventMotionAlias
	{
		/// <summary>
		/// This constant sizes m_NameList and sets how many strings Make reads. GetNameList and
		/// SetNameList throw for any index outside 0 to 20.
		/// </summary>
		public const int NameListCount = 21;

		[SerializeField]
		protected string m_Alias;

		public string Alias
		{
			get
			{
				return this.m_Alias;
			}
			set
			{
				this.m_Alias = value;
			}
		}

		[SerializeField]
		protected string[] m_NameList;

		public string[] NameList
		{
			get
			{
				return this.m_NameList;
			}
		}

		public string GetNameList(int index)
		{
			return this.m_NameList[index];
		}

		public void SetNameList(int index, string value)
		{
			this.m_NameList[index] = value;
		}

		public DbEventMotionAlias()
		{
			this.m_NameList = new string[NameListCount];
		}

		public void Make(byte[] bytes, ref int current)
		{
			this.m_Alias = DbLoader.GetString(bytes, ref current);
			// Every slot is overwritten in order, so each call to Make replaces the entire list.
			for (int i = 0; i < NameListCount; ++i)
			{
				this.m_NameList[i] = DbLoader.GetString(bytes, ref current);
			}
		}
	}
}
