/*
 * None is -1; the other members copy PvpResultType values 1 to 4, and Continue has no counterpart.
 */
namespace LandeLor.Net
{
	// 最新陣地バトルの結果
	public enum PvpLatestBattleResult
	{
		None = -1,
		Win = (int)PvpResultType.Win,
		Lose = (int)PvpResultType.Lose,
		Draw = (int)PvpResultType.Draw,
		Retire = (int)PvpResultType.Retire
	}
}
