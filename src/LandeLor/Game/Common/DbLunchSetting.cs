/*
 * Loads a lunch setting record: an int id, a string, three ints into the Model array, and then a
 * motion int. Make relies on the constructor having allocated Model.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbLunchSetting
	{
		public const int ModelCount = 3;

		[SerializeField]
		protected int m_ID;
		public int ID{ get{ return m_ID; } set{ m_ID = value; } }

		[SerializeField]
		protected string m_BigEventID;
		public string BigEventID{ get{ return m_BigEventID; } set{ m_BigEventID = value; } }

		[SerializeField]
		protected int[] m_Model;
		public int[] Model { get{ return m_Model; } }
		public int GetModel(int index) { return m_Model[index]; }
		public void SetModel(int index, int value) { m_Model[index] = value; }

		[SerializeField]
		protected int m_Motion;
		public int Motion{ get{ return m_Motion; } set{ m_Motion = value; } }

		public DbLunchSetting()
		{
			m_Model = new int[ModelCount];
		}

		public void Make(byte[] bytes, ref int current)
		{
			m_ID = DbLoader.GetInt(bytes, ref current);
			m_BigEventID = DbLoader.GetString(bytes, ref current);
			// The three Model ints sit between the string and Motion, so ModelCount sets where
			// Motion is read from.
			for (int i = 0; i < ModelCount; ++i) m_Model[i] = DbLoader.GetInt(bytes, ref current);
			m_Motion = DbLoader.GetInt(bytes, ref current);
		}
	}
}
