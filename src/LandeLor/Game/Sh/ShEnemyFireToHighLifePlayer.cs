/*
 * Fire pattern that aims at the highest-life player found, and returns angle 0 when none is found.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemyFireToHighLifePlayer : ShEnemyFireObject
	{
		protected override float GetAngle()
		{
			var player = ShScene.Instance.playerController.SearchHighLifePlayer();
			if (null == player)
			{
				return 0f;
			}
			return GetAngleToTarget(owner.position, player.currentPosition);
		}
	}
}
