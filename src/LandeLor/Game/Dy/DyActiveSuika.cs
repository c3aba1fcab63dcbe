/*
 * Runs a timed beach minigame: a selected character walks forward on their own, the player steers
 * with roll buttons, can stop, can switch to a free camera, and must press attack while close to
 * and facing the suika point. ExecuteEntryTransition loads the message bank, the setting asset and
 * the event script, then CoroutineMain plays START_SETUP, calls Init, shows the scene UI and sets
 * m_update to Update_Play. Every exit from Update_Play sets m_update to Update_Idle before
 * starting a coroutine chain that ends in CoroutineFinish. The teacher path replaces m_group and
 * the running event script, and ResultPopup then sends the result request and builds the final
 * message.
 */
namespace LandeLor.Game.Dy
{
	public class DyActiveSuika : DyActiveEventBase
	{
		#region Parameter

		/// <summary>
		/// Stays null until CoroutineMain gets the scene UI; Update_Play only runs after that, so
		/// it can use the scene without checking.
		/// </summary>
		private ActiveSuikaScene m_scene;

		private UnityEngine.Animator m_suikaAnimator;
		private UnityEngine.Transform m_suikaTrans;
		private UnityEngine.Transform m_defaultCameraTrans;
		private UnityEngine.Vector3 m_defaultCameraForward;

		private DyActiveSuikaSetting m_setting;
		private DyActiveSuikaSetting.MoveSetting m_moveSetting;

		/// <summary>
		/// Squared bounds are compared with sqrMagnitude, so no square roots are taken per frame.
		/// </summary>
		private float m_outNearSqrDistance;
		private float m_outFarSqrDistance;

		private float m_hitSqrDistance;
		private float m_attackSqrDistance;

		/// <summary>
		/// Seconds the free camera has stayed close and in front of the character without a break;
		/// any failed condition resets it to zero.
		/// </summary>
		private float m_teacherTime;

		private bool m_isCharacterStop;
		private bool m_isAttack;
		private bool m_isCameraMode;

		/// <summary>
		/// m_requestRoll holds a turn pressed while stopped; m_stateRoll is the turn being played.
		/// Idle in both means nothing is pending or running.
		/// </summary>
		private RollState m_requestRoll;
		private RollState m_stateRoll;

		private float m_rollSpeed;
		private float m_rollSecond;

		private float m_rollNoiseSecondTimer;

		private ActiveSuikaTalk m_talkMove;
		private ActiveSuikaTalk m_talkStop;
		private float m_talkTimer;

		/// <summary>
		/// Set in Init from the script and the setting; m_isDoneTeacherAttack records that the
		/// teacher path was actually taken.
		/// </summary>
		private bool m_isValidTeacherAttack;
		private bool m_isDoneTeacherAttack;

		#endregion

		#region MainRoutine

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			var es = DyScene.Instance.TalkManager.Scheduler;

			// TransitionArgs[0] must hold a boxed int character ID, or the cast throws.
			var charaID = (int)TransitionArgs[0];
			var group = new DyGroupSetting.GroupState(charaID);

			StartActiveEvent(es, group);

			GameManager.Instance.fullscreenFader.Fade(0.0f, 1.0f);

			LanbeTix.Singleton<Game.Common.IndicatorController>.Instance.Show();

			// The sheet is requested only when its bank is missing, and then polled each frame
			// until loading ends.
			if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1061"))
			{
				LanbeTix.SingletonBehaviour<Game.Common.MessageLoader>.Instance.Request(Game.Common.MessageLoader.eSheet.big_event_1061);

				while (LanbeTix.SingletonBehaviour<Game.Common.MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}

			Game.Common.OpenEventSettingAssetManager.openEventSettingAssets assets = null;

			LanbeTix.SingletonBehaviour<Game.Common.OpenEventSettingAssetManager>.Instance.LoadStart(1061,(s) => { assets = s;});

			// The load callback is the only thing that sets assets, so this loop waits until the
			// callback runs.
			while (assets == null)
			{
				yield return null;
			}

			m_setting = assets.GetAssetObject(nameof(DyActiveSuikaSetting)) as DyActiveSuikaSetting;

			// Cleared so that CoroutineMain's polling loop waits for the new scene instance.
			m_scene = null;

			m_group.Place = DyConst.ePlace.BEACH;

			m_scheduler.Setting(m_group, m_group.CameraTrans);
			m_scheduler.SetSoundBank(DySoundManager.Bank.ActiveSuika);

			var eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Suika, m_group.Member[0]);
			
			m_scheduler.Execute(eventID);
			m_scheduler.ResultCallback = ResultPopup;

			while (m_scheduler.IsLoading)
			{
				yield return null;
			}

			// Init looks the player up again from m_group after START_SETUP.
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);

			LanbeTix.Singleton<Game.Common.IndicatorController>.Instance.Hide();

			StartCoroutine(CoroutineMain());
		}

		private System.Collections.IEnumerator CoroutineMain()
		{
			NextChildTransition(Game.Common.UIAssetManager.Type.CmnMovie, true);

			CmnMovie cm = null;

			// Polls each frame until the transition manager returns the movie UI.
			while (cm == null)
			{
				cm = TransitionManager.Get(Game.Common.UIAssetManager.Type.CmnMovie) as CmnMovie;

				yield return null;
			}

			cm.ResetSetting();

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			// START_SETUPセクション開始

			DyScene.Instance.TalkManager.ClearFukidashi(true);
			// Init runs only after this section finishes, and it reads the suika point, the camera
			// point and item 24 from the scheduler.
			m_scheduler.ExecuteSectionInMainScript("START_SETUP");

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			Init();

			NextChildTransition(Game.Common.UIAssetManager.Type.ActiveSuikaScene, true);

			while (m_scene == null)
			{
				m_scene = TransitionManager.Get(Game.Common.UIAssetManager.Type.ActiveSuikaScene) as ActiveSuikaScene;

				yield return null;
			}

			// Buttons only change flags and timers; Update_Play acts on them in the next frame.
			m_scene.onClickAttack = OnClick_AttackButton;
			m_scene.onClickRollR = OnClick_RightButton;
			m_scene.onClickRollL = OnClick_LeftButton;
			m_scene.onClickStop = OnClick_StopButton;
			m_scene.onClickEnd = OnClick_EndButton;
			m_scene.onClickCamera = OnClick_CameraButton;

			GameManager.Instance.fullscreenFader.Fade(0.1f, 0.0f);

			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}

			while (m_scene.IsExecTransition)
			{
				yield return null;
			}

			DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.ActiveSuika, "SE_6020", -1);

			m_player.SetMotion("suikaWalk_00_Loop", 0.1f, true);

			// From here on, the per-frame work runs through m_update.
			m_update = Update_Play;
		}

		private void Update_Play()
		{
			// The end button counts as a failure.
			if (m_isFinish)
			{
				// 終了ボタンは失敗時と同じ

				m_isSuccess = false;

				GotoResult();

				return;
			}

			// 時間

			var isTimeOver = UpdateTime();

			// The timer is shown before the time-over check, so its last value is visible.
			m_scene.SetTimer(GetDisplayTime());

			if (isTimeOver)
			{
				// 時間切れ

				m_isSuccess = false;

				GotoResult();

				return;
			}

			// 移動

			UpdateCharacter();

			// エリア範囲チェック

			if (IsOutOfRange())
			{
				// 範囲外

				m_isSuccess = false;

				// Range is checked before the direct hit, so a frame that is both out of range and
				// within hit distance ends as a failure.
				GotoResult();

				return;
			}

			// スイカ直接判定

			if (IsHitSuika())
			{
				// ご馳走様
				GotoHitSuika();

				// A direct hit returns before the attack flag is read and always counts as
				// success.
				return;
			}

			// アタック

			if (m_isAttack)
			{
				// 攻撃

				GotoAttack();

				return;
			}

			// 教師

			if (UpdateTeacherAttack())
			{
				// Reached only when no finish, timeout, range, hit or attack ended the frame.
				GotoTeacher();

				return;
			}

			// 台詞

			UpdateTalk();
		}

		private void GotoHitSuika()
		{
			// m_update is switched first so that Update_Play stops while the coroutine waits.
			m_update = Update_Idle;

			m_isSuccess = true;

			StartCoroutine(CoroutineHitSuika());
		}

		private System.Collections.IEnumerator CoroutineHitSuika()
		{
			var target = m_suikaTrans.position;

			// The target is set level with the character before turning toward it.
			target.y = m_player.Trans.position.y;

			m_player.SetRoll(target, m_setting.charaRollSpeed);

			while (m_player.IsMove)
			{
				yield return null;
			}

			// The direct-hit path reuses the attack sequence with m_isSuccess already set to true.
			StartCoroutine(CoroutineAttack());
		}

		private void GotoAttack()
		{
			m_update = Update_Idle;

			// Success is decided at the frame of the press from distance and facing.
			m_isSuccess = IsAttackSuccess();

			StartCoroutine(CoroutineAttack());
		}

		private System.Collections.IEnumerator CoroutineAttack()
		{
			// ACTION_ATTACK plays for both success and failure; only success plays the suika
			// animation and its sound.
			m_scheduler.ExecuteSectionInMainScript("ACTION_ATTACK");

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			if (m_isSuccess)
			{
				m_suikaAnimator.Play("immediate");

				DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.ActiveSuika, "SE_6050", -1);
			}

			// レポート用クリア

			DyScene.Instance.TalkManager.ClearFukidashi(false);

			GotoResult();
		}

		private void GotoResult()
		{
			m_update = Update_Idle;

			StartCoroutine(CoroutineResult());
		}

		private System.Collections.IEnumerator CoroutineResult()
		{
			if (m_isSuccess)
			{
				// 成功演出

				DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.ActiveSuika, "SE_7090", -1);

				yield return DisplayResultUI(Game.Common.UIAssetManager.Type.ActiveSuikaSuccess);
			}
			else
			{
				// 失敗演出

				yield return DisplayResultUI(Game.Common.UIAssetManager.Type.ActiveSuikaFailed);
			}

			GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);

			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}

			NextChildTransition(Game.Common.UIAssetManager.Type.CmnMovie, true);

			// 成功と失敗はセクション名が変わるのでこっちで判定
			if (m_isSuccess)
			{
				// RESULT00 is the success section and RESULT01 the failure section.
				m_scheduler.ExecuteSectionInMainScript("RESULT00");
			}
			else
			{
				m_scheduler.ExecuteSectionInMainScript("RESULT01");
			}

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			StartCoroutine(CoroutineFinish());
		}

		private System.Collections.IEnumerator CoroutineFinish()
		{
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);

			// ClearChildTransition is awaited while the fade started above runs, then the fade is
			// waited out.
			yield return ClearChildTransition();

			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}

			m_scheduler.Finish();

			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}

			// Finish is called only after the scheduler reports that it has finished.
			Finish();
		}

		// おじさん
		private void GotoTeacher()
		{
			// Set before the popup so that ResultPopup picks the teacher label and the CommuSingle
			// sound bank.
			m_isDoneTeacherAttack = true;
			m_update = Update_Idle;

			StartCoroutine(CoroutineTeacherAttack());
		}

		private System.Collections.IEnumerator CoroutineTeacherAttack()
		{
			m_scheduler.ExecuteSectionInMainScript("ACTION_TEACHER");

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}
			
			// The first event script is finished before m_group and the script are replaced.
			m_scheduler.Finish();

			// 終了待ち
			
			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}

			NextChildTransition(Game.Common.UIAssetManager.Type.CmnMovie, true);

			// イベントID差し替え
			var group = new DyGroupSetting.GroupState();

			// The new group holds the teacher event and only the first member of the old group.
			group.SetEventID(m_setting.teacherEventID);
			group.Place = DyConst.ePlace.BEACH;
			group.Member.Add(m_group.Member[0]);

			m_group = group;

			// 再セットアップ

			m_scheduler.Setting(m_group, m_group.CameraTrans);
			m_scheduler.SetSoundBank(DySoundManager.Bank.CommuSingle);
			m_scheduler.Execute(m_group.EventID);
			m_scheduler.ResultCallback = ResultPopup;

			// 読み込み待ち

			while (m_scheduler.IsLoading)
			{
				yield return null;
			}

			// The fade-in starts once loading ends; the coroutine then waits until the teacher
			// event finishes executing.
			GameManager.Instance.fullscreenFader.Fade(0.1f, 0.0f);

			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			// Goes straight to CoroutineFinish, so CoroutineResult and its RESULT sections are
			// skipped on this path.
			StartCoroutine(CoroutineFinish());
		}

		#endregion
		#region InitAndFinish

		/// <summary>
		/// Needs m_setting loaded and START_SETUP run, and resets all per-round state before the
		/// scene UI is shown.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			m_playTime = 0.0f;
			m_maxTime = m_setting.maxTime;

			m_isAttack = false;
			m_isFinish = false;

			m_isCharacterStop = false;
			m_isCameraMode = false;

			m_requestRoll = m_stateRoll = RollState.Idle;

			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(m_group.Member[0]);

			m_player.Reset();

			// RULEセクション取得

			m_suikaTrans = m_scheduler.GetPoint(m_setting.suikaPoint);
			m_defaultCameraTrans = m_scheduler.GetCameraPoint(m_setting.cameraPoint);
			// The default camera's world forward is the axis for the view-angle check in
			// IsOutOfRange.
			m_defaultCameraForward = m_defaultCameraTrans.TransformVector(UnityEngine.Vector3.forward);

			var item = m_scheduler.GetItemDictionary(24);
			// Item 24 must carry an Animator, because the result is used directly.
			m_suikaAnimator = item.GetComponent<UnityEngine.Animator>();

			m_suikaAnimator.Play("idle");

			// Distance

			m_outNearSqrDistance = m_setting.outNear * m_setting.outNear;
			// The far bound is the starting distance from the default camera, so the character may
			// never end up farther away than at the start; for example, a start 10 units away
			// gives 100, and any larger squared distance is out.
			m_outFarSqrDistance = (m_player.Trans.position - m_defaultCameraTrans.position).sqrMagnitude;

			// With directHitDistance 0.5 this is 0.25, and with attackDistance 2.0 the next value
			// is 4.0.
			m_hitSqrDistance = m_setting.directHitDistance * m_setting.directHitDistance;
			m_attackSqrDistance = m_setting.attackDistance * m_setting.attackDistance;

			// Roll

			m_rollSpeed = 0.0f;
			m_rollSecond = 0.0f;

			// Roll before suika

			var diff = m_suikaTrans.position - m_player.Trans.position;

			diff.y = 0.0f;

			// The offset is flattened so that the character only yaws toward the suika point.
			var rot = UnityEngine.Quaternion.LookRotation(diff);

			m_player.Trans.rotation = rot;

			// Move and Talk

			m_moveSetting = m_setting.GetMoveSetting((Game.Common.Character.Enum)m_group.Member[0]);

			// Section names are formatted from an index, such as MOVE_00 and MOVE_01, and each
			// talk picks its own random wait between the given bounds.
			m_talkMove = new ActiveSuikaTalk(m_scheduler, "MOVE_{0:D2}", m_moveSetting.moveIntervalMin, m_moveSetting.moveIntervalMax);
			m_talkStop = new ActiveSuikaTalk(m_scheduler, "STOP_{0:D2}", m_moveSetting.stopIntervalMin, m_moveSetting.stopIntervalMax);

			m_rollNoiseSecondTimer = m_moveSetting.noiseRollSecond;

			// The first wait uses the move interval, because the round starts with the character
			// walking.
			m_talkTimer = m_talkMove.GetWait();

			// Teacher

			m_teacherTime = 0.0f;
			
			m_isValidTeacherAttack = m_scheduler.IsExistSectionInMainScript("ACTION_TEACHER") & (m_setting.teacherEventID > 0);
			m_isDoneTeacherAttack = false;

			// Camera

			var isSwim = LanbeTix.SingletonBehaviour<Game.Common.Database>.Instance.dress.IsSwimmingWear(m_player.CostumeIndex);

			var param = new DyCameraControl.ActiveParam();

			param.m_radius = m_setting.cameraRadiusInit;
			param.m_radiusMin = m_setting.cameraRadiusMin;
			param.m_radiusMax = m_setting.cameraRadiusMax;
			param.m_radiusSpeed = m_setting.cameraRadiusSpeed;
			param.m_angleSpeed = m_setting.cameraRollSpeed;

			param.m_angleXMin = m_setting.cameraXMin;

			if (isSwim)
			{
				// Swimwear allows a higher upper camera X angle; the defaults are 75 degrees
				// against 12.
				param.m_angleXMax = m_setting.cameraXMaxSwim;
			}
			else
			{
				param.m_angleXMax = m_setting.cameraXMaxNormal;
			}

			param.m_targetTrans = m_player.Trans;
			param.m_targetOffset = new UnityEngine.Vector3(0.0f, m_setting.cameraHeight, 0.0f);

			DyScene.Instance.CameraControl.InitActiveCamera(param);
		}

		protected override void Finish()
		{
			base.Finish();

			// ここまでの遷移を殺す

			DyScene.Instance.PrevTransition(true);

			GameManager.Instance.fullscreenFader.Fade(0.0f, 0.0f);
		}

		/// <summary>
		/// While stopped, each turn plays as a separate motion. A request made during a turn waits
		/// in m_requestRoll until the turn ends and m_stateRoll returns to Idle, and it starts on
		/// the next frame. While walking, the character yaws smoothly and moves forward instead.
		/// </summary>
		private void UpdateCharacter()
		{
			// 停止状態

			if (m_isCharacterStop)
			{
				// まずはモーション変更

				if (m_stateRoll == RollState.Idle)
				{
					// ロール開始

					m_stateRoll = m_requestRoll;

					m_requestRoll = RollState.Idle;

					if (m_stateRoll == RollState.RequestRight)
					{
						m_player.SetMotion("suikaTurnR_00", 0.1f, true);
						m_player.SetRoll(m_setting.rollButtonAngleStop, m_setting.charaRollSpeed);
					}
					else if (m_stateRoll == RollState.RequestLeft)
					{
						m_player.SetMotion("suikaTurnL_00", 0.1f, true);
						// A left turn uses the same angle with the sign flipped.
						m_player.SetRoll(-m_setting.rollButtonAngleStop, m_setting.charaRollSpeed);
					}
				}
				else
				{
					// 終了判定

					if (!m_player.IsMove)
					{
						m_stateRoll = RollState.Idle;

						m_player.SetMotion("suikaIdle_00_Loop", 0.1f, true);
					}
				}

				return;
			}

			// 時間

			var dt = LanbeTix.TimeWrapper.deltaTime;

			// ロール

			var from = m_player.Trans.rotation;
			// to is the current rotation turned m_rollSpeed degrees around Y, and the Lerp with t
			// = dt moves a dt fraction of the way there. With a speed of 12 and dt 0.016, that is
			// about 0.19 degrees per frame, or about 12 degrees per second for rollSecond.
			var to = from * UnityEngine.Quaternion.Euler(0.0f, m_rollSpeed, 0.0f);

			from = UnityEngine.Quaternion.Lerp(from, to, dt);

			m_player.Trans.rotation = from;

			// ロール時間

			m_rollSecond -= dt;

			// When the roll time runs out, the turning stops until the next roll is set.
			if (m_rollSecond < 0.0f)
			{
				m_rollSpeed = 0.0f;
				m_rollSecond = 0.0f;
			}

			// リズムが偏らないようにたまにロールノイズを入れる

			m_rollNoiseSecondTimer -= dt;

			// Noise always uses the same positive noiseRollAngle, and it overwrites any button
			// roll in progress.
			if (m_rollNoiseSecondTimer < 0.0f)
			{
				m_rollNoiseSecondTimer = m_moveSetting.noiseRollSecond;

				SetCharacterRoll(m_moveSetting.noiseRollAngle);
			}

			// 前進
			var to2 = new UnityEngine.Vector3(0.0f, 0.0f, m_moveSetting.moveSpeed * dt);

			// Steps moveSpeed * dt along the character's local forward; for example, 0.1 * 0.016
			// is 0.0016 units per frame.
			to2 = m_player.Trans.TransformPoint(to2);

			m_player.Trans.position = to2;
		}

		/// <summary>
		/// Each call replaces the current speed and restarts the timer, so rolls do not add up.
		/// </summary>
		private void SetCharacterRoll(float angle)
		{
			m_rollSpeed = angle;
			m_rollSecond = m_setting.rollSecond;
		}

		private bool IsOutOfRange()
		{
			// 方向角度チェック

			var diff = m_player.Trans.position - m_defaultCameraTrans.position;

			diff.y = 0.0f;

			// The angle is measured on the horizontal plane; with outViewAngle 15, drifting more
			// than 15 degrees off the camera's forward is out.
			var angle = UnityEngine.Vector3.Angle(m_defaultCameraForward, diff);

			if (angle > m_setting.outViewAngle)
			{
				return true;
			}

			// 距離チェック

			var sqr = (m_player.Trans.position - m_defaultCameraTrans.position).sqrMagnitude;

			// This distance is not flattened, so height counts. Being closer than outNear or
			// farther than the start distance is out.
			if (sqr < m_outNearSqrDistance || m_outFarSqrDistance < sqr)
			{
				return true;
			}

			return false;
		}

		private bool IsHitSuika()
		{
			var vec = m_suikaTrans.position - m_player.Trans.position;
			var sqr = vec.sqrMagnitude;
			
			// The comparison is strict, so being exactly at directHitDistance is not a hit.
			return sqr < m_hitSqrDistance;
		}

		private bool IsAttackSuccess()
		{
			// 距離判定

			var vec = m_suikaTrans.position - m_player.Trans.position;
			var sqr = vec.sqrMagnitude;

			if (sqr > m_attackSqrDistance)
			{
				return false;
			}

			// 角度判定

			var forward = m_player.Trans.TransformVector(UnityEngine.Vector3.forward);

			var diff = m_suikaTrans.position - m_player.Trans.position;

			// diff is not flattened here, so a height difference widens the angle that must stay
			// within attackAngle.
			var angle = UnityEngine.Vector3.Angle(forward, diff);

			if (angle > m_setting.attackAngle)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The stop state is read only when the timer fires. When the chosen talk has no sections,
		/// only the wait is rescheduled.
		/// </summary>
		private void UpdateTalk()
		{
			var dt = LanbeTix.TimeWrapper.deltaTime;

			m_talkTimer -= dt;

			if (m_talkTimer < 0.0f)
			{
				ActiveSuikaTalk talk;

				// どっちの設定使うのかな

				if (m_isCharacterStop)
				{
					talk = m_talkStop;
				}
				else
				{
					talk = m_talkMove;
				}

				// 枠無いならいってもしょうがないま

				if (talk.HasSection)
				{
					m_scheduler.ExecuteSectionInMainScript(talk.GetSection());
				}

				m_talkTimer = talk.GetWait();
			}
		}

		/// <summary>
		/// Returns true once the free camera has stayed within teacherAttackDistance and within
		/// teacherAttackAngle of the character's front for teacherAttackSecond of unbroken time,
		/// which is 4 seconds by default. Leaving camera mode or breaking either condition restarts
		/// the count.
		/// </summary>
		private bool UpdateTeacherAttack()
		{
			// カメラモードじゃ閉じと

			if (!m_isCameraMode | !m_isValidTeacherAttack)
			{
				m_teacherTime = 0.0f;
				return false;
			}

			// 現カメラ距離

			var data = DyScene.Instance.CameraControl.GetActiveParam();

			// 近くにいないと

			if (data.m_radius > m_setting.teacherAttackDistance)
			{
				m_teacherTime = 0.0f;
				return false;
			}

			// キャラ正面にいるならば

			var forward = m_player.Trans.TransformVector(UnityEngine.Vector3.forward);

			var camTrans = DyScene.Instance.CameraControl.CameraTrans;

			var diff = camTrans.position - m_player.Trans.position;

			// Flattened so that only the horizontal direction of the camera counts.
			diff.y = 0.0f;

			var angle = UnityEngine.Vector3.Angle(forward, diff);

			if (angle > m_setting.teacherAttackAngle)
			{
				m_teacherTime = 0.0f;
				return false;
			}

			// 一定時間正面で近くにいたら

			m_teacherTime += LanbeTix.TimeWrapper.deltaTime;

			if (m_teacherTime < m_setting.teacherAttackSecond)
			{
				return false;
			}

			return true;
		}

		#endregion
		#region Button

		private void OnClick_StopButton()
		{
			// Toggles between walking and standing; the motion matches the new state.
			m_isCharacterStop = !m_isCharacterStop;

			if (m_isCharacterStop)
			{
				m_player.SetMotion("suikaIdle_00_Loop", 0.1f, true);
			}
			else
			{
				m_player.SetMotion("suikaWalk_00_Loop", 0.1f, true);
			}
		}

		private void OnClick_AttackButton()
		{
			m_isAttack = true;
		}

		private void OnClick_RightButton()
		{
			if (!m_isCharacterStop)
			{
				SetCharacterRoll(m_setting.rollButtonAngleMove);
			}
			else
			{
				// Only one request is held, so the latest press while stopped wins.
				m_requestRoll = RollState.RequestRight;
			}
		}

		private void OnClick_LeftButton()
		{
			if (!m_isCharacterStop)
			{
				SetCharacterRoll(-m_setting.rollButtonAngleMove);
			}
			else
			{
				m_requestRoll = RollState.RequestLeft;
			}
		}

		private void OnClick_EndButton()
		{
			m_isFinish = true;
		}

		private void OnClick_CameraButton()
		{
			m_isCameraMode = !m_isCameraMode;

			if (m_isCameraMode)
			{
				DyScene.Instance.CameraControl.StartActiveCamera();
			}
			else
			{
				// Leaving camera mode snaps back to the fixed default camera.
				DyScene.Instance.CameraControl.SetFixCamera(m_defaultCameraTrans);
			}
		}

		#endregion
		#region SelectCharacter

		/// <summary>
		/// Returns -1 when no character is eligible. Ace team members are tried first, skipping
		/// empty positions marked -1, and all characters are tried only when none of them qualify.
		/// </summary>
		public static int SelectCharacter()
		{
			var candidates = new System.Collections.Generic.List<int>(20);

			var charaDb = LanbeTix.SingletonBehaviour<Game.Common.Database>.Instance.chara;

			// まずはエースチームから

			var team = charaDb.GetAceTeamData_();

			for (var pos = 0; pos < team.GetPositionNum(); ++pos)
			{
				var id = team.GetCharacterID(pos);

				if (id != -1)
				{
					candidates.Add(id);
				}
			}

			var selected = SelectCharacterInner(candidates);

			// いなければ全キャラから

			if (selected < 0)
			{
				candidates.Clear();

				for (var index = 0; index < charaDb.GetDataNum_(); ++index)
				{
					candidates.Add(charaDb.GetDataByIndex_(index).id);
				}

				selected = SelectCharacterInner(candidates);
			}

			return selected;
		}

		/// <summary>
		/// Skips characters not in attendance, with the apraxia flag or in Depress. A random normal
		/// character is preferred, and high tension ones are used only when no normal one remains;
		/// the int Range upper bound is exclusive.
		/// </summary>
		private static int SelectCharacterInner(System.Collections.Generic.List<int> charaList)
		{
			var charaDb = LanbeTix.SingletonBehaviour<Game.Common.Database>.Instance.chara;

			var normalList = new System.Collections.Generic.List<int>(charaList.Count);
			var highTensionList = new System.Collections.Generic.List<int>(charaList.Count);

			for (var index = 0; index < charaList.Count; ++index)
			{
				var data = charaDb.GetData_(charaList[index]);

				if (!data.IsAttendance || data.isApraxiaCondition || data.state == DyConst.CharacterState.Depress)
				{
					continue;
				}

				if (data.condition == DyConst.Condition.HighTension)
				{
					highTensionList.Add(data.id);
				}
				else
				{
					normalList.Add(data.id);
				}
			}

			var selected = -1;

			if (normalList.Count > 0)
			{
				selected = normalList[UnityEngine.Random.Range(0, normalList.Count)];
			}
			else if (highTensionList.Count > 0)
			{
				selected = highTensionList[UnityEngine.Random.Range(0, highTensionList.Count)];
			}

			return selected;
		}

		#endregion
		#region Result

		/// <summary>
		/// Set as the scheduler's ResultCallback. It shows the result UI, sends the result request
		/// when required and builds the popup text.
		/// </summary>
		private System.Collections.IEnumerator ResultPopup()
		{
			if (m_isSuccess)
			{
				DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.ActiveSuika, "SE_7090", -1);

				yield return DisplayResultUI(Game.Common.UIAssetManager.Type.ActiveWakeupSuccess);
			}
			else
			{
				if (!m_isDoneTeacherAttack)
				{
					DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.ActiveSuika, "SE_7090", -1);
				}
				else
				{
					// After the teacher path the scheduler uses the CommuSingle bank, so the sound
					// is played from that bank.
					DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.CommuSingle, "SE_7090", -1);
				}

				yield return DisplayResultUI(Game.Common.UIAssetManager.Type.ActiveWakeupFailed);
			}

			// リザルト処理

			Net.NetEventActiveResultEvent net = null;
			System.Collections.Generic.List<Net.NetGetItemData> itemList = null;

			var sdb = LanbeTix.SingletonBehaviour<Game.Common.Database>.Instance.school;

			// イベント応答特殊処理

			if (sdb.currentHomeBigEventData != null && sdb.currentHomeBigEventData.eventID == 1001)
			{
				// 午後特訓イベントは成功時だけ実行
				if (m_isSuccess)
				{
					// Under home event 1001 a request is sent only on success, so net can stay
					// null.
					net = new Net.NetEventActiveResultEvent(1001, m_player.CharacterID, 0);

					yield return StartCoroutine(LanbeTix.SingletonBehaviour<Net.NetController>.Instance.CoroutineRequest(net));
				}
			}
			else
			{
				// 普通の課外授業は常に送る
				net = new Net.NetEventActiveResultEvent(1061, m_player.CharacterID, 0);

				yield return StartCoroutine(LanbeTix.SingletonBehaviour<Net.NetController>.Instance.CoroutineRequest(net));
			}

			// アイテム結果

			if (net != null)
			{
				// itemList stays null when no request was sent.
				itemList = net.retItemList;
			}

			// 最終メッセージ

			string label;

			// The teacher label takes priority over success and failure.
			if (m_isDoneTeacherAttack)
			{
				// おじさん
				label = "active_result_other";
			}
			else if (m_isSuccess)
			{
				label = "active_result_success";
			}
			else
			{
				label = "active_result_failed";
			}

			// The character's first name fills the message's first format slot.
			var message = string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1061", label), LanbeTix.SingletonBehaviour<Game.Common.Database>.Instance.chara.GetFirstName(m_player.CharacterID));

			yield return CallResultPopup(net, itemList, (itemName) =>
			{
				// An item line is added only when an item name is given.
				if (itemName != null)
				{
					return message + "\n" + string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1061", "active_result_get"), itemName);
				}
				else
				{
					return message;
				}
			});
		}

		private enum RollState
		{
			Idle,
			RequestRight,
			RequestLeft,
			Roll,
		}

		/// <summary>
		/// Holds the numbered talk sections of one kind and picks among them at random with random
		/// waits.
		/// </summary>
		private class ActiveSuikaTalk
		{
			public System.Collections.Generic.List<int> m_sectionList;
			public string m_nameBase;
			public int m_prevSection = -1;
			public float m_waitMin;
			public float m_waitMax;

			public ActiveSuikaTalk(DyEventScheduler es, string nameBase, float min, float max)
			{
				m_nameBase = nameBase;

				m_sectionList = new System.Collections.Generic.List<int>(10);

				var index = 0;

				// Scans from index 0 upward and stops at the first missing name; for example,
				// MOVE_00 and MOVE_01 present with MOVE_02 missing gives [0, 1]. A gap ends the
				// scan, so later numbers are ignored.
				while (true)
				{
					s_str.Clear();
					s_str.AppendFormat(m_nameBase, index);

					if (es.IsExistSectionInMainScript(s_str.ToString()))
					{
						m_sectionList.Add(index);
					}
					else
					{
						break;
					}

					++index;
				}

				m_waitMin = min;
				m_waitMax = max;
			}

			/// <summary>
			/// Shared by every instance; its contents are cleared before each use.
			/// </summary>
			private static System.Text.StringBuilder s_str = new System.Text.StringBuilder(10);

			public bool HasSection
			{
				get { return m_sectionList.Count > 0; }
			}

			public string GetSection()
			{
				int index;

				if (m_sectionList.Count == 1)
				{
					index = 0;
				}
				else
				{
					// Redraws until the index differs from the last one, so with two sections the
					// talks alternate.
					while (true)
					{
						index = UnityEngine.Random.Range(0, m_sectionList.Count);

						if (index != m_prevSection)
						{
							break;
						}
					}
				}

				m_prevSection = index;

				s_str.Clear();
				s_str.AppendFormat(m_nameBase, index);

				return s_str.ToString();
			}

			public float GetWait()
			{
				// The float Range includes both bounds.
				return UnityEngine.Random.Range(m_waitMin, m_waitMax);
			}
		}

		#endregion
	}
}
