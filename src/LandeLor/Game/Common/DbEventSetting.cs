/*
 * Loads an event setting record from a binary buffer. It holds an id, two values read with GetDate
 * and stored as long, five ints, six strings and three more ints, all read in that order by Make
 * through a shared cursor. The string fields are kept exactly as read, and nothing in this class
 * parses or splits them.
 */
using System;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbEventSetting
	{
		[SerializeField]
		protected int m_Id;
		public int Id{ get{ return m_Id; } set{ m_Id = value; } }

		/// <summary>
		/// OpenDate and CloseDate are filled by DbLoader.GetDate and kept as raw long values. Any
		/// comparison or conversion happens in the code that reads them.
		/// </summary>
		[SerializeField]
		protected long m_OpenDate;
		public long OpenDate{ get{ return m_OpenDate; } set{ m_OpenDate = value; } }

		[SerializeField]
		protected long m_CloseDate;
		public long CloseDate{ get{ return m_CloseDate; } set{ m_CloseDate = value; } }

		[SerializeField]
		protected int m_Priority;
		public int Priority{ get{ return m_Priority; } set{ m_Priority = value; } }

		[SerializeField]
		protected int m_Time;
		public int Time{ get{ return m_Time; } set{ m_Time = value; } }

		[SerializeField]
		protected int m_Place;
		public int Place{ get{ return m_Place; } set{ m_Place = value; } }

		[SerializeField]
		protected int m_MemberMatch;
		public int MemberMatch{ get{ return m_MemberMatch; } set{ m_MemberMatch = value; } }

		[SerializeField]
		protected int m_PlaceMatch;
		public int PlaceMatch{ get{ return m_PlaceMatch; } set{ m_PlaceMatch = value; } }

		[SerializeField]
		protected string m_AlbumID;
		public string AlbumID{ get{ return m_AlbumID; } set{ m_AlbumID = value; } }

		[SerializeField]
		protected string m_MainCharaList;
		public string MainCharaList{ get{ return m_MainCharaList; } set{ m_MainCharaList = value; } }

		[SerializeField]
		protected string m_CharaList;
		public string CharaList{ get{ return m_CharaList; } set{ m_CharaList = value; } }

		[SerializeField]
		protected string m_TermsTrigger;
		public string TermsTrigger{ get{ return m_TermsTrigger; } set{ m_TermsTrigger = value; } }

		[SerializeField]
		protected string m_ParamChange;
		public string ParamChange{ get{ return m_ParamChange; } set{ m_ParamChange = value; } }

		[SerializeField]
		protected string m_BattleMember;
		public string BattleMember{ get{ return m_BattleMember; } set{ m_BattleMember = value; } }

		[SerializeField]
		protected int m_DisableTapEvent;
		public int DisableTapEvent{ get{ return m_DisableTapEvent; } set{ m_DisableTapEvent = value; } }

		[SerializeField]
		protected int m_ResultDispType;
		public int ResultDispType{ get{ return m_ResultDispType; } set{ m_ResultDispType = value; } }

		[SerializeField]
		protected int m_Attribute;
		public int Attribute{ get{ return m_Attribute; } set{ m_Attribute = value; } }

		/// <summary>
		/// The reads follow declaration order, and current advances with each one, so on return it
		/// points past the final Attribute int.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_Id = DbLoader.GetInt(bytes, ref current);
			// Both dates are read back to back before Priority, so GetDate's width affects where
			// every later field starts.
			m_OpenDate = DbLoader.GetDate(bytes, ref current);
			m_CloseDate = DbLoader.GetDate(bytes, ref current);
			m_Priority = DbLoader.GetInt(bytes, ref current);
			m_Time = DbLoader.GetInt(bytes, ref current);
			m_Place = DbLoader.GetInt(bytes, ref current);
			m_MemberMatch = DbLoader.GetInt(bytes, ref current);
			m_PlaceMatch = DbLoader.GetInt(bytes, ref current);
			// These six strings are stored as plain text. Any list or trigger syntax inside them
			// is interpreted only by the callers.
			m_AlbumID = DbLoader.GetString(bytes, ref current);
			m_MainCharaList = DbLoader.GetString(bytes, ref current);
			m_CharaList = DbLoader.GetString(bytes, ref current);
			m_TermsTrigger = DbLoader.GetString(bytes, ref current);
			m_ParamChange = DbLoader.GetString(bytes, ref current);
			m_BattleMember = DbLoader.GetString(bytes, ref current);
			m_DisableTapEvent = DbLoader.GetInt(bytes, ref current);
			m_ResultDispType = DbLoader.GetInt(bytes, ref current);
			m_Attribute = DbLoader.GetInt(bytes, ref current);
		}
	}
}
