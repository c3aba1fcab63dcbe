/*
 * Runs the battle screen's UI as a scene singleton and exposes methods for score, wave counter,
 * character gauges, fades, demos, the defence gauge and mode changes. Awake builds the enemy and
 * bonus pools and the loading overlay. Load then starts Co_Load, which fetches the demo prefab and
 * the battle texture bundle and finally sets isLoaded. SetMode moves between Play, Pause and
 * Formation and stores the outgoing mode in prevMode. ToGame and ToPause read prevMode to undo
 * formation-only camera and player state. Panel visibility goes through m_groupList, indexed by
 * GroupID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.uGUI;
using LandeLor;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// ゲーム用UIのコントローラ
	/// </summary>
	public class ShUIController : LanbeTix.SingletonBehaviour<ShUIController>
	{
		/// <summary>
		/// UI states moved between by SetMode; Start and ResetPlay also assign mode directly, which
		/// skips the transition handlers.
		/// </summary>
		public enum Mode
		{
			Play,
			Pause,
			Formation,
		}

		/// <summary>
		/// Each value is an index into m_groupList (LockOn 0 through Enemy 8), so the serialized
		/// array must keep this order and have at least nine slots, since the cut-scene methods
		/// touch every group.
		/// </summary>
		public enum GroupID : int
		{
			LockOn = 0,			//	グループ名ラベル
			TechnicalSkill,		//	グループ名ラベル
			Formation,			//	グループ名ラベル
			Pause,				//	グループ名ラベル
			Score,				//	グループ名ラベル
			Wave,				//	グループ名ラベル
			CharaGauge,			//	グループ名ラベル
			FormationButton,	//	グループ名ラベル
			Enemy,				//	グループ名ラベル
		}

		#region [SerializeField値]

		/// <summary>
		/// Shown only in Formation mode: ToFormation activates it, while Start, ToPause and ToGame
		/// deactivate it.
		/// </summary>
		[SerializeField]
		Canvas				m_canvasBG;
		[SerializeField]
		Canvas				m_canvasMain;

		[SerializeField]
		GameObject			m_objectInGame;
		[SerializeField]
		Transform			m_tformUIFront;
		/// <summary>
		/// Template instantiated once in Awake; the live copy is exposed through loading.
		/// </summary>
		[SerializeField]
		ShUILoading			m_loadingPrefab;
		[SerializeField]
		ShUIPause			m_pause;
		[SerializeField]
		UnityEngine.UI.Button		m_btnPauseRetire;
		[SerializeField]
		UnityEngine.UI.Button		m_btnPauseBack;

		[SerializeField]
		ShUIScore			m_score;
		[SerializeField]
		ShUIWaveCounter		m_waveCounter;
		[SerializeField]
		GameObject			m_charaGaugeRootNode;
		/// <summary>
		/// Indexed by ShPlayer.index in AttachCharaGauge, so slot order must match player indices;
		/// every slot starts hidden in Start.
		/// </summary>
		[SerializeField]
		ShUICharaGauge[]	m_charaGauges;

		[SerializeField]
		ShUIPauseButton		m_pauseButton;

		// 敵UI用のプール
		[SerializeField]
		ShUIEnemyLifePool	m_enemyLifePool;
		[SerializeField]
		ShUIEnemyDamagePool	m_enemyDamagePool;
		[SerializeField]
		ShUIScoreBonusPool	m_avoidBonusPool;

		// SIUIのプールたち
		[SerializeField]
		GameObject			m_avoidPoolRoot;

		// 防衛タワーLifeGauge
		[SerializeField]
		ShUIDefenceGauge m_defenceGauge;

		/// <summary>
		/// Every fade method delegates here; the direction comes only from the target colour passed
		/// to Fade.
		/// </summary>
		[SerializeField]
		private UGUIFader m_fader;
		// デモのルート
		[SerializeField]
		private Transform m_demoRoot;


		/// <summary>
		/// Per-GroupID root objects; a null slot makes SetActiveGroup skip that group without
		/// error.
		/// </summary>
		[SerializeField]
		GameObject[] m_groupList;

		/// <summary>
		/// Shown or hidden by SetActiveCatpureImage, together with the texture on m_captureImage.
		/// </summary>
		[SerializeField]
		Transform	m_spCaptureRoot;
		[SerializeField]
		RawImage	m_captureImage;

		
		[SerializeField]
		ShUISpScore	m_spScore;
        
		[SerializeField]
		ShUITutorialFingerIcon	m_tutorialFingerIcon;

		[SerializeField]
		ShUICutSceneController	m_cutScene;

		#endregion

		#region [プロパティ]

		public ShUICutSceneController cutScene { get { return m_cutScene; } }
		public ShUIPauseButton pauseButton { get { return m_pauseButton; } }
		public Transform tformUIFront { get { return m_tformUIFront; } }

		/// <summary>
		/// Set once in Awake; ShowLoading and HideLoading dereference it.
		/// </summary>
		public ShUILoading loading { get; private set; }

		/// <summary>
		/// Null until the demo prefab callback in Co_Load runs, so PlayDemo, PlayDemoWaveCount,
		/// GameOver, GameClear and IsPlayingDemo need Load to have reached that point.
		/// </summary>
		ShUIDemo mDemo = null;

		public Mode mode { get; private set; }
		/// <summary>
		/// Mode in effect before the last real SetMode change; ToPause and ToGame branch on it to
		/// undo formation camera and player state.
		/// </summary>
		Mode prevMode { get; set; }

		public bool isFormationMode { get { return (Mode.Formation == mode) ? true : false; } }

		/// <summary>
		/// Handle returned by GameAssetManager.Load for the battle texture bundle; 0 means nothing
		/// is held, which Unload checks before releasing.
		/// </summary>
		int mTexBattleHash = 0;

		#endregion

		#region [Set規約]
		/// <summary>
		/// Creates everything the Alloc methods and ShowLoading rely on; isLoaded stays false until
		/// Co_Load completes.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			isLoaded = false;

			//	スコアボーナス表示用プールのインスタンスを生成
			m_avoidBonusPool.Create(m_avoidPoolRoot);

			//	敵の体力ゲージ表示用のプールのインスタンスを生成
			m_enemyLifePool.Create(m_groupList[(int)GroupID.Enemy]);
			
			//	敵のダメージ表示用のプールのインスタンスを生成
			m_enemyDamagePool.Create(m_groupList[(int)GroupID.Enemy]);

			// ロードミッションで隠すべきUIを消す
			m_spScore.Hide();
			m_pause.Hide();
			
			if (null != m_defenceGauge)
			{
				m_defenceGauge.SetDisplay(false);
			}

			// ローディング用のインスタンスを生成
			ShUILoading loading = UnityEngine.Object.Instantiate(m_loadingPrefab);
			loading.transform.SetParent(m_tformUIFront, false);
			// Places the overlay second among m_tformUIFront's children, so later siblings draw
			// over it and the first child draws under it.
			loading.transform.SetSiblingIndex(1);
			this.loading = loading;
		}

		void Start()
		{
			InitializeCharaGauge();
			InitializeTutorialIcon();

			m_canvasBG.gameObject.SetActive(false);

			// Assigned directly rather than through SetMode, so ToGame's side effects do not run
			// at startup and prevMode keeps its default, Play.
			mode = Mode.Play;
		}

		void Update()
		{

		}

		void InitializeCharaGauge()
		{
			for (int i = 0; i < m_charaGauges.Length; ++i)
			{
				m_charaGauges[i].gameObject.SetActive(false);
			}
		}

		void InitializeTutorialIcon()
		{
			m_tutorialFingerIcon.gameObject.SetActive( false );
		}

		#endregion

		#region [アセット規約]

		#region [ロード、アンロード]

		/// <summary>
		/// ロードリクエスト
		/// </summary>
		public void Load()
		{
			isLoaded = false;
			// This reset forgets any handle already held, so call Unload before reloading if a
			// bundle was loaded earlier.
			mTexBattleHash = 0;

			StartCoroutine(Co_Load());
		}

		public bool isLoaded { get; private set; }

		/// <summary>
		/// アンロードリクエスト
		/// </summary>
		public void Unload()
		{
			// Releases only when Co_Load has stored a handle; zeroing it afterwards makes a second
			// call a no-op.
			if (0 != mTexBattleHash) {
				LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Unload(mTexBattleHash, false);
				mTexBattleHash = 0;
			}
		}

		/// <summary>
		/// 実作業コルーチン
		/// </summary>
		/// <returns></returns>
		IEnumerator Co_Load()
		{
			// Cleared by the LoadPrefab callback; the loop below polls it once per frame until the
			// demo is in place.
			bool loading = true;
			// デモプレハブをロード
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.BattleDemo, (gobj) =>{
				mDemo = gobj.GetComponent<ShUIDemo>();
				// worldPositionStays false keeps the prefab's local layout under m_demoRoot.
				mDemo.transform.SetParent(m_demoRoot, false);
				loading = false;
			});
			while(loading)
				yield return null;


			// Registered before the bundle is queued so the defence gauge receives the loaded
			// objects through Co_LoadedTexBattle.
			LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedTexBattle;

			// The returned handle is kept for Unload.
			mTexBattleHash = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.Tex_Battle, 0);

			// ロードキューが消化されるのを待つ
			while (LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.isLoading)
				yield return null;

			// Cleared once the queue is empty, so later loads through the shared GameAssetManager
			// do not call back into this controller.
			LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = null;

			this.isLoaded = true;
		}

		/// <summary>
		/// Hands the bundle's objects to the defence gauge to fill its icon sprites; does nothing
		/// when no gauge is assigned.
		/// </summary>
		IEnumerator Co_LoadedTexBattle(UnityEngine.Object[] objlist)
		{
			if (null != m_defenceGauge)
			{
				m_defenceGauge.SetupAssetBundle(objlist);
			}
			yield return null;
		}
		#endregion 

		#endregion

		#region [ゲームマネージャ相当の機能]
		/// <summary>
		/// ミッションロードフロー入口へ戻る
		/// </summary>
		public void Standby()
		{
			//	吹き出しを消去
			ShUIFukidashiController.Instance.Clear();

			//	ウェーブ表示をリセット
			m_waveCounter.SetCount(1, ShMissionEventController.Instance.totalWaves);

			//	リーダーマークを表示
			this.SetDisplayLeaderMarker(true);

			//	アイテム数表示をリセット
			SetItem(0);

			//	スコア表示をリセット
			SetScore(0);

			//	隊列UIのStandby
			ShUIFormationController.Instance.Standby();

			//	ポーズボタンを表示（チュートリアル中は非表示）
			pauseButton.gameObject.SetActive(true);
			// The button is activated first and hidden again only in tutorial, so outside tutorial
			// it is always active after Standby.
			if(ShScene.Instance.isTutorial == true)
			{
				pauseButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// ゲームへ戻る
		/// </summary>
		public void ResetPlay()
		{
			//	吹き出しを消去
			ShUIFukidashiController.Instance.Clear();

			//	ウェーブ表示をリセット
			m_waveCounter.SetCount(1, ShMissionEventController.Instance.totalWaves);

			//	スコア表示をリセット
			SetScore(0);

			//	アイテム数表示をリセット
			SetItem(0);

			//	ポーズ解除
			mode = Mode.Pause;
			// mode was forced to Pause without SetMode, so this toggle switches to Play. SetMode
			// then records Pause as prevMode, which makes ToGame re-show the groups and restart
			// the scene.
			OnClick_Pause();
		}

		/// <summary>
		/// ゲームオーバー
		/// </summary>
		public void GameOver()
		{
			//	吹き出しを消去
			ShUIFukidashiController.Instance.Clear();

			// デモ表示開始
			ShUIController.Instance.PlayDemo(ShUIDemo.DemoID.GameOver);
		}

		/// <summary>
		/// ゲームクリア
		/// </summary>
		public void GameClear()
		{
			//	吹き出しを消去
			ShUIFukidashiController.Instance.Clear();

			// デモ表示開始
			mDemo.Play(ShUIDemo.DemoID.StageClear);

			// ゲームクリアジングル
			ShSound.PlayJingle(ShSound.JingleID.ResultSuccess);

			//	UIの操作系等をOffにする。
			SetActiveGroup(GroupID.Pause, false);
			// Unlike StartCutScene, the LockOn and Formation groups are left as they are here.
			SetActiveGroup(GroupID.TechnicalSkill, false);
			SetActiveGroup(GroupID.Wave, false);
			SetActiveGroup(GroupID.Score, false);
			SetActiveGroup(GroupID.CharaGauge, false);
			SetActiveGroup(GroupID.FormationButton, false);
			SetActiveGroup(GroupID.Enemy, false);
		}

		/// <summary>
		/// 指定したGroupIDのキャンバスの表示を切り替える
		/// </summary>
		/// <param name="gid"></param>
		/// <param name="active"></param>
		public void SetActiveGroup(GroupID gid, bool active)
		{
			// gid must map to an index inside m_groupList or the lookup throws; a null entry
			// returns without effect.
			int gIndex = (int)gid;
			if (null == m_groupList[gIndex])
				return;

			m_groupList[gIndex].SetActive(active);
		}

		/// <summary>
		/// Changes only the component's enabled flag; the button's GameObject stays active.
		/// </summary>
		public void EnablePauseButton(bool enabled)
		{
			m_pauseButton.enabled = enabled;
		}

		/// <summary>
		/// Hides every gameplay group and the defence gauge, while the Formation group is
		/// explicitly switched on; EndCutScene reverses this.
		/// </summary>
		public void StartCutScene()
		{
            // 吹き出しを消去
            ShUIFukidashiController.Instance.Clear();
            SetActiveGroup(GroupID.Formation, true);
			SetActiveGroup(GroupID.FormationButton, false);
			SetActiveGroup(GroupID.CharaGauge, false);
			SetActiveGroup(GroupID.LockOn, false);
			SetActiveGroup(GroupID.TechnicalSkill, false);
			SetActiveGroup(GroupID.Pause, false);
			SetActiveGroup(GroupID.Score, false);
			SetActiveGroup(GroupID.Wave, false);
			SetActiveGroup(GroupID.Enemy, false);
			SetDefenceGaugeDisplay(false);
		}

		/// <summary>
		/// Turns all nine groups back on regardless of what was visible before the cut scene;
		/// SetDefenceGaugeDisplay(true) still keeps the gauge hidden outside defence mode.
		/// </summary>
		public void EndCutScene()
		{
			ShUIFormationController.Instance.Hide();
			SetActiveGroup(GroupID.Formation, true);
			SetActiveGroup(GroupID.FormationButton, true);
			SetActiveGroup(GroupID.CharaGauge, true);
			SetActiveGroup(GroupID.LockOn, true);
			SetActiveGroup(GroupID.TechnicalSkill, true);
			SetActiveGroup(GroupID.Pause, true);
			SetActiveGroup(GroupID.Score, true);
			SetActiveGroup(GroupID.Wave, true);
			SetActiveGroup(GroupID.Enemy, true);
			
			SetDefenceGaugeDisplay(true);
		}

		#endregion

		#region SP関連

		/// <summary>
		/// The state lives in ShUIFormationController; isSpMode reads it back from there.
		/// </summary>
		public void SetSpMode(bool spmode)
        {
			ShUIFormationController.Instance.SetSpMode(spmode);
		}

		public bool isSpMode { get { return ShUIFormationController.Instance.isSpMode; } }

		#endregion

		#region [リソース機能]Alloc
		/// <summary>
		/// ゲームオブジェクトインスタンス、エネミーライフUI
		/// </summary>
		/// <param name="enemy"></param>
		/// <returns></returns>
		public ShUIEnemyLife AllocEnemyLife(ShEnemyObject enemy)
		{
			// Returns null when the pool yields nothing, so callers must handle that; the enemy is
			// attached only on success.
			ShUIEnemyLife l = m_enemyLifePool.Alloc();
			if (null == l)
				return null;

			l.enemy = enemy;
			return l;
		}

		public ShUIEnemyDamage AllocEnemyDamage(ShEnemyObject enemy)
		{
			// Same contract as AllocEnemyLife, using the damage pool.
			ShUIEnemyDamage d = m_enemyDamagePool.Alloc();
			if (null == d)
				return null;

			d.enemy = enemy;
			return d;
		}

		/// <summary>
		/// スコアボーナス
		/// </summary>
		/// <returns></returns>
		public ShUIScoreBonus AllocScoreBonus()
		{
			// A null from the pool is passed straight through to the caller.
			ShUIScoreBonus	s = m_avoidBonusPool.Alloc();
			return s;
		}
		#endregion

		#region [スコアボード]
		/// <summary>
		/// スコアボードのSet
		/// </summary>
		/// <param name="score"></param>
		public void SetScore(long score)
		{
			m_score.score = score;
		}

		/// <summary>
		/// スコアボードのSet
		/// </summary>
		/// <param name="item"></param>
		public void SetItem(int item)
		{
			m_score.itemCount = item;
		}

		#endregion

		#region [黒画面フェード機能]
		/// <summary>
		/// 画面を時間(秒)かけてフェードアウトする
		/// </summary>
		/// <param name="time">フェードする時間(秒)</param>
		public void FadeOut(float time = 0.5f)
		{
			// With a black target the screen is covered; the default duration is 0.5 seconds.
			m_fader.Fade(time, UnityEngine.Color.black);
		}

		/// <summary>
		/// 画面を時間(秒)かけて指定した色でフェードアウトする
		/// </summary>
		/// <param name="time">フェードする時間(秒)</param>
		/// <param name="color">フェードするUIの色</param>
		public void FadeOut(float time, UnityEngine.Color color)
		{
			m_fader.Fade(time, color);
		}

		/// <summary>
		/// 画面を時間(秒)かけてフェードインする
		/// </summary>
		/// <param name="time">フェードする時間(秒)</param>
		public void FadeIn(float time = 0.5f)
		{
			// With a clear target the screen is uncovered. The colour overloads of FadeIn and
			// FadeOut make the same call, so the colour alone decides the direction.
			m_fader.Fade(time, UnityEngine.Color.clear);
		}

		/// <summary>
		/// 画面を時間(秒)かけてフェードインする
		/// </summary>
		/// <param name="time">フェードする時間(秒)</param>
		/// <param name="color">フェードするUIの色</param>
		public void FadeIn(float time, UnityEngine.Color color)
		{
			m_fader.Fade(time, color);
		}

		/// <summary>
		/// 即座にフェードを初期化する
		/// </summary>
		public void FadeReset()
		{
			// Zero duration with a clear target, used to reset the fade at once.
			m_fader.Fade(0.0f, UnityEngine.Color.clear);
		}

		public bool isFading { get { return m_fader.isFading; } }
		#endregion

		#region [Loading機能]
		/// <summary>
		/// ローディング演出　開始
		/// </summary>
		public void ShowLoading()
		{
			loading.Show();
		}

		/// <summary>
		/// ローディング演出　停止
		/// </summary>
		public void HideLoading()
		{
			loading.Hide();
		}

		#endregion

		#region [Demo機能]
		/// <summary>
		/// NowLoading…などのデモ表示
		/// </summary>
		public void PlayDemo(ShUIDemo.DemoID demoId)
		{
			mDemo.Play(demoId);
		}
		/// <summary>
		/// BattleCountデモ表示
		/// </summary>
		public void PlayDemoWaveCount(int current, int max)
		{
			// Keeps the persistent wave counter in step with the count shown by the demo.
			mDemo.PlayBattleCount(current, max);
			SetWaveCount(current, max);
		}

		/// <summary>
		/// ウェーブ表示をセットする
		/// </summary>
		public void SetWaveCount(int current, int max)
		{
			m_waveCounter.SetCount(current, max);
		}

		/// <summary>
		/// BattleCount演出かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsPlayingDemo()
		{
			return mDemo.isPlaying;
		}
		#endregion

		/// <summary>
		/// キャラゲージUI
		/// </summary>
		/// <param name="player"></param>
		/// <returns>プレイヤーに割り当てたキャラゲージUI</returns>
		public ShUICharaGauge AttachCharaGauge(ShPlayer player)
		{
			// player.index picks the slot directly, e.g. index 2 uses m_charaGauges[2]; an index
			// past the array's end throws.
			ShUICharaGauge gauge = m_charaGauges[player.index];
			gauge.AttachPlayer(player);
			return gauge;
		}

		/// <summary>
		/// プレイヤーインスタンスからキャラゲージUIを検索
		/// </summary>
		/// <param name="player"></param>
		/// <returns>見つからない時はnull</returns>
		public ShUICharaGauge SearchCharaGauge(ShPlayer player)
		{
			// Linear scan returning the first gauge whose attached player matches, or null after
			// checking every slot.
			for (int i=0; i<m_charaGauges.Length; ++i)
			{
				ShUICharaGauge gauge = m_charaGauges[i];
				if (gauge.player == player)
					return gauge;
			}

			return null;
		}

		#region [モード切り替えについて]

		/// <summary>
		/// 一時停止ボタン クリックイベント
		/// </summary>
		public void OnClick_Pause()
		{
			// Toggles between two states: from Pause it resumes Play, and from Play or Formation
			// it pauses. Character shot sounds are paused or resumed to match.
			ShSound.PlaySE_Pause();

			if (Mode.Pause == mode)
			{
				ShSound.PauseSE_AllCharacterShot(false);
				SetMode(Mode.Play);
			}
			else
			{
				ShSound.PauseSE_AllCharacterShot(true);
				SetMode(Mode.Pause);
			}
		}

		void ToFormation()
		{
			// The scene is paused, and effects, bullets and drop items are deactivated, whereas
			// ToPause leaves them active.
			ShScene.Instance.Pause(true);
			//	一時停止をかける
			SingletonBehaviour<ShFxController>.Instance.SetActive(false);
			SingletonBehaviour<ShBulletManager>.Instance.SetActive(false);
			SingletonBehaviour<ShDropItemController>.Instance.SetActive(false);

			// カメラを編成モードに変更する
			SingletonBehaviour<ShCameraManager>.Instance.ChangeCharacterCamera(ShCameraManager.CharaCameraMode.Formation);
			//	ゲームの挙動から隊列UIの挙動へ切り替え。
			ShPlayerController.Instance.GameToFormation();
			//	停止
			ShEnemyController.Instance.ToFormation();

			SetDisplayLeaderMarker(true);

			m_canvasBG.gameObject.SetActive(true);
			// Only the Enemy group is hidden here; the other gameplay groups stay visible while
			// the formation UI is shown.
			SetActiveGroup(GroupID.Enemy, false);
			
			SetDefenceGaugeDisplay(false);
		}

		void ToPause()
		{
			// Sets the FX, bullet and drop-item managers active, which restores them when pausing
			// straight from Formation; the game itself is halted through ShScene.Pause.
			ShEnemyController.Instance.ToPause();
			ShScene.Instance.Pause(true);
			SingletonBehaviour<ShFxController>.Instance.SetActive(true);
			SingletonBehaviour<ShBulletManager>.Instance.SetActive(true);
			SingletonBehaviour<ShDropItemController>.Instance.SetActive(true);

			m_pause.Show();
			SetDisplayLeaderMarker(false);
			SetDefenceGaugeDisplay(false);

			// Coming from Formation, the camera and player controller are returned to game mode
			// here. A later ToGame, which sees prevMode Pause, then skips its formation branch.
			if (Mode.Formation == prevMode)
			{
				//	隊列UIの状態からにUIの挙動へ切り替えてポーズへ。
				SingletonBehaviour<ShCameraManager>.Instance.ChangeCharacterCamera(ShCameraManager.CharaCameraMode.Game);
				ShPlayerController.Instance.FormationToPause();
			}

			m_canvasBG.gameObject.SetActive(false);
			// Hides the six groups of the bool overload; the LockOn, Formation and Pause groups
			// are left alone.
			SetActiveGroup(false);
		}

		void ToGame()
		{
			// Only a return from Formation resets the camera and player controller here; when
			// coming from Pause, ToPause has already done this.
			if (Mode.Formation == prevMode)
			{
				SingletonBehaviour<ShCameraManager>.Instance.ChangeCharacterCamera(ShCameraManager.CharaCameraMode.Game);
				//	隊列UIの挙動からゲームの挙動に切り替える。
				ShPlayerController.Instance.FormationToGame();
			}

			m_canvasBG.gameObject.SetActive(false);
			//	敵停止を解除
			ShEnemyController.Instance.ToGame();

			//	ゲームモードへ設定
			SingletonBehaviour<ShFxController>.Instance.SetActive(true);
			SingletonBehaviour<ShBulletManager>.Instance.SetActive(true);
			SingletonBehaviour<ShDropItemController>.Instance.SetActive(true);

			ShPlayerController.Instance.ToGame();

			SetDisplayLeaderMarker(false);
			SetDefenceGaugeDisplay(true);

			//	ポーズ画面を消す
			m_pause.Hide();

			// The scene is unpaused only after every controller is back in game state.
			ShScene.Instance.Pause(false);

			// Restores the groups hidden by ToPause, and the Enemy group that ToFormation hid.
			if (Mode.Play != prevMode)
			{
				SetActiveGroup(true);
			}
		}

		/// <summary>
		/// リーダーマーカーを表示/非表示を切り替え
		/// </summary>
		/// <param name="display">表示非表示</param>
		void SetDisplayLeaderMarker(bool display)
		{
			for (int i = 0; i < m_charaGauges.Length; ++i)
			{
				ShUICharaGauge gauge = m_charaGauges[i];
				// Gauges with no attached player are skipped.
				if (null == gauge.player)
					continue;

				gauge.SetDisplayMarker(gauge.player);
			}
		}

		/// <summary>
		/// もろもろのUIを一律にSetActive
		/// </summary>
		/// <param name="active"></param>
		void SetActiveGroup(bool active)
		{
			SetActiveGroup(GroupID.TechnicalSkill, active);
			SetActiveGroup(GroupID.Wave, active);
			SetActiveGroup(GroupID.Score, active);
			SetActiveGroup(GroupID.CharaGauge, active);
			//	隊列切り替えボタン
			SetActiveGroup(GroupID.FormationButton, active);
			SetActiveGroup(GroupID.Enemy, active);
		}

		/// <summary>
		/// While an SP skill plays, the pause button is blocked both as a component and for input.
		/// The formation button's enabledDown changes only when TutorialManager.IsValid is false.
		/// </summary>
		public void SetPlayingSpSkill(bool actived)
		{
			//	隊列切り替えボタン
			EnablePauseButton(!actived);
            pauseButton.SetInteractive(!actived);

            if ( !TutorialManager.IsValid )
            {
				ShUIFormationController.Instance.formButton.enabledDown = !actived;
			}
		}

		/// <summary>
		/// UIのモードを切り替える。
		/// </summary>
		/// <param name="m"></param>
		public void SetMode(Mode m)
		{
			// Requesting the current mode returns early, so prevMode changes only on a real
			// switch. For example, Play then Formation then Pause leaves prevMode as Formation
			// when ToPause runs.
			if (m == mode)
				return;

			prevMode = mode;
			mode = m;
			switch (m)
			{
				case Mode.Formation:
					ToFormation();
					break;
				case Mode.Pause:
					ToPause();
					break;
				case Mode.Play:
					ToGame();
					break;
			}
		}

		#endregion

		public void SetActiveCatpureImage(bool actived, Texture tex = null)
		{
			// The texture is assigned even when hiding, so omitting tex clears it to null.
			m_captureImage.texture = tex;
			m_spCaptureRoot.gameObject.SetActive(actived);
		}

		/// <summary>
		/// 一時停止メニューのボタンインタラクティブのOn/Off
		/// </summary>
		/// <param name="interactive"></param>
		public void SetInteractivePauseMenu(bool interactive)
		{
			m_btnPauseBack.interactable		= interactive;
			m_btnPauseRetire.interactable	= interactive;
		}

		/// <summary>
		/// SP値を表示する
		/// </summary>
		/// <param name="v">表示するSP値</param>
		public void ShowSpValue(int v)
		{
			m_spScore.Show(v);
		}

		/// <summary>
		/// SP値表示を再生中か
		/// </summary>
		/// <returns>true:再生中</returns>
		public bool IsPlaingSpValue()
		{
			return m_spScore.isPlaying;
		}

        /// <summary>
        /// チュートリアル指アイコン表示を変更する
        /// </summary>
        /// <param name="display">true:表示</param>
        public void SetTutorialFingerIcon( bool display )
        {
			// Switches both the icon's object and its finger display, so showing it again also
			// turns the finger on.
			m_tutorialFingerIcon.gameObject.SetActive( display );

			m_tutorialFingerIcon.SetDisplayFinger( display );
        }

		/// <summary>
		/// Main用のキャンバスを取得
		/// </summary>
		/// <returns></returns>
		public Canvas GetCanvasMain()
		{
			return m_canvasMain;
		}


		#region 防衛ダメージゲージ

		/// <summary>
		/// Outside defence mode the gauge is forced hidden whatever is requested, so ToGame and
		/// EndCutScene can pass true unconditionally.
		/// </summary>
		public void SetDefenceGaugeDisplay( bool _displayed )
		{
			if( null == m_defenceGauge )
			{
				return;
			}

			if( ShScene.Instance.isDefenceMode )
			{
				m_defenceGauge.SetDisplay( _displayed );
			}
			else
			{
				m_defenceGauge.SetDisplay( false );
			}
		}

		/// <summary>
		/// ゲージ増減 :直接値を得る場合
		/// </summary>
		public void SetDefenceGaugeValue( float _value )
		{
			if( null == m_defenceGauge )
			{
				return;
			}

			// Outside defence mode the call does nothing, and the gauge's life is left untouched.
			if( !ShScene.Instance.isDefenceMode )
			{
				return;
			}

			m_defenceGauge.Setup( _value );
		}

		/// <summary>
		/// ゲージ減
		/// </summary>
		public void SubtractDefenceGauge( float _delta )
		{
			if( null == m_defenceGauge )
			{
				return;
			}

			// Damage is dropped outside defence mode, as in SetDefenceGaugeValue.
			if( !ShScene.Instance.isDefenceMode )
			{
				return;
			}

			m_defenceGauge.Subtract( _delta );
		}

		/// <summary>
		/// Returns false when no gauge is assigned or the scene is not in defence mode, so a caller
		/// waiting for the animation to finish does not wait here.
		/// </summary>
		public bool IsPlayingDefenceGauge()
		{
			if( null == m_defenceGauge )
			{
				return false;
			}

			if( !ShScene.Instance.isDefenceMode )
			{
				return false;
			}

			return m_defenceGauge.IsPlaying();
		}
		#endregion
	}
}
