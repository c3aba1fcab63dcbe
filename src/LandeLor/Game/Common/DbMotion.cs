/*
 * Loads a motion record made of an int id, a name string and an int flag, read in that order from
 * a binary buffer through a cursor passed by ref.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbMotion
	{
		[SerializeField]
		protected int m_motion_id;
		public int motion_id{ get{ return m_motion_id; } set{ m_motion_id = value; } }

		[SerializeField]
		protected string m_motion_name;
		public string motion_name{ get{ return m_motion_name; } set{ m_motion_name = value; } }

		[SerializeField]
		protected int m_weapon_flag;
		public int weapon_flag{ get{ return m_weapon_flag; } set{ m_weapon_flag = value; } }

		public void Make(byte[] bytes, ref int current)
		{
			m_motion_id = DbLoader.GetInt(bytes, ref current);
			m_motion_name = DbLoader.GetString(bytes, ref current);
			// This is the last field, so on return current points past this record.
			m_weapon_flag = DbLoader.GetInt(bytes, ref current);
		}
	}
}
