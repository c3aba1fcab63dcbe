namespace LandeLor.Net
{
	/// <summary>
	/// トレーニング成功度（激トレアラート）
	/// </summary>
	public enum TrainingSuccessType : int
	{
		/// <summary>
		/// 失敗
		/// </summary>
		Failure,

		/// <summary>
		/// 成功（通常）
		/// </summary>
		Normal,

		/// <summary>
		/// 激トレ大成功
		/// </summary>
		High,

		/// <summary>
		/// 超トレ大成功
		/// </summary>
		VeryHigh
	}
}
