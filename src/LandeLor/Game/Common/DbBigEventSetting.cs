/*
 * Holds one row of a debug table for switching large events. Make fills it from a byte buffer
 * field by field, or callers set it directly through its properties. The SerializeField attributes
 * let Unity serialize the private fields. The public properties only pass values through to those
 * fields and do no checks.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// デバッグ設定[大型イベント切り替え]DB
	/// </summary>
	[Serializable]
	public class DbBigEventSetting
	{
		[SerializeField]
		private int m_ID;
		public int ID
		{
			set
			{
				m_ID = value;
			}

			get
			{
				return m_ID;
			}
		}
		[SerializeField]
		private int m_Prio;
		public int Prio
		{
			set
			{
				m_Prio = value;
			}

			get
			{
				return m_Prio;
			}
		}
		[SerializeField]
		private int m_ChangeButton;
		public int ChangeButton
		{
			set
			{
				m_ChangeButton = value;
			}

			get
			{
				return m_ChangeButton;
			}
		}
		[SerializeField]
		private string m_EventType;
		public string EventType
		{
			set
			{
				m_EventType = value;
			}

			get
			{
				return m_EventType;
			}
		}
		[SerializeField]
		private int m_Guest;
		public int Guest
		{
			set
			{
				m_Guest = value;
			}

			get
			{
				return m_Guest;
			}
		}
		[SerializeField]
		private int m_PickupMin;
		public int PickupMin
		{
			set
			{
				m_PickupMin = value;
			}

			get
			{
				return m_PickupMin;
			}
		}
		/// <summary>
		/// Nothing in this class keeps PickupMax at or above PickupMin; both values are stored
		/// exactly as given or read.
		/// </summary>
		[SerializeField]
		private int m_PickupMax;
		public int PickupMax
		{
			set
			{
				m_PickupMax = value;
			}

			get
			{
				return m_PickupMax;
			}
		}
		[SerializeField]
		private int m_DepressBG;
		public int DepressBG
		{
			set
			{
				m_DepressBG = value;
			}

			get
			{
				return m_DepressBG;
			}
		}
		[SerializeField]
		private string m_ChangeBG;
		public string ChangeBG
		{
			set
			{
				m_ChangeBG = value;
			}

			get
			{
				return m_ChangeBG;
			}
		}
		/// <summary>
		/// Reads nine values in a fixed sequence, and two of them are strings: EventType is the
		/// fourth and ChangeBG the last. Every DbLoader call gets the same cursor by reference, so
		/// each read starts wherever the previous call left current. Reordering these lines would
		/// shift every later field onto another field's data.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_ID = DbLoader.GetInt(bytes, ref current);
			m_Prio = DbLoader.GetInt(bytes, ref current);
			m_ChangeButton = DbLoader.GetInt(bytes, ref current);
			m_EventType = DbLoader.GetString(bytes, ref current);
			m_Guest = DbLoader.GetInt(bytes, ref current);
			m_PickupMin = DbLoader.GetInt(bytes, ref current);
			m_PickupMax = DbLoader.GetInt(bytes, ref current);
			m_DepressBG = DbLoader.GetInt(bytes, ref current);
			m_ChangeBG = DbLoader.GetString(bytes, ref current);
		}
	}
}
