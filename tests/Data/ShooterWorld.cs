using LandeLor.Game.Sh;
using LandeLor.Start;

namespace LandeLor.Tests.Data
{
	/// <summary>The objects of the shooting scene that the mission setup reaches (built as the scene holds them).</summary>
	public static class ShooterWorld
	{
		public static void Start()
		{
			GameWorld.Start();
			// These are created before ShMissionEventController, because the mission setup reaches
			// them.
			Prefab.Create<ShCutSceneController>();
			Prefab.Create<ShUIController>();
			Prefab.Create<ShEnemyController>();
			Prefab.Create<ShScene>();
			Prefab.Create<ShMissionEventController>();
		}
	}
}
