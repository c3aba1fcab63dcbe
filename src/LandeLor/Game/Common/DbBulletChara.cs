/*
 * Holds one row of a character bullet table: an ID, a name and three integer settings, which Make
 * loads in sequence from a byte buffer.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// キャラ弾DB
	/// </summary>
	[Serializable]
	public class DbBulletChara
	{
		/// <summary>
		/// 弾ID
		/// </summary>
		[SerializeField]
		private int m_bullet_id;
		public int bullet_id
		{
			set
			{
				m_bullet_id = value;
			}

			get
			{
				return m_bullet_id;
			}
		}
		/// <summary>
		/// 名称
		/// </summary>
		[SerializeField]
		private string m_name;
		public string name
		{
			set
			{
				m_name = value;
			}

			get
			{
				return m_name;
			}
		}
		/// <summary>
		/// 弾速度 (/s)
		/// </summary>
		[SerializeField]
		private int m_speed;
		public int speed
		{
			set
			{
				m_speed = value;
			}

			get
			{
				return m_speed;
			}
		}
		/// <summary>
		/// 寿命 (s)
		/// </summary>
		[SerializeField]
		private int m_life;
		public int life
		{
			set
			{
				m_life = value;
			}

			get
			{
				return m_life;
			}
		}
		/// <summary>
		/// 表示サイズ (px)
		/// </summary>
		[SerializeField]
		private int m_scale;
		public int scale
		{
			set
			{
				m_scale = value;
			}

			get
			{
				return m_scale;
			}
		}
		/// <summary>
		/// Reads bullet_id, name, speed, life and scale in that order, using a cursor that each
		/// DbLoader call shares by reference. The row's layout in the buffer must follow this same
		/// order, because one out-of-place read shifts every field after it.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_bullet_id = DbLoader.GetInt(bytes, ref current);
			m_name = DbLoader.GetString(bytes, ref current);
			m_speed = DbLoader.GetInt(bytes, ref current);
			m_life = DbLoader.GetInt(bytes, ref current);
			m_scale = DbLoader.GetInt(bytes, ref current);
		}
	}
}
