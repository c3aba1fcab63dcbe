/*
 * Computes a wing's stats and upgrade materials for one version, following the same steps as the
 * weapon version. It looks up the wing row, derives each stat from the level growth table,
 * resolves the next grade and its materials, and then gathers level-up materials. A wing has a
 * single attack value instead of near and far power, and no weapon type or skill.
 */
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ウィングデータ.
	/// </summary>
	[Serializable]
	public class WingLvData : EquipLvData
	{
		/// <summary>
		/// Cached by UpdateVersion; while it is null, maxVersion and rarity return 0 and isGradeUp
		/// returns false.
		/// </summary>
		private DbWing m_dbBase;

		private int m_nextGradeEquipID = -1;

		public WingLvData(int id, int lv)
			:base(id, lv)
		{
		}

		public override int maxVersion
		{
			get
			{
				if (m_dbBase != null)
				{
					return m_dbBase.max_lv;
				}
				return 0;
			}
		}

		public override bool isGradeUp
		{
			get
			{
				// As with weapons, this is true at max version for any grouped row, even when
				// gradeUpEquipID stayed -1.
				if (this.isMaxVersion)
				{
					if (m_dbBase != null)
					{
						return (0 < m_dbBase.grade_group_id);
					}
				}
				return false;
			}
		}

		public override int gradeUpEquipID { get { return m_nextGradeEquipID; } }

		public override int rarity
		{
			get
			{
				if (m_dbBase != null)
				{
					return m_dbBase.rarity;
				}
				return 0;
			}
		}

		//-----------------------------------------------

		/// <summary>バージョンを更新.</summary>
		/// <param name="version"></param>
		public override void UpdateVersion(int version)
		{
			// Returning early keeps the current stats and materials when the version is unchanged.
			if (version == this.m_version)
			{
				return;
			}
			base.UpdateVersion(version);

			// 再計算.
			m_evasion = 0.0f;
			m_nextGradeEquipID = -1;

			// Both material lists are rebuilt for the new version.
			ClearMaterials();

			m_dbBase = Database.Instance.wing.GetDbData(this.id);
			if (m_dbBase != null)
			{
				// LVに従う値.
				m_hp = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_hp, m_dbBase.max_hp, m_dbBase.min_hp);
				// Example: if the growth rate selected by rate_attack is 0.5 at this version, with
				// max 200 and min 100, attack is floor(100 × 0.5 + 100) = 150.
				m_attack = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_attack, m_dbBase.max_attack, m_dbBase.min_attack);
				m_defense = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_defense, m_dbBase.max_defense, m_dbBase.min_defense);
				m_evasion = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_evasion, m_dbBase.max_evasion, m_dbBase.min_evasion);
				m_reload = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_reload, m_dbBase.max_reload, m_dbBase.min_reload);
				m_precision = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_precision, m_dbBase.max_precision, m_dbBase.min_precision);
				m_fov = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_fov, m_dbBase.max_fov, m_dbBase.min_fov);

				if (0 < m_dbBase.grade_group_id)
				{
					int groupId = m_dbBase.grade_group_id;
					// Looks for the row one grade higher in the same group.
					int gradeLv = m_dbBase.grade_lv + 1;
					var nextDbBase = Database.Instance.wing.GetDbDataByGrade(groupId, gradeLv);
					if (nextDbBase != null)
					{
						m_nextGradeEquipID = nextDbBase.wing_id;
						// Rebuilds the ID as a Wing item ID from its item index.
						m_nextGradeEquipID = DyConst.GetItemID(DyConst.ItemType.Wing, DyConst.GetItemIndex(m_nextGradeEquipID));
						// Grade-up costs come from level 0 of the next wing's upgrade data.
						var paramGradeUp = Database.Instance.wing.GetVersionUpData(m_nextGradeEquipID, 0);
						if (paramGradeUp != null)
						{
							for (int i = 0; i < paramGradeUp.material_id.Length; i++)
							{
								int matID = paramGradeUp.material_id[i];
								int num = paramGradeUp.num_material[i];
								AddGradeUpMaterial(matID, num);
							}
						}
					}
				}
			}

            DbVersionUpWing versionUp = Database.Instance.wing.GetVersionUpData(this.id, this.m_version);
			// Runs whether or not the wing row was found, using the current version as the level
			// key.
			if (versionUp != null)
			{
				for (int i = 0; i < versionUp.material_id.Length; i++)
				{
					int matID = versionUp.material_id[i];
					int num = versionUp.num_material[i];
					AddVersionUpMaterial(matID, num);
				}
			}
		}
	}
}
