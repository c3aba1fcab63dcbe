/*
 * Reuses ShBgGimmick_0001's behavior unchanged under its own type name.
 */
namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0007 : ShBgGimmick_0001
	{
	}
}
