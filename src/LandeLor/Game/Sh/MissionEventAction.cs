/*
 * Mission action kinds: CutScene_BTIM is zero and BG_Gimmick is one.
 */
namespace LandeLor.Game.Sh
{
	public enum MissionEventAction
	{
		CutScene_BTIM = 0,	// カットシーン再生（BTIMファイル指定版）
		BG_Gimmick,			// ステージ背景ギミック
	}
}
