/*
 * Alpha fade component whose time step is the pause-scaled game delta time.
 */
namespace LandeLor.Game.Sh
{
	public class ShFxAlphaFadingComponent : LandeLor.Core.AlphaFadingComponent
	{
		public override float deltaTime
		{
			get
			{
				return ShTimeBehaviour.deltaTime_PauseScale;
			}
		}
	}
}
