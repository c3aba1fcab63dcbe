namespace LandeLor.Game.Common
{
	/// <summary>
	/// 共通定義(イベント画面が DyCmn の別名で参照する).
	/// </summary>
	public static class DefinitionCommon
	{
	}
}
