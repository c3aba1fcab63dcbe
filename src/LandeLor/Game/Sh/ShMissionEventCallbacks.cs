/*
 * Collects one multicast delegate per kind of mission event, which event data objects take while
 * being parsed from XML. Each Add method combines the new handler onto the current delegate with
 * +=, so adding the same handler twice calls it twice, and Clear sets every delegate back to null.
 * Data objects copy the delegate when they are created, as ShMissionEventWaveData.Create does with
 * waveCallback, so handlers added or cleared afterwards don't reach data already parsed.
 */
namespace LandeLor.Game.Sh
{
	/// <summary>
	/// ミッションイベントのコールバック一式.
	/// 各データは生成時(XML解析時)に自分の種類のコールバックを受け取り、発生時に呼び出す.
	/// </summary>
	public class ShMissionEventCallbacks
	{
		public ShMissionEventCallbacks()
		{
		}

		public ShMissionActionDelegate actionCallback { get; private set; }
		public ShMissionWaveDelegate waveCallback { get; private set; }
		public ShMissionGroupDelegate groupCallback { get; private set; }
		public ShMissionEnemyDelegate enemyCallback { get; private set; }
		public ShMissionWaveStandbyDelegate waveStandbyCallback { get; private set; }
		public ShMissionWaveIsStandbyDelegate waveIsStandbyCallback { get; private set; }
		public ShMissionWaveReadyDeleagate waveReadyCallback { get; private set; }
		public ShMissionWaveDestroyDelegate waveDestroyCallback { get; private set; }

		public void Clear()
		{
			actionCallback = null;
			waveCallback = null;
			groupCallback = null;
			enemyCallback = null;
			waveStandbyCallback = null;
			waveIsStandbyCallback = null;
			waveReadyCallback = null;
			waveDestroyCallback = null;
		}

		public void AddAction(ShMissionActionDelegate callback)
		{
			// Combining onto a null delegate yields just the new handler, so no initial value is
			// needed.
			actionCallback += callback;
		}

		public void AddWave(ShMissionWaveDelegate callback)
		{
			waveCallback += callback;
		}

		public void AddGroup(ShMissionGroupDelegate callback)
		{
			groupCallback += callback;
		}

		public void AddEnemy(ShMissionEnemyDelegate callback)
		{
			enemyCallback += callback;
		}

		public void AddWaveStandby(ShMissionWaveStandbyDelegate callback)
		{
			waveStandbyCallback += callback;
		}

		public void AddWaveIsStandby(ShMissionWaveIsStandbyDelegate callback)
		{
			waveIsStandbyCallback += callback;
		}

		public void AddWaveReady(ShMissionWaveReadyDeleagate callback)
		{
			waveReadyCallback += callback;
		}

		public void AddWaveDestroy(ShMissionWaveDestroyDelegate callback)
		{
			waveDestroyCallback += callback;
		}
	}
}
