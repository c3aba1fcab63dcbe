/*
 * Runs one battle scene from loading through result or defeat and then moves on to the "Day"
 * scene. DoAwake captures the shared databases, creates the battle singletons and sets the state
 * delegate mUpdater, which DoUpdateMain calls every frame. Coroutines move that delegate through
 * standby, start demo, play, clear or game over, playback and exit, and they set it to null while
 * they run a longer sequence on their own. Co_Standby loads the quest data first, because the
 * mission controller set up from it decides the stage, cut scenes and defence mode used by the
 * later loads. Static pause flags and playbackId outlive a single scene instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Sh;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// Scene controller for one shooter battle. DoUpdateLeave releases the singletons, sound clips
	/// and message banks that DoAwake and loading registered.
	/// </summary>
	public class ShScene : MainSceneBase
	{
		/// <summary>
		/// Character id and costume passed to CharacterLoader in Co_LoadEX; UnloadEX unloads by the
		/// same PRINCESS_CHR id, so the two must stay in step.
		/// </summary>
		const int PRINCESS_CHR = 20;
		const int PRINCESS_COS = 9;

		/// <summary>
		/// Set in DoAwake, so Instance is null until the scene has woken.
		/// </summary>
		static ShScene mInstance;

		public static ShScene Instance { get { return mInstance; } }

		/// <summary>
		/// These statics are refilled from Database in each DoAwake, and every static accessor
		/// below reads them.
		/// </summary>
		public static BattleDatabase battleDb { get; private set; }
		public static SchoolDatabase schoolDb { get; private set; }
		public static SortieData sortieData { get; private set; }

		public ShPlayerController playerController;
		public ShBgController bgControler;
		public GameObject inGameObject;
		public ShResultMenuController resultMenuController;
		
		[SerializeField] ShTutorial m_tutorial;
		[SerializeField] SoundClipList m_seClipList;

		/// <summary>
		/// A value below zero means normal play. A value of 0 or more makes Co_Standby take the
		/// playback path, makes Co_LoadQuest copy it into intermediateDemoId, and Co_Playback sets
		/// it back to -1 when done.
		/// </summary>
		static int mPlaybackId = -1;
		public static int playbackId { get { return mPlaybackId; } set { mPlaybackId = value; } }

		/// <summary>
		/// Current per-frame state. Null stops all state logic while the clear or game over
		/// coroutine drives the scene.
		/// </summary>
		System.Action mUpdater;
		bool mPrevDebugText;

		/// <summary>
		/// Returns zero while paused, so anything scaled by it stands still.
		/// </summary>
		public static float deltaTime { get { return isPaused ? 0.0f : ShTimeBehaviour.deltaTime_Pause; } }
		public static float enemyDeltaTime { get { return isPaused ? 0.0f : deltaTime; } }

		/// <summary>
		/// Delegate equality compares target and method, so this is true only while Update_Game is
		/// the active state. OnApplicationPause uses it to decide whether to open the pause menu.
		/// </summary>
		public bool inGame { get { return null != mUpdater && Update_Game == mUpdater; } }
		/// <summary>
		/// Reads the static sortieData, so it is only valid after DoAwake has run.
		/// </summary>
		public bool isTutorial { get { return sortieData.playAreaID.questType == (int)DyConst.QuestType.Tutorial; } }

		/// <summary>
		/// Mirrors defenceStatus.enabled, which StandbyDefenceMode refreshes on each standby and on
		/// each continue.
		/// </summary>
		public bool isDefenceMode { get { return defenceStatus.enabled; } }

		public bool isNVS { get; private set; }
        
		public string questID { get { return mQuestID; } }
		public DyConst.QuestType questType { get; private set; }

		/// <summary>
		/// Run statistics. DoUpdateMain adds time every frame, and Co_Standby and Restart reset it.
		/// </summary>
		public ShRecord record { get; set; }
		public ShDefenceModeStatus defenceStatus { get; private set; }

		public static bool isPaused { get; private set; }
		public static bool isDemoPaused { get; private set; }

		/// <summary>
		/// Set when the player retires from the pause menu or declines to continue. Update_Exit
		/// reads it to clear sortieData.endEventID.
		/// </summary>
		public bool isRetire { get; private set; }

		public ShTutorial tutorial { get { return m_tutorial; } }

		public ShDangerAreaManager dangerAreaManager { get; private set; }

		/* OnAwake */
		protected override void DoAwake()
		{
			// The statics are captured before anything else so that every later step in this
			// method can reach them through ShScene.
			battleDb = Database.Instance.battle;
			schoolDb = Database.Instance.school;
			sortieData = Database.Instance.school.sortieData;
			// Pause flags are static and survive scene changes. A retire after game over leaves
			// them set, because Co_GameOver never calls Pause(false) on that path, so they are
			// reset here.
			PausableBehaviour.isPause = false;
			GameManager.FadeReset();
			enableFade = false;
			base.DoAwake();
			ShScene.isPaused = false;

			dangerAreaManager = new ShDangerAreaManager();

			Singleton<ShCollisionManager>.Create();

			// Clips are registered under the "battle" key. DoUpdateLeave unregisters the same key,
			// so the two strings must match.
			GameSound.RegisterExtraSeClips("battle", m_seClipList.GetClips());
			m_seClipList.MakeNameDictionary();

			Singleton<ShSound>.Create();
			// The sound singleton is created first and then handed the same clip list whose name
			// dictionary was just built.
			Singleton<ShSound>.Instance.seClipList = m_seClipList;

			SingletonBehaviour<ShCutSceneController>.Instance.Initialize();

			mInstance = this;

			// Update_Standby does nothing, so DoUpdateMain idles until Co_Standby picks the next
			// state.
			mUpdater = Update_Standby;

			// Both objects must exist before the first DoUpdateMain, which calls record.AddTime on
			// every frame.
			record = new ShRecord();
			defenceStatus = new ShDefenceModeStatus();

			//ロード中はフェードアウトしておく
			SingletonBehaviour<ShUIController>.Instance.FadeOut(0.0f);
			// Sets the enemy scale to 1.0 on each axis and passes the same values as a
			// comma-separated string.
			ShScene.battleDb.SetEnemyScale(1.0f, 1.0f, 1.0f, "1.0,1.0,1.0");

			ShConst.Initialize();
		}

		protected override void  DoStart()
		{
			// Lets RestartController run Co_TitleRestart. DoUpdateLeave clears this so the
			// callback no longer points at this scene after it leaves.
			RestartController.callbackClear = Co_TitleRestart;
		}

		/* OnUpdateEnter */
		protected override bool DoUpdateEnter()
		{
			// Returning true ends the enter phase after one call, and standby loading then
			// continues in its coroutine.
			GoToStandby();
			return true;
		}

		/* OnUpdateMain */
		protected override void DoUpdateMain()
		{
			// Null during the clear and game over sequences, which set it back when they finish.
			if (null != mUpdater)
				mUpdater();

			// Runs in every state, including while mUpdater is null.
			record.AddTime();

			Singleton<ShSound>.Instance.Update();
		}

		/* OnUpdateLeave */
		protected override bool DoUpdateLeave()
		{
			// Releases what DoAwake and Co_LoadMessage registered. The "common" message bank that
			// Co_LoadMessage may also load is not released here.
			GameSound.UnregisterExtraSeClips("battle");

			Singleton<MessageManager>.Instance.ReleaseBank("battle_chr");
			Singleton<MessageManager>.Instance.ReleaseBank("battle");

			Singleton<ShCollisionManager>.Release();
			SingletonBehaviour<ShCutSceneController>.Instance.Release();
			Singleton<ShSound>.Release();
			SingletonBehaviour<ShUIController>.Release();

			SingletonBehaviour<ShDropItemController>.Release();

			// Pairs with DoStart so that the restart callback does not outlive the scene.
			RestartController.callbackClear = null;

			return true;
		}

		//-----------------------------------
		// 待機
		//-----------------------------------
		void GoToStandby()
		{
			// The coroutine's first statement yields, so setting the idle state right after
			// starting it does not overwrite anything it set. This path is also used to replay
			// after a clear.
			StartCoroutine(Co_Standby());
			mUpdater = Update_Standby;
		}

		IEnumerator Co_Standby()
		{
			// Frees assets left from a previous run before loading this one again.
			yield return Resources.UnloadUnusedAssets();

			isRetire = false;

			SingletonBehaviour<ShUIController>.Instance.Load();
			// Standby continues only once the UI has finished loading.
			while (!SingletonBehaviour<ShUIController>.Instance.isLoaded)
				yield return null;

			SortieData sd = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.sortieData;
			// Builds the quest id that Co_LoadQuest later splits on '_' back into its parts. With
			// world 1, stage 2, event 0 and area 3, the numeric part reads _01_002_0000_03, after
			// the quest type string.
			mQuestID = string.Format("{0}_{1:D2}_{2:D3}_{3:D4}_{4:D2}",
														 DyUtility.GetQuestTypeString((DyConst.QuestType)sd.playAreaID.questType),
														 sd.playAreaID.worldIndex, sd.playAreaID.stageIndex, sd.playAreaID.eventID, sd.playAreaID.areaIndex);

			PreLoadNVS();
			questType = (DyConst.QuestType)sd.playAreaID.questType;

			if (isTutorial)
				m_tutorial.Standby();

			// Start players are built before Co_Load runs.
			ShPlayerController.Instance.MakeStartPlayers();
			yield return StartCoroutine(Co_Load());

			// Controllers get their standby call only after every asset in Co_Load has finished
			// loading.
			SingletonBehaviour<ShDropItemController>.Instance.Standby();
			ShPlayerController.Instance.Standby();
			SingletonBehaviour<ShUIController>.Instance.Standby();
			SingletonBehaviour<ShCutSceneController>.Instance.Standby();
			ShEnemyController.Instance.Standby();

			//ディフェンスモードはRetireが押されたらまた呼ばれるので
			//先にResetしておいて値をStandbyのときにする
			ShSound.Reset();
			StandbyDefenceMode();
			//ミスを初期化
			record.Reset();
			//戦績の時間を記録開始。
			record.StartTime();

			// A playback run skips the BGM and the start demo and only plays the intermediate cut
			// scene.
			if (0 <= playbackId)
			{
				mUpdater = Update_Playback;
			}
			else
			{
				ShSound.PlayBGM();
				mUpdater = Update_StartDemo_Enter;
			}
		}

		/// <summary>
		/// isNVS ends up true only for Event quests whose eventID DyUtility.IsEventNVS accepts.
		/// Every other quest type leaves it false. SetupBattleResultLifeBonus repeats the same test
		/// with a local flag.
		/// </summary>
		void PreLoadNVS()
		{
			isNVS = false;

			SortieData	sortie	= SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.sortieData;
			DyConst.QuestType type = (DyConst.QuestType)sortie.playAreaID.questType;


			switch (type)
			{
			case DyConst.QuestType.Event	:
			{
				if (DyUtility.IsEventNVS(sortie.playAreaID.eventID))
					isNVS = true;
			}

				break;
			}
		}

		/// <summary>
		/// ディフェンスモードのスタンバイ
		/// </summary>
		void StandbyDefenceMode()
		{
			// The mission controller gets its defence setting from the quest data applied in
			// Co_QuestLoadedCallback, so this runs after Co_Load.
			defenceStatus.enabled = SingletonBehaviour<ShMissionEventController>.Instance.isDefenceMode;

			if (!isDefenceMode)
				return;

			// The school endurance value is used both as the defence life and as the starting
			// gauge value. Calling this again on continue refills the gauge to full.
			int defenceKey = SingletonBehaviour<ShMissionEventController>.Instance.schoolEndurance;
			defenceStatus.SetLife(defenceKey);

			SingletonBehaviour<ShUIController>.Instance.SetDefenceGaugeDisplay(true);
			SingletonBehaviour<ShUIController>.Instance.SetDefenceGaugeValue(defenceKey);
		}

		/* アプリケーションが中断したら*/
		void OnApplicationPause(bool paused) 
		{
			// Unity calls this when the app is suspended. The battle opens its own pause menu as
			// if the button were tapped, but only when every guard below passes.
			if (paused)
			{
				if (!inGame) return;											//戦闘中以外は止めない
				ShUIPauseButton pauseButton = SingletonBehaviour<ShUIController>.Instance.pauseButton;
				if (!pauseButton.gameObject.activeSelf) return;					//ボタン表示していないのであればむし
				if (!pauseButton.gameObject.activeInHierarchy) return;			//ボタン表示していないのであればむし
				if (SingletonBehaviour<ShUIController>.Instance.mode != ShUIController.Mode.Play) return;		//フォーメーション表示中は止めない
				if (!SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown) return;			//ボタン効かないときは止めない
	
				// The click is simulated only when the button would accept a real tap.
				if (pauseButton.IsInteractive())
					pauseButton.OnClickWithoutTouch();	//メニュー表示
			}
		}

		/// <summary>
		/// Runs for one frame: it starts the playback coroutine and switches to Update_Idle so that
		/// the coroutine is not started again on the next frame.
		/// </summary>
		void Update_Playback()
		{
			StartCoroutine(Co_Playback());
			mUpdater = Update_Idle;
		}

		/// <summary>
		/// Fades in, plays the intermediate cut scene, fades out, unloads, and then clears
		/// playbackId so that the next battle runs normally.
		/// </summary>
		IEnumerator Co_Playback()
		{
			SingletonBehaviour<ShUIController>.Instance.FadeIn(0);
			SingletonBehaviour<ShCutSceneController>.Instance.PlayIntermediate(true);
			while (SingletonBehaviour<ShCutSceneController>.Instance.isPlaying)
				yield return null;

			SingletonBehaviour<ShUIController>.Instance.FadeOut(0);
			GameManager.FadeOut(0f);

			yield return StartCoroutine(Co_Unload());
			playbackId = -1;

			mUpdater = Update_Exit;
		}

		//-----------------------------------
		// 戦闘
		//-----------------------------------
		void Update_Standby()
		{
		}

		/// <summary>
		/// The clear check runs first, so if the last enemy and the last player fall on the same
		/// frame, the battle counts as cleared.
		/// </summary>
		void Update_Game()
		{
			dangerAreaManager.Clear();

			if (ShEnemyController.Instance.IsAllDestroyed())
			{
				SingletonBehaviour<ShMissionEventController>.Instance.WaveDestroyCallback();
				GameClear();
			}
			else if (CheckGameOver())
			{
				GameOver();
			}
		}

		/// <summary>
		/// Either condition alone ends the game. The defence failure only counts while defence mode
		/// is on.
		/// </summary>
		bool CheckGameOver()
		{
			bool gameOver = false;

			//主人公が全員しんだらゲーム終了
			if (playerController.IsDeadAll())
				gameOver = true;

			//どちらが殺られた場合、ゲーム終了
			if (isDefenceMode && defenceStatus.failured)
				gameOver = true;

			return gameOver;
		}

		//-----------------------------------
		// 経過
		//-----------------------------------
		void Update_Idle()
		{
		}

		//-----------------------------------
		// 脱出
		//-----------------------------------
		void Update_Exit()
		{
			// Stops all sound, releases players and the tutorial, and then moves to the "Day"
			// scene.
			GameSound.StopBGM(0.0f);
			ShSound.StopAllSE();
			ShSound.StopAllVoice();

			ShPlayerController.Instance.Unload();
			m_tutorial.Release();

			if (isRetire)
				sortieData.endEventID = 0;

			if (SingletonMonoBehaviour<PurchaseController>.Instance.isInitialized)
				SingletonMonoBehaviour<PurchaseController>.Instance.Terminate();

			NextScene("Day");
		}

		//-----------------------------------
		//	フォーメーション（リストアート）
		//-----------------------------------
		public void Restart()
		{
			record.Reset();
			//BGM再生開始
			ShSound.PlayBGM();

			//敵
			ShEnemyController.Instance.Reset();

			//イベントアクション
			SingletonBehaviour<ShMissionEventController>.Instance.Stop();

			//フォーメーション
			ShPlayerController.Instance.Continue();

			//ゲージエフェクトをリセット
			SingletonBehaviour<ShUIController>.Instance.ResetPlay();

			// Clears effects, bullets and drops left over from the interrupted play.
			SingletonBehaviour<ShFxController>.Instance.KillAll();
			SingletonBehaviour<ShBulletManager>.Instance.FreeAll();
			SingletonBehaviour<ShDropItemController>.Instance.Clear();

			mUpdater = Update_StartDemo_Enter;
		}


		/// <summary>
		/// Shared unload step for playback, exit after a clear and full unload. It keeps only the
		/// tutorial UI bundle and waits one frame before unloading cut scenes, EX assets and
		/// enemies.
		/// </summary>
		IEnumerator Co_Unload()
		{
			GameManager.Instance.uiAssetManager.UnloadAssetBundleWithout(new UIAssetManager.AssetBundle[] { UIAssetManager.AssetBundle.tutorial }, false);
			
			yield return null;

			UnloadCutSceneBTIM();
			UnloadEX();

			ShEnemyController.Instance.Unload(false);
		}

		/// <summary>
		/// Releases the stage, battle animations and UI on top of Co_Unload.
		/// Resources.UnloadUnusedAssets comes last so that it can free what the earlier steps let
		/// go.
		/// </summary>
		IEnumerator Co_UnloadFull()
		{
			ShEnemyController.Instance.Unload(false);
			ShBgController.Instance.Unload();
			ShBgController.Instance.DestroyObject();

			ShPlayerController.Instance.UnloadBattleAnimation();

			SingletonBehaviour<ShUIController>.Instance.Unload();

			yield return StartCoroutine(Co_Unload());
			yield return Resources.UnloadUnusedAssets();
		}

		//-----------------------------------------
		// ポーズ
		//-----------------------------------------

		public void Pause(bool flag)
		{
			PausableBehaviour.isPause = flag;
			isPaused = flag;
			SingletonBehaviour<ShTimeBehaviour>.Instance.SetPause(flag);
			playerController.SetPause(flag);
			ShEnemyController.Instance.SetPause(flag);
			bgControler.SetPause(flag);
			SingletonBehaviour<ShFxController>.Instance.Pause(flag);
		}

		/// <summary>
		/// Pauses only the time behaviour and the players. isPaused and PausableBehaviour.isPause
		/// are left unchanged.
		/// </summary>
		public void DemoPause(bool flag)
		{
			isDemoPaused = flag;
			var tm = SingletonBehaviour<ShTimeBehaviour>.Instance;
			tm.SetPause(flag);
			playerController.SetDemoPause(flag);
		}

		/// <summary>
		/// Returns true in every case.
		/// </summary>
		public bool IsStandardPlay()
		{
			return true;
		}

		string mQuestID;

		//-----------------------------------------
		// やり直す（タイトルへ）
		//-----------------------------------------

		IEnumerator Co_TitleRestart(bool isUnloadUI)
		{
			// Restart callback that leaves the battle for "Day". It waits for any running
			// transition to finish before it unloads everything.
			GameSound.StopBGM(0.0f);
			ShSound.StopAllSE();
			ShSound.StopAllVoice();

			if (TransitionRoot.crnt != null)
			{
				TransitionRoot.crnt.ExitTransition(true);
				while (!TransitionRoot.IsFinishChangeTransition())
					yield return null;
			}
			TransitionRoot.ClearTransMenuCount();

			yield return StartCoroutine(Co_UnloadFull());
			ShPlayerController.Instance.Unload();
			m_tutorial.Release();

			if (SingletonMonoBehaviour<PurchaseController>.Instance.isInitialized)
				SingletonMonoBehaviour<PurchaseController>.Instance.Terminate();

			// Idles the state machine so that no battle logic runs while the scene changes.
			mUpdater = Update_Idle;
			Database.Instance.school.IsFromQuest = false;

			SingletonBehaviour<LandeLor.Game.Common.CharacterLoader>.Instance.UnloadAll();	//全キャラの読み込みをキャンセルおよび破棄
			Database.Instance.school.ClearReturnMenuFromShooter();

			NextScene("Day");
		}

		//-----------------------------------------
		// デバッグ
		//-----------------------------------------

		public void DebugInitialize()
		{
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to these methods are dropped unless
		/// GAME_DEBUG is defined where the call is made.
		/// </summary>
		[System.Diagnostics.Conditional("GAME_DEBUG")]
		public static void StepLog(string text, Color color)
		{
		}

		[System.Diagnostics.Conditional("GAME_DEBUG")]
		public static void StepLog(string text)
		{
		}

		//-----------------------------------------
		// ゲーム終わり
		//-----------------------------------------

		void GameClear()
		{
			// Nulling the updater first keeps Update_Game from detecting the clear again next
			// frame and starting a second Co_Clear.
			mUpdater = null;
			StartCoroutine(Co_Clear());
		}

		/// <summary>
		/// Clear sequence that runs while mUpdater is null. It stops the mission and timer, then
		/// waits for the SP gauge, tutorial, boss cut scene, clear demo and result cut scene in
		/// turn. It then shows a frozen screen capture while battle assets unload, runs the result
		/// menu, and finally replays or exits.
		/// </summary>
		IEnumerator Co_Clear()
		{
			SingletonBehaviour<ShMissionEventController>.Instance.Stop();
			record.StopTime();

			ShPlayerController.Instance.PreGameClear();

			// Waits until the SP value animation in the UI has finished.
			while (SingletonBehaviour<ShUIController>.Instance.IsPlaingSpValue())
				yield return null;

			m_tutorial.ShowClear();
			while (m_tutorial.isPlaying)
				yield return null;

			ShSound.StopBGM();
			ShSound.StopAllVoice();

			// The boss attack cut scene plays only when the mission has a boss.
			if (SingletonBehaviour<ShMissionEventController>.Instance.existBoss)
			{
				SingletonBehaviour<ShCutSceneController>.Instance.PlayBossAttack();

				while (SingletonBehaviour<ShCutSceneController>.Instance.isPlaying)
					yield return null;
			}

			// Enemy bullets are freed before the clear demo. Player bullets are left as they are.
			SingletonBehaviour<ShBulletManager>.Instance.FreeAllForEnemy();

			ShPlayerController.Instance.GameClear();
			SingletonBehaviour<ShUIController>.Instance.GameClear();
			ShEnemyController.Instance.GameClear();

			while (SingletonBehaviour<ShUIController>.Instance.IsPlayingDemo())
				yield return null;

			SingletonBehaviour<ShCutSceneController>.Instance.PlayResult();

			while (SingletonBehaviour<ShCutSceneController>.Instance.isPlaying)
				yield return null;

			SingletonBehaviour<ShCutSceneController>.Instance.StopAnimation();
			// The captured frame is displayed from here on, so the cut scene, enemies and battle
			// animations can be unloaded underneath it without visible change.
			SingletonBehaviour<ShCutSceneController>.Instance.CaptureScreen(true, false);
			while (SingletonBehaviour<ShCutSceneController>.Instance.isCapturing)
				yield return null;

			SingletonBehaviour<ShCutSceneController>.Instance.SetDisplayCaptureScreen(true, false);

			UnloadCutSceneBTIM();
			ShEnemyController.Instance.Unload(false);

			ShPlayerController.Instance.UnloadBattleAnimation();

			System.GC.Collect();

			SingletonBehaviour<ShUIController>.Instance.FadeIn(0.2f);

			while (SingletonBehaviour<ShUIController>.Instance.isFading)
				yield return null;

			// The result data must be filled before the result menu starts reading it.
			SetupBattleResultData();
			resultMenuController.RequestStart();

			while (resultMenuController.isRunning)
				yield return null;

			SingletonBehaviour<ShUIController>.Instance.FadeOut(0.5f);

			while (SingletonBehaviour<ShUIController>.Instance.isFading)
				yield return null;

			// Unused assets are freed and collected while the screen is faded out.
			yield return Resources.UnloadUnusedAssets();
			System.GC.Collect();

			SingletonBehaviour<ShCutSceneController>.Instance.SetDisplayCaptureScreen(false, false);
			SingletonBehaviour<ShCutSceneController>.Instance.End();

			SingletonBehaviour<ShUIController>.Instance.FadeOut(0);
			ShBgController.Instance.DestroyObject();
			ShBgController.Instance.Unload();
			SingletonBehaviour<ShCutSceneController>.Instance.ReleaseOneGame();

			// Replay keeps the battle UI bundle, drops the EX and cut scene data, and goes back
			// through the full standby load. Otherwise the scene unloads and exits.
			if (resultMenuController.doContinue)
			{
				UnloadEX();
				GameManager.Instance.uiAssetManager.UnloadAssetBundleWithout(new UIAssetManager.AssetBundle[] { UIAssetManager.AssetBundle.battle }, false);
				SingletonBehaviour<ShCutSceneController>.Instance.UnregisterAllData();
				ShPlayerController.Instance.FreeForNextPlay();
				GoToStandby();
			}
			else
			{
				yield return StartCoroutine(Co_Unload());
				GameManager.FadeOut(0.0f);

				mUpdater = Update_Exit;
			}
		}

		/// <summary>
		/// Rebuilds sortieResultData from scratch each call: score, life bonus, time, SP use, and
		/// per-character survival, life and kills. It is called from Co_Clear, DisplayContinuePopup
		/// and Co_GameOverRequest.
		/// </summary>
		public void SetupBattleResultData()
		{
			var school = Database.Instance.school;
			var sortie = school.sortieData;
			var result = school.sortieResultData;
			result.Clear();
			result.score = record.score;
			SetupBattleResultLifeBonus(result);
			result.time = record.time;
			result.RegisterSpUseList(record.spUseCharasList);
			result.UnregisterSupporter();

			ShEnemyController enmController = ShEnemyController.Instance;
			// An empty sortie list returns after score and time are set, leaving the kill score
			// fields as Clear left them.
			if (sortie.sortieCharaList.IsEmpty())
				return;

			int enemyKilledScore = 0;
			int enemyKilledPureScore = 0;
			int count = 0;
			for (int i = 0; i < sortie.sortieCharaList.Count; ++i)
			{
				ShPlayer pl;
				CharacterBattleResult cr;
				int cid;

				// The supporter's slot uses the controller's supporter player. If there is no
				// supporter, that slot is skipped.
				if (sortie.supporterPositionIndex == i)
				{
					pl = ShPlayerController.Instance.supporter;

					if (null == pl)
						continue;

					cr = result.RegisterSupporter(pl.characterId);
					cid = pl.characterId;
				}
				else
				{
					cid = sortie.sortieCharaList[i];
					// A negative id marks an empty slot.
					if (0 > cid)
						continue;

					pl = ShPlayerController.Instance.FindStartPlayer(cid);

					if (null == pl)
						continue;

					cr = result.RegistCharacter(cid);
				}

				// Kill records are looked up by the player's index, not by the character id.
				ShPlayerRecord spr = record.GetPlayerRecord(pl.index);
				cr.isAlive = pl.IsDead() ? false : true;
				cr.remainLife = (int)pl.status.life;
				// For each kill, the pure score is baseScore times kills, and the scored value is
				// MakeScoreWithBonus(baseScore) times kills. For example, base 100, 3 kills and a
				// bonus result of 120 give 300 pure and 360 scored. Enemies with no data add no
				// score, but their kills are still recorded.
				spr.ForEachKillCount((eneId, killCount) =>
				{
					var eneData = SingletonBehaviour<Database>.Instance.battle.FindEnemyData(eneId);
					int tempScore = 0;
					int tempPureScore = 0;
					if (null != eneData)
					{
						tempPureScore = eneData.baseScore;		// ライフボーナス以外のスコア
						tempPureScore *= killCount;
						enemyKilledPureScore += tempPureScore;

																// ライフボーナス以外でスコアアップしたスコア
						tempScore = pl.MakeScoreWithBonus(eneData.baseScore);
						tempScore *= killCount;
						enemyKilledScore += tempScore;
					}

					int appearedCount = enmController.GetAppearedCount(eneId);
					// Recorded kills are capped at the number of appearances, so 5 kills of an
					// enemy that appeared 4 times are stored as 4.
					if (appearedCount < killCount)
					{
						killCount = appearedCount;
					}

					cr.AddShotDownEnemy(eneId, killCount);
				});
				++count;
			}
			// ＝「敵キル数の総和」＋「levelup_rate_tableで倍率アップしたスコア値」　による差分計算
			result.enemyKilledScoreUpBonus = enemyKilledScore - enemyKilledPureScore;
			// Sum of base scores over all kills by all counted players.
			result.enemyKilledPureScore = enemyKilledPureScore;
		}

		/// <summary>
		/// Computes the life remaining rate for every result. It then adds a table bonus to the
		/// score, but only for NVS event quests.
		/// </summary>
		void SetupBattleResultLifeBonus(SortieResultData sortieResult)
		{
			sortieResult.ResetLifeBonus();

			float startTotalLife = 0.0f;
			float remainTotalLife = 0.0f;

			ShPlayerController.Instance.ForEachStartPlayer((p) =>
			{
				startTotalLife += p.status.initialLife;
				remainTotalLife += p.status.life;
			}
			);

			// The rate is truncated to an integer percent and clamped to 0..100. A start total of
			// 300 with 150 remaining gives 50.
			sortieResult.lifeRemainingRate = (int)((remainTotalLife / startTotalLife) * 100.0f);
			sortieResult.lifeRemainingRate = Mathf.Clamp(sortieResult.lifeRemainingRate, 0, 100);

			var school = Database.Instance.school;
			var sortie = school.sortieData;
			var questType = (DyConst.QuestType)sortie.playAreaID.questType;

			bool isNVS = false;

			switch (questType)
			{
			case DyConst.QuestType.Event:
				if (DyUtility.IsEventNVS(sortie.playAreaID.eventID))
					isNVS = true;
				break;
			}

			if (!isNVS)
				return;

			// The table is read as pairs of threshold and bonus. The first pair whose threshold is
			// at or below the rate wins. With {80,500,50,200,0,0} and a rate of 60, the bonus is
			// 200 at index 1. With no match, the bonus stays 0.
			var config = battleDb.config;
			int length = config.lifeBonusTable.Length;
			int bonus = 0;

			for (int i = 0; i < length; i += 2)
			{
				if (config.lifeBonusTable[i] <= sortieResult.lifeRemainingRate)
				{
					bonus = config.lifeBonusTable[i + 1];
					sortieResult.lifeRemainingBonusTableIndex = i / 2;
					break;
				}
			}

			sortieResult.lifeRemainingBonus = bonus;
			// Relies on SetupBattleResultData having set score just before this call.
			sortieResult.score += bonus;
		}

		//-----------------------------------------
		// ゲームオーバー
		//-----------------------------------------

		void GameOver()
		{
			// Same guard as GameClear, so that the game over sequence starts only once.
			mUpdater = null;
			StartCoroutine(Co_GameOver());
		}

		/// <summary>
		/// Pauses the battle, waits for the defence gauge, then offers a continue. Retiring exits
		/// with the battle still paused. Continuing restores players and defence life, returns to
		/// Update_Game and unpauses.
		/// </summary>
		IEnumerator Co_GameOver()
		{
			Pause(true);
			yield return new WaitForSeconds(0.5f);

			while (SingletonBehaviour<ShUIController>.Instance.IsPlayingDefenceGauge())
                yield return null;

            // Set before the popup opens. Co_ContinuePopup clears it only after isRetire has its
            // final value.
            mIsRunningContinue = true;
			DisplayContinuePopup();

			while (mIsRunningContinue)
				yield return null;

			if (isRetire)
			{
                GameManager.FadeOut(0.5f);
                while (GameManager.IsFading()) yield return null;

                yield return StartCoroutine(Co_UnloadFull());
				mUpdater = Update_Exit;
			}
			else
			{
				playerController.Continue();
				StandbyDefenceMode();
				mUpdater = Update_Game;

				Pause(false);
			}
		}

		/// <summary>
		/// Result data is refreshed just before the popup opens.
		/// </summary>
		void DisplayContinuePopup()
		{
			SetupBattleResultData();
			StartCoroutine(Co_ContinuePopup());
		}

		/// <summary>
		/// Adds a recovery popup component to this object and waits while it is visible. Declining
		/// sends the defeat result first and then marks the retire.
		/// </summary>
		IEnumerator Co_ContinuePopup()
		{
			isRetire = false;

            RecoverPopupWindow recoverPopup = gameObject.AddComponent<RecoverPopupWindow>();

			recoverPopup.mRecoverType = RecoverPopupWindow.RecoverType.Continue;
			recoverPopup.mContentsType = NetClosetUseConditionRecoveryItem.ContentsType.Battle;
            recoverPopup.Open();

            while (recoverPopup.mVisible)
                yield return null;

            if (recoverPopup.isSuccess)
            {
                Continue_OnYes();
            }
            else
            {
                yield return StartCoroutine(Co_GameOverRequest());
                isRetire = true;
            }

            mIsRunningContinue = false;
		}

		/// <summary>
		/// Button 0 asks to confirm a continue. Any other index asks to confirm a retire. Either
		/// "no" answer shows the continue popup again.
		/// </summary>
		void Continue_OnClosed()
		{
			PopupWindow pop = GameManager.Instance.systemPopup;
			int idx =pop.clickButtonIndex;

			switch (idx)
			{
			case 0:
				StartCoroutine(Co_ConfirmPopup("sys_confirm_cont", Continue_OnYes, Continue_OnNo));
				break;
			case 1:
			default:
				StartCoroutine(Co_ConfirmPopup("sys_confirm_retire", Retire_OnYes, Retire_OnNo));
				break;
			}
		}

		void Continue_OnYes()
		{
		}

		void Continue_OnNo()
		{
			DisplayContinuePopup();
		}

		void Retire_OnYes()
		{
		}

		void Retire_OnNo()
		{
			DisplayContinuePopup();
		}

		/// <summary>
		/// Sends a Defeat result built from freshly computed result data. BigEvent explore battles
		/// use the explore request with the event and area index, and every other quest uses the
		/// plain battle request.
		/// </summary>
		IEnumerator Co_GameOverRequest()
		{
			SetupBattleResultData();
			SchoolDatabase	sdb	= Database.Instance.school;
			SortieResultData sortieResult = sdb.sortieResultData;
			INetBattleResult net = null;
			bool bExploreBattle = false;

			if ((sdb.sortieData.playAreaID.questType == (int)DyConst.QuestType.BigEvent) && BigEventID.IsExploreBattle(sdb.sortieData.playAreaID.eventID))
			{
				bExploreBattle = true;
			}

			if (!bExploreBattle)
			{
				net = new NetBattleResult();
			}
			else
			{
				net = new NetExploreBattleResult(sdb.sortieData.playAreaID.eventID, sdb.sortieData.eventAreaIndex);
			}

			net.reqAreaID = sdb.sortieData.playAreaID.areaID;
			net.reqResultType = NetConst.ResultType.Defeat;
			net.reqScore = sortieResult.score;
			net.reqTime = sortieResult.time;

			for (int i = 0; i < sortieResult.GetCharacterResultDataNum(); i++)
			{
				net.AddCharacterResultData(sortieResult.GetCharacterResultDataByIndex(i));
			}

			yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));

			// UI and player game over demos start only after the request coroutine has returned.
			SingletonBehaviour<ShUIController>.Instance.GameOver();
			playerController.GameOver();

			while (SingletonBehaviour<ShUIController>.Instance.IsPlayingDemo())
				yield return null;

			//ここで削除しておかないと次の戦闘の時にも効果が残ります
			CharacterDatabase chdb = Database.Instance.chara;
			chdb.ClearCharacterAllEffect();
		}

		bool mIsRunningContinue;

		/// <summary>
		/// Only one pair of callbacks is stored, so a second confirm popup replaces the first one's
		/// handlers. The popup's onClosed routes the clicked button to them through
		/// Confirm_OnClosed.
		/// </summary>
		IEnumerator Co_ConfirmPopup(string label, System.Action onYes, System.Action onNo)
		{
			mOnConfirmYes = onYes;
			mOnConfirmNo = onNo;

			var bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("battle");
			string body = bank.GetMessageByLabel(label);

			var pop = GameManager.Instance.systemPopup;
			pop.SetupButtonText(PopupWindow.ButtonTextType.Yes, PopupWindow.ButtonTextType.No);
			pop.SetupText(null, body);
			pop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			pop.onClosed = Confirm_OnClosed;
			pop.Open();

			yield return null;
		}

		System.Action mOnConfirmYes;
		System.Action mOnConfirmNo;

		void Confirm_OnClosed()
		{
			// The handler is removed first so that later uses of the shared system popup do not
			// reach these callbacks.
			GameManager.Instance.systemPopup.onClosed = null;

			switch (GameManager.Instance.systemPopup.clickButtonIndex)
			{
			case 0:
				mOnConfirmYes();
				break;
			case 1:
			default:
				mOnConfirmNo();
				break;
			}
		}

		#region Load

		/// <summary>
		/// The quest is loaded first because its data sets up the mission controller, which the
		/// later steps read: intermediate demo, stage id and EX flag. The bullet manager is
		/// initialised before the loads and finished with PostLoad after them.
		/// </summary>
		IEnumerator Co_Load()
		{
			SingletonBehaviour<ShUIController>.Instance.ShowLoading();
			SingletonBehaviour<ShBulletManager>.Instance.Initialize();

			yield return null;

			yield return StartCoroutine(Co_LoadQuest());

			yield return StartCoroutine(Co_LoadEnemy());

			if (SingletonBehaviour<ShMissionEventController>.Instance.hasIntermediateDemo)
				yield return StartCoroutine(Co_LoadCutSceneBTIM());

			yield return StartCoroutine(Co_LoadMessage());
			yield return StartCoroutine(Co_LoadBG());
			yield return StartCoroutine(Co_LoadCharacter());

			if (SingletonBehaviour<ShCutSceneController>.Instance.isEX)
				yield return StartCoroutine(Co_LoadEX());

			SingletonBehaviour<ShBulletManager>.Instance.PostLoad();

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();

			SingletonBehaviour<ShUIController>.Instance.HideLoading();
		}

		[System.Diagnostics.Conditional("GAME_DEBUG")]
		void UpdateLoadStartMessage(string txt)
		{
		}

		[System.Diagnostics.Conditional("GAME_DEBUG")]
		void UpdateLoadingMessage(string txt)
		{
		}

		[System.Diagnostics.Conditional("GAME_DEBUG")]
		void UpdateLoadTimeMessage(string addtxt = "")
		{
		}

		#region CutScene

		/// <summary>
		/// Handles returned by GameAssetManager.Load. They are kept so that the matching Unload
		/// calls can free exactly these assets.
		/// </summary>
		List<int> mCutSceneHashes;
		List<int> mExHashes;

		IEnumerator Co_LoadCutSceneBTIM()
		{
			// A fresh list replaces any old one, so UnloadCutSceneBTIM has to run before each
			// reload. Co_Clear and Co_Unload both call it.
			mCutSceneHashes = new List<int>(4);

			yield return StartCoroutine(Co_LoadOneBtim(SingletonBehaviour<ShMissionEventController>.Instance.intermediateDemoId));
		}

		IEnumerator Co_LoadOneBtim(int id)
		{
			// The callback must be set before Load, because the loaded objects are delivered to
			// it.
			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedCutScene;
			int hashcode = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.BattleCutScene, 1, 0, new int[] { id }); ;

			mCutSceneHashes.Add(hashcode);
			while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;
		}

		void UnloadCutSceneBTIM()
		{
			// Null when no intermediate demo has been loaded since the scene woke.
			if (mCutSceneHashes == null)
				return;

			if (mCutSceneHashes.IsEmpty())
				return;

			for (int i = 0; i < mCutSceneHashes.Count; ++i)
				SingletonBehaviour<GameAssetManager>.Instance.Unload(mCutSceneHashes[i], true);

			mCutSceneHashes.Clear();
		}
		#endregion

		#region EX

		/// <summary>
		/// Loads the EX scene in dependency order: two cut scene parts, the princess model and
		/// animations into the first EX slot, then the butler prefab into the second slot. The
		/// butler animation comes last, because its callback finds the EventCharacterModel under
		/// the already instantiated butler.
		/// </summary>
		IEnumerator Co_LoadEX()
		{
			mExHashes = new List<int>(16);
			//読み込み
			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedCutScene;
			// new int[1] passes the single argument 0. The next load passes 1.
			int hashcode = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.BattleCutScene, 0, SingletonBehaviour<ShCutSceneController>.Instance.exId, new int[1]);
			mExHashes.Add(hashcode);
			while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;

			//読み込む
			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedCutScene;
			hashcode = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.BattleCutScene, 0, SingletonBehaviour<ShCutSceneController>.Instance.exId, new int[] { 1 });
			mExHashes.Add(hashcode);
			while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;

			var pmc = SingletonBehaviour<ShCutSceneController>.Instance.exModelObjects[0].GetComponent<PlayerModelController>();

			// メインの姫キャラをロードする
			SingletonBehaviour<CharacterLoader>.Instance.LoadByManual(
													pmc,
													PRINCESS_CHR, PRINCESS_CHR, PRINCESS_COS,
													0, 0,
													1);

			while (SingletonBehaviour<CharacterLoader>.Instance.isLoading)
				yield return null;

			// The callback is set before LoadBodyAnimation so that the loaded controller is
			// attached to this model.
			SingletonBehaviour<CharacterLoader>.Instance.onLoadedAnim = (rac) =>
			{
				pmc.SetupAnimationController(rac);
			};
			SingletonBehaviour<CharacterLoader>.Instance.LoadBodyAnimation(PRINCESS_CHR, CharacterLoader.AnimPackType.Battle);
			while (SingletonBehaviour<CharacterLoader>.Instance.isLoading)
				yield return null;

			//シーン用はハイ
			pmc.SwitchHigh();

			//バトラー画像を取得
			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedButler;
			hashcode = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.CharaEvent, 0);
			mExHashes.Add(hashcode);
			while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;

			//バトラー専用のアニメーションをロード
			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedButlerAnim;
			hashcode = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.CharaAnim, 9999);
			mExHashes.Add(hashcode);
			while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;
		}

		/// <summary>
		/// Instantiates the first loaded object under the second EX slot, keeping its local
		/// transform, and sets its whole hierarchy to layer 13.
		/// </summary>
		IEnumerator Co_LoadedButler(Object[] objs)
		{
			GameObject prefab = objs[0] as GameObject;
			GameObject inst = Instantiate(prefab) as GameObject;
			inst.transform.SetParent(SingletonBehaviour<ShCutSceneController>.Instance.exModelObjects[1].transform, false);
			Utility.SetLayerRecursively(inst, 13);
			yield return null;
		}

		IEnumerator Co_LoadedButlerAnim(Object[] objs)
		{
			RuntimeAnimatorController rac = (RuntimeAnimatorController)objs[0];
			EventCharacterModel ecm = SingletonBehaviour<ShCutSceneController>.Instance.exModelObjects[1].GetComponentInChildren<EventCharacterModel>();
			ecm.bodyAnimator.runtimeAnimatorController = rac;
			yield return null;
		}

		IEnumerator Co_LoadedCutScene(Object[] objs)
		{
			SingletonBehaviour<ShCutSceneController>.Instance.RegisterData(objs);
			yield return null;
		}

		/// <summary>
		/// Runs even when no EX was loaded: empty model slots are skipped and a null mExHashes is
		/// skipped. Object.Destroy removes the first child of each slot at the end of the frame.
		/// </summary>
		void UnloadEX()
		{
			//身内を削除
			for (int i = 0; i < SingletonBehaviour<ShCutSceneController>.Instance.exModelObjects.Length; ++i)
			{
				GameObject target = SingletonBehaviour<ShCutSceneController>.Instance.exModelObjects[i];
				if (target.transform.childCount <= 0)
					continue;
				Object.Destroy(target.transform.GetChild(0).gameObject);
			}

			//キャラ削除
			SingletonBehaviour<CharacterLoader>.Instance.Unload(PRINCESS_CHR);

			if (mExHashes != null)
			{
				//アセットのキャッシュを削除
				for (int i = 0; i < mExHashes.Count; ++i)
				{
					SingletonBehaviour<GameAssetManager>.Instance.Unload(mExHashes[i], true);
				}
				mExHashes.Clear();
			}
		}

		#endregion

		/// <summary>
		/// Requests only the banks that are missing and waits for each one before requesting the
		/// next.
		/// </summary>
		IEnumerator Co_LoadMessage()
		{
			if (!Singleton<MessageManager>.Instance.IsExistBank("common"))
			{
				SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Request(MessageLoader.eSheet.common);
				while (SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading)
					yield return null;
			}

			if (!Singleton<MessageManager>.Instance.IsExistBank("battle"))
			{
				SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Request(MessageLoader.eSheet.battle);
				while (SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading)
					yield return null;
			}

			if (!Singleton<MessageManager>.Instance.IsExistBank("battle_chr"))
			{
				SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Request(MessageLoader.eSheet.battle_chr);
				while (SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading)
					yield return null;
			}
		}

		IEnumerator Co_LoadBG()
		{
			// The stage id comes from the quest data applied in Co_QuestLoadedCallback.
			bgControler.Load(SingletonBehaviour<ShMissionEventController>.Instance.stageId);

			while (bgControler.isLoading)
				yield return null;
		}

		IEnumerator Co_LoadCharacter()
		{
			playerController.Load();

			while (playerController.isLoading)
				yield return null;
		}

		IEnumerator Co_LoadEnemy()
		{
			ShEnemyController enmController = ShEnemyController.Instance;

			enmController.Load();

			while (enmController.isLoading)
				yield return null;

			// The enemy pool is created only after the enemy assets are loaded.
			enmController.CreatePool();
		}

		/// <summary>
		/// Parses mQuestID back into load arguments. The first letter of the type string selects
		/// the quest type, and an unmatched letter keeps questType. The next four numbers plus the
		/// sortie difficulty fill args, so "_01_002_0000_03" gives {1, 2, 0, 3, difficulty}.
		/// </summary>
		IEnumerator Co_LoadQuest()
		{
			mQuestID = mQuestID.ToLower();
			string[] splits = mQuestID.Split('_');

			DyConst.QuestType qtype = questType;
			int[] args = new int[5];
			splits[0] = splits[0].ToLower();
			switch (splits[0][0])
			{
			case 'n': qtype = DyConst.QuestType.Normal; break;
			case 'd': qtype = DyConst.QuestType.Daily; break;
			case 'v': qtype = DyConst.QuestType.VS; break;
			case 't': qtype = DyConst.QuestType.Team; break;
			case 'e': qtype = DyConst.QuestType.Event; break;
			case 'p': qtype = DyConst.QuestType.PickUp; break;
			case 'f': qtype = DyConst.QuestType.Friend; break;
			case 'u': qtype = DyConst.QuestType.Tutorial; break;
			case 'b': qtype = DyConst.QuestType.BigEvent; break;
			case 'c': qtype = DyConst.QuestType.Chara; break;
			}

			int.TryParse(splits[1], out args[0]);
			int.TryParse(splits[2], out args[1]);
			int.TryParse(splits[3], out args[2]);
			int.TryParse(splits[4], out args[3]);
			args[4] = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.sortieData.playAreaID.difficulty;

			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_QuestLoadedCallback;
			var hashCode = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.Quest, (int)qtype, 0, args);

			while (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;

			// The quest asset is released once the callback has passed its bytes to the mission
			// controller.
			SingletonBehaviour<GameAssetManager>.Instance.Unload(hashCode, false);
			//セットアップ
			if (0 <= mPlaybackId)
				SingletonBehaviour<ShMissionEventController>.Instance.intermediateDemoId = mPlaybackId;
		}

		IEnumerator Co_QuestLoadedCallback(Object[] objs)
		{
			// An empty result leaves the mission controller without quest setup.
			if (0 >= objs.Length)
				yield break;

			TextAsset ta = objs[0] as TextAsset;
			SingletonBehaviour<ShMissionEventController>.Instance.Setup(ta.bytes);

			yield break;
		}

		#endregion //Load


		//-----------------------------------------
		// リタイア
		//-----------------------------------------

		public void Retire()
		{
			StartCoroutine(Co_Retire());
		}

		/// <summary>
		/// Blocks the pause menu while the retire popup is open and polls the shared popup until it
		/// closes. Buttons are set as No then Yes, so index 1 means retire.
		/// </summary>
		IEnumerator Co_Retire()
		{
			// ポーズ復帰ボタン イベント無効に
			SingletonBehaviour<ShUIController>.Instance.SetInteractivePauseMenu(false);
			DisplayRetirePopup();
			var pop = GameManager.Instance.systemPopup;
			while (pop.visible)
				yield return null;
			int idx = pop.clickButtonIndex;

			switch (idx)
			{
			// Index 0 (No) keeps playing, and the pause menu is enabled again below.
			case 0: break;
			case 1:
				SingletonBehaviour<ShUIController>.Instance.FadeReset();
				SingletonBehaviour<ShUIController>.Instance.FadeOut(0.5f);
				while (SingletonBehaviour<ShUIController>.Instance.isFading)
					yield return null;
				yield return StartCoroutine(Co_UnloadFull());
				GameManager.FadeOut(0);

				isRetire = true;
				mUpdater = Update_Exit;
				break;
			}
			// ポーズ復帰ボタン イベント有効に
			SingletonBehaviour<ShUIController>.Instance.SetInteractivePauseMenu(true);
		}

		void DisplayRetirePopup()
		{
			var bank = Singleton<MessageManager>.Instance.GetBank("battle");
			string title = bank.GetMessageByLabel("sys_retire_title");
			string body = bank.GetMessageByLabel("sys_retire_body");

			var pop = GameManager.Instance.systemPopup;
			pop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			pop.SetupText(title, body);
			pop.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Double);
            pop.onClosed = OnClosed_RetirePopup;
            pop.Open();
		}
        /// <summary>
        /// Only unhooks itself, because Co_Retire reads the clicked button directly once the popup
        /// is hidden.
        /// </summary>
        void OnClosed_RetirePopup()
        {
            GameManager.Instance.systemPopup.onClosed = null;
        }

		//-----------------------------------
		// スタート演出
		//-----------------------------------
		void Update_StartDemo_Enter()
		{
			StartCoroutine(Co_StartDemo());
			mUpdater = Update_StartDemo_Main;
		}

		void Update_StartDemo_Main()
		{
		}

		/// <summary>
		/// Plays the battle start cut scene and demo while players appear. The pause group stays
		/// hidden until both have finished, and a further half second has passed. Enemies and
		/// mission events begin just before Update_Game takes over.
		/// </summary>
		IEnumerator Co_StartDemo()
		{
			ShBgController.Instance.Begin();

			SingletonBehaviour<ShUIController>.Instance.FadeIn(0.5f);

			SingletonBehaviour<ShCutSceneController>.Instance.PlayBattleStart();
			while (SingletonBehaviour<ShCutSceneController>.Instance.isPlaying)
				yield return null;

			SingletonBehaviour<ShUIController>.Instance.FadeIn(0.5f);
			SingletonBehaviour<ShUIController>.Instance.SetActiveGroup(ShUIController.GroupID.Pause, false);
			SingletonBehaviour<ShUIController>.Instance.PlayDemo(ShUIDemo.DemoID.BattleStart);
			playerController.StartAppear();

			while (playerController.isPlayingDemo)
				yield return null;

			while (SingletonBehaviour<ShUIController>.Instance.IsPlayingDemo())
				yield return null;

			yield return new WaitForSeconds(0.5f);
			playerController.ChangeInGame();
			SingletonBehaviour<ShUIController>.Instance.SetActiveGroup(ShUIController.GroupID.Pause, true);

			ShEnemyController.Instance.Begin();
			SingletonBehaviour<ShMissionEventController>.Instance.Begin();

			mUpdater = Update_Game;
		}
	}
}
