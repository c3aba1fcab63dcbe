/*
 * Loads a daily mission record made of an id, a priority and a name, read from a binary buffer
 * through a cursor passed by ref.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbDailyMission
	{
		[SerializeField]
		protected int m_mission_id;
		public int mission_id{ get{ return m_mission_id; } set{ m_mission_id = value; } }

		[SerializeField]
		protected int m_priority;
		public int priority{ get{ return m_priority; } set{ m_priority = value; } }

		[SerializeField]
		protected string m_mission_name;
		public string mission_name{ get{ return m_mission_name; } set{ m_mission_name = value; } }

		public void Make(byte[] bytes, ref int current)
		{
			m_mission_id = DbLoader.GetInt(bytes, ref current);
			m_priority = DbLoader.GetInt(bytes, ref current);
			// The name is read after the two ints, so the order of the three lines matches the
			// layout of the stored record.
			m_mission_name = DbLoader.GetString(bytes, ref current);
		}
	}
}
