/*
 * Read-only rank and rarity integers, the same two members IFilterableData declares.
 */
namespace LandeLor.Game.Common
{
	public interface IRankData
	{
		int rank
		{
			get;
		}
		int rarity
		{
			get;
		}
	}
}
