/*
 * Loads a costume reference row: one int id, then a fixed block of 32 sbytes and a block of 32
 * shorts. Make fills the arrays created by the constructor, reading through a cursor shared with
 * the caller.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class DbCostumeReference
	{
		/// <summary>
		/// These counts size the arrays and also decide how many values Make reads for each block.
		/// </summary>
		public const int ownerChrIdCount = 32;
		public const int headAssetCount = 32;

		public DbCostumeReference()
		{
			m_ownerChrId = new sbyte[ownerChrIdCount];
			m_headAsset = new short[headAssetCount];
		}

		[SerializeField]
		protected int m_costumeId;
		public int costumeId{ get{ return m_costumeId; } set{ m_costumeId = value; } }

		[SerializeField]
		protected sbyte[] m_ownerChrId;
		public sbyte[] ownerChrId { get{ return m_ownerChrId; } }
		public sbyte GetOwnerChrId(int index) { return m_ownerChrId[index]; }
		public void SetOwnerChrId(int index, sbyte value) { m_ownerChrId[index] = value; }

		[SerializeField]
		protected short[] m_headAsset;
		public short[] headAsset { get{ return m_headAsset; } }
		public short GetHeadAsset(int index) { return m_headAsset[index]; }
		public void SetHeadAsset(int index, short value) { m_headAsset[index] = value; }

		public void Make(byte[] bytes, ref int current)
		{
			m_costumeId = DbLoader.GetInt(bytes, ref current);
			// The sbyte block is read in full before the short block, so the order of the two
			// loops sets the data layout.
			for (int i = 0; i < ownerChrIdCount; ++i) m_ownerChrId[i] = DbLoader.GetSbyte(bytes, ref current);
			for (int i = 0; i < headAssetCount; ++i) m_headAsset[i] = DbLoader.GetShort(bytes, ref current);
		}
	}
}
