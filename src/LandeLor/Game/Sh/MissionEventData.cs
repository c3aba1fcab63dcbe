using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	// ウエーブ開始デリゲート
	public delegate void ShMissionWaveReadyDeleagate(ShMissionEventWaveData waveData);
	// ウエーブ待機デリゲート
	public delegate void ShMissionWaveStandbyDelegate(ShMissionEventWaveData waveData);
	// ウエーブ切り替えデリゲート
	public delegate void ShMissionWaveDelegate(ShMissionEventWaveData data);
	// ウエーブ終了デリゲート
	public delegate bool ShMissionWaveIsStandbyDelegate(ShMissionEventWaveData waveData);

	// ウエーブ破棄デリゲート
	public delegate void ShMissionWaveDestroyDelegate();
	// ミッションイベント動作デリゲート
	public delegate void ShMissionActionDelegate(ShMissionEventData_Action data);
	// 敵情報デリゲート
	public delegate void ShMissionEnemyDelegate(ShMissionWaveEnemyData data);
	// グループ情報デリゲート
	public delegate void ShMissionGroupDelegate(ShMissionWaveGroupData groupData);
}
