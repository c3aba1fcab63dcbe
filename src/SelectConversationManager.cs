/// <summary>
/// 選択会話(給料の確認画面などの選択肢つき会話)の管理. 画面が遷移段階と選択フラグの型を別名で参照する.
/// </summary>
public class SelectConversationManager
{
	/// <summary>遷移段階.</summary>
	public enum TransitionStep
	{
	}

	/// <summary>ジョーカー選択フラグ.</summary>
	public enum SelectJokerFlag
	{
	}
}
