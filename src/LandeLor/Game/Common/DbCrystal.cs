/*
 * Loads a crystal record from a binary buffer: an int id, a name string, then three ints. The
 * fields are read in declaration order through a cursor that is passed by ref.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbCrystal
	{
		[SerializeField]
		protected int m_crystal_id;
		public int crystal_id{ get{ return m_crystal_id; } set{ m_crystal_id = value; } }

		[SerializeField]
		protected string m_crystal_name;
		public string crystal_name{ get{ return m_crystal_name; } set{ m_crystal_name = value; } }

		[SerializeField]
		protected int m_crystal_type;
		public int crystal_type{ get{ return m_crystal_type; } set{ m_crystal_type = value; } }

		[SerializeField]
		protected int m_crystal_rank;
		public int crystal_rank{ get{ return m_crystal_rank; } set{ m_crystal_rank = value; } }

		[SerializeField]
		protected int m_value;
		public int value{ get{ return m_value; } set{ m_value = value; } }

		/// <summary>
		/// Each DbLoader call moves current forward, so on return current points just past this
		/// record. The value field is read last.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_crystal_id = DbLoader.GetInt(bytes, ref current);
			m_crystal_name = DbLoader.GetString(bytes, ref current);
			m_crystal_type = DbLoader.GetInt(bytes, ref current);
			m_crystal_rank = DbLoader.GetInt(bytes, ref current);
			m_value = DbLoader.GetInt(bytes, ref current);
		}
	}
}
