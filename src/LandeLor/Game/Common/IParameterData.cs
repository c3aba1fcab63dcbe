/*
 * Read-only float stats of a record: hp, attack with near and far variants, defense, evasion,
 * reload, precision and fov.
 */
namespace LandeLor.Game.Common
{
	public interface IParameterData
	{
		float hp
		{
			get;
		}
		float attack
		{
			get;
		}
		float attackNear
		{
			get;
		}
		float attackFar
		{
			get;
		}
		float defense
		{
			get;
		}
		float evasion
		{
			get;
		}
		float reload
		{
			get;
		}
		float precision
		{
			get;
		}
		float fov
		{
			get;
		}
	}
}
