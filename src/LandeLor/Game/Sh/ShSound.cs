/*
 * Routes battle audio: static entry points choose a sound for a game event from fixed lookup
 * tables and pass it either to GameSound or to a player's own voice object. Character voices go
 * through PlayCharacterVoiceInner, which prefixes the label with the player's character id and
 * passes a priority to player.voice.Play. Many voice paths return early while a special skill or
 * friend action runs, or while another living player is talking. Short SEs share a per-ID
 * timestamp dictionary so the same effect cannot restart within 0.1 seconds. A boss BGM id waits
 * in mNextBgmId until Update sees the current BGM has stopped.
 */
namespace LandeLor.Game.Sh
{
	using System.Collections.Generic;
	using UnityEngine;
	using LanbeTix;

	/// <summary>
	/// Singleton that holds the shared state; the static methods reach it through
	/// Singleton&lt;ShSound&gt;.Instance.
	/// </summary>
	public class ShSound : LanbeTix.Singleton<ShSound>, System.IDisposable 
	{
		/// <summary>
		/// Priorities passed to player.voice.Play by the voice paths below, rising from wave clear
		/// (600) to death (1000); the plain voice paths pass 0.
		/// </summary>
		private const int VOICE_PRIO_WAVE = 600;
		private const int VOICE_PRIO_SPMAX = 700;
		private const int VOICE_PRIO_SPUSE = 800;
		private const int VOICE_PRIO_DAMAGE = 900;
		private const int VOICE_PRIO_DEAD = 1000;

		/// <summary>
		/// Bank name used by every PlayExtraSE and PlayExtraLoopSE call in this class.
		/// </summary>
		private static string BANK = "battle";

		/// <summary>
		/// Each value is cast to int and passed as the clip index into BANK, so changing a number
		/// changes which clip plays; IM_04 and IM_05 share 124 and so play the same clip.
		/// </summary>
		public enum BattleSeID
		{
			Invalid = -1,
			Battle_W_Revolver = 0,
			Battle_W_Automatic = 1,
			Battle_W_Assault = 2,
			Battle_W_Sniper = 3,
			Battle_W_Laser = 4,
			Battle_W_Missile = 5,
			Battle_W_Gatling = 6,
			Battle_W_GatlingB = 7,
			Battle_W_FunnelLock = 8,
			Battle_W_FunnelShot = 9,
			Battle_W_Sword = 10,
			Battle_W_LaserStart = 11,
			Battle_M_Revolver = 20,
			Battle_M_Automatic = 21,
			Battle_M_Assault = 22,
			Battle_M_Sniper = 23,
			Battle_M_Laser = 24,
			Battle_M_Missile = 25,
			Battle_M_Gatling = 26,
			Battle_M_GatlingB = 27,
			Battle_M_FunnelLock = 28,
			Battle_M_FunnelShot = 29,
			Battle_M_Sword = 30,
			Battle_M_LaserStart = 31,
			Battle_M_AutomaticLoop = 32,
			Battle_S_Revolver = 40,
			Battle_S_Automatic = 41,
			Battle_S_Assault = 42,
			Battle_S_Sniper = 43,
			Battle_S_Laser = 44,
			Battle_S_Missile = 45,
			Battle_S_Gatling = 46,
			Battle_S_GatlingB = 47,
			Battle_S_Funnel = 48,
			Battle_S_FunnelB = 49,
			Battle_S_Sword = 50,
			Battle_Sub_Revolver = 60,
			Battle_Sub_Automatic = 61,
			Battle_Sub_Assault = 62,
			Battle_Sub_Sniper = 63,
			Battle_Sub_Laser = 64,
			Battle_Sub_Missile = 65,
			Battle_Sub_Gatling = 66,
			Battle_Sub_GatlingB = 67,
			Battle_Sub_FunnelLock = 68,
			Battle_Sub_FunnelShot = 69,
			Battle_Sub_Sword = 70,
			Battle_HitGood = 80,
			Battle_HitNormal = 81,
			Battle_HitBad = 82,
			Battle_KillS = 83,
			Battle_KillM = 84,
			Battle_KillL = 85,
			Battle_KillLL = 86,
			Battle_FlyShort = 87,
			Battle_FlyLong = 88,
			Battle_EneFlyShort = 89,
			Battle_EneFlyLong = 90,
			Battle_DamageS = 91,
			Battle_DamageL = 92,
			Battle_DamageDead = 93,
			FX_CutIn = 100,
			FX_Wink = 101,
			FX_Stance = 102,
			FX_ChuniS = 103,
			FX_ChuniM = 104,
			FX_ChuniL = 105,
			FX_MagicS = 106,
			FX_MagicM = 107,
			FX_MagicL = 108,
			FX_ThunderS = 109,
			FX_ThunderM = 110,
			FX_ThunderL = 111,
			FX_SfS = 112,
			FX_SfM = 113,
			FX_SfL = 114,
			IM_00 = 120,
			IM_01 = 121,
			IM_02 = 122,
			IM_03 = 123,
			IM_04 = 124,
			IM_05 = 124,

			BS_00 = 130,
			BS_01 = 131,
			BS_02 = 132,
			BS_03 = 133,
			BS_04 = 134,
			BS_05 = 135,
			BS_06 = 136,
			BS_07 = 137,
			BS_08 = 138,
			BS_10 = 139,
		}

		private enum Condition
		{
			Good,
			Normal,
			Bad,
		}

		/// <summary>
		/// An mNextBgmId of -1 means no BGM is queued.
		/// </summary>
		public ShSound()
		{
			this.mNextBgmId = -1;
			this.mPrevPlaySeTimeDic = new Dictionary<BattleSeID, float>();
			this.enableInPlayCharacterVoice = true;
		}

		/// <summary>
		/// Indexed by (int)BattleRankType in PlayResultVoice, so rank values must stay within 0..8.
		/// </summary>
		static string[] s_resultTable = new string[]
		{
			"0_0081",
			"0_0081",
			"0_0082",
			"0_0083",
			"0_0084",
			"0_0081",
			"0_0081",
			"0_0081",
			"0_0081",
		};

		/// <summary>
		/// Rows are indexed by the condition computed from s_waveLifeTable (0 = high life, 1 =
		/// middle, 2 = low), and one column is picked at random.
		/// </summary>
		static string[][] s_waveClearTable_Full = new string[][]
		{
			new string[]{ "0_0000", "0_0001", "0_0002" },
			new string[]{ "0_0003", "0_0004", "0_0005" },
			new string[]{ "0_0006", "0_0007", "0_0008" },
		};

		/// <summary>
		/// Used when IsEmptyMember is true; row 0 repeats row 1, so high life plays the middle-life
		/// lines.
		/// </summary>
		static string[][] s_waveClearTable_Empty = new string[][]
		{
			new string[]{ "0_0003", "0_0004", "0_0005" },
			new string[]{ "0_0003", "0_0004", "0_0005" },
			new string[]{ "0_0006", "0_0007", "0_0008" },
		};

		/// <summary>
		/// パーティ状態ボイステーブル
		/// </summary>
		static string[][] s_conditionVoiceTable_Full = new string[][]
		{
			new string[]{ "0_0009", "0_0011", "0_0012" },
			new string[]{ "0_0013", "0_0014", "0_0015" },
			new string[]{ "0_0016", "0_0017", "0_0018" },
		};

		/// <summary>
		/// Party-empty variant; row 0 repeats row 1, as in s_waveClearTable_Empty.
		/// </summary>
		static string[][] s_conditionVoiceTable_Empty = new string[][]
		{
			new string[]{ "0_0013", "0_0014", "0_0015" },
			new string[]{ "0_0013", "0_0014", "0_0015" },
			new string[]{ "0_0016", "0_0017", "0_0018" },
		};

		/// <summary>
		/// Shares its index with s_damageLifeTable; entry 0 is also the voice played on death.
		/// </summary>
		static string[] s_damageVoiceTable = new string[]
		{
			"0_0021",
			"0_0020",
			"0_0019",
		};
		/// <summary>
		/// Scanned in ascending order, and the first threshold at or above lifeRate gives the
		/// index: lifeRate 0.25 fails 0.0 and matches 0.3, giving index 1; lifeRate 0.7 matches
		/// nothing, so no damage voice plays.
		/// </summary>
		static float[] s_damageLifeTable = new float[]
		{
			0.0f,
			0.3f,
			0.6f,
		};

		/// <summary>
		/// PlaySpDemoVoice picks one of these two at random.
		/// </summary>
		static string[] s_spDemoVoiceTable = new string[]
		{
			"0_0062",
			"0_0063",
		};

		/// <summary>
		/// Indexed by the weapon's fireSE in PlaySE_CutSceneShot; values of fireSE at or past its
		/// 10 entries play nothing.
		/// </summary>
		static BattleSeID[] s_cutsceneShotTable = new BattleSeID[]
		{
			BattleSeID.Battle_M_Revolver,
			BattleSeID.Battle_M_Revolver,
			BattleSeID.Battle_M_Revolver,
			BattleSeID.Battle_M_Sniper,
			BattleSeID.Battle_M_Sniper,
			BattleSeID.Battle_M_Missile,
			BattleSeID.Battle_M_FunnelShot,
			BattleSeID.Battle_M_Sword,
			BattleSeID.Battle_M_Gatling,
			BattleSeID.Battle_M_Sword,
		};

		/// <summary>
		/// Descending thresholds; the first one at or below lifeRate gives the row, and if none
		/// matches the row is Length (2): 0.8 gives 0, 0.5 gives 1, 0.2 gives 2.
		/// </summary>
		static float[] s_waveLifeTable = new float[]
		{
			0.75f,
			0.4f,
		};

		/// <summary>
		/// Same scheme as s_waveLifeTable, used for the per-player condition voice.
		/// </summary>
		static float[] s_conditionLifeTable = new float[]
		{
			0.75f,
			0.4f,
		};

		/// <summary>
		/// Must be assigned before PlaySE or PlayLoopSE, which call FindClipIndex on it.
		/// </summary>
		public LandeLor.Core.SoundClipList seClipList { get; set; }

		/// <summary>
		/// When false, the condition, damage and SP-max voices are skipped.
		/// </summary>
		public bool enableInPlayCharacterVoice { get; set; }

		/// <summary>
		/// Id queued by PlayBossBGM; -1 means none.
		/// </summary>
		private int mNextBgmId;
		/// <summary>
		/// Last play time of each throttled SE, read and written only by CheckShortRequest.
		/// </summary>
		private Dictionary<BattleSeID, float> mPrevPlaySeTimeDic;

		/// <summary>
		/// centerLow and centerHigh serve the controllable player, split by weapon rarity in
		/// GetShotSeID, and wing serves the other players; loop selects a loop SE on the player's
		/// channel.
		/// </summary>
		class ShotSeData
		{
			public BattleSeID centerLow;
			public BattleSeID centerHigh;
			public BattleSeID wing;
			public bool loop;
		}

		/// <summary>
		/// Indexed in PlaySE_LockOn; only entry 6 holds sounds, and every other entry is Invalid,
		/// so it plays nothing.
		/// </summary>
		static ShotSeData[] s_lockOnSeTable = new ShotSeData[]
		{
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Battle_W_FunnelLock, centerHigh = BattleSeID.Battle_M_FunnelLock, wing = BattleSeID.Battle_Sub_FunnelLock },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
			new ShotSeData{ loop = false, centerLow = BattleSeID.Invalid, centerHigh = BattleSeID.Invalid, wing = BattleSeID.Invalid },
		};

		/// <summary>
		/// Indexed by weaponDB.fireSE; entries 8 and 9 use the same gatling sounds and differ only
		/// in loop.
		/// </summary>
		static ShotSeData[] s_shotSeTable = new ShotSeData[]
		{
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_Revolver, centerHigh = BattleSeID.Battle_M_Revolver, wing = BattleSeID.Battle_Sub_Revolver },
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_Automatic, centerHigh = BattleSeID.Battle_M_Automatic, wing = BattleSeID.Battle_Sub_Automatic },
			new ShotSeData { loop = true, centerLow = BattleSeID.Battle_W_Assault, centerHigh = BattleSeID.Battle_M_Assault, wing = BattleSeID.Battle_Sub_Assault },
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_Sniper, centerHigh = BattleSeID.Battle_M_Sniper, wing = BattleSeID.Battle_Sub_Sniper },
			new ShotSeData { loop = true, centerLow = BattleSeID.Battle_W_Laser, centerHigh = BattleSeID.Battle_M_Laser, wing = BattleSeID.Battle_Sub_Laser },
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_Missile, centerHigh = BattleSeID.Battle_M_Missile, wing = BattleSeID.Battle_Sub_Missile },
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_FunnelShot, centerHigh = BattleSeID.Battle_M_FunnelShot, wing = BattleSeID.Battle_Sub_FunnelShot },
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_Sword, centerHigh = BattleSeID.Battle_M_Sword, wing = BattleSeID.Battle_Sub_Sword },
			new ShotSeData { loop = true, centerLow = BattleSeID.Battle_W_Gatling, centerHigh = BattleSeID.Battle_M_Gatling, wing = BattleSeID.Battle_Sub_Gatling },
			new ShotSeData { loop = false, centerLow = BattleSeID.Battle_W_Gatling, centerHigh = BattleSeID.Battle_M_Gatling, wing = BattleSeID.Battle_Sub_Gatling },
		};

		/// <summary>
		/// Special-shot sound plus whether it plays as a per-player loop.
		/// </summary>
		class SpShotInfo
		{
			public BattleSeID seid;
			public bool loop;
		}

		/// <summary>
		/// Indexed by weaponDB.spSE in PlaySE_SpShot and StopSE_SpShot.
		/// </summary>
		static SpShotInfo[] s_spShotTable = new SpShotInfo[]
		{
			new SpShotInfo{ seid = BattleSeID.Battle_S_Revolver, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Automatic, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Assault, loop = true },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Sniper, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Laser, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Missile, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Funnel, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Sword, loop = false },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Gatling, loop = true },
			new SpShotInfo{ seid = BattleSeID.Battle_S_Revolver, loop = false },
		};

		/// <summary>
		/// Indexed by (int)DamageEfficiency, so that enum must map into these six entries.
		/// </summary>
		static BattleSeID[] s_hitSeTable = new BattleSeID[]
		{
			BattleSeID.Battle_HitBad,
			BattleSeID.Battle_HitBad,
			BattleSeID.Battle_HitBad,
			BattleSeID.Battle_HitNormal,
			BattleSeID.Battle_HitGood,
			BattleSeID.Battle_HitGood,
		};

		/// <summary>
		/// Indexed by enemyDB.killSE, which must be 0..3.
		/// </summary>
		static BattleSeID[] s_killTable = new BattleSeID[]
		{
			BattleSeID.Battle_KillS,
			BattleSeID.Battle_KillM,
			BattleSeID.Battle_KillL,
			BattleSeID.Battle_KillLL,
		};

		public void Dispose()
		{
		}

		/// <summary>
		/// UpdateBGM runs before the early returns, so a queued boss BGM still starts during a
		/// cutscene, a pause or outside gameplay.
		/// </summary>
		public void Update()
		{
			this.UpdateBGM();

			if (LanbeTix.SingletonBehaviour<ShCutSceneController>.Instance.isPlaying)
			{
				return;
			}
			if (ShScene.isPaused)
			{
				return;
			}
			if (!ShScene.Instance.inGame)
			{
				return;
			}

			// Player voices advance only during live, unpaused gameplay.
			ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) =>
			{
				p.voice.Update();
			});
		}

		/// <summary>
		/// Waits for the current BGM to end: after PlayBossBGM(7), nothing happens while a track
		/// plays; once it stops, PlayBGM(7, true) runs and the id goes back to -1 so it is not
		/// started again.
		/// </summary>
		private void UpdateBGM()
		{
			if (0 > this.mNextBgmId)
			{
				return;
			}
			if (LandeLor.Game.Common.GameSound.IsPlayingBGM())
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayBGM(this.mNextBgmId, true);
			this.mNextBgmId = -1;
		}

		public static void Reset()
		{
			LanbeTix.Singleton<ShSound>.Instance.ResetInner();
		}

		private void ResetInner()
		{
			// Iterates with ForEachStartPlayer, unlike the ForEachLivingPlayer calls elsewhere in
			// this class.
			ShPlayerController.Instance.ForEachStartPlayer((ShPlayer p) =>
			{
				p.voice.Reset();
			});
		}

		public static void StopAllVoice()
		{
			LandeLor.Game.Common.GameSound.StopAllVoice();
		}

		/// <summary>
		/// Speaks through resultTopPlayer at priority 0 with none of the enable, skill or talking
		/// checks the in-battle voices use.
		/// </summary>
		public static void PlayResultVoice(LandeLor.Game.Dy.DyConst.BattleRankType battleRankType)
		{
			int i = (int)battleRankType;
			string label = s_resultTable[i];
			ShPlayer player = ShPlayerController.Instance.resultTopPlayer;
			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, label);
		}

		public static void PlayVoice_FormCenter()
		{
			// Spoken by the controllable player through PlayCenterVoice.
			PlayCenterVoice("0_0025");
		}

		public static void PlayWaveClearVoice()
		{
			// Skipped while a special skill plays.
			if (ShPlayerController.Instance.spSkillPlaying)
			{
				return;
			}

			string[][] voiceLabelTable = s_waveClearTable_Full;
			if( ShPlayerController.Instance.IsEmptyMember() )
			{
				voiceLabelTable = s_waveClearTable_Empty;
			}

			float lifeRate = ShPlayerController.Instance.MakeAllPlayerTotaLifeRate();//0.0 ~ 1.0
			// Starts at Length so that a life rate below every threshold selects the last row.
			int condition = s_waveLifeTable.Length;
			for( int i=0; i<s_waveLifeTable.Length; ++i )
			{
				if( s_waveLifeTable[i] <= lifeRate )
				{
					condition = i;
					break;
				}
			}

			string[] voiceLabels = voiceLabelTable[condition];
			// Random.Range with int bounds excludes the upper bound, so the index is 0..Length-1.
			int index = Random.Range(0, voiceLabels.Length);
			string label = voiceLabels[index];
			// Every living player's voice is stopped first so the leader's line is not blocked by
			// one already playing.
			Singleton<ShSound>.Instance.StopAllCharacterVoice();
			PlayLeaderVoice(label, VOICE_PRIO_WAVE);
		}

		public static void PlayConditionVoice(ShPlayer player)
		{
			if (!Singleton<ShSound>.Instance.enableInPlayCharacterVoice)
			{
				return;
			}

			// Several guards return early: a friend action, a special skill, or any other living
			// player talking blocks the line.
			if (ShPlayerController.Instance.friend.isRunningAnything)
			{
				return;
			}

			//同時再生はしたくない
			if (ShPlayerController.Instance.spSkillPlaying)
			{
				return;
			}
			// IsPlayingAnyone ignores this player, so only another player's voice blocks this one.
			if (Singleton<ShSound>.Instance.IsPlayingAnyone(player))
			{
				return;
			}

			string[][] voiceLabelTable = s_conditionVoiceTable_Full;
			if (ShPlayerController.Instance.IsEmptyMember())
			{
				voiceLabelTable = s_conditionVoiceTable_Empty;
			}

			//体力のレベルを得る
			float lifeRate = player.status.lifeRate;//0.0 ~ 1.0
			int condition = s_conditionLifeTable.Length;
			for (int i = 0; i < s_conditionLifeTable.Length; ++i )
			{
				if (s_conditionLifeTable[i] <= lifeRate)
				{
					condition = i;
					break;
				}
			}

			// Keeps the row within 0..Length; Length is still a valid row because each voice table
			// has three rows.
			condition = Mathf.Clamp(condition, 0, s_conditionLifeTable.Length);

			string[] voiceLabels = voiceLabelTable[condition];

			// Leaves out the player's last condition line so it is not repeated twice in a row: if
			// the last was the first label of the row, the pick is between the other two.
			var voiceCandidate = new List<string>(voiceLabels.Length);
			for (int i = 0; i < voiceLabels.Length; ++i )
			{
				if (player.voice.lastConditionVoice == voiceLabels[i])
				{
					continue;
				}
				voiceCandidate.Add(voiceLabels[i]);
			}

			int index = Random.Range(0, voiceCandidate.Count);
			// PlayCharacterVoiceInner returns true each time, so lastConditionVoice is updated
			// whenever a line is requested.
			if (Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, voiceCandidate[index]))
			{
				player.voice.lastConditionVoice = voiceCandidate[index];
			}
			voiceCandidate.Clear();
			voiceCandidate = null;
		}

		public static void PlayDamageVoice(ShPlayer player)
		{
			if (!Singleton<ShSound>.Instance.enableInPlayCharacterVoice)
			{
				return;
			}

			if (ShPlayerController.Instance.spSkillPlaying)
			{
				return;
			}

			// Death bypasses the friend-action and talking checks and plays entry 0 at the highest
			// priority.
			if (player.IsDead())
			{
				Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, s_damageVoiceTable[0], VOICE_PRIO_DEAD);
				return;
			}

			if (ShPlayerController.Instance.friend.isRunningAnything)
			{
				return;
			}

			//同時再生はしたくない
			if (Singleton<ShSound>.Instance.IsPlayingAnyone(player))
			{
				return;
			}

			// Stays -1 when lifeRate is above every threshold, which ends the method with no
			// voice.
			int condition = -1;
			for( int i=0; i<s_damageLifeTable.Length; ++i )
			{
				float lifeRate = s_damageLifeTable[i];
				if( player.status.lifeRate <= lifeRate )
				{
					condition = i;
					break;
				}
			}
			if (0 > condition)
			{
				return;
			}

			string blabel = s_damageVoiceTable[condition];
			if (null == blabel)
			{
				return;
			}

			// When RandomUtil.Range100(40) returns true the voice is skipped, so only some
			// qualifying hits speak.
			if (RandomUtil.Range100(40))
			{
				return;
			}

			// A life level already marked in playedDamage is not voiced again.
			if (player.voice.playedDamage[condition])
			{
				return;
			}

			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, s_damageVoiceTable[condition], VOICE_PRIO_DAMAGE);
		}

		public static void PlaySpMaxVoice(ShPlayer player)
		{
			if (!Singleton<ShSound>.Instance.enableInPlayCharacterVoice)
			{
				return;
			}

			if (ShPlayerController.Instance.spSkillPlaying)
			{
				return;
			}

			if (ShPlayerController.Instance.friend.isRunningAnything)
			{
				return;
			}

			//チャージMAXの通知が最優先のはず。
			Singleton<ShSound>.Instance.StopAllCharacterVoice();
			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, "0_0061", VOICE_PRIO_SPMAX);
		}

		public static void PlaySpDemoVoice(ShPlayer player)
		{
			// No enable or skill checks; plays one of the two demo lines at VOICE_PRIO_SPUSE.
			int index = Random.Range(0, s_spDemoVoiceTable.Length);
			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, s_spDemoVoiceTable[index], VOICE_PRIO_SPUSE);
		}

		public static void StopSpDemoVoice(ShPlayer player)
		{
			player.voice.Stop();
		}

		public static void PlaySpDemoCombinationVoice(ShPlayer player)
		{
			// Uses ForcePlay with the character-prefixed label and no priority argument, unlike
			// the other voice paths.
			player.voice.ForcePlay(LandeLor.Game.Common.GameSound.MakeCharacterLabel(player.characterId, "0_0064"));
		}

		public static void PlaySpShotVoice(ShPlayer player)
		{
			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, "0_0065");
		}

		public static void PlayVoice(ShPlayer player, string label, float volume=1.0f)
		{
			// Goes straight to GameSound on the player's index in the Battle voice group,
			// bypassing player.voice and its priority.
			LandeLor.Game.Common.GameSound.PlayVoice(player.index, LandeLor.Game.Common.GameSound.VoiceGroupID.Battle, LandeLor.Game.Common.GameSound.MakeCharacterLabel(player.characterId, label), volume);
		}

		/// <summary>
		/// Converts the label with the player's characterId and queues it on that player's voice
		/// object; the result is true on every call.
		/// </summary>
		private bool PlayCharacterVoiceInner(ShPlayer player, string label, int priority = 0)
		{
			label = LandeLor.Game.Common.GameSound.MakeCharacterLabel(player.characterId, label);
			var ssp = player.voice;
			ssp.Play(label, priority);
			return true;
		}

		private static void PlayCenterVoice(string label, int prio = 0)
		{
			// Nothing plays when no player is controllable or while a friend-down action runs.
			ShPlayer player = ShPlayerController.Instance.GetControlablePlayer();
			if (null == player)
			{
				return;
			}
			if (ShPlayerController.Instance.friend.isRunningFriendDown)
			{
				return;
			}
			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, label, prio);
		}

		private static void PlayLeaderVoice(string label, int prio=0)
		{
			// Same guards as PlayCenterVoice, but the speaker comes from FindTopPlayer.
			ShPlayer player = ShPlayerController.Instance.FindTopPlayer();
			if (null == player)
			{
				return;
			}
			if (ShPlayerController.Instance.friend.isRunningFriendDown)
			{
				return;
			}
			Singleton<ShSound>.Instance.PlayCharacterVoiceInner(player, label, prio);
		}

		/// <summary>
		/// True when any living player other than myself is playing a voice; the lambda's return
		/// skips only that one player.
		/// </summary>
		private bool IsPlayingAnyone(ShPlayer myself)
		{
			bool isPlaying = false;
			ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) =>
			{
				if (p == myself)
				{
					return;
				}
				if (p.voice.IsPlaying())
				{
					isPlaying = true;
				}
			});
			return isPlaying;
		}

		/// <summary>
		/// Stops only the voices that are currently playing, across living players.
		/// </summary>
		private void StopAllCharacterVoice()
		{
			ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) =>
			{
				if (!p.voice.IsPlaying())
				{
					return;
				}
				p.voice.Stop();
			});
		}

		public static void PlaySE_LockOn(ShPlayerWeapon wep)
		{
			// Only lock-on weapons play anything, and then only through entry 6 of s_lockOnSeTable
			// via GetShotSeID.
			if (!wep.isLockOnWeapon)
			{
				return;
			}
			if( s_lockOnSeTable.Length <= wep.weaponDB.weapon_type )
			{
				return;
			}
			ShotSeData ssd = s_lockOnSeTable[wep.weaponDB.fireSE];
			BattleSeID PlaySeID = GetShotSeID(ssd, wep);
			if (PlaySeID == BattleSeID.Invalid)
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)PlaySeID, -1);
		}

		/// <summary>
		/// 被弾SEを鳴らす
		/// </summary>
		public static void PlaySE_Hit(DamageEfficiency dmgEff)
		{
			// Repeats of the same hit SE within 0.1 seconds are dropped by CheckShortRequest.
			var seid = s_hitSeTable[(int)dmgEff];
			if (Singleton<ShSound>.Instance.CheckShortRequest(seid))
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)seid, -1);
		}

		/// <summary>
		/// 敵撃破SE
		/// </summary>
		public static void PlaySE_KillEnemy(ShEnemyObject enemy)
		{
			// Throttled like hit SEs, per kill-SE id.
			var seid = s_killTable[(int)enemy.enemyDB.killSE];
			if (Singleton<ShSound>.Instance.CheckShortRequest(seid))
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)seid, -1);
		}

		public static void PlaySE_Pause()
		{
			LandeLor.Game.Common.GameSound.PlaySE(LandeLor.Game.Common.GameSound.SeID.Menu_MainOpen);
		}

		public static void PlaySE_Ok()
		{
			LandeLor.Game.Common.GameSound.PlaySE(LandeLor.Game.Common.GameSound.SeID.Menu_CommonOk);
		}

		public static void PlaySE_FormSet()
		{
			PlaySE("3480");
		}

		public static void PlaySE_FormationButton()
		{
			LandeLor.Game.Common.GameSound.PlaySE(LandeLor.Game.Common.GameSound.SeID.Menu_MainOpen);
		}

		public static void PlaySE_BossExplosion()
		{
			// Picks one of two explosion clips at random through PlaySE.
			if (LanbeTix.RandomUtil.RandomBool())
			{
				PlaySE("3420");
			}
			else
			{
				PlaySE("3410");
			}
		}

		public static void PlaySE_CutSceneShot(ShPlayer p)
		{
			// Nothing plays for a null player or a fireSE past the table.
			if (null == p)
			{
				return;
			}
			int fireSE = (int)p.weapon.weaponDB.fireSE;
			if (s_cutsceneShotTable.Length <= fireSE)
			{
				return;
			}
			BattleSeID PlaySeID = s_cutsceneShotTable[fireSE];
			if (PlaySeID == BattleSeID.Invalid)
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)PlaySeID, -1);
		}

		/// <summary>
		/// Controllable player: rarity below 5 gets centerLow, otherwise centerHigh (rarity 5 gives
		/// centerHigh); any other player gets wing.
		/// </summary>
		private static BattleSeID GetShotSeID(ShotSeData ssd, ShPlayerWeapon wep)
		{
			BattleSeID PlaySeID = BattleSeID.Invalid;
			if (wep.player.controlable)
			{
				if (wep.weaponDB.rarity < 5)
				{
					PlaySeID = ssd.centerLow;
				}
				else
				{
					PlaySeID = ssd.centerHigh;
				}
			}
			else
			{
				PlaySeID = ssd.wing;
			}
			return PlaySeID;
		}

		public static void PlaySE_CharacterShot(ShPlayerWeapon wep)
		{
			// A negative fireSE means the weapon has no shot sound.
			if (0 > wep.weaponDB.fireSE)
			{
				return;
			}
			ShotSeData ssd = s_shotSeTable[wep.weaponDB.fireSE];
			BattleSeID PlaySeID = GetShotSeID(ssd, wep);
			if (PlaySeID == BattleSeID.Invalid)
			{
				return;
			}
			// Looping shots play on channel player.index, so StopSE_CharacterShot and
			// PauseSE_AllCharacterShot can address each player's loop; one-shots use channel -1.
			if (ssd.loop)
			{
				LandeLor.Game.Common.GameSound.PlayExtraLoopSE(BANK, (int)PlaySeID, wep.player.index);
			}
			else
			{
				LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)PlaySeID, -1);
			}
		}

		public static void PauseSE_AllCharacterShot(bool paused)
		{
			// Pauses or resumes the loop on each living player's channel.
			ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) =>
			{
				LandeLor.Game.Common.GameSound.PauseExtraLoopSE(p.index, paused);
			});
		}

		public static void StopSE_CharacterShot(ShPlayerWeapon wep)
		{
			if (0 > wep.weaponDB.fireSE)
			{
				return;
			}
			ShotSeData ssd = s_shotSeTable[wep.weaponDB.fireSE];
			// One-shot entries have no loop to stop.
			if (!ssd.loop)
			{
				return;
			}

			LandeLor.Game.Common.GameSound.StopLoopSE(wep.player.index);
		}

		public static void PlaySE_SpShotBomb()
		{
			//説明：「武器の特殊バーストはすべてバーストダメージ音になります。」
			var seid = BattleSeID.Battle_S_Revolver;
			if (Singleton<ShSound>.Instance.CheckShortRequest(seid))
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)seid, -1);
		}

		public static void PlaySE_SpShot(ShPlayer player)
		{
			int fireSE = (int)player.weapon.weaponDB.spSE;
			var info = s_spShotTable[fireSE];
			// The throttle also applies when starting a looping special-shot SE.
			if (Singleton<ShSound>.Instance.CheckShortRequest(info.seid))
			{
				return;
			}
			if (info.loop)
			{
				LandeLor.Game.Common.GameSound.PlayExtraLoopSE(BANK, (int)info.seid, player.index);
			}
			else
			{
				LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, (int)info.seid, -1);
			}
		}

		public static void StopSE_SpShot(ShPlayer player)
		{
			int fireSE = (int)player.weapon.weaponDB.spSE;
			var info = s_spShotTable[fireSE];
			// Only looping special shots hold a channel that needs stopping.
			if (!info.loop)
			{
				return;
			}
			LandeLor.Game.Common.GameSound.StopLoopSE(player.index);
		}

		/// <summary>
		/// Returns true, meaning suppress, when the same id was accepted less than 0.1 s ago; the
		/// stored time moves only on acceptance: accepted at 5.00, a request at 5.05 is dropped and
		/// the time stays 5.00, and one at 5.12 plays and stores 5.12.
		/// </summary>
		private bool CheckShortRequest(BattleSeID seid)
		{
			float time = TimeWrapper.time;
			if (Singleton<ShSound>.Instance.mPrevPlaySeTimeDic.ContainsKey(seid))
			{
				float interval = time - Singleton<ShSound>.Instance.mPrevPlaySeTimeDic[seid];
				if (0.1f > interval)
				{
					return true;
				}
				Singleton<ShSound>.Instance.mPrevPlaySeTimeDic[seid] = time;
			}
			else
			{
				Singleton<ShSound>.Instance.mPrevPlaySeTimeDic.Add(seid, time);
			}
			return false;
		}

		public static void StopAllSE()
		{
			LandeLor.Game.Common.GameSound.StopAllSE();
		}

		public static void PlaySE(string sename, int channel = -1)
		{
			// Clips are looked up by name with the "SE_" prefix; a negative index means no such
			// clip and nothing plays.
			int clipIndex = Singleton<ShSound>.Instance.seClipList.FindClipIndex("SE_" + sename);
			if (0 > clipIndex)
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraSE(BANK, clipIndex, channel);
		}

		public static void PlayLoopSE(string sename, int channel)
		{
			// Same lookup as PlaySE, but looped on the given channel.
			int clipIndex = Singleton<ShSound>.Instance.seClipList.FindClipIndex("SE_" + sename);
			if (0 > clipIndex)
			{
				return;
			}
			LandeLor.Game.Common.GameSound.PlayExtraLoopSE(BANK, clipIndex, channel);
		}

		public static void PlayBGM()
		{
			int bgmId = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.mainBgmId;
			// A negative mainBgmId falls back to stageId clamped to 1..4: stageId 7 gives 4, and 0
			// gives 1.
			if (0 > bgmId)
			{
				bgmId = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.stageId;
                bgmId = UnityEngine.Mathf.Clamp(bgmId, 1, 4);
			}

			LandeLor.Game.Common.GameSound.PlayBGM(bgmId, true);
		}

		public static void StopBGM(float fadeTime = 0.0f)
		{
			LandeLor.Game.Common.GameSound.StopBGM(fadeTime);
		}

		public static bool IsPlayingBGM()
		{
			return LandeLor.Game.Common.GameSound.IsPlayingBGM();
		}

		public static void PlayBossBGM(int bossBgmId)
		{
			// Only queues the id; UpdateBGM starts it after the current BGM is no longer playing,
			// for example after StopBGM.
			Singleton<ShSound>.Instance.mNextBgmId = bossBgmId;
		}

		public enum JingleID
		{
			StageClear,
			Continue,
			ResultSuccess,
			ResultFailure,
			ResultDropItem,
			ResultLevelUp,
		}
		/// <summary>
		/// Identity mapping from JingleID order to jingle numbers; adding a JingleID needs a
		/// matching entry here.
		/// </summary>
		static int[] s_jingleTable = new int[]
		{
			0,
			1,
			2,
			3,
			4,
			5,
		};

		public static void PlayJingle(JingleID jingleId)
		{
			int jingleNo = s_jingleTable[(int)jingleId];
			LandeLor.Game.Common.GameSound.PlayJingle(jingleNo);
		}
	}
}
