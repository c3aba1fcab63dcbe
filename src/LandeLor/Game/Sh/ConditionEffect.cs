/*
 * Condition effects with None at zero, then Poison through Freeze numbered 1 to 5.
 */
namespace LandeLor.Game.Sh
{
	public enum ConditionEffect
	{
		None = 0,
		Poison,
		Paralyze,
		Fire,
		Slow,
		Freeze
	}
}
