/*
 * Level data with a settable level, plus read-only maxLevel, an isMaxLevel flag and nextExp.
 */
namespace LandeLor.Game.Common
{
	public interface ILevelData
	{
		int level
		{
			get;
			set;
		}
		int maxLevel
		{
			get;
		}
		bool isMaxLevel
		{
			get;
		}
		int nextExp
		{
			get;
		}
	}
}
