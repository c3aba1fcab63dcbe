/*
 * Rebuilds the player's battle state to how it is at sortie. Stats come from the character's
 * totals, the equipped weapon's database entry and the battle config. Life is then refilled, the
 * damage, SP and barrier counters are cleared, and the bonus ratios go back to neutral.
 */
using UnityEngine;

using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public partial class ShPlayerStatus
	{
		/// <summary>
		/// 出撃時の状態に戻す: キャラクターと武器のステータス、戦闘設定から能力値を求め、耐久力を満タンにする.
		/// </summary>
		public void Reset()
		{
			CharacterStatusData cs = player.charaStatus;
			isSupporter = player.isSupporter;
			// Leader only when not a supporter and the sortie index equals the sortie data's
			// leader position.
			isLeader = !player.isSupporter && (player.sortieIndex == ShScene.sortieData.leaderPositionIndex);

			// Life never starts below 1, so a totalHP of 0 gives initialLife 1.
			initialLife = Mathf.Max(1.0f, cs.totalHP);
			life = initialLife;
			preventDead = 0;
			barrier = 0;
			useBarrier = false;
			damage = 0.0f;
			spSkill = 0.0f;

			defence = cs.totalDefense;
			attack = cs.totalAttack;
			attackNear = cs.totalAttackNear;
			attackFar = cs.totalAttackFar;
			// Stored as percents, so a totalPrecision of 85 becomes 0.85.
			precision = cs.totalPrecision / 100.0f;
			accuracy = cs.totalFOV / 100.0f;
			evasion = cs.totalEvasion / 100.0f;
			reload = cs.totalReload / 100.0f;

			Database db = SingletonBehaviour<Database>.Instance;
			DbWeapon weapon = db.weapon.GetDbData(cs.equipWeaponID);
			// The level is clamped to 1..3, so 0 reads as 1 and 5 as 3.
			int weaponLv = Mathf.Clamp(cs.equipWeaponLv, 1, 3);
			if (null != weapon)
			{
				spBasePower = db.weapon.MakeCurrentSpPower(weapon, weaponLv);
				spDamageRatio = weapon.spDamageRatio / 100.0f;
				critical = db.weapon.MakeCurrentCritical(weapon, weaponLv);
			}
			else
			{
				// With no weapon entry there is no SP power or critical, and the ratio is 1.0, as
				// a stored 100 would give.
				spBasePower = 0.0f;
				spDamageRatio = 1.0f;
				critical = 0;
			}

			DbBattleConfig config = db.battle.config;
			criticalPowerRatio = config.criticalRatio / 100.0f;
			criticalAdjust = config.criticalAdjust / 100.0f;
			evasionAdjust = config.evasionAdjust / 100.0f;

			// Every bonus ratio returns to 1.0 before ClearTimeBonus runs.
			attackBonusRatio = 1.0f;
			defenceBonusRatio = 1.0f;
			reloadBonusRatio = 1.0f;
			criticalBonusRatio = 1.0f;
			ClearTimeBonus();
		}
	}
}
