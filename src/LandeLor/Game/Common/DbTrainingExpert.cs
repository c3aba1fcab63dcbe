/*
 * Holds a training_id followed by twenty ints for chara_expert_type. Make reads them through one
 * shared cursor, and they are exposed as a live array and by index.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbTrainingExpert
	{
		public int training_id
		{
			get
			{
				return this.m_training_id;
			}
			set
			{
				this.m_training_id = value;
			}
		}
		public int[] chara_expert_type
		{
			get
			{
				return this.m_chara_expert_type;
			}
		}
		public int GetChara_expert_type(int index)
		{
			return this.m_chara_expert_type[index];
		}
		public void SetChara_expert_type(int index, int value)
		{
			this.m_chara_expert_type[index] = value;
		}
		public void Make(byte[] bytes, ref int current)
		{
			this.m_training_id = DbLoader.GetInt(bytes, ref current);
			// The loop bound comes from the constant, but the constructor allocates with the
			// literal 20, so both must change together.
			for (int i = 0; i < DbTrainingExpert.chara_expert_typeCount; i++)
			{
				this.m_chara_expert_type[i] = DbLoader.GetInt(bytes, ref current);
			}
		}
		[SerializeField]
		private int m_training_id;
		[SerializeField]
		private int[] m_chara_expert_type;
		public const int chara_expert_typeCount = 20;
		public DbTrainingExpert()
		{
			this.m_chara_expert_type = new int[20];
		}
	}
}
