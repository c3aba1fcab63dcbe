namespace LandeLor.Game.Common
{
	//性格
	public enum Personality : int
	{
		/// <summary>
		/// Berserk is explicitly zero; the rest follow in listed order.
		/// </summary>
		Berserk = 0,		// 狂戦士
		Dismay,				// 動揺
		Sorrow,				// 憤慨
		Serious				// 生真面目
	}
}
