namespace LanbeTix.Gfx
{
	/// <summary>
	/// UI 部品のタッチイベントの種類 (イベント登録テーブルの添字)
	/// </summary>
	public enum eEventType
	{
		TouchIn,
		TouchOut,
		PressMove,
		PressMoveOut,
		TouchReleaseIn,
		TouchReleaseOut,
	}
}
