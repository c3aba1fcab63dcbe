namespace LandeLor.Game.Quest
{
	/// <summary>
	/// クエストの課題の管理(ログインボーナス画面が SubjectManager の別名で参照する).
	/// </summary>
	public class SubjectManager
	{
	}
}
