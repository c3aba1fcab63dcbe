/*
 * Runs a timed touch minigame in which the player pulls two slime items off the group leader and
 * either puts them back or drops them. ExecuteEntryTransition loads messages, the setting asset
 * and the scenario. CoroutineMain then plays the intro, opens the play scene and switches m_update
 * to Update_Play. Each frame Update_Play advances time, handles dragging through UpdateTouch and
 * idle reactions through UpdateNoTouch. GotoResult hands off to CoroutineResult and
 * CoroutineFinish, which play the outcome, fade out and tear down. Reactions run as scenario
 * sections whose coroutine is kept in m_coroutineWait, and while that is non-null camera control
 * and idle timing are off.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// スライム アクティブイベント
	/// </summary>
	public class DyActiveSlime : DyActiveEventBase
	{
		/// <summary>
		/// Node names under the player that the slimes hang from. A grabbed slime's parent name is
		/// compared with the head name, and the matching name is searched under the player when a
		/// slime is put back.
		/// </summary>
		const string NODE_HEAD_SIDE = "JNT_weapon_R";
		const string NODE_BODY_SIDE = "JNT_weapon_L";

		/// <summary>
		/// Index into m_isDefeatSlime; the number of members sets that array's length.
		/// </summary>
		private enum NodeSide : int
		{
			Head,
			Body,
		}

		/// <summary>
		/// 設定
		/// </summary>
		DyActiveSlimeSetting m_setting;

		/// <summary>
		/// 演出クラス
		/// </summary>
		ActiveSlimeScene m_scene;

		/// <summary>
		/// 操作説明クラス
		/// </summary>
		ActiveGuideBase m_guide;

		/// <summary>
		/// 撃破したスライムを管理フラグ
		/// </summary>
		bool[] m_isDefeatSlime;

		/// <summary>
		/// 最後にタッチしてから経過した時間
		/// </summary>
		float m_noTouchTime;

		/// <summary>
		/// タッチ待ちコルーチン
		/// </summary>
		System.Collections.IEnumerator m_coroutineTouch;

		/// <summary>
		/// リアクション再生待ちコルーチン
		/// </summary>
		System.Collections.IEnumerator m_coroutineWait;

		/// <summary>
		/// タッチしているスライムのオブジェクト
		/// </summary>
		DyEventItem m_touchItem;

		/// <summary>
		/// タッチしているスライムのローカルスケール
		/// </summary>
		UnityEngine.Vector3 m_baseScale;

		/// <summary>
		/// ヒットしているオブジェクトのTransform
		/// </summary>
		UnityEngine.Transform m_hitTrans;

		/// <summary>
		///　スライムの撃破数
		/// </summary>
		int m_slimeCount;

		/// <summary>
		/// 初回のタッチか管理するフラグ
		/// </summary>
		bool m_isFirstTouch;

		/// <summary>
		/// ログ出力用
		/// </summary>
		System.Text.StringBuilder m_str = new System.Text.StringBuilder(32);

		/// <summary>
		/// カメラ操作
		/// </summary>
		ActiveCamera m_activeCamera = new ActiveCamera();

		/// <summary>
		/// Reads the character ID from TransitionArgs[0] and starts the event for that character's
		/// group. It then waits, one frame at a time, for message loading, the asset callback and
		/// the scenario load. The order matters: m_setting must exist before SetCameraActiveParam
		/// and Init read it, and m_player must be set before the camera targets it.
		/// </summary>
		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			int charaID = (int)TransitionArgs[0];
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState(charaID);
			StartActiveEvent(es, group);

			// 画面遷移後は画面をフェードイン済みにする
			GameManager.Instance.fullscreenFader.Fade(0f, 1);

			// インジケーター表示
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();

			// load message
			yield return LandeLor.Game.Common.MessageLoader.CoroutineLoad(LandeLor.Game.Common.MessageLoader.eSheet.big_event_1141);

			// コモンデータをロードします。
			LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets assetStatus = null;

			// assetStatus is set only by this callback, so the loop below keeps yielding until the
			// load reports back.
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.OpenEventSettingAssetManager>.Instance.LoadStart(
				1141,
				(setting) =>
				{
					assetStatus = setting;
				}
			);

			while (assetStatus == null)
			{
				yield return null;
			}

			// assets必要アセットをユニティオブジェクトから参照します	
			m_setting = assetStatus.GetAssetObject("DyActiveSlimeSetting") as DyActiveSlimeSetting;

			// Cleared so the polling loop in CoroutineMain waits for the new play scene.
			m_scene = null;

			// シナリオ開始 workに世界演出から情報注入
			m_scheduler.Setting(m_group, m_group.CameraTrans, true);

			// The scenario ID is chosen by the group leader, so each leader can have its own slime
			// scenario.
			int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Slime, m_group.Member[(int)GroupBase.Index.LEADER]);
			m_scheduler.Execute(eventID);

			// Registers ResultPopup as the scheduler's result callback; the scheduler decides when
			// it runs.
			m_scheduler.ResultCallback = ResultPopup;

			// シナリオロード完了を待つ
			while (m_scheduler.IsLoading)
			{
				yield return null;
			}

			// メインキャラクタを取得
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[(int)GroupBase.Index.LEADER]);

			// カメラ設定
			SetCameraActiveParam();

			// インジケーター非表示
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();

			// 処理開始
			StartCoroutine(CoroutineMain());
		}

		/// <summary>
		/// Plays the intro scenario, resets play state with Init and loads the guide if enabled. It
		/// then opens the play scene with the time limit and switches to Update_Play only after the
		/// scene's own transition ends.
		/// </summary>
		System.Collections.IEnumerator CoroutineMain()
		{
			NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie, true);

			CmnMovie cm = null;
			// The CmnMovie transition requested above is polled every frame until
			// TransitionManager returns it.
			while (cm == null)
			{
				cm = TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie) as CmnMovie;
				yield return null;
			}

			// ピラーボックスを消して戦闘画面を映す
			cm.ResetSetting();

			// シナリオ終了待ち
			while (m_scheduler.IsExecuting)
			{
				yield return null;
			}

			DyScene.Instance.TalkManager.ClearFukidashi(true);

			// Init must come before the scene opens, because it sets m_maxTime from the setting
			// and that value is passed to the scene below.
			Init();

			// guideDisplaySecond only acts as a switch here: zero or less skips loading the guide,
			// and the value itself is not passed to Display.
			if (m_setting.guideDisplaySecond > 0)
			{
				UnityEngine.GameObject loadGO = null;
				GameManager.Instance.uiAssetManager.LoadPrefab(
					LandeLor.Game.Common.UIAssetManager.Type.ActiveSlimeGuide,
					(loadGO1) =>
					{
						loadGO = loadGO1;
					}
				);

				while (loadGO == null)
				{
					yield return null;
				}

				m_guide = loadGO.GetComponent<ActiveGuideBase>();

				TransitionManager.SetCanvas(m_guide.gameObject);
			}
			else
			{
				m_guide = null;
			}

			// The scene gets the time limit truncated to int (99 with the default setting), a
			// normal heart type and 0.
			NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.ActiveSlimeScene, true, new object[] { (int)m_maxTime, CommuSingleScene.HeartType.Normal, 0.0f });

			while (m_scene == null)
			{
				m_scene = TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.ActiveSlimeScene) as ActiveSlimeScene;
				yield return null;
			}

			// カメラボタン押下時の処理
			m_scene.onClickCamera = OnClickCamera;

			// 演出がホーム画面から遷移し終えるまで待つ
			while (m_scene.IsExecTransition)
			{
				yield return null;
			}

			// 操作ガイド表示
			if (m_guide != null)
			{
				m_guide.Display(-1);
			}

			// メインに移行
			m_update = Update_Play;
		}

		/// <summary>
		/// プレイ中
		/// </summary>
		void Update_Play()
		{
			// カメラ操作可能フラグ
			bool isCameraControl = IsValidCameraControl();
			// The camera button is enabled only while no scenario section or reaction is running,
			// and the same flag gates idle timing below.
			m_scene.SetEnableCameraButton(isCameraControl);

			// 終了判定
			if (m_scene.IsFinish | m_isSuccess)
			{
				// Reached when the scene reports finish or when UpdateTouch set m_isSuccess on an
				// earlier frame. GotoResult swaps m_update to Update_Idle, so this branch runs
				// once.
				GotoResult();
			}
			else
			{
				// カメラ演出の場合はプレイタイムは加算されない
				if (!m_activeCamera.IsCameraMode)
				{
					// 時間経過
					bool isTimeUp = UpdateTime();
					m_scene.SetTimer(GetDisplayTime());

					if (isTimeUp)
					{
						// On time-up m_isSuccess is still false, so the failure branch of
						// CoroutineResult plays.
						GotoResult();
					}
					else
					{
						// タッチ
						UpdateTouch();

						// 放置
						if (isCameraControl)
						{
							// Idle time does not accumulate while a reaction or scenario plays, so
							// NO_TOUCH cannot fire again during one.
							UpdateNoTouch();
						}
					}
				}
			}
		}

		/// <summary>
		/// 結果
		/// </summary>
		void GotoResult()
		{
			// タッチ待ち状態を終了
			if (m_coroutineTouch != null)
			{
				// Both pending coroutines are stopped before the result sequence starts below.
				StopCoroutine(m_coroutineTouch);
			}
			if (m_coroutineWait != null)
			{
				StopCoroutine(m_coroutineWait);
			}

			// ガイドを消す
			if (m_guide != null)
			{
				m_guide.Exit();
			}

			// 停止
			m_update = Update_Idle;

			// 演出開始
			StartCoroutine(CoroutineResult());
		}

		/// <summary>
		/// On success this plays RESULT00. On failure it plays RESULT01_00, reloads the leader in
		/// the configured costume through CoroutineCharaLoad, then plays RESULT01_01. Each section
		/// is awaited by polling IsExecuting, and CoroutineFinish starts only after the last one.
		/// </summary>
		System.Collections.IEnumerator CoroutineResult()
		{
			// タッチ状態にしておく
			DyScene.Instance.FxManager.Touch.IsBusy = true;

			// Opens the movie transition for the result scenario; touch was marked busy just above
			// so input stays off.
			NextChildTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnMovie, true);

			// 成否振り分け
			if (m_isSuccess)
			{
				m_scheduler.ExecuteSectionInMainScript("RESULT00");
				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}
			else
			{
				// 失敗した場合、裸キャラを呼ぶ
				m_scheduler.ExecuteSectionInMainScript("RESULT01_00");

				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}

				// ロードしつつノーマル待機
				yield return CoroutineCharaLoad();

				m_scheduler.ExecuteSectionInMainScript("RESULT01_01");

				while (m_scheduler.IsExecuting)
				{
					yield return null;
				}
			}

			StartCoroutine(CoroutineFinish());
		}

		/// <summary>
		/// Teardown order: start the fade-out, clear child transitions, wait for the fade, finish
		/// the scheduler and wait for it, then call Finish. Finish clears the fade, so it has to
		/// come last.
		/// </summary>
		System.Collections.IEnumerator CoroutineFinish()
		{
			// フェードアウト開始
			GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);

			// 演出を消す
			yield return ClearChildTransition();

			// フェード終了待機
			while (GameManager.Instance.fullscreenFader.isFading)
			{
				yield return null;
			}

			m_scheduler.Finish();
			while (m_scheduler.IsFinishing)
			{
				yield return null;
			}
			Finish();
		}

		/// <summary>
		/// Resets per-play state: camera mode, play time, the time limit from the setting, the
		/// touch busy flag, drag state and the idle timer. It needs m_setting and the loaded
		/// scenario script, since InitNoTouch queries a section.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			m_activeCamera.Init();
			m_playTime = 0.0f;

			// 最大時間は設定値を使用する
			m_maxTime = m_setting.maxTime;

			// タッチ解除
			DyScene.Instance.FxManager.Touch.IsBusy = false;

			// タッチ操作初期化
			InitTouchAction();

			// 放置初期化
			InitNoTouch();
		}

		/// <summary>
		/// Frees the guide prefab and nulls m_guide so a second call skips the free. It also
		/// destroys the player's hit object, runs the base teardown, returns to the activity menu
		/// and clears the fade.
		/// </summary>
		protected override void Finish()
		{
			if (m_guide != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.ActiveSlimeGuide, m_guide.gameObject);
				m_guide = null;
			}

			// ヒットオブジェクトを削除
			DyPlayerManager manager = DyScene.Instance.PlayerManager;

			manager.DestroyHitObj(m_player);

			// ベースクラスの終了処理実行
			base.Finish();

			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.EvCmnActivityMemSelectMenu, true);

			// フェード解除
			GameManager.Instance.fullscreenFader.Fade(0f, 0f);
		}

		/// <summary>
		/// Reloads the group with the leader slot set to nakedCostumeID, level 1 and owner 0. The
		/// body and facial animator controllers are saved first and reapplied to m_player
		/// afterward, so the animation setup carries across the model reload.
		/// </summary>
		System.Collections.IEnumerator CoroutineCharaLoad()
		{
			// キャラのアニメーション引継ぎのためAnimatorControllerを一旦取得
			UnityEngine.RuntimeAnimatorController bodyRac = m_player.Model.bodyAnimator.runtimeAnimatorController;
			UnityEngine.RuntimeAnimatorController facialRec = m_player.GetFacialAnimator();

			// キャラの衣装を設定から取得する
			System.Collections.Generic.List<DyPlayerManager.CharaLoadInfo> charaInfo
				= DyPlayerManager.CreateCharaLoadInfoFromDB(m_group.Member);

			// メインキャラを裸衣装にする
			charaInfo[(int)DyPlayerManager.SlotIndex.Slot00].costumeId = m_setting.nakedCostumeID;

			charaInfo[(int)DyPlayerManager.SlotIndex.Slot00].costumeLv = 1;
			charaInfo[(int)DyPlayerManager.SlotIndex.Slot00].ownerId = 0;
			DyScene.Instance.PlayerManager.Load(
				charaInfo,
				2,
				-1
				);

			while (DyScene.Instance.PlayerManager.IsLoading)
			{
				yield return null;
			}

			// アニメーションの引継ぎ
			m_player.Model.bodyAnimator.runtimeAnimatorController = bodyRac;
			m_player.SetFacialAnimator(facialRec);
		}

		/// <summary>
		/// カメラ設定
		/// </summary>
		void SetCameraActiveParam()
		{
			// Copies camera limits and speeds from the setting and targets the player at
			// cameraHeight above its origin (0.7 up by default). It is also used as the reset
			// action in OnClickCamera, so m_player must already be set.
			DyCameraControl.ActiveParam param = new DyCameraControl.ActiveParam();
			param.m_radius = m_setting.cameraRadius;
			param.m_radiusMin = m_setting.cameraRadiusMin;
			param.m_radiusMax = m_setting.cameraRadiusMax;
			param.m_radiusSpeed = m_setting.cameraRadiusSpeed;
			param.m_angleSpeed = m_setting.cameraAngleSpeed;
			param.m_angleXMin = m_setting.cameraAngleXMin;
			param.m_angleXMax = m_setting.cameraAngleXMax;
			param.m_targetTrans = m_player.Trans;
			param.m_targetOffset = new UnityEngine.Vector3(0, m_setting.cameraHeight, 0);
			DyScene.Instance.CameraControl.InitActiveCamera(param);
		}

		/// <summary>
		/// カメラ操作できるか
		/// </summary>
		bool IsValidCameraControl()
		{
			// The non-short-circuit | evaluates all three checks. Camera control is allowed only
			// when the scheduler is idle and neither coroutine reference is held; m_coroutineWait
			// is cleared when a reaction ends, which gives control back.
			if (m_scheduler.IsExecuting | (m_coroutineTouch != null) | (m_coroutineWait != null))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 結果演出
		/// </summary>
		System.Collections.IEnumerator ResultPopup()
		{
			// Shows the success or failure UI, then sends event 1141 with the leader's character
			// ID and 1 for success or 0 for failure. The popup text is built from the matching
			// message and the character's first name.
			if (m_isSuccess)
			{
				yield return DisplayResultUIAddSE(LandeLor.Game.Common.UIAssetManager.Type.ActiveSlimeSuccess);
			}
			else
			{
				yield return DisplayResultUIAddSE(LandeLor.Game.Common.UIAssetManager.Type.ActiveSlimeFailed);
			}


			// ここから先はシナリオ中に実行できない
			// リザルトイベント終了通知
			LandeLor.Net.NetEventActiveResultEvent net = null;
			System.Collections.Generic.List<LandeLor.Net.NetGetItemData> itemList = null;

			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

			int result = m_isSuccess ? 1 : 0;

			net = new LandeLor.Net.NetEventActiveResultEvent(
									1141,
									m_player.CharacterID,
									result);

			yield return StartCoroutine(LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(net));

			itemList = net.retItemList;

			// リザルトポップアップ表示
			string label = null;

			if (m_isSuccess)
			{
				label = "active_result_success";
			}
			else
			{
				label = "active_result_failed";
			}

			string message
				= string.Format(
					LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1141", label),
					LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFirstName(m_player.CharacterID));

			// If an item name is passed, a second line with the formatted "get" message is
			// appended; with null only the base message is shown.
			yield return CallResultPopup(net, itemList, delegate(string itemName) { return (itemName != null) ? (message + "\n" + string.Format(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1141", "active_result_get"), itemName)) : message; });
		}

		/// <summary>
		/// 放置初期化
		/// </summary>
		void InitNoTouch()
		{
			// 反応シナリオが定義されているかスクリプトで確認
			if (m_scheduler.IsExistSectionInMainScript("NO_TOUCH"))
			{
				// 0 starts idle timing; the -1 below marks idle reactions as off for this play,
				// and UpdateNoTouch returns early on it.
				m_noTouchTime = 0.0f;
			}
			else
			{
				m_noTouchTime = -1.0f;
			}
		}

		/// <summary>
		/// 放置リセット
		/// </summary>
		void ResetNoTouch()
		{
			// Only positive values are reset, so the -1 off marker survives.
			if (m_noTouchTime > 0.0f)
			{
				m_noTouchTime = 0.0f;
			}
		}

		/// <summary>
		/// 放置更新
		/// </summary>
		void UpdateNoTouch()
		{
			if (m_noTouchTime < 0f)
			{
				return;
			}

			// 経過時間取得
			float deltaTime = LanbeTix.TimeWrapper.deltaTime;

			// 最後に操作してから経過した秒数
			m_noTouchTime += deltaTime;

			// 指定時間以上操作していない場合、新たにシナリオを再生
			if (m_noTouchTime >= m_setting.noTouchWait)
			{
				// With the default noTouchWait of 5, NO_TOUCH plays after 5 seconds without a
				// grab. Resetting to 0 means a full wait must pass before it can play again.
				StartReaction("NO_TOUCH");

				// またすぐ呼ばれないように、経過時間をリセットしておく
				m_noTouchTime = 0;
			}
		}

		/// <summary>
		/// タッチ操作初期化
		/// </summary>
		void InitTouchAction()
		{
			m_coroutineTouch = null;
			m_coroutineWait = null;
			m_touchItem = null;
			m_slimeCount = 0;
			// One flag per NodeSide, both false, so both slimes start attached.
			m_isDefeatSlime = new bool[LanbeTix.Utility.EnumCount<NodeSide>()];
			System.Array.Clear(m_isDefeatSlime, 0, m_isDefeatSlime.Length);
			m_isFirstTouch = true;
		}

		/// <summary>
		/// タッチ操作更新
		/// </summary>
		void UpdateTouch()
		{
			// タッチ情報取得
			DyPlayerManager manager = DyScene.Instance.PlayerManager;
			// Refreshes m_touchInfo in place; everything below reads this frame's touch state.
			manager.CheckTouch(ref m_touchInfo);

			// タッチされたら操作説明を消す
			if (m_touchInfo.IsTouch && m_isFirstTouch)
			{
				if (m_guide != null)
				{
					m_guide.Exit();
				}

				// 一度入ったら終わり
				m_isFirstTouch = false;
			}

			// スライムをタッチしていない場合
			if (m_touchItem == null)
			{
				// A grab starts only when the touched object has a DyEventItem component.
				if (m_touchInfo.IsHitObj)
				{
					DyEventItem eventItem = m_touchInfo.hitObj.GetComponent<DyEventItem>();
					if (eventItem != null)
					{
						// 放置リセット
						ResetNoTouch();

						// スライムをつかみました
						m_touchItem = eventItem;

						// スライムの親を確認
						UnityEngine.Transform parentNode = m_touchItem.transform.parent;

						// 部位別フラグ更新
						bool isEndTouch = true;

						// The side is picked by the parent node name: the head node means Head,
						// and any other parent counts as Body. If the other side is still
						// attached, a REST reaction plays; otherwise ALL_CLEAR plays. For example,
						// grabbing the head plays REST_BODY, and then grabbing the body plays
						// ALL_CLEAR.
						if (parentNode.name.Equals(NODE_HEAD_SIDE))
						{
							// 頭を取られちゃいました
							m_isDefeatSlime[(int)NodeSide.Head] = true;

							// 体は無事
							if (!m_isDefeatSlime[(int)NodeSide.Body])
							{
								StartReaction("REST_BODY");

								isEndTouch = false;
							}
						}
						else
						{
							// 体を取られちゃった
							m_isDefeatSlime[(int)NodeSide.Body] = true;

							// 頭は無事
							if (!m_isDefeatSlime[(int)NodeSide.Head])
							{
								StartReaction("REST_HEAD");

								isEndTouch = false;
							}
						}

						// 両方取られたとき
						if (isEndTouch)
						{
							StartReaction("ALL_CLEAR");
						}

						// ローカルスケールを確認し、拡大されたスケールを設定する
						m_baseScale = m_touchItem.transform.localScale;
						// The original scale is kept for a later put-back, then the slime is set
						// to a uniform swipeScale (0.3 by default).
						m_touchItem.transform.localScale = UnityEngine.Vector3.one * m_setting.swipeScale;

						// 親から取り外す
						m_touchItem.transform.SetParent(null);

						// ヒット監視を外す
						m_touchItem.SetEnableHit(false);
					}
				}
			}
			else
			{
				// 放置リセット
				ResetNoTouch();

				// 指を離したとき
				if (!m_touchInfo.IsTouch)
				{
					// ミスフラグ
					bool isMiss = true;
					// On release, a put-back counts only if the finger was last over a player part
					// and that side is currently empty. A part whose name contains "head" selects
					// the head side, and any other part selects the body. Otherwise the slime is
					// hidden and counted. With slimeCount 2, the first drop plays ONE_DEFEAT and
					// the second sets m_isSuccess.
					NodeSide side = NodeSide.Head;
					string nodeName = null;

					if (m_hitTrans != null)
					{
						// 今指を離しているオブジェクトが何か
						if (m_hitTrans.name.Contains("head"))
						{
							// 頭にのせた
							if (m_isDefeatSlime[(int)NodeSide.Head])
							{
								StartReaction("RETOUCH_HEAD");
								side = NodeSide.Head;
								nodeName = NODE_HEAD_SIDE;
								isMiss = false;
							}
						}
						else
						{
							// 体にのせた
							if (m_isDefeatSlime[(int)NodeSide.Body])
							{
								StartReaction("RETOUCH_BODY");
								side = NodeSide.Body;
								nodeName = NODE_BODY_SIDE;
								isMiss = false;
							}
						}
					}

					// ミス判定
					if (isMiss)
					{
						// スライムを消す
						m_touchItem.gameObject.SetActive(false);

						// スライム撃破数を追加し、完了したか確認
						if ((++m_slimeCount) >= m_setting.slimeCount)
						{
							// クリア
							m_isSuccess = true;
						}
						else
						{
							// 撃破リアクション
							StartReaction("ONE_DEFEAT");
						}
					}
					else
					{
						// スライム取られたフラグを戻す
						m_isDefeatSlime[(int)side] = false;

						// 位置と回転を初期化
						m_touchItem.transform.position = UnityEngine.Vector3.zero;
						// SetParent below is called with worldPositionStays false, so these zero
						// world values become local ones and the slime sits at the node origin.
						m_touchItem.transform.rotation = UnityEngine.Quaternion.identity;

						// ローカルスケールを復帰
						m_touchItem.transform.localScale = m_baseScale;

						// 親ノードを取得
						UnityEngine.Transform setNodeName = LanbeTix.Utility.SearchGameObjectRecursively(
							nodeName,
							m_player.transform
							).transform;

						// 再度親を指定する
						m_touchItem.transform.SetParent(setNodeName, false);

						// ヒット監視開始
						m_touchItem.SetEnableHit(true);
					}

					// タッチアイテムを解放
					m_touchItem = null;
				}
				else
				{
					// While holding, the player part under the finger is remembered; leaving the
					// player clears it, so a release over empty space counts as a drop.
					if (m_touchInfo.IsHitPlayer)
					{
						// プレイヤーに当たっていればヒット判定を取る
						m_hitTrans = m_touchInfo.hitObj.transform;
					}
					else
					{
						m_hitTrans = null;
					}
				}

				// アイテムを指の先へ移動させる
				if (m_touchItem != null)
				{
					// The screen position's z is set to swipeScreenZ, so ScreenToWorldPoint places
					// the slime that far in front of the main camera (0.75 by default).
					UnityEngine.Vector3 position = m_touchInfo.touch.nativePosition;
					position.z = m_setting.swipeScreenZ;

					// ワールド座標に変換
					position = UnityEngine.Camera.main.ScreenToWorldPoint(position);

					m_touchItem.transform.position = position;
				}
			}
		}

		/// <summary>
		/// リアクション開始
		/// </summary>
		void StartReaction(string section)
		{
			// Only one reaction reference is kept; a new reaction overwrites m_coroutineWait, and
			// while it is non-null camera control and idle timing stay off.
			m_coroutineWait = CoroutineReaction(section);
			StartCoroutine(m_coroutineWait);
		}

		/// <summary>
		/// リアクションコルーチン
		/// </summary>
		System.Collections.IEnumerator CoroutineReaction(string section)
		{
			// シナリオスクリプト内で定義されているSectionの最後まで実行する
			m_scheduler.ExecuteSectionInMainScript(section);

			// シナリオが終了する (演出が再生済み) まで待つ
			while (m_scheduler.IsExecuting)
			{
				// Polls once per frame; once the section ends m_coroutineWait is cleared, which
				// gives camera control back.
				yield return null;
			}

			// 待ち完了
			m_coroutineWait = null;
		}

		/// <summary>
		/// カメラ操作ボタンが押された
		/// </summary>
		bool OnClickCamera()
		{
			// 設定されていれば、押下時にカメラ設定を再設定する
			System.Action resetCameraAction = null;

			// When isCameraReset is set, SetCameraActiveParam is passed as the reset action; the
			// shared handler also receives whether camera control is allowed right now.
			if (m_setting.isCameraReset)
			{
				resetCameraAction = SetCameraActiveParam;
			}

			// 共通カメラ制御
			return m_activeCamera.OnClickCamera(IsValidCameraControl(), resetCameraAction);
		}

	}
}
