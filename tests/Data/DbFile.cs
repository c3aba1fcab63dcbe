using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LandeLor.Tests.Data
{
	/// <summary>
	/// Writes the game's master DB file: int32 pack count, (offset, size) per pack, then the packs in PACK_ID order,
	/// each a run of records in the field order of the DbXxx.Make readers (little-endian integers, strings as an int16
	/// byte length + UTF-16LE, floats as strings).
	/// </summary>
	public sealed class DbFile
	{
		public const int PACK_COUNT = 34;
		public const int LEVEL_GROW = 4;
		public const int CHARACTER = 6;
		public const int WEAPON = 8;

		readonly MemoryStream[] m_packs = new MemoryStream[PACK_COUNT];
		BinaryWriter m_w;

		public DbFile()
		{
			for (int i = 0; i < PACK_COUNT; i++)
			{
				m_packs[i] = new MemoryStream();
			}
		}

		/// <summary>Writes what follows into the pack.</summary>
		public DbFile Pack(int id)
		{
			// Choosing a pack again appends to it, since its stream keeps its position after the
			// earlier writer.
			m_w = new BinaryWriter(m_packs[id]);
			return this;
		}

		public DbFile Int(params int[] values)
		{
			foreach (int v in values)
			{
				m_w.Write(v);
			}
			return this;
		}

		public DbFile Ints(int count, int value)
		{
			for (int i = 0; i < count; i++)
			{
				m_w.Write(value);
			}
			return this;
		}

		public DbFile Short(params short[] values)
		{
			foreach (short v in values)
			{
				m_w.Write(v);
			}
			return this;
		}

		public DbFile Byte(params byte[] values)
		{
			m_w.Write(values);
			return this;
		}

		public DbFile String(string s)
		{
			byte[] b = Encoding.Unicode.GetBytes(s);
			// The length is in bytes, not characters: "あい" gives 4, and a string over 32767 bytes
			// would not fit.
			m_w.Write((short)b.Length);
			m_w.Write(b);
			return this;
		}

		public byte[] ToBytes()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(PACK_COUNT);
			// The header is the int32 count plus 8 bytes (offset, size) per pack, so the first
			// pack starts at 4 + 34 * 8 = 276.
			int offset = 4 + PACK_COUNT * 8;
			foreach (MemoryStream p in m_packs)
			{
				w.Write(offset);
				w.Write((int)p.Length);
				offset += (int)p.Length;
			}
			// Every pack is written, empty ones too, each with size 0 and the same offset as the
			// pack after it.
			foreach (MemoryStream p in m_packs)
			{
				w.Write(p.ToArray());
			}
			return ms.ToArray();
		}
	}
}
