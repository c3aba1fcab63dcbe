/*
 * Read-only rarity and rank integers that a filterable data record must expose.
 */
namespace LandeLor.Game.Common
{
	public interface IFilterableData
	{
		int rarity
		{
			get;
		}
		int rank
		{
			get;
		}
	}
}
