namespace LandeLor.Net
{
	public enum CutSceneType
	{
		/// <summary>
		/// Ilegal at zero means no cut scene; Start to End are 1 to 3.
		/// </summary>
		Ilegal = 0,//なし

		//戦闘開始直前
		Start = 1,//戦闘開始デモ
		Middle = 2,//中間
		End = 3,//終了
	}
}
