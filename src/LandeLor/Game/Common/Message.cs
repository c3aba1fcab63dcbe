namespace LandeLor.Game.Common
{
	/// <summary>
	/// メッセージ定義(ガチャ画面が Message の別名で参照する).
	/// </summary>
	public static class Message
	{
	}
}
