/*
 * Holds one player's combat status: life, barrier charges, a 0–100 SP gauge, base stats, and skill
 * bonuses from two sources, the passive list and the nested TimeBonus. Both sources are integer
 * percentages per SkillEffect, summed by GetSkillTotalValue and turned into ratios that scale
 * attack, defence, reload, critical, evasion and SP power. Damage is absorbed by a barrier first,
 * otherwise reduced by shield defence, floored at 1, cut by a percentage, and then taken from
 * life, with an optional revive. The constructor builds the bonus lists and looks up skills before
 * calling Reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor
{
	namespace Game
	{
		namespace Sh
		{
			public partial class ShPlayerStatus
			{
				/// <summary>
				/// Also serves as the starting life and as the percent divisor in the damage
				/// formula.
				/// </summary>
				public const float MAX_SPSKILL = 100f;
				public ShPlayerStatus(ShPlayer p)
				{
					player = p;
					initialLife = MAX_SPSKILL;

					// One slot per SkillEffect, indexed by (int)effect, so the enum values have to
					// run from 0 to the count minus 1.
					mPassiveSkillBonusList = new List<int>(LanbeTix.Utility.EnumCount<SkillEffect>());
					for (int i = 0; i < LanbeTix.Utility.EnumCount<SkillEffect>(); ++i)
					{
						mPassiveSkillBonusList.Add(0);
					}

					this.timeBonus = new TimeBonus(this);

					InitializeCharacterSkill();
					InitializeCostumeSkill();
					Reset();
				}

				public bool isLeader { get; private set; }
				public bool isSupporter { get; set; }

				public float life { get; private set; }
				public float initialLife { get; private set; }
				public int preventDead { get; private set; }	// 残気になるAPT回数

				public bool isLifeEmpty
				{
					get { return (0 < life) ? false : true; }
				}
				public float lifeRate
				{
					get { return life / initialLife; }
				}
				public int lifePercentage
				{
					get 
					{
						// Adding 0.005 rounds to the nearest percent: a rate of 0.996 gives 100.1,
						// so 100, while 0.994 gives 99.9, so 99.
						int current = (int)((this.lifeRate + 0.005f) * MAX_SPSKILL); 
						return current;
					}
				}
				/// <summary>
				/// Clamps life to 0..initialLife and returns true when it ends at 0.
				/// </summary>
				public bool AddLife(float delta)
				{
					life += delta;
					life = Mathf.Clamp(life, 0, initialLife);

					return isLifeEmpty;
				}

				public void EmptyLife()
				{
					life = 0;
				}

				public int barrier { get; private set; }
				public bool isEmptyBarrier
				{
					get { return (0 < barrier) ? false : true; }
				}
				/// <summary>
				/// Adds to the current charges rather than replacing them.
				/// </summary>
				public void SetupBarrier(int count)
				{
					barrier += count;
				}
				public void DecreaseBarrier()
				{
					if (isEmptyBarrier) return;
					barrier--;
				}

				public float spSkill { get; private set; }
				public float spSkillRate
				{
					get { return spSkill / MAX_SPSKILL; }
				}
				public bool isSpSkillMax
				{
					get { return (MAX_SPSKILL > this.spSkill) ? false : true; }
				}
				/// <summary>
				/// Returns true, and plays the voice, only on the call that lifts the gauge to 100
				/// from below: 90 plus 15 gives true, and a later plus 5 at 100 gives false.
				/// Results below 0 clamp to 0.
				/// </summary>
				public bool AddSpSkill(float delta)
				{
					var prev = spSkill;

					spSkill += delta;
					if (spSkill >= MAX_SPSKILL)
					{
						spSkill = MAX_SPSKILL;
						if (prev < spSkill)
						{
							ShSound.PlaySpMaxVoice(player);
							return true;
						}
					}
					else if (0 > spSkill)
					{
						spSkill = 0;
					}

					return false;
				}

				public void ClearSpSkill()
				{
					spSkill = 0;
				}

				public float spBasePower { get; private set; }
				public float spDamageRatio { get; private set; }

				public float GetSpPower()
				{
					// Example: an SpDamage total of 20 gives ratio 1.2; a total of -150 gives
					// -0.5, which is floored to 0.
					float ratio = 1.0f + GetSkillTotalRatio(SkillEffect.SpDamage);
					ratio = Mathf.Max(0, ratio);

					float power = spBasePower * ratio;
					return power;
				}

				public ShPlayer player { get; private set; }

				public DbSkill skillCharacter { get; private set; }
				public DbSkill skillCostume { get; private set; }

				void InitializeCharacterSkill()
				{
					skillCharacter = null;
					if (null == player) return;

					int skill_id = ShSkillManager.MakeCharacterSkillID(player.characterId);
					skillCharacter = SkillDatabase.Instance.FindSkill(skill_id);
				}

				void InitializeCostumeSkill()
				{
					skillCostume = null;

					// skillCostume stays null unless the dress entry exists, has a nonzero
					// passiveSkill, the skill is found, and its type is Costume.
					var db_costume = LanbeTix.SingletonBehaviour<Database>.Instance.dress.GetDbData(player.charaStatus.equipDressID);
					if (null == db_costume) return;

					if (db_costume.passiveSkill == 0) return;

					var db_skill = SkillDatabase.Instance.FindSkill(db_costume.passiveSkill);
					if (null == db_skill) return;

					if (db_skill.skill_type != (int)SkillType.Costume) return;

					skillCostume = db_skill;
				}

				public void ClearTimeBonus()
				{
					this.timeBonus.Clear();
				}

				public float attackBonusRatio { get; set; }
				public float defenceBonusRatio { get; set; }
				public float reloadBonusRatio { get; set; }
				public float criticalBonusRatio { get; set; }

				public TimeBonus timeBonus { get; private set; }

				/// <summary>
				/// Per-SkillEffect integer values where each Set overwrites its slot; it keeps its
				/// owner to bump preventDead.
				/// </summary>
				public class TimeBonus
				{
					public TimeBonus(ShPlayerStatus status_)
					{
						status = status_;

						// Capacity 16, but the list is filled to the SkillEffect count.
						bonusList = new List<int>(16);
						for (int i = 0; i < LanbeTix.Utility.EnumCount<SkillEffect>(); ++i)
						{
							bonusList.Add(0);
						}
					}

					private ShPlayerStatus status { get; set; }

					private List<int> bonusList { get; set; }

					public bool invincible { get; private set; }

					/// <summary>
					/// Resets only the effects listed here plus invincible; values stored for other
					/// effects through SetValue stay as they are.
					/// </summary>
					public void Clear()
					{
						ClearCriticalDamage();
						ClearCriticalRatio();
						ClearAttack();
						ClearDefence();
						ClearEvasion();
						ClearEvasionRecoverRatio();
						ClearReload();
						ClearInvincible();
						ClearPreventDamage();
						ClearPreventDead();
					}

					public void SetValue(SkillEffect ef, int v)
					{
						bonusList[(int)ef] = v;
					}

					public int GetValue(SkillEffect ef)
					{
						return bonusList[(int)ef];
					}

					public void SetInvincible(bool _invincible)
					{
						invincible = _invincible;
					}

					public void ClearInvincible()
					{
						invincible = false;
					}

					public void SetAttack(int bonus)
					{
						SetValue(SkillEffect.Attack, bonus);
					}

					public void ClearAttack()
					{
						SetValue(SkillEffect.Attack, 0);
					}

					// 残機
					public void SetPreventDead(int bonus)
					{
						SetValue(SkillEffect.PreventDead, bonus);
						// Each call also adds one revive to the owner's preventDead, and
						// ClearPreventDead does not take it back.
						status.preventDead++;
					}

					public void ClearPreventDead()
					{
						SetValue(SkillEffect.PreventDead, 0);
					}

					// ダメージ軽減 (%)
					public void SetPreventDamage(int bonus)
					{
						SetValue(SkillEffect.PreventDamage, bonus);
					}

					public void ClearPreventDamage()
					{
						SetValue(SkillEffect.PreventDamage, 0);
					}

					/// <summary>
					/// Accumulates onto the current value instead of overwriting it.
					/// </summary>
					public void AddPreventDamage(int bonus)
					{
						int value = GetValue(SkillEffect.PreventDamage);
						value += bonus;
						SetValue(SkillEffect.PreventDamage, value);
					}

					public void SetDefence(int bonus)
					{
						SetValue(SkillEffect.Defence, bonus);
					}

					public void ClearDefence()
					{
						SetValue(SkillEffect.Defence, 0);
					}

					public void SetCriticalDamage(int bonus)
					{
						SetValue(SkillEffect.CriticalDamage, bonus);
					}

					public void ClearCriticalDamage()
					{
						SetValue(SkillEffect.CriticalDamage, 0);
					}

					public void SetReload(int bonus)
					{
						SetValue(SkillEffect.Reload, bonus);
					}

					public void ClearReload()
					{
						SetValue(SkillEffect.Reload, 0);
					}

					public void SetEvasion(int bonus)
					{
						SetValue(SkillEffect.Evasion, bonus);
					}

					public void ClearEvasion()
					{
						SetValue(SkillEffect.Evasion, 0);
					}

					public void SetCriticalRatio(int bonus)
					{
						SetValue(SkillEffect.CriticalRatio, bonus);
					}

					public void ClearCriticalRatio()
					{
						SetValue(SkillEffect.CriticalRatio, 0);
					}

					public void SetEvasionRecoverRatio(int bonus)
					{
						SetValue(SkillEffect.EvasionRecover, bonus);
					}

					public void ClearEvasionRecoverRatio()
					{
						SetValue(SkillEffect.EvasionRecover, 0);
					}
				}

				public float defence { get; private set; }	// 防御力
				public float attack { get; private set; }	// 攻撃力
				public float attackNear { get; private set; }	// 近い時の攻撃力
				public float attackFar { get; private set; }	// 遠い時の攻撃力
				public float precision { get; private set; } // 精密性（クリティカルダメージ）
				public float accuracy { get; private set; } // 命中率
				public float evasion { get; private set; }	// 回避性能(小さくなるほど避けやすくなるので、注意)
				public float reload { get; private set; } // リロード時間
				/// <summary>
				/// Turns an integer percent into a fraction: 25 becomes 0.25.
				/// </summary>
				public float GetSkillTotalRatio(SkillEffect se)
				{
					int value = GetSkillTotalValue(se);

					float ratio = value / 100f;
					return ratio;
				}

				public int GetSkillTotalValue(SkillEffect se)
				{
					int passive = GetPassiveSkill(se);
					int spec = this.timeBonus.GetValue(se);

					int total = passive + spec;

					return total;
				}

				/// <summary>
				/// Takes the larger of passive and timed instead of their sum; Damage uses it as
				/// the revive life.
				/// </summary>
				public int GetMaxSkillValue(SkillEffect se)
				{
					int passive = GetPassiveSkill(se);
					int spec = this.timeBonus.GetValue(se);

					if (passive > spec) return passive;
					return spec;
				}

				/// <summary>
				/// Multiplies power by the player ratio, by 1 plus the Attack fraction, and by
				/// attackBonusRatio.
				/// </summary>
				float CalcAttackPower(float power)
				{
					float playerRatio = player.GetAttackRatio();
					float skillRatio = 1.0f + GetSkillTotalRatio(SkillEffect.Attack);
					float calcPower = power * playerRatio * skillRatio * attackBonusRatio;
					return calcPower;
				}

				public float GetStartAttackPower()
				{
					var power = CalcAttackPower(attackNear);
					return power;
				}

				/// <summary>
				/// Mathf.Lerp clamps the distance ratio to 0..1, so power stays between attackNear
				/// and attackFar.
				/// </summary>
				public float GetDistanceAttackPower(Vector3 startPosi, Vector3 currentPosi, bool isCritical)
				{
					var ratio = ShPlayerController.Instance.CalcDistanceDamageRate(startPosi, currentPosi);
					var power = Mathf.Lerp(attackNear, attackFar, ratio);
					var calcPower = CalcAttackPower(power);
					var finalPower = calcPower;

					if (isCritical)
					{
						var criticalRatio = 1.0f + GetSkillTotalRatio(SkillEffect.CriticalDamage);
						criticalRatio = Mathf.Max(0, criticalRatio);
						// Example: criticalPowerRatio 1.5, precision 1.2 and criticalAdjust 0.5
						// give 1.6; a CriticalDamage total of 20 makes it 1.92, so 100 power
						// becomes 192.
						var criticalPower = criticalPowerRatio + ((precision - 1.0f) * criticalAdjust);
						criticalPower *= criticalRatio;
						criticalPower = Mathf.Max(0, criticalPower);
						finalPower = calcPower * criticalPower;
					}

					return finalPower;
				}

				public bool useBarrier { get; private set; }
				/// <summary>
				/// Returns true when the hit leaves the player dead; a barrier hit consumes one
				/// charge, sets damage to 0 and never kills.
				/// </summary>
				public bool Damage(float damage_, bool isShield, bool canUseBarrier, bool isVoice)
				{
					useBarrier = false;

					// バリアを先に使う
					if (canUseBarrier && 0 < this.barrier)
					{
						useBarrier = true;
						this.barrier--;
						this.damage = 0;

						LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(FxID.Skill_Barrier, player.GetMuzzlePosition(), false);
						return false;
					}

					if (isShield)
					{
						var defValue = defence;
						var formRatio = player.GetFormDefenceRatio();
						var skillRatio = 1.0f + GetSkillTotalRatio(SkillEffect.Defence);
						skillRatio = Mathf.Max(0, skillRatio);
						var bonusRatio = this.defenceBonusRatio;
						float def = defValue * formRatio * skillRatio * bonusRatio;
						// Shield defence is the product of base defence, form ratio, skill ratio
						// and bonus ratio, subtracted flat from the hit.
						this.damage = damage_ - def;
					}
					else
					{
						this.damage = damage_;
					}
					// Floors the hit at 1 before the percentage cut, so the cut can still lower
					// it, and 100% prevention gives 0.
					if (1 > this.damage)
					{
						this.damage = 1;
					}

					int preventDamageRatio = GetSkillTotalValue(SkillEffect.PreventDamage);
					preventDamageRatio = Mathf.Min(preventDamageRatio, 100);
					if (preventDamageRatio < 0)
					{
						preventDamageRatio = 0;
					}

					// Example: a hit of 50 with 30% prevention becomes 50 × 70 / 100 = 35.
					float value = this.damage * (100 - preventDamageRatio) / MAX_SPSKILL;
					this.damage = value;

					bool dead = AddLife(-this.damage);
					// A revive uses up one count even when the PreventDead value is 0 or less, and
					// in that case the player stays dead.
					if (dead && 0 < this.preventDead)
					{
						this.preventDead--;
						int spSkillPreventDeadValue = GetMaxSkillValue(SkillEffect.PreventDead);

						if (spSkillPreventDeadValue > 0)
						{
							// Life becomes the PreventDead value itself, with no clamp to
							// initialLife, and the player is made invincible for 3 seconds.
							life = (float)spSkillPreventDeadValue;
							dead = false;

							player.SetInvincible(true, 3.00f);
						}
					}

					if (isVoice)
					{
						ShSound.PlayDamageVoice(player);
					}

					return dead;
				}
				public float damage { get; private set; }
				public bool hasDamage
				{
					get { return (0 < this.damage) ? true : false; }
				}

				/// <summary>
				/// Example: reload 1 with a Reload total of 25 gives 1.25; with bonus ratio 1, a 2
				/// s weapon reload takes 2 / 1.25 = 1.6 s. The 0.0001 floor keeps the divisor from
				/// reaching 0.
				/// </summary>
				public float GetReloadTime(float weaponReloadTime)
				{
					float skillRatio = 1.0f + GetSkillTotalRatio(SkillEffect.Reload);
					float r = reload * skillRatio;
					r = Mathf.Max(0.0001f, r);
					r = 1.0f / r;
					r *= this.reloadBonusRatio;

					float time = weaponReloadTime * r;

					return time;
				}

				public int critical { get; private set; }
				public float criticalPowerRatio { get; private set; } // クリティカル比率
				public float criticalAdjust { get; private set; } // クリティカル調整値(precisionの効き具合を決めるパラメータ)

				public bool CheckCritical()
				{
					int criticalBonus1 = GetPassiveSkill(SkillEffect.CriticalRatio);
					int criticalBonus2 = this.timeBonus.GetValue(SkillEffect.CriticalRatio);
					// Skill values are percents, so multiplying by 100 puts them on the same
					// 0–10000 scale as critical.
					int criticalBonus = (criticalBonus1 + criticalBonus2) * 100;

					int cri = critical + criticalBonus;
					int cri2 = (int)(cri * this.criticalBonusRatio);

					// Random.Range with ints excludes the maximum, giving 0..9999, so a cri2 of
					// 1500 means a 15% chance, 0 or less never hits, and 10000 or more always
					// hits.
					int sum = UnityEngine.Random.Range(0, 10000);
					if (sum >= cri2)
					{
						return false;
					}

					return true;
				}

				public float evasionAdjust { get; private set; }

				/// <summary>
				/// A smaller evasion value gives more power: avoidPower 10, evasion 2,
				/// evasionAdjust 1, form 1 and no skill give 10 / 2 = 5.
				/// </summary>
				public float GetEvasionPower(float formRatio)
				{
					float avoidPower = ShPlayerConfig.Instance.avoidPower;

					float evasionValue = evasion * evasionAdjust * formRatio;

					float skillRatio = 1.0f + GetSkillTotalRatio(SkillEffect.Evasion);
					skillRatio = Mathf.Max(0, skillRatio);

					// A zero product gives float infinity instead of throwing.
					float calcValue = 1.0f / (evasionValue * skillRatio);
					float power = avoidPower * calcValue;
					return power;
				}

				public int GetPassiveSkill(SkillEffect se)
				{
					return mPassiveSkillBonusList[(int)se];
				}

				List<int> mPassiveSkillBonusList = null;

				/// <summary>
				/// Reads only two entries: any positive PreventDead adds exactly one revive, and
				/// InitialHP scales both initialLife and life. Calling it again compounds the
				/// scaling.
				/// </summary>
				public void StandbyPassiveSkillBonus(short[] inputList)
				{
					if (0 < inputList[(int)SkillEffect.PreventDead])
					{
						preventDead++;
					}

					// Example: InitialHP 20 gives ratio 1.2, so a life of 100 becomes 120.
					float ratio = (100 + inputList[(int)SkillEffect.InitialHP]) / ShPlayerStatus.MAX_SPSKILL;
					initialLife *= ratio;
					life *= ratio;
				}

				/// <summary>
				/// Copies each entry into the passive list; an input longer than the SkillEffect
				/// count throws, and a shorter one leaves the remaining slots unchanged.
				/// </summary>
				public void ApplyPassiveSkillBonus(short[] inputList)
				{
					for (int i = 0; i < inputList.Length; ++i)
					{
						mPassiveSkillBonusList[i] = (int)inputList[i];
					}
				}
			}
		}
	}
}
