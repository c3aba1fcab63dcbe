/*
 * Holds one weapon level-up record: weapon_id and lv, then two five-entry int arrays, material_id
 * and num_material. Make reads all 12 ints in that order through one shared cursor into arrays
 * allocated once by the constructor. The arrays are exposed as live references and through indexed
 * Get/Set methods.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbVersionUpWeapon
	{
		public int weapon_id
		{
			get
			{
				return this.m_weapon_id;
			}
			set
			{
				this.m_weapon_id = value;
			}
		}
		public int lv
		{
			get
			{
				return this.m_lv;
			}
			set
			{
				this.m_lv = value;
			}
		}
		public int[] material_id
		{
			get
			{
				return this.m_material_id;
			}
		}
		/// <summary>
		/// Indexes outside 0 to 4 throw IndexOutOfRangeException.
		/// </summary>
		public int GetMaterial_id(int index)
		{
			return this.m_material_id[index];
		}
		public void SetMaterial_id(int index, int value)
		{
			this.m_material_id[index] = value;
		}
		public int[] num_material
		{
			get
			{
				return this.m_num_material;
			}
		}
		public int GetNum_material(int index)
		{
			return this.m_num_material[index];
		}
		public void SetNum_material(int index, int value)
		{
			this.m_num_material[index] = value;
		}
		public void Make(byte[] bytes, ref int current)
		{
			this.m_weapon_id = DbLoader.GetInt(bytes, ref current);
			this.m_lv = DbLoader.GetInt(bytes, ref current);
			// The five material_id values come first and the five num_material values follow as a
			// separate block; reordering these loops would swap the two arrays.
			for (int i = 0; i < 5; i++)
			{
				this.m_material_id[i] = DbLoader.GetInt(bytes, ref current);
			}
			for (int j = 0; j < 5; j++)
			{
				this.m_num_material[j] = DbLoader.GetInt(bytes, ref current);
			}
		}
		[SerializeField]
		private int m_weapon_id;
		[SerializeField]
		private int m_lv;
		[SerializeField]
		private int[] m_material_id;
		[SerializeField]
		private int[] m_num_material;
		public const int material_idCount = 5;
		public const int num_materialCount = 5;
		public DbVersionUpWeapon()
		{
			this.m_material_id = new int[5];
			this.m_num_material = new int[5];
		}
	}
}
