/*
 * Mission event kinds: Action is zero and Wave is one.
 */
namespace LandeLor.Game.Sh
{
	public enum MissionEventType
	{
		Action = 0,
		Wave
	}
}
