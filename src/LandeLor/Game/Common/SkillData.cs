/*
 * Represents a skill whose level is capped by the passive skill maximum read from
 * Database.Instance.skill. The name is always empty and nextExp is always 0.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// レベルを持つスキルデータ.
	/// </summary>
	public class SkillData : BaseData, ILevelData
	{
		/// <summary>レベル.</summary>
		private int m_level;

		public SkillData(int id)
			: base(id)
		{
		}

		public SkillData(SkillData src) : base(src)
		{
			// Copies the raw level without the clamp, unlike CopyTo, which goes through the level
			// setter.
			m_level = src.level;
		}

		/// <summary>名称.</summary>
		public override string name { get { return string.Empty; } }

		/// <summary>レベル.</summary>
		public int level
		{
			get { return m_level; }
			set
			{
				// Clamps only from above: with a maximum of 10, setting 12 stores 10, while values
				// below the maximum are kept as given.
				m_level = value;
				int maxLv = this.maxLevel;
				if (maxLv < m_level)
				{
					m_level = maxLv;
				}
			}
		}

		/// <summary>最大レベル.</summary>
		public int maxLevel
		{
			get
			{
				return SingletonBehaviour<Database>.Instance.skill.GetPassiveSkillMaxLv();
			}
		}

		/// <summary>最大レベルか.</summary>
		public bool isMaxLevel { get { return this.maxLevel <= this.level; } }

		/// <summary>次のレベルまでの経験値.</summary>
		public int nextExp { get { return 0; } }

		/// <summary>コピー.</summary>
		/// <param name="dest"></param>
		public void CopyTo(SkillData dest)
		{
			base.CopyTo(dest);
			dest.level = this.level;
		}
	}
}
