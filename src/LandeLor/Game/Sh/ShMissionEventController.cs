/*
 * Runs a mission's enemy waves on top of ShMissionEventGenerator, which parses the mission data
 * and calls back into this singleton. Setup loads the data, Begin resets per-wave timing and
 * starts the generator, and Update forwards to it until paused or stopped. For each wave the
 * generator calls WaveStandbyCallback, polls WaveIsStandbyCallback until it returns true, then
 * calls WaveReadyCallback, and WaveDestroyCallback once the wave is cleared. Those callbacks start
 * and stop the boss cut scene, UI wave count, boss music and wave timer, and record each wave's
 * played time.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using LanbeTix;

namespace LandeLor.Game.Sh
{
	[System.Serializable]
	public class IntArgEvent : UnityEvent<int>
	{
	}

	[System.Serializable]
	public class IntListArgEvent : UnityEvent<List<int>>
	{
	}

	// ミッションイベント制御.
	public class ShMissionEventController : SingletonBehaviour<ShMissionEventController>
	{
		/// <summary>
		/// Created in Awake, so the forwarding properties below rely on Awake having run.
		/// </summary>
		private ShMissionEventGenerator mGenerator;
		/// <summary>
		/// Per-enemy scaling set through SetupEnemyGroupInfo, keyed by enemy id; Setup empties it.
		/// </summary>
		private Dictionary<int, ShMissionEnemyGroupData> mEnemyGroupDic;
		/// <summary>
		/// One entry per wave, played seconds, sized by ClearWaveTime when Begin runs.
		/// </summary>
		private List<float> mWavePlayedTimeList;
		private ShDemoTimer mWavePlayTimer;
		private System.Action mUpdate;
		private bool mWaveInPlay;
		/// <summary>
		/// Chosen in WaveStandbyCallback and polled by WaveIsStandbyCallback; it picks between
		/// waiting for the wave-count demo and waiting for the boss cut scene.
		/// </summary>
		private System.Func<bool> mWaveIsReady;

		[SerializeField]
		private UnityEvent onEvent_3_Boss = new UnityEvent();
		[SerializeField]
		private UnityEvent onEvent_4_BossBG1 = new UnityEvent();
		[SerializeField]
		private UnityEvent onEvent_5_BossBG2 = new UnityEvent();
		[SerializeField]
		private IntListArgEvent onEvent_7_Background = new IntListArgEvent();

		public bool isStarted { get; private set; }
		public int stageId { get; set; }
		public int stageGimmickId { get; set; }
		public int intermediateDemoId { get; set; }

		public bool hasIntermediateDemo
		{
			// Any id of zero or more counts as having a demo; only a negative id means none.
			get
			{
				if (0 > intermediateDemoId)
				{
					return false;
				}
				return true;
			}
		}

		public int totalWaves
		{
			get
			{
				if (mGenerator == null)
				{
					return 0;
				}
				return mGenerator.totalWaveCount;
			}
		}

		public int waveNumber
		{
			get
			{
				if (mGenerator == null)
				{
					return 0;
				}
				return mGenerator.waveNumber;
			}
		}

		public bool isLastWave
		{
			get
			{
				// With no generator both counts are zero, so this reads as the last wave.
				if (waveNumber >= totalWaves)
				{
					return true;
				}
				return false;
			}
		}

		public ShMissionEventGenerator.WaveDisplayType waveDisplayType { get { return mGenerator.waveDisplayType; } }
		public int enemyAssetId { get { return mGenerator.enemyAssetId; } }
		public int bossId { get { return mGenerator.bossId; } }
		public bool existBoss { get { return mGenerator.existBoss; } }
		public int bossCount { get { return mGenerator.bossCount; } }
		public int mainBgmId { get { return mGenerator.mainBgmId; } }
		public bool isDefenceMode { get { return mGenerator.defenceMode; } }
		public int schoolEndurance { get { return mGenerator.schoolEndurance; } }
		public bool isBossWave { get; private set; }
		public bool existBossDemoEnd { get { return mGenerator.bossDemoEnd; } }
		public bool eventCaption { get { return mGenerator.eventCaption; } }

		protected override void Awake()
		{
			mGenerator = new ShMissionEventGenerator();
			mWavePlayedTimeList = new List<float>(32);
			mWavePlayTimer = new ShDemoTimer();
			mEnemyGroupDic = new Dictionary<int, ShMissionEnemyGroupData>();
			mUpdate = Update_Idle;
			stageId = 2;
		}

		private void Update()
		{
			mUpdate();
		}

		/// <summary>
		/// When isBin is set, the first 4 bytes are a key and each following byte has the key byte
		/// at its position modulo 4 subtracted, wrapping as a byte, before the XML is parsed.
		/// </summary>
		public void Setup(byte[] bytes, bool isBin)
		{
			mEnemyGroupDic.Clear();
			mGenerator.Clear();
			mGenerator.SetupCallback();
			if (isBin)
			{
				// 先頭4バイトをキーとして復元.
				byte[] key = new byte[4];
				byte[] data = new byte[bytes.Length - 4];
				System.Buffer.BlockCopy(bytes, 0, key, 0, 4);
				int dataIndex = 0;
				int keyIndex = 0;
				for (int i = 4; i < bytes.Length; ++i)
				{
					data[dataIndex] = (byte)(bytes[i] - key[keyIndex]);
					++dataIndex;
					++keyIndex;
					if (4 <= keyIndex)
					{
						keyIndex = 0;
					}
				}
				bytes = data;
			}
			mGenerator.SetupXml(bytes);
		}

		public void Setup(byte[] bytes)
		{
			Setup(bytes, false);
		}

		public void ForEachAllocData(System.Action<ShMissionEnemyAllocData> func)
		{
			mGenerator.ForEachAllocData(func);
		}

		/// <summary>
		/// Must follow Setup, because ClearWaveTime sizes the time list from the loaded wave total.
		/// </summary>
		public void Begin()
		{
			ClearWaveTime();
			mGenerator.Start();
			mUpdate = Update_Generate;
			mWaveInPlay = false;
			isBossWave = false;
		}

		private void ClearWaveTime()
		{
			mWavePlayedTimeList.Clear();
			for (int i = 0; i < totalWaves; ++i)
			{
				mWavePlayedTimeList.Add(0f);
			}
		}

		/// <summary>
		/// Only switches whether Update forwards to the generator; PauseGenerate pauses the
		/// generator itself instead.
		/// </summary>
		public void Pause(bool paused)
		{
			if (paused)
			{
				mUpdate = Update_Idle;
			}
			else
			{
				mUpdate = Update_Generate;
			}
		}

		public void Stop()
		{
			mUpdate = Update_Idle;
			mGenerator.Stop();
		}

		public bool IsGeneratedAllWaves()
		{
			if (!mGenerator.isEmitterEmpty)
			{
				return false;
			}
			if (mGenerator.generatedWaveCount != mGenerator.totalWaveCount)
			{
				return false;
			}
			return true;
		}

		private void Update_Generate()
		{
			mGenerator.Update();
		}

		private void Update_Idle()
		{
		}

		public float GetWavePlayedTime(int index)
		{
			return mWavePlayedTimeList[index];
		}

		/// <summary>
		/// Past waves are summed up to generatedWaveCount, and the wave in play adds its live
		/// timer; its list entry is zero while playing, so with past waves of 30 and 40 seconds and
		/// 12 seconds into the third the result is 82.
		/// </summary>
		public float GetTotalWavePlayedTime()
		{
			float total = GetCurrentWaveTime();
			for (int i = 0; i < mGenerator.generatedWaveCount; ++i)
			{
				total += GetWavePlayedTime(i);
			}
			return total;
		}

		public void WaveStandbyCallback(ShMissionEventWaveData wavedata)
		{
			isBossWave = false;
			// Character voice is switched on for every wave before the boss check.
			Singleton<ShSound>.Instance.enableInPlayCharacterVoice = true;
			if (wavedata.HasBoss())
			{
				isBossWave = true;
				StopBGM();
				// A boss wave without a boss intro demo uses the normal wave-count demo, but its
				// music is still stopped.
				if (mGenerator.bossDemoStart)
				{
					WaveStandby_Boss(wavedata);
				}
				else
				{
					WaveStandby_Default();
				}
			}
			else
			{
				WaveStandby_Default();
			}
		}

		private void WaveStandby_Default()
		{
			mWaveIsReady = WaveIsStandby_Default;
			SingletonBehaviour<ShUIController>.Instance.PlayDemoWaveCount(mGenerator.waveNumber, mGenerator.totalWaveCount);
		}

		/// <summary>
		/// The formation button and special shot stay blocked until WaveIsStandby_BossDemo sees the
		/// cut scene finish.
		/// </summary>
		private void WaveStandby_Boss(ShMissionEventWaveData wavedata)
		{
			int waveBossId = wavedata.GetBossId();
			int bossIndex = ShConst.GetBossIndex(waveBossId);
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = false;
			ShPlayerController.Instance.disableSpShot = true;
			SingletonBehaviour<ShCutSceneController>.Instance.PlayBossAppear(bossIndex);
			mWaveIsReady = WaveIsStandby_BossDemo;
			// Sets the wave count directly instead of playing the count demo, since the cut scene
			// takes its place.
			SingletonBehaviour<ShUIController>.Instance.SetWaveCount(mGenerator.waveNumber, mGenerator.totalWaveCount);
		}

		private void StopBGM()
		{
			if (0 <= mGenerator.bossBgmId)
			{
				ShSound.StopBGM(1f);
			}
		}

		public bool WaveIsStandbyCallback(ShMissionEventWaveData wavedata)
		{
			return mWaveIsReady();
		}

		/// <summary>
		/// Waits while the UI demo plays; in a big-event quest with an event caption it also starts
		/// the big-event wave on the player controller once ready.
		/// </summary>
		private bool WaveIsStandby_Default()
		{
			if (SingletonBehaviour<ShUIController>.Instance.IsPlayingDemo())
			{
				return false;
			}
			if (ShScene.Instance.questType == LandeLor.Game.Dy.DyConst.QuestType.BigEvent && eventCaption)
			{
				ShPlayerController.Instance.WaveStartInBigEvent();
			}
			return true;
		}

		private bool WaveIsStandby_BossDemo()
		{
			if (SingletonBehaviour<ShCutSceneController>.Instance.isPlaying)
			{
				return false;
			}
			ShPlayerController.Instance.disableSpShot = false;
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = true;
			return true;
		}

		public void WaveReadyCallback(ShMissionEventWaveData wavedata)
		{
			mWaveInPlay = true;
			mWavePlayTimer.Begin(0f);
			// Assumes waveNumber is 1-based, so wave 1 uses entry 0.
			mWavePlayedTimeList[waveNumber - 1] = 0f;
			if (wavedata.HasBoss())
			{
				ShSound.PlayBossBGM(mGenerator.bossBgmId);
			}
		}

		/// <summary>
		/// Does nothing unless WaveReadyCallback started a wave, so a second call for the same wave
		/// is ignored.
		/// </summary>
		public void WaveDestroyCallback()
		{
			if (!mWaveInPlay)
			{
				return;
			}
			// Delegates compare equal when target and method match, so the clear voice plays only
			// for waves that used the default standby.
			if (mWaveIsReady == new System.Func<bool>(WaveIsStandby_Default))
			{
				ShSound.PlayWaveClearVoice();
			}
			// Remaining reward items drop from a point 8 units along -z.
			SingletonBehaviour<ShDropItemController>.Instance.DropAllRewardItemsInWave(Vector3.back * 8f);
			ShPlayerController.Instance.OnDestroyedWave();
			// Stores the timer into the entry for the most recently generated wave.
			mWavePlayedTimeList[mGenerator.generatedWaveCount - 1] = mWavePlayTimer.GetElapsedTime();
			mWaveInPlay = false;
		}

		public float GetCurrentWaveTime()
		{
			// Returns zero before any wave is generated and between waves.
			if (0 >= mGenerator.generatedWaveCount)
			{
				return 0f;
			}
			if (mWaveInPlay)
			{
				return mWavePlayTimer.GetElapsedTime();
			}
			return 0f;
		}

		public void PauseGenerate(bool paused)
		{
			mGenerator.Pause(paused);
		}

		public void GroupCallback(ShMissionWaveGroupData groupData)
		{
		}

		private void OnEnd_BTIM()
		{
			mGenerator.Pause(false);
		}

		public void ActionCallback(ShMissionEventData_Action data)
		{
			switch (data.action)
			{
				// The generator pauses only if the cut scene accepts the intermediate event, and
				// OnEnd_BTIM resumes it when the cut scene's post-processing ends.
				case MissionEventAction.CutScene_BTIM:
					if (SingletonBehaviour<ShCutSceneController>.Instance.OnEvent_Intermediate())
					{
						mGenerator.Pause(true);
						SingletonBehaviour<ShCutSceneController>.Instance.endPostprocessCallback = OnEnd_BTIM;
					}
					break;
				case MissionEventAction.BG_Gimmick:
					// Only the first integer argument is used as the gimmick value.
					ShBgController.Instance.GimmickChange(data.iArgs[0]);
					break;
			}
		}

		/// <summary>
		/// A repeated enemy id reuses its existing entry and overwrites the old values.
		/// </summary>
		public void SetupEnemyGroupInfo(int enemyId, int variation, float life, float attack)
		{
			ShMissionEnemyGroupData groupData;
			if (mEnemyGroupDic.ContainsKey(enemyId))
			{
				groupData = mEnemyGroupDic[enemyId];
			}
			else
			{
				groupData = new ShMissionEnemyGroupData();
				mEnemyGroupDic.Add(enemyId, groupData);
			}
			groupData.Setup(enemyId, variation, life, attack);
		}

		public ShMissionEnemyGroupData GetEnemyGroupInfo(int enemyId)
		{
			// The dictionary indexer throws KeyNotFoundException for an id never passed to
			// SetupEnemyGroupInfo.
			return mEnemyGroupDic[enemyId];
		}

		public int FirstAppearBossId()
		{
			return mGenerator.FirstAppearBossId();
		}

		public int NextAppearBossId()
		{
			return mGenerator.NextAppearBossId();
		}

		/// <summary>
		/// True only once every wave has been generated, no emitters remain, and the enemy
		/// controller reports no living enemies.
		/// </summary>
		public bool IsAllEnemyDestroied()
		{
			if (!IsGeneratedAllWaves())
			{
				return false;
			}
			int livingCount = ShEnemyController.Instance.GetLivingAllEnemyCount();
			if (0 < livingCount)
			{
				return false;
			}
			return true;
		}
	}
}
