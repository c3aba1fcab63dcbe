/*
 * Fire pattern whose angle is the fixed minAngle when both limits match, and otherwise a random
 * angle in range.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemyFireStraight : ShEnemyFireObject
	{
		protected override float GetAngle()
		{
			if (minAngle == maxAngle)
			{
				return minAngle;
			}
			return RandomAngle();
		}
	}
}
