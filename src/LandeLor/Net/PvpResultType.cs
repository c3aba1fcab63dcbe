namespace LandeLor.Net
{
	/// <summary>
	/// Battle result codes: Continue is 0, then Win, Lose, Draw and Retire as 1 to 4.
	/// </summary>
	public enum PvpResultType
	{
		Continue = 0,
		Win = 1,
		Lose = 2,
		Draw = 3,
		Retire = 4
	}
}
