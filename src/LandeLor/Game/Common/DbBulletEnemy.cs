/*
 * Holds one row of an enemy bullet table, including two fixed-length arrays. The constructor
 * allocates both arrays and Make fills them in place. Make reads some scalar fields, then eight
 * receive-damage bytes, then more scalars, then four integer parameters, all through one cursor
 * passed by reference. The buffer's byte layout must therefore match this sequence exactly. The
 * arrays have no setters, so callers change elements through the Set methods or through the
 * returned array reference.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 敵弾DB
	/// </summary>
	[Serializable]
	public class DbBulletEnemy
	{
		/// <summary>
	    /// 8件
	    /// </summary>
		public const int receiveDamageCount = 8;
		/// <summary>
	    /// 4件
	    /// </summary>
		public const int paramCount = 4;
		/// <summary>
		/// 敵弾ID
		/// </summary>
		[SerializeField]
		private int m_bulletId;
		public int bulletId
		{
			set
			{
				m_bulletId = value;
			}

			get
			{
				return m_bulletId;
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
		/// 攻撃力
		/// </summary>
		[SerializeField]
		private int m_power;
		public int power
		{
			set
			{
				m_power = value;
			}

			get
			{
				return m_power;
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
		private short m_life;
		public short life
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
		/// 体力 (0～10=破壊判定無効)
		/// </summary>
		[SerializeField]
		private short m_health;
		public short health
		{
			set
			{
				m_health = value;
			}

			get
			{
				return m_health;
			}
		}
		[SerializeField]
		private byte[] m_receiveDamage;
		/// <summary>
		/// Returns the array itself rather than a copy, so writing into it changes this record.
		/// </summary>
		public byte[] receiveDamage
		{
			get
			{
				return m_receiveDamage;
			}
		}
		/// <summary>
		/// The index must be 0 to receiveDamageCount - 1 (0 to 7); 8 or a negative index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public byte GetReceiveDamage(int index) { return m_receiveDamage[index]; }
		public void SetReceiveDamage(int index, byte value) { m_receiveDamage[index] = value; }
		/// <summary>
		/// エフェクトファイル
		/// </summary>
		[SerializeField]
		private short m_fxId;
		public short fxId
		{
			set
			{
				m_fxId = value;
			}

			get
			{
				return m_fxId;
			}
		}
		/// <summary>
		/// ロックオン (1=ロック可能)
		/// </summary>
		[SerializeField]
		private byte m_lockable;
		public byte lockable
		{
			set
			{
				m_lockable = value;
			}

			get
			{
				return m_lockable;
			}
		}
		/// <summary>
		/// エフェクト用 
		/// </summary>
		[SerializeField]
		private byte m_effectProc;
		public byte effectProc
		{
			set
			{
				m_effectProc = value;
			}

			get
			{
				return m_effectProc;
			}
		}
		[SerializeField]
		private int[] m_param;
		/// <summary>
		/// Also returns the live array, so element writes through it change this record just as
		/// SetParam does.
		/// </summary>
		public int[] param
		{
			get
			{
				return m_param;
			}
		}
		/// <summary>
		/// Valid indexes are 0 to 3 (paramCount - 1); any other index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int GetParam(int index) { return m_param[index]; }
		public void SetParam(int index, int value) { m_param[index] = value; }
		/// <summary>
		/// Allocates both arrays at their fixed sizes, so Make and the indexed accessors can write
		/// into them without allocating. Every element starts at zero.
		/// </summary>
		public DbBulletEnemy()
		{
			m_receiveDamage = new byte[receiveDamageCount];
			m_param = new int[paramCount];
		}
		/// <summary>
		/// Performs 21 reads in total: bulletId, name, power, speed, life and health; then 8 bytes;
		/// then fxId, lockable and effectProc; then 4 ints. life, health and fxId are read as
		/// shorts, and lockable and effectProc as single bytes. The width of each call must match
		/// the source layout, or every later field is misread.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			m_bulletId = DbLoader.GetInt(bytes, ref current);
			m_name = DbLoader.GetString(bytes, ref current);
			m_power = DbLoader.GetInt(bytes, ref current);
			m_speed = DbLoader.GetInt(bytes, ref current);
			m_life = DbLoader.GetShort(bytes, ref current);
			m_health = DbLoader.GetShort(bytes, ref current);
			// Fills indexes 0 to 7 in order; the loop bound is the same constant that sized the
			// array in the constructor.
			for (int i = 0;i < receiveDamageCount;++i)
			{
				m_receiveDamage[i] = DbLoader.GetByte(bytes, ref current);
			}
			m_fxId = DbLoader.GetShort(bytes, ref current);
			m_lockable = DbLoader.GetByte(bytes, ref current);
			m_effectProc = DbLoader.GetByte(bytes, ref current);
			for (int i = 0;i < paramCount;++i)
			{
				m_param[i] = DbLoader.GetInt(bytes, ref current);
			}
		}
	}
}
