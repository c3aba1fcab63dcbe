namespace LandeLor.Game.Common
{
	//衣装の好み
	public enum CostumeTaste : int
	{
		/// <summary>
		/// Normal is zero, the value an unset taste takes.
		/// </summary>
		Normal,		// 通常
		Fan,		// 需要上昇
		Ashamed,	// 恥ずかしがる
		Hate		// 不機嫌
	}
}
