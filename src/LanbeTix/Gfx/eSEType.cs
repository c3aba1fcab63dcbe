namespace LanbeTix.Gfx
{
	/// <summary>
	/// UI 部品が操作されたときに鳴らす SE の種類
	/// </summary>
	public enum eSEType
	{
		/// <summary>鳴らさない</summary>
		None,
	}
}
