/*
 * Death handling kinds: Immediately at zero, then Sink and Slide as 1 and 2.
 */
namespace LandeLor.Game.Sh
{
	public enum EnemyDeadType
	{
		Immediately = 0,
		Sink,
		Slide
	}
}
