namespace LanbeTix.Gfx
{
	/// <summary>
	/// XeSprite の描画設定 (XeMeshSpriteObject のマテリアル番号)
	/// </summary>
	public enum XeSpriteRenderType
	{
		/// <summary>未設定</summary>
		Unknown = -1,
		/// <summary>通常描画</summary>
		Default = 0,
	}
}
