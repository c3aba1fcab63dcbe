using LandeLor.Game.Sh;

namespace LandeLor.Start
{
	/// <summary>The "shooter" scene as its scene file holds it.</summary>
	public static class ShooterScene
	{
		/// <summary>Builds the scene: ShScene and the Sh controllers beside it (cut scenes, UI, enemies, the mission's events).</summary>
		public static ShScene Build()
		{
			Prefab.Create<ShCutSceneController>();
			Prefab.Create<ShUIController>();
			Prefab.Create<ShEnemyController>();
			ShScene scene = Prefab.Create<ShScene>();
			Prefab.Create<ShMissionEventController>();
			return scene;
		}
	}
}
