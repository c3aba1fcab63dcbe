namespace LanbeTix.Gfx
{
	/// <summary>
	/// UI 部品のタッチ状態
	/// </summary>
	public enum eTouchState
	{
		/// <summary>タッチされていない</summary>
		None,
		/// <summary>部品の上でタッチ開始</summary>
		TouchIn,
		/// <summary>部品の外でタッチ開始</summary>
		TouchOut,
		/// <summary>部品の上で押したまま移動</summary>
		PressIn,
		/// <summary>部品の外へ押したまま移動</summary>
		PressOut,
		/// <summary>部品の上で離した</summary>
		ReleaseIn,
		/// <summary>部品の外で離した</summary>
		ReleaseOut,
	}
}
