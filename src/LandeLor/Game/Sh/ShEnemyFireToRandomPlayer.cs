/*
 * Fire pattern that aims at a randomly chosen member of the whole party.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemyFireToRandomPlayer : ShEnemyFireObject
	{
		protected override float GetAngle()
		{
			var player = ShScene.Instance.playerController.ChooseRandomAllMember();
			Vector3 target = player.currentPosition;
			return GetAngleToTarget(owner.position, target);
		}
	}
}
