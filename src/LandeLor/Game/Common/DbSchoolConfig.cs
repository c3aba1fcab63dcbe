/*
 * Holds the school configuration values read from a binary buffer. The data is three fixed-length
 * int arrays (10, 7 and 5 entries) with single ints between them. The constructor sizes the
 * arrays, and Make then fills them in place in a fixed order through a shared cursor.
 * commuSingleTime is not part of the data Make reads, so it keeps its initializer value of 99
 * unless a setter changes it.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbSchoolConfig
	{
		public const int friendEquipCoefCount = 10;
		public const int friendlyLimitCount = 7;
		public const int conditionParamCoefCount = 5;

		/// <summary>
		/// The arrays have to exist before Make runs, because Make writes into them by index and
		/// never reallocates them.
		/// </summary>
		public DbSchoolConfig()
		{
			m_friendEquipCoef = new int[friendEquipCoefCount];
			m_friendlyLimit = new int[friendlyLimitCount];
			m_conditionParamCoef = new int[conditionParamCoefCount];
		}

		[SerializeField]
		protected int[] m_friendEquipCoef;
		/// <summary>
		/// Each array property returns the live array, so writing through it changes the config.
		/// The Get and Set helpers throw for any index outside the array's length constant.
		/// </summary>
		public int[] friendEquipCoef { get{ return m_friendEquipCoef; } }
		public int GetFriendEquipCoef(int index) { return m_friendEquipCoef[index]; }
		public void SetFriendEquipCoef(int index, int value) { m_friendEquipCoef[index] = value; }

		[SerializeField]
		protected int m_followBorder;
		public int followBorder{ get{ return m_followBorder; } set{ m_followBorder = value; } }

		[SerializeField]
		protected int m_oppositionBorder;
		public int oppositionBorder{ get{ return m_oppositionBorder; } set{ m_oppositionBorder = value; } }

		[SerializeField]
		protected int[] m_friendlyLimit;
		public int[] friendlyLimit { get{ return m_friendlyLimit; } }
		public int GetFriendlyLimit(int index) { return m_friendlyLimit[index]; }
		public void SetFriendlyLimit(int index, int value) { m_friendlyLimit[index] = value; }

		[SerializeField]
		protected int m_resumeWatchTime;
		public int resumeWatchTime{ get{ return m_resumeWatchTime; } set{ m_resumeWatchTime = value; } }

		[SerializeField]
		protected int[] m_conditionParamCoef;
		public int[] conditionParamCoef { get{ return m_conditionParamCoef; } }
		public int GetConditionParamCoef(int index) { return m_conditionParamCoef[index]; }
		public void SetConditionParamCoef(int index, int value) { m_conditionParamCoef[index] = value; }

		[SerializeField]
		protected int m_eventConditionParamCoef;
		public int eventConditionParamCoef{ get{ return m_eventConditionParamCoef; } set{ m_eventConditionParamCoef = value; } }

		/// <summary>
		/// コミュシングル (つまんで) の制限時間 (秒)。ミニゲームの制限時間と同じく既定は 99 秒
		/// </summary>
		[SerializeField]
		protected int m_commuSingleTime = 99;
		public int commuSingleTime{ get{ return m_commuSingleTime; } set{ m_commuSingleTime = value; } }

		/// <summary>
		/// The reads follow declaration order: 10 ints, 2 ints, 7 ints, 1 int, 5 ints and 1 int,
		/// for 26 ints in total. commuSingleTime is not read here, so it keeps its current value.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			for (int i = 0; i < friendEquipCoefCount; ++i) m_friendEquipCoef[i] = DbLoader.GetInt(bytes, ref current);
			m_followBorder = DbLoader.GetInt(bytes, ref current);
			m_oppositionBorder = DbLoader.GetInt(bytes, ref current);
			for (int i = 0; i < friendlyLimitCount; ++i) m_friendlyLimit[i] = DbLoader.GetInt(bytes, ref current);
			m_resumeWatchTime = DbLoader.GetInt(bytes, ref current);
			for (int i = 0; i < conditionParamCoefCount; ++i) m_conditionParamCoef[i] = DbLoader.GetInt(bytes, ref current);
			m_eventConditionParamCoef = DbLoader.GetInt(bytes, ref current);
		}
	}
}
