/*
 * Computes a weapon's stats and upgrade materials for one version (level). UpdateVersion looks up
 * the weapon's row and derives each stat from the level growth table. It then finds the next
 * weapon in the same grade group and collects that weapon's grade-up materials, and finally
 * collects the level-up materials for the current version. The getters read the cached row and
 * values, so they return defaults until UpdateVersion has found a row.
 */
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	[Serializable]
	public class WeaponLvData : EquipLvData
	{
		/// <summary>
		/// Set by UpdateVersion; null until then, or when the ID has no weapon row.
		/// </summary>
		private DbWeapon m_dbBase;

		private float m_attackNear;
		private float m_attackFar;
		/// <summary>
		/// -1 means no next-grade weapon was found.
		/// </summary>
		private int m_nextGradeEquipID = -1;

		public WeaponLvData(int id, int lv)
			:base(id, lv)
		{
		}

		/// <summary>武器の種別を返す.</summary>
		public WeaponType weaponType
		{
			get
			{
				if (m_dbBase != null)
				{
					return (WeaponType)m_dbBase.weapon_type;
				}
				return WeaponType.Off;
			}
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
				// True at max version whenever the row belongs to a grade group, even if no
				// next-grade row exists and gradeUpEquipID is still -1.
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

		// スキル.
		public override int skillID
		{
			get
			{
				if (m_dbBase != null)
				{
					return m_dbBase.skill_id;
				}
				return 0;
			}
		}
		/// <summary>
		/// The skill level follows the weapon's version one for one.
		/// </summary>
		public override int skillLv { get { return this.version; } }

		// レアリティ.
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

		// ステータス.
		public override float attackNear { get { return m_attack; } }

		public override float attackFar { get { return m_attackFar; } }

		/// <summary>フィニッシャーの火力.</summary>
		public float finisherPower
		{
			get
			{
				if (m_dbBase != null)
				{
					// Computed from the row and the current version by the weapon table each time
					// it is read.
					return SingletonBehaviour<Database>.Instance.weapon.MakeCurrentSpPower(m_dbBase, this.version);
				}
				return 0.0f;
			}
		}

		//-----------------------------------------------

		/// <summary>バージョンを更新.</summary>
		/// <param name="version"></param>
		public override void UpdateVersion(int version)
		{
			// When the version is unchanged, nothing is recomputed and the materials stay as they
			// are.
			if (version == this.m_version)
			{
				return;
			}

			base.UpdateVersion(version);

			// 再計算.
			m_attack = 0.0f;
			m_reload = 0.0f;
			m_precision = 0.0f;
			m_nextGradeEquipID = -1;

			// Materials are rebuilt from scratch below, so those from the previous version are
			// dropped.
			ClearMaterials();

			m_dbBase = Database.Instance.weapon.GetDbData(this.id);
			if (m_dbBase != null)
			{
				// LVに従う値.
				m_hp = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_hp, m_dbBase.max_hp, m_dbBase.min_hp);
				// Near and far power each come from three values of the row: index 2 is the growth
				// rate number, 1 is the max and 0 is the min, matching CalcLvValue's argument
				// order.
				m_attackNear = LevelGrowDatabase.CalcLvValue(
					this.m_version, m_dbBase.GetNearPower(2), m_dbBase.GetNearPower(1), m_dbBase.GetNearPower(0));
				m_attackFar = LevelGrowDatabase.CalcLvValue(
					this.m_version, m_dbBase.GetFarPower(2), m_dbBase.GetFarPower(1), m_dbBase.GetFarPower(0));
				// The general attack stat mirrors near attack, which is also what attackNear
				// returns.
				m_attack = m_attackNear;
				m_defense = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_defense, m_dbBase.max_defense, m_dbBase.min_defense);
				m_evasion = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_evasion, m_dbBase.max_evasion, m_dbBase.min_evasion);
				m_reload = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_reload, m_dbBase.max_reload, m_dbBase.min_reload);
				m_precision = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_precision, m_dbBase.max_precision, m_dbBase.min_precision);
				m_fov = LevelGrowDatabase.CalcLvValue(this.m_version, m_dbBase.rate_fov, m_dbBase.max_fov, m_dbBase.min_fov);

				// グレードアップ
				if (0 < m_dbBase.grade_group_id)
				{
					int groupId = m_dbBase.grade_group_id;
					// The next grade is the row in the same group with grade_lv one higher; for
					// example, group 4 grade 1 looks for group 4 grade 2.
					int gradeLv = m_dbBase.grade_lv + 1;
					var nextDbBase = Database.Instance.weapon.GetDbDataByGrade(groupId, gradeLv);
					if (nextDbBase != null)
					{
						m_nextGradeEquipID = nextDbBase.weapon_id;
						// Rebuilds the next weapon's ID as a Weapon item ID from its item index
						// before it is used as a key.
						m_nextGradeEquipID = DyConst.GetItemID(DyConst.ItemType.Weapon, DyConst.GetItemIndex(m_nextGradeEquipID));
						// Grade-up materials come from level 0 of the next weapon's upgrade data.
						var paramGradeUp = Database.Instance.weapon.GetVersionUpData(m_nextGradeEquipID, 0);
						if (paramGradeUp != null)
						{
							for (int i = 0; i < paramGradeUp.material_id.Length; i++)
							{
								int matID = paramGradeUp.material_id[i];
								// material_id and num_material are paired by index, so
								// num_material must be at least as long as material_id.
								int num = paramGradeUp.num_material[i];
								AddGradeUpMaterial(matID, num);
							}
						}
					}
				}
			}

			// Lvup素材.
			DbVersionUpWeapon versionUp = Database.Instance.weapon.GetVersionUpData(this.id, this.m_version);
			// Level-up materials are read for the current version even when no weapon row was
			// found.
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
