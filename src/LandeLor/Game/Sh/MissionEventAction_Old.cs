namespace LandeLor.Game.Sh
{
	public enum MissionEventAction_Old
	{
		/// <summary>
		/// Values are explicit, so each keeps its number if lines are moved.
		/// </summary>
		None                = 0 , // 無し
		Test                = 1 , // テスト
		Wave                = 2 , // ウエーブ開始
		Boss                = 3 , // ボス出現
		BossBG1             = 4 , // ボス用背景(1)
		BossBG2             = 5 , // ボス用背景(2)
		CutScene_Intermediate = 6 , // カットシーン中間皿
		Background          = 7 , // 背景
		CutScene            = 8 , // カットシーン
	}
}
