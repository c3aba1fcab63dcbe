/*
 * Fire pattern that aims at the lowest-life player found, and returns angle 0 when none is found.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemyFireToLowLifePlayer : ShEnemyFireObject
	{
		protected override float GetAngle()
		{
			var player = ShScene.Instance.playerController.SearchLowLifePlayer();
			if (null == player)
			{
				return 0f;
			}
			return GetAngleToTarget(owner.position, player.currentPosition);
		}
	}
}
