/*
 * Holds one mission record of two ints and a string. Make fills them in that order from a shared
 * byte cursor, and plain get/set properties expose them.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbSpecialMission
	{
		public int mission_id
		{
			get
			{
				return this.m_mission_id;
			}
			set
			{
				this.m_mission_id = value;
			}
		}
		public int priority
		{
			get
			{
				return this.m_priority;
			}
			set
			{
				this.m_priority = value;
			}
		}
		public string mission_name
		{
			get
			{
				return this.m_mission_name;
			}
			set
			{
				this.m_mission_name = value;
			}
		}
		/// <summary>
		/// Each field is read in turn with the same ref cursor, so the read order must match the
		/// record layout.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			this.m_mission_id = DbLoader.GetInt(bytes, ref current);
			this.m_priority = DbLoader.GetInt(bytes, ref current);
			this.m_mission_name = DbLoader.GetString(bytes, ref current);
		}
		[SerializeField]
		private int m_mission_id;
		[SerializeField]
		private int m_priority;
		[SerializeField]
		private string m_mission_name;
	}
}
