namespace LandeLor.Game
{
	/// <summary>
	/// Debug scene.
	/// </summary>
	public class DebugScene : LandeLor.Core.MainSceneBase
	{
	}
}
