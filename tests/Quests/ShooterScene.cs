using LandeLor.Game.Sh;
using UnityEngine;

namespace LandeLor.Tests.Quests
{
	/// <summary>The shooter scene as its scene file holds it: the scene script and the battle's controllers (blank art).</summary>
	public static class ShooterScene
	{
		public static void Build()
		{
			Prefab.Create<ShCutSceneController>();
			Prefab.Create<ShUIController>();
			Prefab.Create<ShEnemyController>();
			Prefab.Create<ShMissionEventController>();
			Prefab.Create<ShScene>();
		}
	}
}
