/*
 * Holds one enemy's variation and life and attack scales, filled in place by Setup so the
 * controller can reuse a dictionary entry for the same enemy id.
 */
using UnityEngine;

using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShMissionEnemyGroupData
	{
		public ShMissionEnemyGroupData()
		{
		}

		public int enemyId { get; private set; }
		public int variation { get; private set; }
		public float lifeScale { get; private set; }
		public float attackScale { get; private set; }

		public void Setup(int enemyId_, int variation_, float life_, float attack_)
		{
			enemyId = enemyId_;
			variation = variation_;
			lifeScale = life_;
			attackScale = attack_;
		}
	}
}
