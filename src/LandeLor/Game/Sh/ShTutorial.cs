/*
 * Runs the battle tutorial as a state machine. mUpdate holds the current step, Update calls it
 * every frame, and each step polls enemy positions, UI mode or message display before swapping
 * mUpdate to the next step. OnWaveStandby starts a sequence for waves 1 to 4. BeginTutorial pauses
 * the game and shows a message. EndTutorial resumes the game with firing off and returns to idle.
 * Pause switches the global pause, time, players, enemy action animation speed and effects
 * together.
 */
namespace LandeLor.Game.Sh {
	using LandeLor.Game.Common;
	using LandeLor.Game.Dy;
	using LanbeTix;

	//チュートリアルの動きの制御
	public class ShTutorial : UnityEngine.MonoBehaviour {
		/// <summary>
		/// Set to Update_Idle in Awake. After that every assignment names a method, so Update can
		/// call it without a null check.
		/// </summary>
		private System.Action mUpdate;
		private int mCount;
		private float mTime;
		private bool mOnUseSpSkill;
		private static System.Action<ShEnemyObject> eme;
		/// <summary>
		/// True after Standby when a TutorialManager is valid, and during ShowClear until the clear
		/// message closes.
		/// </summary>
		public bool isPlaying { get; private set; }

		private void Awake() {
			mUpdate = Update_Idle;
		}

		private void Update() {
			mUpdate();
		}

		private void Update_Idle() {
		}

		//ゲーム準備時
		public void Standby() {
			isPlaying = false;
			// With no valid TutorialManager, isPlaying stays false and nothing else is set up.
			if (!TutorialManager.IsValid) {
				return;
			}
			isPlaying = true;
			enabled = true;
			TutorialManager.Instance.SetUIToCanvas(TutorialManager.Instance.rootParent);
		}

		//ゲーム終了時
		public void Release() {
			if (!TutorialManager.IsValid) {
				return;
			}
			TutorialManager.Instance.PrepareSceneChange();
		}



		private void Begin_Shot() {
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = false;
			ShPlayerController.Instance.EnableFire(false);
			mUpdate = Update_Wave1_In;
		}

		private void Update_Wave1_In() {
			// Starts the shooting message once a wave-102 enemy has x at or above 0.
			ShEnemyController.Instance.ForEachActiveEnemy((ShEnemyObject enemy) => {
				if (102 != enemy.waveData.uid) {
					return;
				}
				if (0 > enemy.position.x) {
					return;
				}
				BeginTutorial(Update_Wave1_Tutorial, TutorialManager.Message.QuestShot);
			});
		}

		private void Update_Wave1_Tutorial() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			// The area message is passed a 3 second wait through StartMessage.
			BeginTutorial(Update_Wave1_TutorialArea, TutorialManager.Message.QuestShotArea, 3.0f);
			SingletonBehaviour<ShUIController>.Instance.SetTutorialFingerIcon(true);
		}

		private void Update_Wave1_TutorialArea() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			// EndTutorial turns firing off, so firing must be turned back on after it.
			EndTutorial();
			ShPlayerController.Instance.EnableFire(true);
			mUpdate = Update_Wave1_Destroy;
		}

		private void Update_Wave1_Destroy() {
			// Waits until every active enemy is gone.
			if (0 < ShEnemyController.Instance.activeEnemyCount) {
				return;
			}
			// Mission events and generation stay paused while the end message shows, and
			// Update_Wave1_End releases them.
			SingletonBehaviour<ShMissionEventController>.Instance.Pause(true);
			SingletonBehaviour<ShMissionEventController>.Instance.PauseGenerate(true);
			ShPlayerController.Instance.EnableFire(false);
			BeginTutorial(Update_Wave1_End, TutorialManager.Message.QuestShotEnd);
			SingletonBehaviour<ShUIController>.Instance.SetTutorialFingerIcon(false);
		}

		private void Update_Wave1_End() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			EndTutorial();
			SingletonBehaviour<ShMissionEventController>.Instance.Pause(false);
			SingletonBehaviour<ShMissionEventController>.Instance.PauseGenerate(false);
		}



		private void Begin_Formation() {
			mUpdate = Update_Wave2_In;
		}

		private void Update_Wave2_In() {
			// Runs for one frame only: it resets the timer, allows firing and sets forceZeroDamage
			// until formation mode is entered.
			mTime = 0.0f;
			ShPlayerController.Instance.EnableFire(true);
			ShEnemyController.Instance.forceZeroDamage = true;
			mUpdate = Update_Wave2_Pre;
		}

		private void Update_Wave2_Pre() {
			ShEnemyController.Instance.ForEachActiveEnemy((ShEnemyObject enemy) => {
				if (enemy.waveData.uid != 201) {
					return;
				}
				// This callback is cleared on every wave-201 enemy each frame.
				enemy.actionPathAnimator.animEventCallback = null;
			});
			// Counts ShTimeBehaviour.deltaTime. After 7 units, it moves on once any wave-201 enemy
			// has z at or above -10.
			mTime += ShTimeBehaviour.deltaTime;
			if (7.0f > mTime) {
				return;
			}
			bool next = false;
			ShEnemyController.Instance.ForEachActiveEnemy((ShEnemyObject enemy) => {
				if (enemy.waveData.uid != 201) {
					return;
				}
				if (-10.0f > enemy.position.z) {
					return;
				}
				next = true;
			});
			if (!next) {
				return;
			}
			ShPlayerController.Instance.EnableFire(false);
			TutorialManager.Instance.EnterArrow(TutorialArrow.Type.BattleFormationButton);
			BeginTutorial(Update_Wave2_FormTop, TutorialManager.Message.QuestFormationTop);
		}

		//フォメチェン誘導
		private void Update_Wave2_FormTop() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = true;
			// Calls Pause(false) rather than EndTutorial so that mUpdate can move to WaitStart.
			// Firing stays off from the previous step.
			Pause(false);
			mUpdate = Update_Wave2_WaitStart;
		}

		//フォメチェン開始監視
		private void Update_Wave2_WaitStart() {
			if (ShUIController.Instance.mode != ShUIController.Mode.Formation) {
				return;
			}
			// While in formation mode, a button click runs OnClickFormButton, which shows the
			// select message again unless CheckFormationEnd already passes.
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.onClick = OnClickFormButton;
			TutorialManager.Instance.LeaveArrow();
			ShEnemyController.Instance.forceZeroDamage = false;
			mUpdate = Update_Wave2_FormSelect;
			// Started directly rather than through BeginTutorial, so the game is not paused for
			// this message.
			TutorialManager.Instance.StartMessage(TutorialManager.Message.QuestFormationSelect, true);
			TutorialManager.Instance.EnterArrow(TutorialArrow.Type.BattleLineChange);
		}

		private void OnClickFormButton() {
			if (CheckFormationEnd()) {
				return;
			}
			TutorialManager.Instance.StartMessage(TutorialManager.Message.QuestFormationSelect, true);
			mUpdate = Update_Wave2_FormSelect;
		}

		private void Update_Wave2_FormSelect() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			mUpdate = Update_Wave2_WaitChange;
		}

		/// <summary>
		/// Waits for both the message to close and the wave 2 formation condition to hold.
		/// </summary>
		private void Update_Wave2_WaitChange() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			if (!CheckFormationEnd()) {
				return;
			}
			TutorialManager.Instance.EnterArrow(TutorialArrow.Type.BattleShootButton);
			mUpdate = Update_Wave2_WaitPlay;
		}

		//プレイヤー操作待ち
		private void Update_Wave2_WaitPlay() {
			if (ShUIController.Instance.mode != ShUIController.Mode.Play) {
				return;
			}
			// Removes the click hook and locks the formation button again after the player returns
			// to play mode.
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.onClick = null;
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = false;

			TutorialManager.Instance.LeaveArrow();
			ShPlayerController.Instance.EnableFire(true);
			ShEnemyController.Instance.actionAnimationSpeed = 1.0f;
			mUpdate = Update_Idle;
		}

		private void Begin_SpShot() {
			ShPlayerController.Instance.EnableFire(false);
			// The special shot stays blocked until the wave 3 message closes.
			ShPlayerController.Instance.disableSpShot = true;
			mUpdate = Update_Wave3_In;
		}

		private void Update_Wave3_In() {
			ShEnemyController.Instance.ForEachActiveEnemy((ShEnemyObject enemy) => {
				if (enemy.waveData.uid != 304) {
					return;
				}
				// Triggers when a wave-304 enemy has z at or above -8.
				if (-8.0f > enemy.position.z) {
					return;
				}
				BeginTutorial(Update_Wave3_Tutorial, TutorialManager.Message.QuestSpecialShot);
				TutorialManager.Instance.EnterArrow(TutorialArrow.Type.BattleSpecialAttack);
			});
		}

		private void Update_Wave3_Tutorial() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			ShPlayerController.Instance.disableSpShot = false;
			mOnUseSpSkill = false;
			// Update_SpShot_Wait only moves on after this callback sets mOnUseSpSkill.
			ShPlayerController.Instance.onUseSpSkill = OnUseSpSkill;
			ShEnemyController.Instance.actionAnimationSpeed = 0f;
			mUpdate = Update_SpShot_Wait;
		}

		private void OnUseSpSkill(ShPlayer player) {
			mOnUseSpSkill = true;
		}

		//プレイヤーの操作待ち
		private void Update_SpShot_Wait() {
			if (!mOnUseSpSkill) {
				return;
			}
			// Clears the callback so later special skills do not reach this class.
			ShPlayerController.Instance.onUseSpSkill = null;
			TutorialManager.Instance.LeaveArrow();
			mUpdate = Update_Idle;
		}



		private void Begin_FreePlay() {
			// The formation button and firing stay locked while the free play message shows, and
			// Update_Wave_FreePlay_End unlocks them.
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = false;
			ShPlayerController.Instance.EnableFire(false);

			BeginTutorial(Update_Wave_FreePlay_End, TutorialManager.Message.QuestFreePlay);
		}

		private void Update_Wave_FreePlay_End() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			// EndTutorial turns firing off first, then it is turned on again.
			EndTutorial();
			SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown = true;
			ShPlayerController.Instance.EnableFire(true);
		}



		//共通処理
		private void BeginTutorial(System.Action update, TutorialManager.Message message, float waitSeconds = 0) {
			// Replacing mUpdate stops the calling step, and the game is paused before the message
			// starts.
			mCount = 0;
			Pause(true);
			mUpdate = update;
			TutorialManager.Instance.StartMessage(message, true, waitSeconds);
		}

		private void EndTutorial() {
			ShPlayerController.Instance.EnableFire(false);
			Pause(false);
			mUpdate = Update_Idle;
		}

		//チュートリアルで一時停止するとき
		private void Pause(bool flag) {
			// Every system is switched together, so pausing and resuming always come in matching
			// calls.
			LandeLor.Core.PausableBehaviour.isPause = flag;
			SingletonBehaviour<ShTimeBehaviour>.Instance.SetPause(flag);
			ShPlayerController.Instance.SetPause(flag);
			ShEnemyController.Instance.actionAnimationSpeed = flag ? 0.0f : 1.0f;
			SingletonBehaviour<ShFxController>.Instance.Pause(flag);
		}



		/// <summary>
		/// Wave numbers other than 1 to 4 leave mUpdate unchanged.
		/// </summary>
		public void OnWaveStandby(ShMissionEventWaveData waveData) {
			//待機時点
			switch (SingletonBehaviour<ShMissionEventController>.Instance.waveNumber) {
			case 1:
				Begin_Shot();
				break;
			case 2:
				Begin_Formation();
				break;
			case 3:
				Begin_SpShot();
				break;
			case 4:
				Begin_FreePlay();
				break;
			}
		}
		public void OnWaveReady(ShMissionEventWaveData waveData) {
			//本格始動時点
		}
		public void OnWaveDestroy() {
			//敵集団全滅時点
			switch (SingletonBehaviour<ShMissionEventController>.Instance.waveNumber) {
			case 2:
				{
					// When wave 2 is cleared, a controllable player, if there is one, gets 100
					// added through AddSpSkill.
					var player = ShPlayerController.Instance.GetControlablePlayer();
					if (null != player) {
						player.AddSpSkill(100.0f);
					}
				}
				break;
			}
		}

		public void ShowClear() {
			// Checks ShScene.isTutorial rather than TutorialManager.IsValid.
			if (!ShScene.Instance.isTutorial) {
				return;
			}
			mUpdate = Update_Clear;
			isPlaying = true;
			TutorialManager.Instance.StartMessage(TutorialManager.Message.QuestFinish, true);
		}

		/// <summary>
		/// Only isPlaying changes, and mUpdate stays on this step.
		/// </summary>
		private void Update_Clear() {
			if (TutorialManager.Instance.IsDisplayMessage) {
				return;
			}
			isPlaying = false;
		}



		//フォーメーション操作終了
		public bool CheckFormationEnd() {
			// With no valid TutorialManager it returns true, so callers treat formation as done.
			if (!TutorialManager.IsValid) {
				return true;
			}
			var player = ShPlayerController.Instance.GetControlablePlayer();
			if (null == player) {
				return false;
			}
			// In wave 2 the controllable player must have characterId 1. In other waves any
			// controllable player passes.
			if (SingletonBehaviour<ShMissionEventController>.Instance.waveNumber == 2) {
				if (player.characterId != 1) {
					return false;
				}
			}
			return true;
		}
	}
}
