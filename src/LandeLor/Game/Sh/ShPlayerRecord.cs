/*
 * Accumulates one player's run results: kills per enemy id, two scores, an avoid bonus and total
 * damage dealt. Scores and avoid bonus are clamped to 0..9999999 on every add. Kill counting needs
 * each id to be registered first through RegisterEnemy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor
{
	namespace Game
	{
		namespace Sh
		{
			public class ShPlayerRecord
			{
				public int score { get; private set; }  // 撃破数によるスコア
				public int scoreWithSp { get; private set; }  // 撃破数＋SP溜めによるスコア
				public float dealtTotalDamage { get; private set; }
				public int avoidBonus { get; private set; }	// 回避ボーナス

				/// <summary>
				/// Enemy id to kill count; keys exist only for registered ids.
				/// </summary>
				private Dictionary<int, int> mEnemyKillCount;

				public ShPlayerRecord()
				{
					mEnemyKillCount = new Dictionary<int, int>();
				}

				/// <summary>
				/// Registering an id that is already present resets its count to zero.
				/// </summary>
				public void RegisterEnemy(int eid)
				{
					if (mEnemyKillCount.ContainsKey(eid))
					{
						mEnemyKillCount[eid] = 0;
					}
					else
					{
						mEnemyKillCount.Add(eid, 0);
					}
				}

				public void Reset()
				{
					ClearKillCount();
					ClearScore();
					ClearDeltaTotalDamage();
				}

				public void ClearKillCount()
				{
					// Keys are copied first because writing through the indexer while enumerating
					// Keys would invalidate the enumerator.
					var list = new List<int>(mEnemyKillCount.Keys);
					for (int i = 0; i < list.Count; ++i)
					{
						mEnemyKillCount[list[i]] = 0;
					}
				}

				public void AddKillCount(ShEnemyObject enemy)
				{
					int eid = enemy.enemyDB.id;

					// During a boss wave only boss ids are counted.
					if (ShMissionEventController.Instance.isBossWave
						&& !ShConst.IsBossID(eid))  // ボスバトル中
					{
						// ボス撃破時の演出対象外のため計上しない
						return;
					}

					// The id must have been registered; the Dictionary indexer throws
					// KeyNotFoundException for an unknown key.
					mEnemyKillCount[eid]++;
				}

				/// <summary>
				/// Calls action with (id, count) for every registered id, including those still at
				/// zero.
				/// </summary>
				public void ForEachKillCount(System.Action<int, int> action)
				{
					foreach (var key in mEnemyKillCount.Keys)
					{
						action(key, mEnemyKillCount[key]);
					}
				}

				public void AddScore(int delta, int deltaSp)
				{
					score += delta;
					// Example: score 9999990 plus 20 clamps to 9999999, and a negative delta
					// cannot take it below 0.
					score = Mathf.Clamp(score, 0, 9999999);

					scoreWithSp += deltaSp;
					scoreWithSp = Mathf.Clamp(scoreWithSp, 0, 9999999);
				}

				public void AddAvoidBonus(int delta)
				{
					avoidBonus += delta;
					avoidBonus = Mathf.Clamp(avoidBonus, 0, 9999999);
				}

				public void ClearScore()
				{
					score = 0;
					scoreWithSp = 0;
					avoidBonus = 0;
				}

				public void AddDealtTotalDamage(float damage)
				{
					dealtTotalDamage += damage;
				}

				public void ClearDeltaTotalDamage()
				{
					dealtTotalDamage = 0;
				}
			}
		}
	}
}
