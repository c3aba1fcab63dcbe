/*
 * Entry progress states: None is 0, AlreadyEntry is 1 and PlayBattle is 2.
 */
namespace LandeLor.Net
{
	// クライアント側エントリー進行状況
	public enum PvpEntryState
	{
		None = 0,
		AlreadyEntry = 1,
		PlayBattle = 2,
	}
}
