/*
 * Runs in-battle cutscenes. It builds cut data from prefabs and comma-separated event scripts,
 * places the game's players, pooled or borrowed enemies and extra models on named nodes, and lets
 * Animator state callbacks advance each script frame by frame. Each public Play method sets flags
 * and starts a coroutine. The coroutine runs PreProcess, attaches actors, calls PlayEvent and
 * waits on IsPlayingEvent, which also polls the tap-to-skip gesture; it then calls EndEvent and
 * End or PostProcess, which hand models, layers and controllers back to the game. Two PlayInfo
 * slots let two cut data objects run side by side on a split camera, and every coroutine shares
 * the actor slots, the borrowed-enemy dictionary, the skip state and the callback properties.
 * Initialize, Standby and the Register methods must run before playback, and Release undoes
 * Standby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using LanbeTix.uGUI;
using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;
using System;
using Object = UnityEngine.Object;

namespace LandeLor.Game.Sh {

	/// <summary>
	/// カットシーンコントローラ
	/// </summary>
	public class ShCutSceneController : LanbeTix.SingletonBehaviour<ShCutSceneController>
	{
		#region Constants

		/// <summary>
		/// カットシーンのフレームレート
		/// </summary>
		public const float CUTSCENE_FPS = 30f;

		/// <summary>
		/// ゲーム内の３Dアセットカテゴリ
		/// </summary>
		public const int GAMEASSET_CATEGORY_EVENT = 0;
		/// <summary>
		/// 中間デモ用３Dアセットカテゴリ
		/// </summary>
		public const int GAMEASSET_CATEGORY_BTIM = 1;

		/// <summary>
		/// ゲーム中カットシーンのスキップ許可時間
		/// </summary>
		const float SKIPPABLE_TIME = 1.5f;

		/// <summary>
		/// 緊急キャプションのウィンドウ
		/// </summary>
		const int CAPTION_WINDOW_TYPE_EMERGENCY = 0;
		/// <summary>
		/// 通常キャプションのウィンドウ
		/// </summary>
		const int CAPTION_WINDOW_TYPE_NORMAL = 1;

		/// <summary>
		/// Fixed argument positions for each script event. Their values match where the Parse
		/// methods below store each field; for example FD_i_BG_TEXID is 2, and ParseBG writes the
		/// texture index to intArgs[2], which PlayEvent later passes to EnableBackground.
		/// </summary>
		const int FD_i_CHNODE_TYPE = 0;
		const int FD_i_CHNODE_GAMEID = 1;
		const int FD_i_CHNODE_ACTID = 2;
		const int FD_i_ENNODE_NODE = 0;
		const int FD_i_ENNODE_TYPE = 1;
		const int FD_i_ENNODE_POOLID = 2;
		const int FD_i_ENNODEs_NODE_START = 0;
		const int FD_i_ENNODEs_NODE_END = 1;
		const int FD_i_ENNODEs_TYPE = 2;
		const int FD_i_ENNODEs_POOLID = 3;
		const int FD_i_EXNODE_TYPE = 0;
		const int FD_i_EXNODE_ACTID = 1;
		const int FD_i_EXPLAY_ACTID = 0;
		const int FD_s_EXPLAY_STATE = 0;
		const int FD_i_BG_TYPE = 0;
		const int FD_i_BG_ID = 1;
		const int FD_i_BG_TEXID = 2;
		const int FD_i_CAP_SW = 0;
		const int FD_i_CAP_ACTID = 1;
		const int FD_s_CAP_LABEL = 0;
		const int FD_i_ENPLAY_ACTID = 0;
		const int FD_s_ENPLAY_STATE = 0;
		const int FD_i_ENESET_ACTID = 0;
		const int FD_i_ENESET_VALUE = 1;
		const int FD_i_CHPLAY_ACTID = 0;
		const int FD_s_CHPLAY_STATE = 0;
		const int FD_f_CHPLAY_TIME_OFFSET = 0;
		const int FD_f_CHPLAY_TIME_CROSS = 1;
		const int FD_i_CHNECK_ACTID = 0;
		const int FD_f_CHNECK_ANGLE_YAW = 0;
		const int FD_f_CHNECK_ANGLE_PITCH = 1;
		const int FD_f_CHNECK_ANGLE_ROLL = 2;
		const int FD_i_CHVOICE_ACTID = 0;
		const int FD_s_CHVOICE_LABEL = 0;
		const int FD_i_CHDISP = 0;
		const int FD_i_CHFX_ACTID = 0;
		const int FD_i_CHFX_SW = 1;
		const int FD_i_CHFX_FXID = 2;
		const int FD_s_CHFX_NAME = 0;
		const int FD_s_CHFX_NODE = 1;
		const int FD_i_FADE_TYPE = 0;
		const int FD_f_FADE_TIME = 0;
		const int FD_f_FADE_ALPHA = 1;

		#endregion


		#region EditorField

		/// <summary>
		/// カットシーンデータのテーブル
		/// </summary>
		[SerializeField]
		CutSceneData[] m_cutSceneDataTable;
		/// <summary>
		/// Bossの必殺攻撃データの表
		/// </summary>
		[SerializeField]
		CutSceneData[] m_bossAttackDataTable;
		/// <summary>
		/// 中間デモの最小メンバ数データの表
		/// </summary>
		[SerializeField]
		int[] m_btimMinimumMemberCountTable;
		/// <summary>
		/// 奥義データのテーブル
		/// </summary>
		[SerializeField]
		CutSceneData[] m_spshDataTable;
		/// <summary>
		/// コマンドエフェクトのデータ表
		/// </summary>
		[SerializeField]
		CommandFxInfo[] m_commandFxTable;

		/// <summary>
		/// 汎用モデルのオブジェクト
		/// </summary>
		[SerializeField]
		public GameObject[] exModelObjects;

		/// <summary>
		/// Pairs a lookup name with an effect prefab. Entries come from the inspector table,
		/// indexed once in Awake, and from each CutSceneData's own particle list built in Create;
		/// GetCommandFxInfo checks the global dictionary before the per-scene one.
		/// </summary>
		[System.Serializable]
		class CommandFxInfo
		{
			/// <summary>
			/// コマンドエフェクトコール時に呼び出す名前
			/// </summary>
			public string name;
			/// <summary>
			/// コマンドエフェクトのプレハブ
			/// </summary>
			public ShFxObject prefab;
		}

		#endregion


		#region Field

		/// <summary>
		/// 引用名からコマンドエフェクトへの連想配列
		/// </summary>
		Dictionary<string, CommandFxInfo> mDicCommandFxInfo;
		/// <summary>
		/// 出現したコマンドエフェクトの辞書
		/// </summary>
		Dictionary<int, ShFxObject> mDicEmittedCommandFx;

		/// <summary>
		/// ライン背景の一覧
		/// </summary>
		List<LineBGInfo> mLineBGList;
		/// <summary>
		/// 敵プールの一覧
		/// </summary>
		List<EnemyPoolInfo> mEnemyPoolList;
		/// <summary>
		/// 奥義演出データの一覧
		/// </summary>
		List<SpshCutData> mSpShDataList;
		/// <summary>
		/// 読み込んだカットシーンデータの辞書
		/// </summary>
		Dictionary<string, CutSceneData> mCutSceneDic;

		public Transform backgroundRoot;

		/// <summary>
		/// 再生情報の一覧
		/// </summary>
		List<PlayInfo> mPlayInfoList;
		/// <summary>
		/// 配置しているアクター
		/// </summary>
		List<Actor> mActorList;
		/// <summary>
		/// 退避したアクター
		/// </summary>
		List<Actor> mStackActorList;
		/// <summary>
		/// 退避したカメラのカリングマスク
		/// </summary>
		int mPrevCameraCullingMask;
		/// <summary>
		/// ゲームから借りているエネミー
		/// </summary>
		Dictionary<int, ShEnemyObject> mDicEnemyAllocFromGame;
		/// <summary>
		/// 演出開始時間
		/// </summary>
		float mPlayStartTime;
		/// <summary>
		/// スキップ判定のステップ
		/// </summary>
		int mSkipStep;
		/// <summary>
		/// スキップ判定の経過時間
		/// </summary>
		float mSkipDuration;
		/// <summary>
		/// 奥義演出中のプレイヤー一覧
		/// </summary>
		List<ShPlayer> mSpShotPlayers = new List<ShPlayer>(5);

		#endregion


		#region SerializeField

		/// <summary>
		/// フェードコントローラー
		/// </summary>
		[SerializeField]
		UGUIFader m_fader;

		/// <summary>
		/// カットシーンレンダー用Unity空間のルート
		/// </summary>
		[SerializeField]
		GameObject m_sceneRoot;
		/// <summary>
		/// Mayaデータから生成したデータをPrefab化しているものを移動するポイント
		/// </summary>
		[SerializeField]
		Transform m_dataRootTform;
		/// <summary>
		/// カメラコントローラ
		/// </summary>
		[SerializeField]
		ShCutSceneCamera m_cameraCtrl;

		/// <summary>
		/// ゲーム用Unity空間のルート
		/// </summary>
		[SerializeField]
		GameObject m_inGameRoot;

		/// <summary>
		/// 背景のオブジェクト
		/// </summary>
		[SerializeField]
		GameObject m_mayaBackground;

		/// <summary>
		/// 画面端でのスプライトの切れを防ぐマスク
		/// </summary>
		[SerializeField]
		GameObject m_geometryMaskObject;

		/// <summary>
		/// Enemyを置くルート
		/// </summary>
		[SerializeField]
		Transform m_enemyPoolRoot;

		/// <summary>
		/// ラインのリソーステーブル
		/// </summary>
		[SerializeField] 
		GameObject[] m_lineBgTable;
		/// <summary>
		/// Textures for the line backgrounds. A bg script event picks one by the index stored in
		/// intArgs[2], and the combination shot uses index 0 directly.
		/// </summary>
		[SerializeField]
		Texture[] m_lineBgTextureTable;

		#endregion


		#region PublicProperty

		/// <summary>
		/// カットシーンの再生速度
		/// </summary>
		public static float SPEED = 1f;

		/// <summary>
		/// カットシーン終了時に呼び出すデリゲート
		/// </summary>
		public System.Action endEventCallback { get; set; }
		/// <summary>
		/// カットシーン処理完了時に呼び出すデリゲート
		/// </summary>
		public System.Action playedCallback { get; set; }
		/// <summary>
		/// カットシーン後処理完了時に呼び出すデリゲート
		/// </summary>
		public System.Action endPostprocessCallback { get; set; }

		/// <summary>
		/// 演出中
		/// </summary>
		public bool isPlaying { get; private set; }
		/// <summary>
		/// 終了
		/// </summary>
		public bool isEnd { get; private set; }

		/// <summary>
		/// カットシーンVariation Id
		/// </summary>
		public int variation { get; private set; }

		/// <summary>
		/// スキップ可能
		/// </summary>
		public bool enableSkip { get; private set; }

		/// <summary>
		/// 強制スキップ許可
		/// </summary>
		public bool forceSkip { get; private set; }

		#endregion


		#region Initialize

		/// <summary>
		/// Awake
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// Clears any pending user caption, so a -2 caption event reached before SetUserCaption
			// finds no player and hides the caption.
			SetUserCaption(null,null);

			// Actor lists are pre-filled with five null slots because AddActor, SetActor and the
			// push/pop copies assign by index, and a List indexer cannot grow the list.
			mActorList = CreateActorList();
			mStackActorList = CreateActorList();
			mCutSceneDic = new Dictionary<string, CutSceneData>();

			// One null entry per player index, so RegisterSpshData can store into
			// mSpShDataList[playerIndex] directly; UnregisterAllData skips slots that are still
			// null.
			mSpShDataList = new List<SpshCutData>(5);
			mSpShDataList.Add(null);
			mSpShDataList.Add(null);
			mSpShDataList.Add(null);
			mSpShDataList.Add(null);
			mSpShDataList.Add(null);

			// Exactly two play slots, with ids 0 and 1. The id is reused as an offset: GetActor
			// adds it to the script's actor number, CharacterFx shifts it into the emitted-effect
			// key, loop SE channels subtract it, and OnSpShotEnd picks the line background with
			// it.
			mPlayInfoList = new List<PlayInfo>(2);
			mPlayInfoList.Add(new PlayInfo(0));
			mPlayInfoList.Add(new PlayInfo(1));

			mDicEmittedCommandFx = new Dictionary<int, ShFxObject>();
			mDicCommandFxInfo = new Dictionary<string, CommandFxInfo>();
			// Dictionary.Add throws on a repeated key, so every entry in the inspector effect
			// table needs a distinct name.
			for (int i = 0; i < m_commandFxTable.Length; ++i)
			{
				CommandFxInfo info = m_commandFxTable[i];
				mDicCommandFxInfo.Add(info.name, info);
			}

			InitializeLineBG();
			InitializeCommonData();

			// The cutscene camera starts inactive with its mask reset; each playback coroutine
			// sets its own culling mask when it starts.
			m_cameraCtrl.Deactivate();
			m_cameraCtrl.ResetCullingMask();

			// Skipping defaults to allowed. Play turns it off only for Result_00, and PlaySpShot
			// turns it off until the first cut-in has ended.
			enableSkip = true;
		}

		/// <summary>
		/// カットシーンデータのリストを作成します
		/// </summary>
		List<CutSceneData> CreateCsdList()
		{
			// Returns five null placeholders so callers can assign by index, in the same way as
			// CreateActorList.
			var csdList = new List<CutSceneData>(5);

			for (int i = 0; i < 5; ++i)
			{
				csdList.Add(null);
			}

			return csdList;
		}

		/// <summary>
		/// アクターリストを作成します
		/// </summary>
		List<Actor> CreateActorList()
		{
			var actorList = new List<Actor>(5);

			actorList.Add(null);
			actorList.Add(null);
			actorList.Add(null);
			actorList.Add(null);
			actorList.Add(null);

			return actorList;
		}

		/// <summary>
		/// Wraps each object of dataList in a CutSceneObject. The root passed is null, so
		/// CutSceneObject.Initialize neither renames nor reparents the objects and the
		/// prefix-plus-index name is not applied; each object is still deactivated and scanned for
		/// its camera, background, character and enemy nodes.
		/// </summary>
		List<CutSceneObject> MakeCutList(GameObject[] dataList, string prefix)
		{
			List<CutSceneObject> cutList = new List<CutSceneObject>();

			for (int i = 0; i < dataList.Length; ++i)
			{
				CutSceneObject tmp = new CutSceneObject();
				tmp.Initialize(prefix + i, null, dataList[i], null);
				cutList.Add(tmp);
			}

			return cutList;
		}

		void InitializeLineBG()
		{
			// Null table entries are skipped, so a gap shifts every later background down one
			// index. EnableBackground and OnSpShotEnd index mLineBGList by play id, so the first
			// two non-null entries serve play slots 0 and 1.
			mLineBGList = new List<LineBGInfo>(m_lineBgTable.Length);
			for (int i = 0; i < m_lineBgTable.Length; ++i)
			{
				if (null == m_lineBgTable[i])
				{
					continue;
				}

				LineBGInfo lbi = new LineBGInfo(m_lineBgTable[i]);
				mLineBGList.Add(lbi);
			}
		}

		/// <summary>
		/// コモンデータを初期化します
		/// </summary>
		void InitializeCommonData()
		{
		}

		#endregion


		#region Standby

		public void Release()
		{
			ReleaseOneGame();
		}

		public void ReleaseOneGame()
		{
			// The null check lets this run before Standby or more than once. Afterwards the list
			// is null, and FreeAllEnemy, which PostProcess reaches, reads it without a check, so
			// Standby must run again before the next cutscene ends.
			if (mEnemyPoolList != null)
			{
				for (int i = 0; i < mEnemyPoolList.Count; ++i)
				{
					mEnemyPoolList[i].Release();
				}
				mEnemyPoolList.Clear();
				mEnemyPoolList = null;
			}
		}

		#endregion


		#region UpdateFrame

		void Update()
		{
		}

		/// <summary>
		/// カットシーンが再生中かどうか
		/// </summary>
		bool IsPlayingCurrent()
		{
			// True when at least one play slot both holds a cutscene and is flagged as playing;
			// unlike IsPlayingEvent it does not poll the skip gesture and changes no state.
			bool isPlaying = false;

			for (int i = 0; i < mPlayInfoList.Count; ++i)
			{
				PlayInfo pi = mPlayInfoList[i];

				if (pi.cutscene == null)
				{
					continue;
				}

				if (!pi.isPlaying)
				{
					continue;
				}

				isPlaying = true;
			}

			return isPlaying;
		}

		/// <summary>
		/// カットシーンデータを更新
		/// </summary>
		void UpdateCutSceneData()
		{
			// Called from the animator callbacks of either slot, so each callback refreshes camera
			// and background for every active slot, not only its own. Each slot drives its own
			// camera id, but both write the same background transform, which ends up following the
			// last active slot in the list.
			for (int i = 0; i < mPlayInfoList.Count; ++i)
			{
				PlayInfo pi = mPlayInfoList[i];
				if (pi.cutscene == null)
				{
					continue;
				}

				if (!pi.isPlaying)
				{
					continue;
				}

				var cutscene = pi.cutscene;
				cutscene.UpdateCamera(pi, m_cameraCtrl);
				cutscene.UpdateBG(m_mayaBackground.transform);
			}
		}

		#endregion


		#region StandbyTable

		public void Initialize()
		{
			//カットシーンデータ
			for (int i = 0; i < m_cutSceneDataTable.Length; ++i)
			{
				CutSceneData csd = m_cutSceneDataTable[i];
				csd.Initialize(m_dataRootTform);
			}
			//カットシーンデータ
			for (int i = 0; i < m_spshDataTable.Length; ++i)
			{
				CutSceneData csd = m_spshDataTable[i];
				csd.Initialize(m_dataRootTform);
			}
			//カットシーンデータ
			for (int i = 0; i < m_bossAttackDataTable.Length; ++i)
			{
				CutSceneData csd = m_bossAttackDataTable[i];
				csd.Initialize(m_dataRootTform);
			}
		}

		public void Standby()
		{
			StandbyEnemy();
		}

		void StandbyEnemy()
		{
			// Pool order defines the pool index that scripts use: en_node type 0 and en_nodes read
			// an index into this list, so index 0 is the 40-object pool of enemy model 0 and index
			// 1 is the 3-object pool of model 1.
			mEnemyPoolList = new List<EnemyPoolInfo>();
			CreateEnemyPool(0, 40);
			CreateEnemyPool(1, 3);
		}

		void CreateEnemyPool(int enemyId, int count)
		{
			// The pool is added even when no prefab is returned; EnemyPoolInfo then stays empty,
			// and allocation requests on it do nothing.
			GameObject prefab = ShEnemyController.Instance.GetEnemyModelPrefab(enemyId);

			EnemyPrefabInfo prefabInfo = new EnemyPrefabInfo();
			prefabInfo.count = count;
			prefabInfo.id = enemyId;
			prefabInfo.prefab = prefab;

			EnemyPoolInfo epi = EnemyPoolInfo.Create(m_enemyPoolRoot, prefabInfo);
			mEnemyPoolList.Add(epi);
		}

		public void RegisterData(Object[] objlist)
		{
			// SearchAsset returns the first object whose name contains the filter, and that
			// object's full name becomes the dictionary key. GetLoadedData prepends "scene_" to a
			// short name, so an object named "scene_bsap_d_03" is found by
			// GetLoadedData("bsap_d_03").
			GameObject go_scene = SearchAsset(objlist, "scene_") as GameObject;
			if (null == go_scene)
			{
				return;
			}

			// The particle list, model effect and script are optional. Missing ones give an empty
			// list or null; CutSceneData parses nothing for a null script and creates no effect
			// object for a null model effect.
			List<ShFxObject> list_fx = SearchFxAssets(objlist, "cutef_par_");

			GameObject go_cutef_mdl = SearchAsset(objlist, "cutef_mdl_") as GameObject;

			TextAsset ta_script = SearchAsset(objlist, "script_") as TextAsset;

			CutSceneData csd = CutSceneData.Create(
				m_dataRootTform,
				go_scene.name,
				go_scene,
				go_cutef_mdl,
				list_fx,
				ta_script
				);

			// Dictionary.Add throws if a scene with the same name was registered earlier and not
			// cleared by UnregisterAllData.
			mCutSceneDic.Add(go_scene.name, csd);
		}

		public void UnregisterAllData()
		{
			// Destroy removes each instantiated cut data object. The effect object made in
			// CutSceneObject.Initialize is parented under it, so it is destroyed along with it.
			foreach (CutSceneData csd in mCutSceneDic.Values)
			{
				csd.Destroy();
			}
			mCutSceneDic.Clear();

			// Per-player shot data is destroyed, but the slots keep their SpshCutData references;
			// a later RegisterSpshData call for the same index replaces them.
			for (int i = 0; i < mSpShDataList.Count; ++i)
			{
				if (mSpShDataList[i] == null)
				{
					continue;
				}
				mSpShDataList[i].single.Destroy();
				mSpShDataList[i].multi.Destroy();
			}
		}

		public void RegisterSpshData(int playerIndex, int charaId, Object[] objlist)
		{
			if (objlist == null)
			{
				return;
			}

			// With charaId 12 this gives "ch0012", so the searches look for names containing
			// "ch0012_spsh_", "ch0012_spsh2_" and "ch0012@d_spsh_". The first filter does not
			// match the second name because the character after "spsh" differs.
			string prefixScene = "ch" + charaId.ToString("D4");
			string souce_spsh1 = prefixScene + "_spsh_";
			string souce_spsh2 = prefixScene + "_spsh2_";
			string source_spsh_ctrl = prefixScene + "@d_spsh_";
			string source_cutef_mdl = "cutef_mdl_";
			string source_cutef_par = "cutef_par_";
			string source_script_spsh = "script_spsh_";

			GameObject goSingle = (SearchAsset(objlist, souce_spsh1) as GameObject);
			GameObject goMulti = (SearchAsset(objlist, souce_spsh2) as GameObject);
			GameObject fxPrefab = (SearchAsset(objlist, source_cutef_mdl) as GameObject);
			List<ShFxObject> fxList = SearchFxAssets(objlist, source_cutef_par);
			RuntimeAnimatorController animCtrl = (SearchAsset(objlist, source_spsh_ctrl) as RuntimeAnimatorController);
			TextAsset script_spsh = (SearchAsset(objlist, source_script_spsh) as TextAsset);

			// Single and multi share the effect prefab, particle list and script, but each gets
			// its own instance of its scene prefab and of the model effect. A missing scene prefab
			// leaves that half without a cutSceneObject. The entry replaces whatever was stored
			// for playerIndex, which must be 0 to 4.
			SpshCutData scd = new SpshCutData();
			scd.single = CutSceneData.Create(
				m_dataRootTform,
				prefixScene + "_spsh1",
				goSingle,
				fxPrefab,
				fxList,
				script_spsh
				);
			scd.multi = CutSceneData.Create(
				m_dataRootTform,
				prefixScene + "_spsh2",
				goMulti,
				fxPrefab,
				fxList,
				script_spsh
				);
			scd.rac = animCtrl;
			mSpShDataList[playerIndex] = scd;
		}

		public void RegisterSpshDataByWeapon(Object[] objlist, int weaponType, int playerIndex)
		{
			if (objlist == null)
			{
				return;
			}

			// Same layout as RegisterSpshData, keyed by weapon type in two digits: weapon type 3
			// gives the filters "03_spsh_", "03_spsh2_" and "03@spsh_" and the cut data names
			// "03_spsh1" and "03_spsh2".
			string prefixScene = string.Format("{0:D2}_spsh1", weaponType);
			string prefixScene2 = string.Format("{0:D2}_spsh2", weaponType);
			string souce_spsh1 = string.Format("{0:D2}_spsh_", weaponType);
			string souce_spsh2 = string.Format("{0:D2}_spsh2_", weaponType);
			string source_spsh_ctrl = string.Format("{0:D2}@spsh_", weaponType);
			string source_cutef_mdl = "cutef_mdl_";
			string source_cutef_par = "cutef_par_";
			string source_script_spsh = "script_spsh_";

			GameObject goSingle = (SearchAsset(objlist, souce_spsh1) as GameObject);
			GameObject goMulti = (SearchAsset(objlist, souce_spsh2) as GameObject);
			GameObject fxPrefab = (SearchAsset(objlist, source_cutef_mdl) as GameObject);
			List<ShFxObject> fxList = SearchFxAssets(objlist, source_cutef_par);
			RuntimeAnimatorController animCtrl = (SearchAsset(objlist, source_spsh_ctrl) as RuntimeAnimatorController);
			TextAsset script_spsh = (SearchAsset(objlist, source_script_spsh) as TextAsset);

			SpshCutData scd = new SpshCutData();
			scd.single = CutSceneData.Create(
				m_dataRootTform,
				prefixScene,
				goSingle,
				fxPrefab,
				fxList,
				script_spsh
				);
			scd.multi = CutSceneData.Create(
				m_dataRootTform,
				prefixScene2,
				goMulti,
				fxPrefab,
				fxList,
				script_spsh
				);
			scd.rac = animCtrl;
			mSpShDataList[playerIndex] = scd;
		}

		/// <summary>
		/// Lookup-only helpers using the same naming rules as the Register methods. Each returns
		/// null for a null list or when no name contains the filter; for example, character 7
		/// searches for "ch0007_spsh_".
		/// </summary>
		public static GameObject SearchOldSingleCameraDataPrefab(Object[] objlist, int characterId)
		{
			if (objlist == null)
			{
				return null;
			}

			string souce_spsh1 = string.Format("ch{0:D4}_spsh_", characterId);
			GameObject goSingle = (SearchAsset(objlist, souce_spsh1) as GameObject);
			return goSingle;
		}

		public static GameObject SearchNewSingleCameraDataPrefab(Object[] objlist, WeaponType weaponType)
		{
			if (objlist == null)
			{
				return null;
			}

			string souce_spsh1 = string.Format("{0:D2}_spsh_", (int)weaponType);
			GameObject goSingle = (SearchAsset(objlist, souce_spsh1) as GameObject);
			return goSingle;
		}

		public static RuntimeAnimatorController SearchOldCharacterRuntimeAnimatorController(Object[] objlist, int characterId)
		{
			if (objlist == null)
			{
				return null;
			}

			string source_playerctrl = string.Format("ch{0:D4}@d_spsh_", characterId);
			RuntimeAnimatorController racSingle = (SearchAsset(objlist, source_playerctrl) as RuntimeAnimatorController);
			return racSingle;
		}
		public static RuntimeAnimatorController SearchNewCharacterRuntimeAnimatorController(Object[] objlist, WeaponType weaponType)
		{
			if (objlist == null)
			{
				return null;
			}

			string source_playerctrl = string.Format("{0:D2}@spsh_", (int)weaponType);
			RuntimeAnimatorController racSingle = (SearchAsset(objlist, source_playerctrl) as RuntimeAnimatorController);
			return racSingle;
		}

		public static TextAsset SearchScript(Object[] objlist)
		{
			string source_script_spsh = "script_spsh_";
			TextAsset script_spsh = (SearchAsset(objlist, source_script_spsh) as TextAsset);
			return script_spsh;
		}

		public static GameObject SearchModelFxPrefab(Object[] objlist)
		{
			string source_cutef_mdl = "cutef_mdl_";
			GameObject go_cutef_mdl = (SearchAsset(objlist, source_cutef_mdl) as GameObject);
			return go_cutef_mdl;
		}

		public static List<ShFxObject> SearchParticleFxPrefabList(Object[] objlist)
		{
			string source_cutef_par = "cutef_par_";
			List<ShFxObject> list_fx = SearchFxAssets(objlist, source_cutef_par);
			return list_fx;
		}

		static Object SearchAsset(Object[] list, string filter)
		{
			// Linear scan in array order. The first non-null object whose name contains the filter
			// wins, so the match is a substring test rather than a prefix or exact test; the
			// result is null when nothing matches or the list is empty.
			for (int i = 0; i < list.Length; ++i)
			{
				if (null == list[i])
				{
					continue;
				}

				if (list[i].name.Contains(filter))
				{
					return list[i];
				}
			}

			return null;
		}

		static List<ShFxObject> SearchFxAssets(Object[] list, string filter)
		{
			// Collects every match rather than the first. Each match is cast to GameObject, and
			// its ShFxObject component is added; GetComponent gives null when the object has no
			// such component.
			List<ShFxObject> fxList = new List<ShFxObject>(4);

			for (int i = 0; i < list.Length; ++i)
			{
				if (null == list[i])
				{
					continue;
				}

				if (list[i].name.Contains(filter))
				{
					ShFxObject fx = (list[i] as GameObject).GetComponent<ShFxObject>();
					fxList.Add(fx);
				}
			}

			return fxList;
		}

		#endregion


		#region Actor

		/// <summary>
		/// Values index m_spshDataTable. The shot coroutines pick one of the first five at random
		/// with Random.Range(0, 5), whose integer upper bound is exclusive, and the combination
		/// scene is at index 5.
		/// </summary>
		private enum SpShSceneID : int
		{
			Start_00 = 0,
			Start_01,
			Start_02,
			Start_03,
			Start_04,
			Combination,
		}


		private enum CSFxID
		{
			Off = -1,
			BTIM_00_1,
			SPSH_CH00_TEST,
		}


		/// <summary>
		/// Indexes m_bossAttackDataTable. Co_PlayBossAttack adds the variation to A for part one
		/// and joinCount - 1 to B for part two, so three joined players select 3 + 2 = 5, which is
		/// B_3; C is index 8.
		/// </summary>
		private enum BossAttackId
		{
			A,
			A_1,
			A_2,
			B,
			B_2,
			B_3,
			B_4,
			B_5,
			C,
		}

		/// <summary>
		/// PlayEvent(CommonSceneID) casts the value to an index into m_cutSceneDataTable, so member
		/// order must match the inspector table. Invalid (-1) only marks plays that use loaded data
		/// instead.
		/// </summary>
		public enum CommonSceneID
		{
			Invalid = -1,
			FriendDown_00,
			FriendDown_01,
			Result_00,
			Start_00,
			Intermediate_00_0,
			Comb1,
			Comb2,
			Comb3,
		}

		/// <summary>
		/// One line background: its root object, the renderer whose material texture is swapped,
		/// and the scroller that animates it.
		/// </summary>
		private class LineBGInfo
		{
			public GameObject root;
			public MeshRenderer meshRenderer;
			public ShTexScroller texScroller;

			public LineBGInfo(GameObject root_)
			{
				root = root_;
				// Passing true makes both searches include inactive children.
				meshRenderer = root.GetComponentInChildren<MeshRenderer>(true);
				texScroller = root.GetComponentInChildren<ShTexScroller>(true);
			}

			public void SetActive(bool actived)
			{
				root.SetActive(actived);
				// The scroller is re-enabled on every call, including hiding, so a background
				// stopped by StopAnim scrolls again the next time it is shown.
				texScroller.enabled = true;
			}

			public void SetTexture(Texture tex)
			{
				// Renderer.material gives this renderer its own material instance, so the texture
				// change does not alter the shared material asset.
				meshRenderer.material.mainTexture = tex;
			}

			public void StopAnim()
			{
				texScroller.enabled = false;
			}
		}

		/// <summary>
		/// 敵プールの作成用情報
		/// </summary>
		class EnemyPrefabInfo
		{
			/// <summary>
			/// 敵のモデルプレハブ
			/// </summary>
			public GameObject prefab;
			/// <summary>
			/// 敵のId
			/// </summary>
			public int id;
			/// <summary>
			/// 敵のプールする数
			/// </summary>
			public int count;
		}


		/// <summary>
		/// 敵プールの情報
		/// </summary>
		class EnemyPoolInfo
		{
			/// <summary>
			/// ルート
			/// </summary>
			Transform mPoolRoot;
			/// <summary>
			/// オブジェクト一覧
			/// </summary>
			List<GameObject> mObjectList;
			/// <summary>
			/// 次にアサインするポインタ
			/// </summary>
			int mAllocIndex;

			public static EnemyPoolInfo Create(Transform enemyRoot, EnemyPrefabInfo prefabInfo)
			{
				var epi = new EnemyPoolInfo();
				epi.Initialize(enemyRoot, prefabInfo);
				return epi;
			}

			void Initialize(Transform enemyRoot, EnemyPrefabInfo prefabInfo)
			{
				// A null prefab leaves mObjectList and mPoolRoot null; Release, AllocAndAttach and
				// DetachAll each check the list and then do nothing.
				if (prefabInfo.prefab == null)
				{
					return;
				}

				var poolRoot = new GameObject(prefabInfo.prefab.name);
				mPoolRoot = poolRoot.transform;
				mPoolRoot.SetParent(enemyRoot);

				mObjectList = new List<GameObject>(prefabInfo.count);
				mAllocIndex = 0;

				for (int i = 0; i < prefabInfo.count; ++i)
				{
					// All pool members are instantiated up front and named with a two-digit
					// suffix; for example, copy 3 of a prefab named "Foo" becomes "Foo(Clone) -
					// 03". Only the top object is moved to layer 14.
					var go_enemy = UnityEngine.Object.Instantiate(prefabInfo.prefab);
					go_enemy.name = go_enemy.name + " - " + i.ToString("D2");
					go_enemy.layer = 14;
					go_enemy.SetParent(poolRoot, true);
					mObjectList.Add(go_enemy);
				}
			}

			public void Release()
			{
				if (mObjectList == null)
				{
					return;
				}

				for (int i = 0; i < mObjectList.Count; ++i)
				{
					UnityEngine.Object.Destroy(mObjectList[i]);
				}
				mObjectList.Clear();

				UnityEngine.Object.Destroy(mPoolRoot.gameObject);
			}

			public void AllocAndAttach(Transform parent)
			{
				if (mObjectList == null)
				{
					return;
				}

				// Objects are handed out in order and the index never wraps: once every object is
				// attached, further requests are ignored until DetachAll. For the 3-object pool, a
				// fourth request in one cutscene attaches nothing.
				if (mAllocIndex >= mObjectList.Count)
				{
					return;
				}

				var alloced = mObjectList[mAllocIndex];
				mAllocIndex++;

				// Passing false keeps the object's local transform values relative to the new
				// parent, so ResetLocal then works in the node's space.
				alloced.transform.SetParent(parent, false);
				alloced.transform.ResetLocal();
			}

			public void DetachAll()
			{
				if (mObjectList == null)
				{
					return;
				}

				// Every object goes back under the pool root, attached or not, and allocation
				// restarts at index 0. FreeAllEnemy calls this from PostProcess, so each cutscene
				// starts with a full pool.
				for (int i = 0; i < mObjectList.Count; ++i)
				{
					mObjectList[i].transform.SetParent(mPoolRoot, false);
					mObjectList[i].transform.ResetLocal();
				}

				mAllocIndex = 0;
			}
		}


		/// <summary>
		/// SP演出用のカットシーンデータ
		/// </summary>
		private class SpshCutData
		{
			/// <summary>
			/// 個人SP演出用
			/// </summary>
			public CutSceneData single;
			/// <summary>
			/// 2人奥義演出用
			/// </summary>
			public CutSceneData multi;
			/// <summary>
			/// プレイヤーの2人奥義用アニメーションコントローラ
			/// </summary>
			public RuntimeAnimatorController rac;
		}

		/// <summary>
		/// Playback state for one slot. Awake creates two instances; PlayEvent fills one, the
		/// animator callbacks update its time and frame, and the slot stops playing once frame
		/// reaches frameLength or Stop is called.
		/// </summary>
		private class PlayInfo
		{
			/// <summary>
			/// 演出用の時間
			/// </summary>
			public float time;
			/// <summary>
			/// 演出用フレーム
			/// </summary>
			public int frame;
			/// <summary>
			/// 演出用のフレームの上限
			/// </summary>
			public int frameLength;
			/// <summary>
			/// 演出中
			/// </summary>
			public bool isPlaying;
			/// <summary>
			/// 演出開始時間
			/// </summary>
			public float playStartTime;
			/// <summary>
			/// 開始ディレイ
			/// </summary>
			public float delay;
			/// <summary>
			/// 演出に使用するカメラのID
			/// </summary>
			public ShCutSceneCamera.CameraId cameraId;
			/// <summary>
			/// 演出の情報
			/// </summary>
			public CutSceneObject cutscene;
			/// <summary>
			/// 演出データ
			/// </summary>
			public CutSceneData cutSceneData;
			/// <summary>
			/// イベント経過時間
			/// </summary>
			public float eventElasedTime;
			/// <summary>
			/// 演出終了時に呼び出すデリゲート
			/// </summary>
			public Action<PlayInfo> onPlayInfoEnd;
			/// <summary>
			/// 前回鳴らした奥義SeのFrame
			/// </summary>
			public int prevShotSeFrame;

			/// <summary>
			/// Id
			/// </summary>
			public int id;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="id_"></param>
			public PlayInfo(int id_)
			{
				id = id_;
			}

			public void Start(
				CutSceneObject cso_,
				ShCutSceneCamera.CameraId camId,
				Action<Animator, AnimatorStateInfo, int> onEnter,
				Action<Animator, AnimatorStateInfo, int> onUpdate,
				string animStateName = "Take 001"
				)
			{
				time = 0f;
				frame = 0;

				// -1 cannot equal any frame computed from a non-negative time, so the first
				// se_shot event of a play always sounds.
				prevShotSeFrame = -1;

				playStartTime = ShTimeBehaviour.time;
				isPlaying = true;

				cameraId = camId;
				cutscene = cso_;
				cutscene.Start(onEnter, onUpdate, animStateName);
			}
			public void Stop()
			{
				// isPlaying is cleared even when no cutscene was ever started, so StopCurrentInfo
				// can call this on both slots whether or not they were used.
				isPlaying = false;
				if (cutscene == null)
				{
					return;
				}
				cutscene.Disable();
			}

			public void DebugDisplay()
			{
			}
		}

		/// <summary>
		/// Links a player placed in a cutscene slot with the transform it had in the game, so
		/// ReleaseAllActor can move the model back there. animPlayCount makes the first ch_play
		/// event jump straight into a state and later ones cross-fade.
		/// </summary>
		class Actor
		{
			/// <summary>
			/// プレイヤー
			/// </summary>
			public ShPlayer player;
			/// <summary>
			/// インゲームでの原点
			/// </summary>
			public Transform rootByGameSide;
			/// <summary>
			/// アニメーション再生回数
			/// </summary>
			public int animPlayCount;
			/// <summary>
			/// 表示中
			/// </summary>
			public bool displayed;


			public Actor(ShPlayer p, Transform root)
			{
				player = p;
				rootByGameSide = root;
				animPlayCount = 0;
				displayed = true;
			}

			public void SetDisplay(bool _displayed)
			{
				displayed = _displayed;
				// Mesh, flying unit and weapon are switched together, so a hidden actor shows none
				// of them.
				player.SetDisplayMesh(_displayed);
				player.SetDisplayFlyUnit(_displayed);
				player.SetDisplayWeapon(_displayed);
			}

			public void Release()
			{
				// Release makes the actor visible again before handing the player back to battle,
				// which undoes any ch_disp event that hid it.
				SetDisplay(true);
				player.CutSceneToBattle();
			}
		}

		/// <summary>
		/// カットシーンのステートが変更した際のデータ
		/// </summary>
		public class CutSceneFrameData
		{
			/// <summary>
			/// The default value of a frameEvent field is ChrNode (0). Script lines such as endstop
			/// and capture only set a flag, yet their entry is still added with that default, and
			/// neither dispatch switch has a ChrNode case.
			/// </summary>
			public enum FrameEvent : int
			{
				/// <summary>
				/// ノードにプレイヤーを設定する
				/// </summary>
				ChrNode = 0,
				/// <summary>
				/// ノードに敵を設定する
				/// </summary>
				EneNode,
				/// <summary>
				/// Binds a range of enemy nodes to one pool in a single line; PlayEvent handles it
				/// only at setup, for negative frames.
				/// </summary>
				EneNodes,
				/// <summary>
				/// 敵をアニメーションさせる
				/// </summary>
				EnePlay,
				/// <summary>
				/// 敵に値をセットする
				/// </summary>
				EneSet,
				/// <summary>
				/// プレイヤーをアニメーションさせる
				/// </summary>
				ChrPlay,
				/// <summary>
				/// プレイヤーの顔の向きを変更する
				/// </summary>
				ChrNeck,
				/// <summary>
				/// プレイヤーエフェクトを出す
				/// </summary>
				ChrFx,
				/// <summary>
				/// プレイヤーのボイスを鳴らす
				/// </summary>
				ChrVoice,
				/// <summary>
				/// Plays one voice label for every placed actor, at a volume scaled by the actor
				/// count.
				/// </summary>
				ChrVoiceAll,
				/// <summary>
				/// プレイヤーのSeを鳴らす
				/// </summary>
				ChrSe,
				/// <summary>
				/// プレイヤーの表示状態を変更する
				/// </summary>
				ChrDisplay,
				/// <summary>
				/// 画面のフェードを変更する
				/// </summary>
				Fade,
				/// <summary>
				/// カットシーンのキャプションを変更する
				/// </summary>
				Caption,
				/// <summary>
				/// カットシーン背景の設定の指定
				/// </summary>
				BG,
				/// <summary>
				/// Parents an extra model to a character node; like the other node events, it is
				/// applied only when its frame is negative.
				/// </summary>
				ExtraNode,
				/// <summary>
				/// 汎用モデル再生
				/// </summary>
				ExtraPlay,
				/// <summary>
				/// ゲームサウンドを再生させる
				/// </summary>
				SE,
				/// <summary>
				/// ゲームサウンドを再生させる(ループ再生)
				/// </summary>
				SELoopOn,
				/// <summary>
				/// ゲームサウンドのループ再生を止める
				/// </summary>
				SELoopOff,
				/// <summary>
				/// 奥義用のSeを鳴らす
				/// </summary>
				SEShot,
				/// <summary>
				/// 無効な処理
				/// </summary>
				Invalid = -1,
			}

			/// <summary>
			/// このフレームでの値が適用されるフレーム
			/// </summary>
			public int frame;
			/// <summary>
			/// イベント
			/// </summary>
			public FrameEvent frameEvent;
			/// <summary>
			/// 適用するアクター
			/// </summary>
			public int actorId;
			/// <summary>
			/// After frame event name and value is effected
			/// </summary>
			public string name;
			/// <summary>
			/// オーディオチャンネル
			/// </summary>
			public int channel;

			/// <summary>
			/// int型の引数
			/// </summary>
			public int[] intArgs = new int[4];
			/// <summary>
			/// float型の引数
			/// </summary>
			public float[] fltArgs = new float[4];
			/// <summary>
			/// 文字型の引数
			/// </summary>
			public string[] strArgs = new string[4];
		}

		/// <summary>
		/// Serializable so the inspector tables can hold it; Create builds the same shape at
		/// runtime from loaded assets. Initialize instantiates the scene prefab, parses the script
		/// into a frame-sorted event list and wraps the instance in a CutSceneObject;
		/// ResetFrameData and NextFrameData walk that list with a cursor.
		/// </summary>
		[Serializable]
		class CutSceneData
		{
			/// <summary>
			/// 演出名
			/// </summary>
			[SerializeField]
			string m_name;
			/// <summary>
			/// 演出のPrefabs
			/// </summary>
			[SerializeField]
			GameObject m_scenePrefab;
			/// <summary>
			/// Model effect prefab; CutSceneObject.Initialize instantiates it under the cut data
			/// and sets its layer to 19.
			/// </summary>
			[SerializeField]
			GameObject m_fxPrefab;
			/// <summary>
			/// 演出のイベント定義リソース
			/// </summary>
			[SerializeField]
			TextAsset m_eventScript;
			/// <summary>
			/// コマンドエフェクトの辞書
			/// </summary>
			public Dictionary<string, CommandFxInfo> dicCommandFxInfo { get; private set; }

			/// <summary>
			/// 演出データ
			/// </summary>
			public CutSceneObject cutSceneObject { get; private set; }

			/// <summary>
			/// イベントのフレームデータリスト
			/// </summary>
			List<CutSceneFrameData> mFrameDataList;
			/// <summary>
			/// 現在のフレームデータポインタ
			/// </summary>
			int mCurrentFrameDataIndex;

			/// <summary>
			/// 現在のフレームデータ
			/// </summary>
			public CutSceneFrameData currentFrameData { get; private set; }

			/// <summary>
			/// プログラムによって終わる
			/// </summary>
			public bool endByProgram { get; private set; }
			/// <summary>
			/// キャプチャする
			/// </summary>
			public bool capture { get; private set; }
			/// <summary>
			/// 背景の設定
			/// </summary>
			public int bgType { get; private set; }

			public static CutSceneData Create(
				Transform parent_,
				string name_,
				GameObject scenePrefab_,
				GameObject fxPrefab_,
				List<ShFxObject> fxList_,
				TextAsset script_
				)
			{
				var csd = new CutSceneData();
				csd.m_name = name_;
				csd.m_scenePrefab = scenePrefab_;
				csd.m_fxPrefab = fxPrefab_;
				csd.m_eventScript = script_;
				csd.Initialize(parent_);

				csd.dicCommandFxInfo = new Dictionary<string, CommandFxInfo>();
				// Keys are the effect objects' names, so two particle prefabs with the same name
				// throw in Add; each entry pairs the name with the component itself.
				for (int i = 0; i < fxList_.Count; ++i)
				{
					CommandFxInfo info = new CommandFxInfo();
					info.name = fxList_[i].name;
					info.prefab = fxList_[i];
					csd.dicCommandFxInfo.Add(info.name, info);
				}

				return csd;
			}

			/// <summary>
			/// 初期化
			/// </summary>
			/// <param name="dataParent">データの親</param>
			public void Initialize(Transform dataParent)
			{
				// With no scene prefab nothing is built: cutSceneObject and the frame list stay
				// null, so such data must not be passed to PlayEvent.
				if (null == m_scenePrefab)
				{
					return;
				}

				endByProgram = false;
				capture = false;

				mFrameDataList = new List<CutSceneFrameData>(64);

				// The instance is parented under the data root and hidden; CutSceneObject.Start
				// activates it when it is played.
				GameObject sceneData = (UnityEngine.Object.Instantiate(m_scenePrefab) as GameObject);

				sceneData.transform.SetParent(dataParent);
				sceneData.SetActive(false);

				// The script is parsed before the cut object is created, and ResetFrameData then
				// points the cursor at the earliest event.
				ParseEventScript();

				cutSceneObject = new CutSceneObject();
				cutSceneObject.Initialize(m_name, null, sceneData, m_fxPrefab);
				ResetFrameData();
			}

			public void Destroy()
			{
				if (cutSceneObject == null)
				{
					return;
				}
				UnityEngine.Object.Destroy(cutSceneObject.cutData);
			}

			/// <summary>
			/// イベントスクリプトを解析します
			/// </summary>
			void ParseEventScript()
			{
				if (null == m_eventScript)
				{
					return;
				}

				// Each line is "frame, event, args..." split on commas, with every space removed
				// from every field; a line with fewer than two fields is skipped. For example,
				// "45, fade, 1, 15" becomes frame 45, event Fade, type 1 and 15 frames, which is
				// 0.5 s.
				var stringReader = new StringReader(m_eventScript.text);

				// Peek returns -1 at the end of the text, which ends the loop.
				while (stringReader.Peek() > 0)
				{
					string readed = stringReader.ReadLine();
					string[] splits = readed.Split(new char[] { ',' });

					if (splits.Length <= 1)
					{
						continue;
					}

					for (int i = 0; i < splits.Length; ++i)
					{
						splits[i] = splits[i].Replace(" ", string.Empty);
					}

					CutSceneFrameData fd = new CutSceneFrameData();
					// ParseInt falls back to 0 for unreadable text, so a line with a bad frame
					// number is scheduled at frame 0 rather than rejected.
					fd.frame = ParseInt(splits[0]);
					string eventName = splits[1];
					// Unknown event names null the entry so it is dropped; "play" and "neck" are
					// accepted as aliases of ch_play and ch_neck.
					if (eventName == "ch_node")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrNode;
						ParseChNode(fd, splits);
					}
					else if (eventName == "en_node")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.EneNode;
						ParseEneNode(fd, splits);
					}
					else if (eventName == "en_nodes")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.EneNodes;
						ParseEneNodes(fd, splits);
					}
					else if (eventName == "en_play")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.EnePlay;
						ParseEnePlay(fd, splits);
					}
					else if (eventName == "en_set")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.EneSet;
						ParseEneSet(fd, splits);
					}
					else if (eventName == "ch_play" || eventName == "play")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrPlay;
						ParseChPlay(fd, splits);
					}
					else if (eventName == "ch_neck" || eventName == "neck")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrNeck;
						ParseChNeck(fd, splits);
					}
					else if (eventName == "ch_fx")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrFx;
						ParseChFx(fd, splits);
					}
					else if (eventName == "ch_voice")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrVoice;
						ParseChVoice(fd, splits);
					}
					else if (eventName == "ch_voice_all")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrVoiceAll;
						ParseChVoiceAll(fd, splits);
					}
					else if (eventName == "ch_disp")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrDisplay;
						ParseChDisplay(fd, splits);
					}
					else if (eventName == "fade")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.Fade;
						ParseFade(fd, splits);
					}
					else if (eventName == "cap")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.Caption;
						ParseCaption(fd, splits);
					}
					else if (eventName == "endstop")
					{
						// Sets endByProgram for the whole data. Co_Play and EndEvent then leave
						// the slots playing instead of calling End and StopCurrentInfo, and only
						// isPlaying is cleared.
						endByProgram = true;
					}
					else if (eventName == "bg")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.BG;
						ParseBG(fd, splits);
					}
					else if (eventName == "capture")
					{
						capture = true;
					}
					else if (eventName == "ex_node")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ExtraNode;
						ParseExNode(fd, splits);
					}
					else if (eventName == "ex_play")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ExtraPlay;
						ParseExPlay(fd, splits);
					}
					else if (eventName == "ch_se")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.ChrSe;
						ParseChrSE(fd, splits);
					}
					else if (eventName == "se")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.SE;
						ParseSE(fd, splits);
					}
					else if (eventName == "se_loop_on")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.SELoopOn;
						ParseSELoopOn(fd, splits);
					}
					else if (eventName == "se_loop_off")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.SELoopOff;
						ParseSELoopOff(fd, splits);
					}
					else if(eventName == "se_shot")
					{
						fd.frameEvent = CutSceneFrameData.FrameEvent.SEShot;
						ParseSEShot(fd, splits);
					}
					else
					{
						fd = null;
					}
					if (fd != null)
					{
						mFrameDataList.Add(fd);
					}
				}

				// Entries are then sorted by frame, so the cursor can stop at the first event
				// later than the current frame. List.Sort is not stable, so two events on the same
				// frame are not guaranteed to keep their file order.
				stringReader.Close();

				//フレーム数でソート
				mFrameDataList.Sort((CutSceneFrameData a, CutSceneFrameData b) => { return a.frame - b.frame; });
			}

			/// <summary>
			/// 背景
			/// </summary>
			void ParseBG(CutSceneFrameData fd, string[] splits)
			{
				// Three integers. PlayEvent uses only the third, the texture index, and the PvP
				// parser reads the same field.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
				fd.intArgs[2] = ParseInt(splits[4]); //背景Tex
			}

			/// <summary>
			/// キャプション
			/// </summary>
			void ParseCaption(CutSceneFrameData fd, string[] splits)
			{
				// Field 2 is the window type. With no field 3, the actor id is set to -2, which
				// OnFrameEvent_Caption treats as the pending user caption. Otherwise, for
				// non-emergency windows, field 3 is the actor id, or -1 for a mob line, and field
				// 4 is the message label, read whenever the id is -1 or more.
				fd.intArgs[0] = ParseInt(splits[2]);
				if(3 >= splits.Length)
				{
					fd.intArgs[1] = -2;
					return;
				}
				if (fd.intArgs[0] != CAPTION_WINDOW_TYPE_EMERGENCY)
				{
					fd.intArgs[1] = ParseInt(splits[3]);
					if (-1 <= fd.intArgs[1])
					{
						fd.strArgs[0] = splits[4];
					}
				}
			}

			/// <summary>
			/// フェード
			/// </summary>
			void ParseFade(CutSceneFrameData fd, string[] splits)
			{
				// Field 3 is a duration in frames converted to seconds at 30 fps; 45 gives 1.5 s.
				// Only type 2 reads an alpha, given as a percentage in field 4 (60 gives 0.6), and
				// defaults to 1 when the field is missing.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.fltArgs[0] = ParseInt(splits[3]);
				fd.fltArgs[0] /= CUTSCENE_FPS;
				if (fd.intArgs[0] == 2)
				{
					if (splits.Length > 4)
					{
						fd.fltArgs[1] = ParseInt(splits[4]) / 100f;
					}
					else
					{
						fd.fltArgs[1] = 1f;
					}
				}
			}
			/// <summary>
			/// 敵再生
			/// </summary>
			void ParseEnePlay(CutSceneFrameData fd, string[] splits)
			{
				// The enemy index into the borrowed-enemy dictionary, then the animation state
				// name.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.strArgs[0] = splits[3];
			}
			/// <summary>
			/// 敵セット
			/// </summary>
			void ParseEneSet(CutSceneFrameData fd, string[] splits)
			{
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
			}

			/// <summary>
			/// プレイヤー再生
			/// </summary>
			void ParseChPlay(CutSceneFrameData fd, string[] splits)
			{
				// Defaults are no offset and a 0.2 s cross-fade. Five fields add an offset, and
				// six add offset and cross-fade, both in frames divided by 30: "0, ch_play, 1,
				// run, 6, 3" starts state run for actor 1 at 0.2 s with a 0.1 s fade. Any other
				// field count keeps the defaults.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.strArgs[0] = splits[3];
				fd.fltArgs[0] = 0f;/*offset*/
				fd.fltArgs[1] = 0.2f;/*CrossFadeTime*/
				switch (splits.Length)
				{
				case 5:
					fd.fltArgs[0] = (float)ParseInt(splits[4]);
					fd.fltArgs[0] /= CUTSCENE_FPS;
					break;
				case 6:
					fd.fltArgs[1] = (float)ParseInt(splits[5]);
					fd.fltArgs[1] /= CUTSCENE_FPS;
					fd.fltArgs[0] = (float)ParseInt(splits[4]);
					fd.fltArgs[0] /= CUTSCENE_FPS;
					break;
				default:
					break;
				}
			}

			/// <summary>
			/// プレイヤーエフェクト
			/// </summary>
			void ParseChFx(CutSceneFrameData fd, string[] splits)
			{
				// Fields are actor, switch and effect id; only switch 1 also reads the effect name
				// and the node to attach it to, and OnFrameEvent_CharacterFx treats switch 0 as
				// removal.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
				fd.intArgs[2] = ParseInt(splits[4]);
				if (fd.intArgs[1] == 1)
				{
					fd.strArgs[0] = splits[5];
					fd.strArgs[1] = splits[6];
				}
			}
			/// <summary>
			/// プレイヤーボイス
			/// </summary>
			void ParseChVoice(CutSceneFrameData fd, string[] splits)
			{
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.strArgs[0] = splits[3]; //ビット数が異なるので文字指定
			}

			void ParseChVoiceAll(CutSceneFrameData fd, string[] splits)
			{
				fd.name = splits[2];
			}

			/// <summary>
			/// プレイヤー表示
			/// </summary>
			void ParseChDisplay(CutSceneFrameData fd, string[] splits)
			{
				// The actor goes into actorId rather than intArgs[0]; the display flag goes into
				// intArgs[0], and any positive value shows the actor.
				fd.actorId = ParseInt(splits[2]);
				fd.intArgs[0] = ParseInt(splits[3]);
			}
			/// <summary>
			/// プレイヤー視線
			/// </summary>
			void ParseChNeck(CutSceneFrameData fd, string[] splits)
			{
				// Field 3 is parsed as an integer and fields 4 and 5 as floats, with field 4
				// negated. OnFrameEvent_CharacterNeck passes them to SetDirectAngle in the order
				// fltArgs[1], fltArgs[0], fltArgs[2].
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.fltArgs[0] = (float)ParseInt(splits[3]);
				fd.fltArgs[1] = 0f;
				fd.fltArgs[2] = 0f;
				switch (splits.Length)
				{
				case 5:
					fd.fltArgs[1] = -ParseFloat(splits[4]);
					break;
				case 6:
					fd.fltArgs[1] = -ParseFloat(splits[4]);
					fd.fltArgs[2] = +ParseFloat(splits[5]);
					break;
				default:
					break;
				}

			}

			//--------------------------------------------------------
			// ノードの設定
			//--------------------------------------------------------

			/// <summary>
			/// プレイヤーノード
			/// </summary>
			void ParseChNode(CutSceneFrameData fd, string[] splits)
			{
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
				fd.intArgs[2] = ParseInt(splits[4]);
			}
			/// <summary>
			/// 敵ノード
			/// </summary>
			void ParseEneNode(CutSceneFrameData fd, string[] splits)
			{
				// Type 2 needs no field 4 because StandbyEnemyNode then takes the boss id from the
				// mission. For type 0, field 4 is the pool index; for other types it is a boss id.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
				if (fd.intArgs[1] != 2)
				{
					fd.intArgs[2] = ParseInt(splits[4]);
				}
			}
			void ParseEneNodes(CutSceneFrameData fd, string[] splits)
			{
				// Four integers: the first node, the end node (exclusive), a selector, and a pool
				// index that StandbyEnemyNodes reads only when the selector is 0.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
				fd.intArgs[2] = ParseInt(splits[4]);
				fd.intArgs[3] = ParseInt(splits[5]);
			}

			//--------------------------------------------------------
			// 拡張モデルの設定
			//--------------------------------------------------------

			/// <summary>
			/// 汎用ノード
			/// </summary>
			void ParseExNode(CutSceneFrameData fd, string[] splits)
			{
				// The extra model slot (0 or 1) and the index of the character node to parent it
				// to.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.intArgs[1] = ParseInt(splits[3]);
			}

			/// <summary>
			/// 汎用モデル再生
			/// </summary>
			void ParseExPlay(CutSceneFrameData fd, string[] splits)
			{
				// The target (5 or 6 in OnFrameEvent_ExtraPlayAnim) and the state name.
				fd.intArgs[0] = ParseInt(splits[2]);
				fd.strArgs[0] = splits[3];
			}

			/// <summary>
			/// SE再生
			/// </summary>
			void ParseSE(CutSceneFrameData fd, string[] splits)
			{
				fd.name = splits[2];
			}
			/// <summary>
			/// ループSE再生開始
			/// </summary>
			void ParseSELoopOn(CutSceneFrameData fd, string[] splits)
			{
				// A sound name and a channel; the play slot id is subtracted from the channel when
				// the sound plays.
				fd.name = splits[2];
				fd.channel = ParseInt(splits[3]);
			}
			/// <summary>
			/// ループSE再生終了
			/// </summary>
			void ParseSELoopOff(CutSceneFrameData fd, string[] splits)
			{
				fd.channel = ParseInt(splits[2]);
			}

			/// <summary>
			/// 奥義のSeを再生する
			/// </summary>
			void ParseSEShot(CutSceneFrameData fd, string[] splits)
			{
				fd.actorId = ParseInt(splits[2]);
			}

			/// <summary>
			/// プレイヤーSeを再生する
			/// </summary>
			void ParseChrSE(CutSceneFrameData fd, string[] splits)
			{
				fd.actorId = ParseInt(splits[2]);
				fd.name = splits[3];
			}

			/// <summary>
			/// 文字列を実数に変換
			/// </summary>
			float ParseFloat(string txt)
			{
				float d;
				// TryParse leaves d at 0 on failure, so bad numbers read as 0 instead of throwing.
				float.TryParse(txt, out d);
				return d;
			}
			/// <summary>
			/// 文字列を整数に変換
			/// </summary>
			int ParseInt(string txt)
			{
				int d;
				int.TryParse(txt, out d);
				return d;
			}

			/// <summary>
			/// フレームポインタをリセットする
			/// </summary>
			public void ResetFrameData()
			{
				// Rewinds to the earliest event; PlayEvent calls this each time, so the same data
				// can be replayed.
				mCurrentFrameDataIndex = 0;
				NextFrameData();
			}

			/// <summary>
			/// 次のフレームデータ
			/// </summary>
			public void NextFrameData()
			{
				// currentFrameData becomes null once the list is used up, which UpdateEvent and
				// the setup loop in PlayEvent use as their stop condition.
				if (mCurrentFrameDataIndex >= mFrameDataList.Count)
				{
					currentFrameData = null;
					return;
				}
				currentFrameData = mFrameDataList[mCurrentFrameDataIndex];
				++mCurrentFrameDataIndex;
			}

		}

		/// <summary>
		/// Wraps one instantiated cut data object. It finds the named camera, background, character
		/// and enemy nodes once, starts its Animator and sets its speed, and copies the camera and
		/// background nodes onto the real camera and background on each update.
		/// </summary>
		class CutSceneObject
		{
			/// <summary>
			/// カットシーンデータのオブジェクト
			/// </summary>
			public GameObject cutData;
			/// <summary>
			/// カットシーン用エフェクトオブジェクト
			/// </summary>
			public GameObject fxObject;

			/// <summary>
			/// プレイヤー基底座標
			/// </summary>
			public List<Transform> characterTformList;
			/// <summary>
			/// エネミー基底座標
			/// </summary>
			public List<Transform> enemyTformList;

			/// <summary>
			/// 背景座標
			/// </summary>
			Transform mTformBG;
			/// <summary>
			/// カメラ向き
			/// </summary>
			Transform mTformCameraAngle;
			/// <summary>
			/// カメラ座標
			/// </summary>
			Transform mTformCameraTrans;
			/// <summary>
			/// Animator
			/// </summary>
			Animator mAnimator;

			public void Initialize(string name_, Transform rootTform, GameObject data, GameObject fxPrefab_)
			{

				cutData = data;
				mAnimator = data.GetComponent<Animator>();
				data.SetActive(false);
				// Only a non-null root renames and reparents the data; CutSceneData passes null
				// because it has already parented the instance.
				if (null != rootTform)
				{
					data.name = name_;
					data.transform.SetParent(rootTform, false);
				}

				fxObject = null;
				if(null != fxPrefab_)
				{
					// The effect object is parented with its local values kept and moved to layer
					// 19 recursively; PlayEvent sets the layer again for each play slot.
					fxObject = UnityEngine.Object.Instantiate(fxPrefab_) as GameObject;
					fxObject.transform.SetParent(cutData.transform, false);
					Utility.SetLayerRecursively(fxObject, 19);
				}

				InitializeTform();
				InitializeCharacter();
				InitializeEnemy();
			}

			void InitializeCharacter()
			{
				characterTformList = null;
				// Looks for "ch_0" to "ch_9" under the "ch" node, so the list always has ten
				// entries, with null for missing nodes; with no "ch" node the list stays null.
				// StandbyCharacterActor places actor slot i on node i.
				GameObject ch = Utility.SearchGameObjectRecursively("ch", cutData.transform);
				if (null == ch)
				{
					return;
				}

				characterTformList = new List<Transform>(10);
				for (int i = 0; i < 10; ++i)
				{
					string chName = string.Format("ch_{0}", i);
					Transform ch0 = Utility.SearchComponentRecursively<Transform>(chName, ch.transform);
					characterTformList.Add(ch0);
				}
			}
			void InitializeEnemy()
			{
				enemyTformList = null;
				// Enemy nodes are the direct children of "enemy" in hierarchy order, so script
				// enemy indices follow sibling order; no such node, or no children, leaves the
				// list null.
				Transform enemy = Utility.SearchComponentRecursively<Transform>("enemy", cutData.transform);
				if (null == enemy)
				{
					return;
				}
				if (enemy.childCount == 0)
				{
					return;
				}
				enemyTformList = new List<Transform>(enemy.childCount);
				for (int i = 0; i < enemy.childCount; ++i)
				{
					enemyTformList.Add(enemy.GetChild(i));
				}
			}

			void InitializeTform()
			{
				mTformBG = null;
				mTformCameraAngle = null;
				mTformCameraTrans = null;
				// Each node is optional: without both camera nodes UpdateCamera does nothing, and
				// without the background node UpdateBG does nothing.
				GameObject go_bg = Utility.SearchGameObjectRecursively("bg_transform", cutData.transform);
				if (null != go_bg)
				{
					mTformBG = go_bg.transform;
				}
				GameObject go_cam = Utility.SearchGameObjectRecursively("cam_angle", cutData.transform);
				if (null != go_cam)
				{
					mTformCameraAngle = go_cam.transform;
				}
				GameObject go_cam_t = Utility.SearchGameObjectRecursively("cam_transform", cutData.transform);
				if (null != go_cam_t)
				{
					mTformCameraTrans = go_cam_t.transform;
				}
			}

			string GetStringValue(System.Text.RegularExpressions.Match m, string key)
			{
				return m.Groups[key].Value;
			}
			int GetIntValue(System.Text.RegularExpressions.Match m, string key)
			{
				// Reads a named group from a regex match; an empty or non-numeric group gives 0.
				string text = m.Groups[key].Value;
				int val = 0;
				int.TryParse(text, out val);
				return val;
			}

			/// <summary>
			/// 用意された情報に基づいて演出を開始します
			/// </summary>
			public void Start(
				Action<Animator, AnimatorStateInfo, int> onEnter,
				Action<Animator, AnimatorStateInfo, int> onUpdate,
				string animStateName = "Take 001"
				)
			{
				// An Animator on an inactive object cannot play, so the object is activated first.
				// Update(0) applies the first pose at once instead of waiting for the next frame,
				// and the speed comes from the static SPEED.
				cutData.SetActive(true);
				mAnimator.Play(animStateName);
				mAnimator.speed = SPEED;
				mAnimator.Update(0);

				// The state machine behaviour on the controller receives this slot's enter and
				// update callbacks, which count frames and fire script events for this play.
				var behaviour = mAnimator.GetBehaviour<AppStateMachineBehaviour>();
				behaviour.onStateEnter = onEnter;
				behaviour.onStateUpdate = onUpdate;
			}

			public void SetSpeed(float speed)
			{
				mAnimator.speed = speed;
			}

			public void UpdateCamera(PlayInfo pi, ShCutSceneCamera cutCam)
			{
				if ((null == mTformCameraAngle) || (null == mTformCameraTrans))
				{
					return;
				}

				// The x position of the angle node, times 100, is read as an angle in degrees and
				// turned into a vertical field of view by scaling the tangent of its half-angle by
				// 2/3. For x = 0.9 this gives 90 degrees, tan 45 = 1, and atan(2/3) ≈ 33.7, so the
				// field of view is about 67.4 degrees.
				float angleX = (mTformCameraAngle.position.x * 100f);
				//ラジアン変換
				float xRL = (Mathf.PI / 180f) * Mathf.Abs(angleX);
				float fovY = 2f * Mathf.Atan((2f / 3f) * Mathf.Tan(xRL / 2f));
				//degree変換
				float fovYDeg = (180f / Mathf.PI) * fovY;

				cutCam.SetFOV(pi.cameraId, fovYDeg);
				cutCam.SetTransform(pi.cameraId, mTformCameraTrans);
			}

			public void UpdateBG(Transform mayaTform)
			{
				if (null == mTformBG)
				{
					return;
				}
				// The animated node's world position and rotation are written as local values of
				// the background, while scale is copied local to local.
				mayaTform.localPosition = mTformBG.position;
				mayaTform.localRotation = mTformBG.rotation;
				mayaTform.localScale = mTformBG.localScale;
			}

			/// <summary>
			/// 演出データを非表示にします
			/// </summary>
			public void Disable()
			{
				if (null == cutData)
				{
					return;
				}
				if (true == cutData.activeSelf)
				{
					cutData.SetActive(false);
				}
			}
		}

		#endregion


		/// <summary>
		/// アクターにするプレイヤー一覧を返すデリゲート
		/// </summary>
		public Func<List<ShPlayer>> getActorPlayerList { get; set; }

		/// <summary>
		/// 手動で割り当てたアクター
		/// </summary>
		List<ShPlayer>	mManualActorList  = new List<ShPlayer>();

		public void ClearManualActor()
		{
			mManualActorList.Clear();
		}

		public void AddManualActor(ShPlayer player)
		{
			mManualActorList.Add(player);
		}

		/// <summary>
		/// アクターを追加する
		/// </summary>
		void AddActor(ShPlayer player, int index)
		{
			// An occupied slot is never replaced, so callers empty the slots first, with
			// ResetActors or ReleaseAllActor, when they want a new player there; a null player
			// leaves the slot empty.
			if (mActorList[index] != null)
			{
				return;
			}

			if (null == player)
			{
				mActorList[index] = null;
			}
			else
			{
				mActorList[index] = new Actor(player, player.transform);
			}
		}

		/// <summary>
		/// アクターを設定する
		/// </summary>
		void SetActor(ShPlayer player, int index)
		{
			// Overwrites the slot unconditionally and reads player.transform, so player must not
			// be null.
			mActorList[index] = new Actor(player, player.transform);
		}

		/// <summary>
		/// アクターをクリアする
		/// </summary>
		void ResetActors()
		{
			for (int i = 0; i < mActorList.Count; ++i)
			{
				mActorList[i] = null;
			}
		}

		/// <summary>
		/// アクターを退避する
		/// </summary>
		void PushActorList()
		{
			// Copies the references into the stack list, and PopActorList copies them back. This
			// lets the double shot rebuild the slots and still restore the combination scene's set
			// for PostProcess.
			for (int i = 0; i < mActorList.Count; ++i)
			{
				mStackActorList[i] = mActorList[i];
			}
		}

		/// <summary>
		/// 退避したアクターを戻す
		/// </summary>
		void PopActorList()
		{
			for (int i = 0; i < mActorList.Count; ++i)
			{
				mActorList[i] = mStackActorList[i];
			}
		}

		/// <summary>
		/// カットシーン開始前の処理
		/// </summary>
		void PreProcess()
		{
			// Resets per-cutscene state (the skip step and the ended and skipped flags) and
			// empties every actor slot before any actor is attached. It then pauses mission
			// events, switches the player, UI and background controllers into cutscene mode, and
			// kills running effects. Setting isEnd to false here is what lets End run PostProcess
			// again.
			mSkipStep = 0;
			isEnd = false;
			isPlaying = true;
			skipped = false;
			m_cameraCtrl.PreProcess();
			ResetActors();
			ShMissionEventController.Instance.Pause(true);
			ShScene.Instance.Pause(false);
			ShPlayerController.Instance.StartCutScene();
			ShUIController.Instance.StartCutScene();
			ShBgController.Instance.PushModelDisplayInfo();
			ShBgController.Instance.AttachToCutScene();
			LanbeTix.SingletonBehaviour<ShFxController>.Instance.KillAll();
		}

		/// <summary>
		/// カットシーン終了後の処理
		/// </summary>
		void PostProcess()
		{
			// Restores the game: the cutscene root is hidden and the in-game root shown, enemies
			// return to their pools, actors return to their game parents, controllers leave
			// cutscene mode, and both play slots stop. FreeAllEnemy needs the pools created by
			// Standby.
			DisableBackground();
			StopLoopSE(-1);
			ShScreenCapture.Instance.SetDisplay(false, true, true);
			m_inGameRoot.SetActive(true);
			m_sceneRoot.SetActive(false);
			FadeClear(0f);
			m_cameraCtrl.PostProcess();
			FreeAllEnemy();
			ReleaseAllActor();
			ShPlayerController.Instance.EndCutScene();
			LanbeTix.SingletonBehaviour<ShFxController>.Instance.KillAll();
			ShBgController.Instance.PopModelDisplayInfo();
			ShBgController.Instance.DetachFromCutScene();
			ShUIController.Instance.EndCutScene();
			ShMissionEventController.Instance.Pause(false);
			StopCurrentInfo();
			isPlaying = false;

			if (endPostprocessCallback != null)
			{
				// The callback is cleared before it is invoked, so it runs once and can register a
				// new callback for the next cutscene.
				var tmp = endPostprocessCallback;
				endPostprocessCallback = null;
				tmp();
			}
		}

		/// <summary>
		/// キャラクターを配置する
		/// </summary>
		/// <param name="limit">配置する最大数</param>
		void AttachActors(int limit = 5)
		{
			List<ShPlayer> list;
			
			// Actors come from the getActorPlayerList delegate if set, then the manual list, then
			// the living players. Up to limit slots are filled in list order; a null entry leaves
			// its slot empty, so the nulls from SetupFormActors become gaps.
			if (getActorPlayerList != null)
			{
				list = getActorPlayerList();
			}
			else if (mManualActorList.IsEmpty() == false)
			{
				list = mManualActorList;
			}
			else
			{
				list = ShPlayerController.Instance.GetLivingPlayerList();
			}

			if (list.Count < limit)
			{
				limit = list.Count;
			}

			for (int i = 0; i < limit; ++i)
			{
				AddActor(list[i], i);
			}
		}
		
		public void OnEvent_CutScene(List<int> iargs)
		{
			// iargs[0] is cast straight to a CommonSceneID, which then indexes
			// m_cutSceneDataTable.
			CommonSceneID sceneId = (CommonSceneID)iargs[0];
			Play(sceneId);
		}

		public bool OnEvent_Intermediate()
		{
			return PlayIntermediate();
		}

		CutSceneData GetLoadedData(string sceneName)
		{
			// Registered names carry the "scene_" prefix, so callers pass the bare name; an
			// unknown name returns null.
			var sceneKey = "scene_" + sceneName;
			if (!mCutSceneDic.ContainsKey(sceneKey))
			{
				return null;
			}
			var csd = mCutSceneDic[sceneKey];
			return csd;
		}

		public void PlayLoadData(string sceneName)
		{
			var csd = GetLoadedData(sceneName);
			StartCoroutine(Co_Play(CommonSceneID.Invalid, csd));
		}

		public void Play(CommonSceneID scnId)
		{
			// isPlaying is set here, before the coroutine starts, and Result_00 is the only scene
			// that cannot be skipped.
			isPlaying = true;

			//それぞれのシーンごとに、スキップ許可の設定追加
			switch(scnId)
			{
			case CommonSceneID.Result_00:
				enableSkip = false;
				break;
			default:
				enableSkip = true;
				break;
			}

			StartCoroutine(Co_Play(scnId));
		}

		CommonSceneID mSceneID;

		IEnumerator Co_Play(CommonSceneID scnId, CutSceneData csd = null)
		{
			// A non-null csd takes priority; otherwise scnId selects the table entry. After the
			// wait, data marked endByProgram leaves playback and post-processing to a later End
			// call, and playedCallback runs once either way.
			mSceneID = scnId;

			ShMissionEventController.Instance.Pause(true);

			PreProcess();

			AttachActors();

			// Culling mask with bits 19, 16, 14 and 13 set. Bit 14 matches the layer given to
			// pooled enemies and bit 19 the layer of slot 0's cut effects.
			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 16) | (1 << 14) | (1 << 13));

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);

			if (csd != null)
			{
				PlayEvent(csd);
			}
			else
			{
				PlayEvent(mSceneID);
			}

			while (IsPlayingEvent())
			{
				yield return null;
			}

			EndEvent();

			// Only play slot 0's data decides here; the same flag also made EndEvent keep the
			// slots playing.
			if (mPlayInfoList[0].cutSceneData.endByProgram)
			{
				isPlaying = false;
			}
			else
			{
				End();
			}

			if(playedCallback != null)
			{
				playedCallback();
				playedCallback = null;
			}

			Exit();
		}

		public bool isEX
		{
			get
			{
				// Demo ids of 1000 and above select loaded data. Id 1012 gives exId 12 and the
				// scene names "btex_0012_d_00" and "btex_0012_d_01".
				if (1000 <= ShMissionEventController.Instance.intermediateDemoId)
				{
					return true;
				}
				return false;
			}
		}
		public int exId
		{
			get { return ShMissionEventController.Instance.intermediateDemoId - 1000; }
		}
		public string exStartName { 
			get { return string.Format("btex_{0:D4}_d_00", this.exId); } 
		}
		public string exResultName { 
			get { return string.Format("btex_{0:D4}_d_01", this.exId); }
		}

		/// <summary>
		/// 戦闘開始デモを演出する
		/// </summary>
		public void PlayBattleStart()
		{
			// The loaded-data path uses whatever actor source is current, while the table path
			// first rebuilds the manual actor list in formation order.
			if (this.isEX)
			{
				PlayLoadData(this.exStartName);
			}
			else
			{
				SetupFormActors();
				Play(CommonSceneID.Start_00);
			}
		}

		/// <summary>
		/// 戦闘終了デモを演出する
		/// </summary>
		public void PlayResult()
		{
			if (this.isEX)
			{
				PlayLoadData(this.exResultName);
			}
			else
			{
				SetupFormActors();
				Play(CommonSceneID.Result_00);
			}
		}


		/// <summary>
		/// 結果画面の為のフォーメーションの並び
		/// </summary>
		private static int[] s_resultActorTable = { 3, 1, 0, 2, 4 };

		/// <summary>
		/// Places each living player at its formLineId (0 to 4), packs slots 3 and 4 and then slots
		/// 1 and 0 toward slot 2 so the group is centred, and reorders through s_resultActorTable.
		/// With players only at 0 and 4, packing gives [-, P0, P4, -, -], and the result is [P4,
		/// P0, -, -, -].
		/// </summary>
		List<ShPlayer> MakeFormActorList()
		{
			var formActorList = new List<ShPlayer>(5);

			for (int i = 0; i < 5; ++i)
			{
				formActorList.Add(null);
			}

			ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) =>
			{
				// formLineId must be 0 to 4; if two players share an id, only the later one is
				// kept.
				formActorList[p.formLineId] = p;
			});

			for (int i = 3; i <= 4; ++i)
			{
				if (formActorList[i] == null)
				{
					continue;
				}

				for (int tmp = i; tmp > 2; --tmp)
				{
					if (formActorList[tmp - 1] == null)
					{
						formActorList[tmp - 1] = formActorList[tmp];
						formActorList[tmp] = null;
					}
				}
			}

			for (int i = 1; i >= 0; --i)
			{
				if (formActorList[i] == null)
				{
					continue;
				}

				for (int tmp = i; tmp < 2; ++tmp)
				{
					if (formActorList[tmp + 1] == null)
					{
						formActorList[tmp + 1] = formActorList[tmp];
						formActorList[tmp] = null;
					}
				}
			}

			var retList = new List<ShPlayer>(5);
			for (int i = 0; i < 5; ++i)
			{
				retList.Add(null);
			}

			// Formation slot 2 becomes result 0, slot 1 result 1, slot 3 result 2, slot 0 result 3
			// and slot 4 result 4.
			for (int i = 0; i < 5; ++i)
			{
				retList[s_resultActorTable[i]] = formActorList[i];
			}

			formActorList.Clear();
			formActorList = null;

			return retList;
		}

		/// <summary>
		/// 立ち絵の配置に沿った順でアクター配列を再アタッチする
		/// </summary>
		void SetupFormActors()
		{
			//マニュアル割り当て
			var formActorList = MakeFormActorList();

			// Result index 0, the packed centre slot, is reported as the top player. The manual
			// list keeps the nulls, so AttachActors leaves the matching slots empty.
			ShPlayerController.Instance.resultTopPlayer = formActorList[0];

			LanbeTix.SingletonBehaviour<ShCutSceneController>.Instance.ClearManualActor();
			for (int i = 0; i < formActorList.Count; ++i)
			{
				LanbeTix.SingletonBehaviour<ShCutSceneController>.Instance.AddManualActor(formActorList[i]);
			}
			formActorList.Clear();
		}

		public int bsatDemoId { get; set; }

		public void PlayBossAttack()
		{
			// Does nothing unless the mission has a boss demo. The variation comes from bsatDemoId
			// and the join count from the living player count.
			if (!ShMissionEventController.Instance.existBossDemoEnd)
			{
				return;
			}

			GameSound.PlayBGM(200, false);

			ShPlayerController.Instance.PlayCutScene();
			enableSkip = true;
			int vari = bsatDemoId;
			int textLft = ShPlayerController.Instance.livingCount;
			StartCoroutine(Co_PlayBossAttack(textLft, vari));
		}

		public void PlayBossAttack(int joinCount, int vari = 0)
		{
			enableSkip = true;
			StartCoroutine(Co_PlayBossAttack(joinCount, vari));
		}

		IEnumerator Co_PlayBossAttack(int joinCount, int vari)
		{
			PreProcess();
			// SetupFormActors fills the manual list, and AttachActors(joinCount) takes at most
			// joinCount entries from it, in result order.
			SetupFormActors();
			AttachActors(joinCount);

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);


			// Part one is A plus the variation, so vari 2 selects A_2.
			PlayEvent(m_bossAttackDataTable[(int)BossAttackId.A + vari]);
			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			// Parts two and three run only when nothing was skipped. skipped is set by
			// IsPlayingEvent and reset only in PreProcess, so a skip during part one ends the
			// whole sequence.
			if (!skipped)
			{
				// A joinCount of 1 to 5 selects B to B_5, which are indices 3 to 7.
				PlayEvent(m_bossAttackDataTable[(int)BossAttackId.B + joinCount - 1]);
				while (IsPlayingEvent())
				{
					yield return null;
				}
				EndEvent();
			}

			if (!skipped)
			{
				PlayEvent(m_bossAttackDataTable[(int)BossAttackId.C]);
				while (IsPlayingEvent())
				{
					yield return null;
				}
				EndEvent();
			}

			GameSound.StopBGM(0f);
			EndDefaultProcess();

			Exit();
		}

		public void PlayBossAppear(int bossIndex)
		{
			ShPlayerController.Instance.PlayCutScene();
			enableSkip = true;
			StartCoroutine(Co_PlayBossApeear(bossIndex));
		}

		IEnumerator Co_PlayBossApeear(int bossIndex)
		{
			isPlaying = true;
			ShMissionEventController.Instance.Pause(true);

			// キャラ登場SE
			int chrAppearSECnt = 2;
			// Plays the appear SE on channel 3 and replays it up to two more times whenever that
			// channel falls silent while the UI demo runs, so it plays at most three times.
			ShSound.PlaySE("4051", 3);
			ShUIController.Instance.PlayDemo(ShUIDemo.DemoID.BossAppear);
			while (ShUIController.Instance.IsPlayingDemo())
			{
				yield return null;

				if ( (0 < chrAppearSECnt) &&
					 !GameSound.IsPlayingSE(3) )
				{
					ShSound.PlaySE("4051", 3);
					chrAppearSECnt--;
				}
			}

			yield return new WaitForSeconds(0.5F);

			PreProcess();
			SetupFormActors();

			AttachActors();

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);

			// Boss index 3 gives "bsap_d_03", looked up as "scene_bsap_d_03". Weapon effect roots
			// are set before PlayEvent, so the effect shows the right weapons from the first
			// frame.
			string sceneName = string.Format("bsap_d_{0:D2}", bossIndex);
			CutSceneData csd = GetLoadedData(sceneName);

			SetupFxWeaponNode(csd);
			PlayEvent(csd);

			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			EndDefaultProcess();
			Exit();
		}

		public bool isPlayingFriendDown { get; private set; }

		public void PlayFriendDown()
		{
			isPlayingFriendDown = true;
			ShSound.StopAllSE();
			ShSound.StopAllVoice();
			ShPlayerController.Instance.PlayCutScene();
			enableSkip = true;
			StartCoroutine(Co_PlayFriendDown());
		}

		IEnumerator Co_PlayFriendDown()
		{
			PreProcess();
			AttachActors();

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);

			PlayEvent(CommonSceneID.FriendDown_00);
			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			// Between the two parts, the game is restored, faded fully white at once and captured,
			// so the second part is drawn over a still of the game with a mask that drops bits 16
			// and 14.
			PostProcess();

			FadeWhite(0f);
			yield return StartCoroutine(Co_ScreenCapture());

			PreProcess();
			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 13));

			AttachActors();

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);

			PlayEvent(CommonSceneID.FriendDown_01);
			FadeClear(0.2f);
			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			EndDefaultProcess();

			isPlayingFriendDown = false;

			Exit();
		}

		/// <summary>
		/// 中間デモを演出する
		/// </summary>
		/// <param name="skip1st">画面キャプチャ前のデモをスキップするか</param>
		public bool PlayIntermediate(bool skip1st = true)
		{
			// Returns false without side effects when the mission has no intermediate demo.
			// Otherwise it builds the manual actor list in formation order without supporters and
			// appends the supporter last, so the supporter takes the last filled slot.
			if (!ShMissionEventController.Instance.hasIntermediateDemo)
			{
				return false;
			}

			ShPlayerController.Instance.PlayCutScene();

			int livingCount = ShPlayerController.Instance.livingCount;

			int intermeId = ShMissionEventController.Instance.intermediateDemoId;
			int minLimit = m_btimMinimumMemberCountTable[intermeId];

			var formActorList = MakeFormActorList();
			var joinActorList = new List<ShPlayer>(5);

			for (int i = 0; i < formActorList.Count; ++i)
			{
				if (formActorList[i] == null)
				{
					continue;
				}
				if (formActorList[i].isSupporter)
				{
					continue;
				}
				joinActorList.Add(formActorList[i]);
			}
			if (ShPlayerController.Instance.supporter != null)
			{
				joinActorList.Add(ShPlayerController.Instance.supporter);
			}

			{
				ClearManualActor();
				for (int i = 0; i < joinActorList.Count; ++i)
				{
					AddManualActor(joinActorList[i]);
				}
			}

			formActorList.Clear();
			joinActorList.Clear();
			formActorList = null;
			joinActorList = null;

			ShSound.StopAllSE();
			ShSound.StopAllVoice();

			enableSkip = true;
			this.mSceneID = CommonSceneID.Invalid;
			StartCoroutine(Co_PlayIntermediate(skip1st));

			return true;
		}

		IEnumerator Co_PlayIntermediate(bool skip1st)
		{
			// When skip1st is false, the screen is captured first and Intermediate_00_0 plays over
			// the still with a narrower mask; the capture is then hidden, and one frame passes
			// before the main demo.
			if (!skip1st)
			{
				yield return StartCoroutine(Co_ScreenCapture());
			}

			PreProcess();
			AttachActors();

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);

			//初回デモは飛ばすこともできる
			if (!skip1st)
			{
				m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 13));
				PlayEvent(CommonSceneID.Intermediate_00_0);
				while (IsPlayingEvent())
				{
					yield return null;
				}
				EndEvent();

				ShScreenCapture.Instance.SetDisplay(false, true, true);

				yield return null;
			}

			//中間デモ仕込み

			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 16) | (1 << 14) | (1 << 13));

			// Demo id 7 gives "btim_d_07_1".
			string sceneName = string.Format("btim_d_{0:D2}_1", ShMissionEventController.Instance.intermediateDemoId);
			CutSceneData csd = GetLoadedData(sceneName);

			SetupFxWeaponNode(csd);
			PlayEvent(csd);

			FadeClear(0.2f);

			while (IsPlayingEvent())
			{
				yield return null;
			}

			EndEvent();

			EndDefaultProcess();

			Exit();

		}

		void SetupFxWeaponNode(CutSceneData csd)
		{
			// Each slot's weapon root is switched off first and then switched on only for occupied
			// slots, selecting the effect for that player's weapon type. csd must have a
			// cutSceneObject; data without a model effect is left alone.
			if (null == csd.cutSceneObject.fxObject)
			{
				return;
			}

			var weaponCso = csd.cutSceneObject.fxObject.GetComponent<ShCutSceneWeaponFxObject>();
			if (null != weaponCso)
			{
				for (int i = 0; i < mActorList.Count; ++i)
				{
					weaponCso.SetActiveRoot(i, false);
					if (mActorList[i] == null)
					{
						continue;
					}
					weaponCso.SetActiveRoot(i, true);

					var player = mActorList[i].player;
					var weaponType = (WeaponType)player.weapon.weaponDB.weapon_type;
					weaponCso.SetActive(i, weaponType);
				}
			}
		}

		void EndDefaultProcess()
		{
			// Runs End, then playedCallback, which is cleared after the call rather than before.
			End();

			if(playedCallback != null)
			{
				playedCallback();
				playedCallback = null;
			}
		}

		public void StopAnimation() {
			for(int i=0; i<mActorList.Count; ++i) {
				var actor = mActorList[i];
				if(actor == null) {
					continue;
				}
				actor.player.StopAnim();
			}
		}
		/// <summary>
		/// 配置しているキャラクターの数を得る
		/// </summary>
		int GetActiveActorCount()
		{
			int count = 0;
			ForEachActor((Actor a) =>
			{
				if (a.player == null)
				{
					return;
				}
				++count;
			});
			return count;
		}

		/// <summary>
		/// 配置しているキャラクターを走査する
		/// </summary>
		void ForEachActor(System.Action<Actor> action)
		{
			for (int i = 0; i < mActorList.Count; ++i)
			{
				var actor = mActorList[i];
				if (actor == null)
				{
					continue;
				}

				action(actor);
			}
		}

		public void End()
		{
			// Actor sources are cleared on every call, but StopEvent and PostProcess run only once
			// per cutscene because isEnd stays true until the next PreProcess.
			getActorPlayerList = null;
			ClearManualActor();

			if (isEnd)
			{
				return;
			}
			StopEvent();
			PostProcess();
			isEnd = true;
		}

		void Exit()
		{
			ShPlayerController.Instance.ExitCutScene();
		}


		/// <summary>
		/// 奥義演出を再生する
		/// </summary>
		/// <param name="player"></param>
		public void PlaySpShot(ShPlayer player)
		{
			enableSkip = false;

			isPlaying = true;

			//スーパーSP中のプレイヤー一覧に入れる
			mSpShotPlayers.Add(player);

			//カッツシーン全体において奥義カットインが操作に介入してSE終了タイミングを逃すため、
			//奥義のSEはカットインを出す前に用意しておく
			ShSound.PlaySE("3460", -1);
			// The first request starts the single coroutine. Suppose player B requests while
			// player A's cut-in plays: B sets forceSkip, so A's event ends at its next
			// IsPlayingEvent check, and raises the count to 1. A's coroutine then lowers the count
			// to 0, releases its actor and exits, and B's coroutine, which waits for 0, plays B's
			// cut-in and then the combination with A and B.
			if (mSpShotPlayers.Count == 1)
			{
				StartCoroutine(Co_PlaySpSh_Single(player));
			}
			else
			{
				forceSkip = true;
				mSpShCancelCount++;
				StartCoroutine(Co_PlaySpSh_Multi(player));
			}
		}

		/// <summary>
		/// 奥義の演出を再生しているプレイヤーの数を取得する
		/// </summary>
		public int GetSpShotPlayerCount()
		{
			return mSpShotPlayers.Count;
		}

		/// <summary>
		/// 奥義演出のカウンタ
		/// </summary>
		int mSpShCancelCount;

		IEnumerator Co_PlaySpSh_Single(ShPlayer player)
		{
			// The character camera gets a temporary mask for one captured frame and is then
			// restored; the UI shows the captured texture while the cut-in runs.
			ShCameraManager.Instance.SetCharacterCamera(ShCameraManager.CharaCameraMode.Formation);
			Camera gameChrCamera = ShCameraManager.Instance.characterCamara;
			int prevCullingMask = gameChrCamera.cullingMask;
			gameChrCamera.cullingMask = (1 << 15) | (1 << 13);
			yield return StartCoroutine(Co_ScreenCapture());
			gameChrCamera.cullingMask = prevCullingMask;
			ShUIController.Instance.SetActiveCatpureImage(true, ShScreenCapture.Instance.charaTexture);

			PreProcess();
			ShBgController.Instance.DetachFromCutScene();
			ShUIController.Instance.SetActiveGroup(ShUIController.GroupID.CharaGauge, true);

			AddActor(player, 0);
			ShSound.PlaySpDemoVoice(player);

			m_sceneRoot.SetActive(true);
			m_inGameRoot.SetActive(false);

			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 13));

			// Random.Range with integers excludes the upper bound, so one of the five start
			// cut-ins, 0 to 4, is chosen.
			int sceneId = UnityEngine.Random.Range(0, 5);

			PlayEvent(m_spshDataTable[sceneId]);
			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			// A pending multi request takes over here: the count is consumed, the actor released,
			// and this coroutine ends without PostProcess, leaving the cutscene state to
			// Co_PlaySpSh_Multi.
			if (0 < mSpShCancelCount)
			{
				--mSpShCancelCount;
				ReleaseAllActor();
				yield break;
			}

			ShUIController.Instance.SetActiveCatpureImage(false, null);
			ShUIController.Instance.SetActiveGroup(ShUIController.GroupID.CharaGauge, false);
			ShScreenCapture.Instance.SetDisplay(false, true, true);
			ShScreenCapture.Instance.SetActive(false);

			enableSkip = true;

			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 16) | (1 << 13));

			// Shot data is found by player.index, so a Register method must have stored it for
			// that index. The pushed animator controller is popped after the event, and the body
			// size is restored.
			SpshCutData scd = mSpShDataList[player.index];

			player.modelController.ChangeDefaultBodySize();

			player.PushAnimationController(scd.rac);
			PlayEvent(scd.single);

			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();
			player.modelController.ChangeCharacterBodySize();

			player.PopAnimationController();
			PostProcess_SpShot();

			Exit();
		}

		IEnumerator Co_PlaySpSh_Multi(ShPlayer player)
		{
			// Waits until the previous coroutine has consumed its cancel, then stops the previous
			// shooter's voice (second-to-last in the list) and puts this player alone in slot 0.
			while (0 < mSpShCancelCount)
			{
				yield return null;
			}

			if (2 <= mSpShotPlayers.Count)
			{
				var stopVoicePlayer = mSpShotPlayers[mSpShotPlayers.Count - 2];
				ShSound.StopSpDemoVoice(stopVoicePlayer);
			}
			ResetActors();
			AddActor(player, 0);
			ShSound.PlaySpDemoVoice(player);

			//カットインを表示しない
			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 13));

			int sceneId = UnityEngine.Random.Range(0, 5);
			PlayEvent(m_spshDataTable[sceneId]);
			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			ReleaseAllActor();

			// A request arriving during this cut-in cancels the rest of this coroutine in the same
			// way.
			if (0 < mSpShCancelCount)
			{
				--mSpShCancelCount;
				yield break;
			}

			ShSound.PlaySpDemoCombinationVoice(mSpShotPlayers[0]);

			ShUIController.Instance.SetActiveCatpureImage(false, null);
			ShUIController.Instance.SetActiveGroup(ShUIController.GroupID.CharaGauge, false);
			ShScreenCapture.Instance.SetDisplay(false, true, true);
			ShScreenCapture.Instance.SetActive(false);

			// The combination scene uses the first two shooters in request order, with line
			// background 0 showing texture 0.
			AddActor(mSpShotPlayers[0], 0);
			AddActor(mSpShotPlayers[1], 1);
			EnableBackground(0);

			m_cameraCtrl.SetCullingMask((1 << 19) | (1 << 16) | (1 << 13));

			PlayEvent(m_spshDataTable[(int)SpShSceneID.Combination]);
			while (IsPlayingEvent())
			{
				yield return null;
			}
			EndEvent();

			this.enableSkip = true;

			// The slots are saved before being rebuilt for the double play and restored
			// afterwards, so PostProcess releases the combination's actors.
			PushActorList();

			FadeClear(0.2f);

			m_cameraCtrl.Activate(ShCutSceneCamera.CameraDivType.Double);

			ShPlayer p1 = mSpShotPlayers[0];
			ShPlayer p2 = mSpShotPlayers[1];

			SpshCutData scd1 = mSpShDataList[p1.index];
			SpshCutData scd2 = mSpShDataList[p2.index];

			p1.PushAnimationController(scd1.rac);
			// Each player gets its own controller and layer for the split view. The upper camera
			// uses bits 19, 16 and 13 and the lower one bits 26, 25 and 16; slot 1's effects go to
			// layer 26.
			p1.SetLayer(UserLayer.Player);

			p2.PushAnimationController(scd2.rac);
			p2.SetLayer(UserLayer.Player2);

			m_cameraCtrl.SetCullingMask(ShCutSceneCamera.CameraId.Double_Upper, (1 << 19) | (1 << 16) | (1 << 13));
			m_cameraCtrl.SetCullingMask(ShCutSceneCamera.CameraId.Double_Lower, (1 << 26) | (1 << 25) | (1 << 16));

			var ac1 = scd1.rac.animationClips[0];
			var ac2 = scd2.rac.animationClips[0];
			float delay1 = 0f;
			float delay2 = 0f;
			ResetActors();

			AddActor(mSpShotPlayers[0], 0);
			AddActor(mSpShotPlayers[1], 1);

			mSpShotPlayers[0].modelController.ChangeDefaultBodySize();
			// Slot 0 runs scd1.multi on the upper camera and slot 1 runs scd2.multi on the lower
			// one. With playId 1, GetActor adds 1, so the second script's actor 0 is actor slot 1;
			// both slots end through OnSpShotEnd.
			PlayEvent(scd1.multi, 0, delay1, OnSpShotEnd);

			mSpShotPlayers[1].modelController.ChangeDefaultBodySize();
			PlayEvent(scd2.multi, 1, delay2, OnSpShotEnd);

			while (IsPlayingEvent())
			{
				yield return null;
			}

			EndEvent();

			mSpShotPlayers[0].modelController.ChangeCharacterBodySize();
			mSpShotPlayers[1].modelController.ChangeCharacterBodySize();

			PopActorList();

			p1.PopAnimationController();
			p2.PopAnimationController();
			p2.SetLayer(UserLayer.Player);

			PostProcess_SpShot();

			Exit();
		}

		void OnSpShotEnd(PlayInfo pi)
		{
			// Stops the scrolling of the line background that belongs to the finished slot; it
			// stays visible until DisableBackground runs in PostProcess.
			var lbi = mLineBGList[pi.id];
			lbi.StopAnim();
		}

		void PostProcess_SpShot()
		{
			mSpShotPlayers.Clear();
			ShCameraManager.Instance.SetCharacterCamera(ShCameraManager.CharaCameraMode.Game);
			PostProcess();
		}

		void OnStateEnter1(Animator animator, AnimatorStateInfo asi, int layerIndex)
		{
			// Fixed wrappers, so each slot's animator callback carries its own PlayInfo.
			OnStateEnterInner(animator, asi, layerIndex, mPlayInfoList[0]);
		}

		void OnStateEnter2(Animator animator, AnimatorStateInfo asi, int layerIndex)
		{
			OnStateEnterInner(animator, asi, layerIndex, mPlayInfoList[1]);
		}

		void OnStateUpdate1(Animator animator, AnimatorStateInfo asi, int layerIndex)
		{
			OnStateUpdateInner(animator, asi, layerIndex, mPlayInfoList[0]);
		}

		void OnStateUpdate2(Animator animator, AnimatorStateInfo asi, int layerIndex)
		{
			OnStateUpdateInner(animator, asi, layerIndex, mPlayInfoList[1]);
		}

		void OnStateEnterInner(
			Animator animator,
			AnimatorStateInfo stateInfo,
			int layerIndex,
			PlayInfo pi
			)
		{
			// On state entry the length is set first; then camera and background, time and frame
			// are refreshed and due events fire. Unlike the update path, entry does not check
			// which animator called.
			pi.frameLength = (int)(stateInfo.length * CUTSCENE_FPS);

			UpdateCutSceneData();
			UpdateCurrent(stateInfo, pi);
			UpdateEvent(pi);
		}

		void OnStateUpdateInner(
			Animator animator,
			AnimatorStateInfo stateInfo,
			int layerIndex,
			PlayInfo pi
			)
		{
			// Ignores callbacks whose animator name differs from the slot's cut data object name.
			if (animator.name != pi.cutscene.cutData.name)
			{
				return;
			}

			UpdateCutSceneData();
			UpdateCurrent(stateInfo, pi);
			UpdateEvent(pi);

			//終了Frameを越えた時
			if (pi.frame >= pi.frameLength)
			{
				// The end work runs once per play: the caption is hidden, the slot's loop SE is
				// stopped, and onPlayInfoEnd is invoked and cleared. isPlaying then goes false,
				// which ends the coroutine's wait. A 4-second state gives frameLength 120, reached
				// when normalizedTime hits 1.
				if (pi.isPlaying)
				{
					ShUIController.Instance.cutScene.DisableCaption();

					StopLoopSE(pi.id);

					if(pi.onPlayInfoEnd != null)
					{
						pi.onPlayInfoEnd(pi);
						pi.onPlayInfoEnd = null;
					}
				}
				pi.isPlaying = false;
			}
		}

		void StopLoopSE(int id = -1)
		{
			// -1 stops channels 6 and 7, and a slot id stops channel 7 minus the id, so slot 0
			// uses 7 and slot 1 uses 6. This matches se_loop_on events written with channel 7.
			if (0 > id)
			{
				GameSound.StopLoopSE(6);
				GameSound.StopLoopSE(7);

			}
			else
			{
				GameSound.StopLoopSE(7 - id);
			}
		}

		void StopCurrentInfo()
		{
			for (int i = 0; i < mPlayInfoList.Count; ++i)
			{
				mPlayInfoList[i].Stop();
			}
		}

		/// <summary>
		/// 再生情報の時間とフレームを更新する
		/// </summary>
		void UpdateCurrent(AnimatorStateInfo stateInfo, PlayInfo pi)
		{
			// normalizedTime counts completed loops in its integer part, so time keeps growing on
			// a looping state. frame is time at 30 fps, truncated; 1.26 s gives frame 37.
			pi.time = stateInfo.normalizedTime * stateInfo.length;
			pi.frame = (int)(pi.time * CUTSCENE_FPS);
			pi.frameLength = (int)(stateInfo.length * CUTSCENE_FPS);
		}

		void ChangeModelParentTransform(ShPlayer player, Transform parent)
		{
			// Moves only the model controller's transform, not the player object, and zeroes its
			// local offset so the model sits exactly on the node at unit scale. ReleaseAllActor
			// uses the same call to put it back under the game-side root.
			Transform tform;
			tform = player.modelController.transform;
			tform.SetParent(parent);
			tform.localScale = Vector3.one;
			tform.localPosition = Vector3.zero;
			tform.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// キャラクターを開放する
		/// </summary>
		void ReleaseAllActor()
		{
			for (int i = 0; i < mActorList.Count; ++i)
			{
				var actor = mActorList[i];
				if (actor == null)
				{
					continue;
				}
				// Each model is returned to its game parent before Release restores visibility,
				// and every slot is emptied afterwards.
				ChangeModelParentTransform(actor.player, actor.rootByGameSide);
				actor.Release();
			}

			ResetActors();
		}

		//Screen capture - - - - - - - - - - - - - - - - - - - - -

		void EnableScreenCapture()
		{
			// Points the capture at the game's character and background cameras and makes the
			// cutscene camera clear depth only.
			Camera gameChrCamera = ShCameraManager.Instance.characterCamara;
			ShScreenCapture.Instance.SetupCharacterCamera(gameChrCamera);
			Camera gameBgCamera = ShCameraManager.Instance.backgroundCamera;
			ShScreenCapture.Instance.SetupBackgroundCamera(gameBgCamera);

			m_cameraCtrl.SetClearFlag(CameraClearFlags.Depth);

			ShScreenCapture.Instance.SetActive(true);
		}

		void EnableBackground(int texId, int playId = 0)
		{
			// playId picks the line background and texId the texture, so a bg event with texture 2
			// in slot 1 shows m_lineBgTextureTable[2] on the second background.
			LineBGInfo lbi = mLineBGList[playId];
			lbi.SetTexture(m_lineBgTextureTable[texId]);
			lbi.SetActive(true);
		}

		void DisableBackground()
		{
			for(int i=0;i<mLineBGList.Count;++i)
			{
				var lbi = mLineBGList[i];
				lbi.SetActive(false);
			}
		}

		void PlayActor(int actorId, string stateName)
		{
			// With layer -1, Animator.Play uses the first state of that name on any layer; the
			// state restarts at time 0 and Update(0) applies it at once.
			Actor actor = mActorList[actorId];
			actor.player.model.bodyAnimator.Play(stateName, -1, 0f);
			actor.player.model.bodyAnimator.speed = SPEED;
			actor.player.model.bodyAnimator.Update(0f);
		}


		/// <summary>
		/// 現在のピクセル出力をキャプチャし、テクスチャに貼る
		/// </summary>
		IEnumerator Co_ScreenCapture()
		{
			// Capture is enabled for exactly one frame, then turned off, and its result is
			// displayed.
			EnableScreenCapture();
			yield return null;
			ShScreenCapture.Instance.SetActive(false);
			ShScreenCapture.Instance.SetDisplay(true, true, true);
		}

		/// <summary>
		/// キャプチャ中かどうかを得る
		/// </summary>
		public bool isCapturing { get; private set; }

		public void CaptureScreen(bool captureBg = true, bool captureChr = false)
		{
			isCapturing = true;
			StartCoroutine(Co_CaptureScreen(captureBg, captureChr));
		}

		IEnumerator Co_CaptureScreen(bool captureBg, bool captureChr)
		{
			// -1 sets every bit of the background mask for the capture frame, and the previous
			// mask is popped afterwards; the cutscene's single camera is the background source.
			ShScreenCapture.Instance.PushBackgroundCullingMask(-1);
			ShScreenCapture.Instance.SetupBackgroundCamera(m_cameraCtrl.GetCamera(ShCutSceneCamera.CameraId.Single));
			ShScreenCapture.Instance.SetActive(captureBg, captureChr);
			yield return null;
			ShScreenCapture.Instance.SetActive(false);
			ShScreenCapture.Instance.PopBackgroundCullingMask();
			isCapturing = false;
		}

		/// <summary>
		/// ScreenCaptureModeの時に背景とキャラクターの表示フラグをセットする
		/// </summary>
		/// <param name="dispBg"></param>
		/// <param name="dispChr"></param>
		public void SetDisplayCaptureScreen(bool dispBg = true, bool dispChr = false)
		{
			//どちらか一方が表示されているか
			bool isDispScreenCaptureActual = (dispBg || dispChr);
			// Turning the capture display on saves the current cutscene mask, blanks the camera
			// and hides the cut data; turning it off shows the data again and restores the mask
			// saved at the last turn-on.
			if (isDispScreenCaptureActual)
			{
				mPrevCameraCullingMask = m_cameraCtrl.GetCullingMask();
				//一時的に0で何も写ってない状態にしておく
				m_cameraCtrl.SetCullingMask(0);
				//カットシーン表示を切る
				this.m_dataRootTform.gameObject.SetActive(false);
			}
			else
			{
				//カットシーン表示に戻す
				this.m_dataRootTform.gameObject.SetActive(true);
				//カメラカリングは元のカットシーン設定
				m_cameraCtrl.SetCullingMask(mPrevCameraCullingMask);
			}

			//スクリーンキャプチャ表示と入れ替える
			ShScreenCapture.Instance.SetDisplay(isDispScreenCaptureActual, dispBg, dispChr);
		}

		//Screen capture - - - - - - - - - - - - - - - - - - - -

		void FadeBlack(float time)
		{
			m_fader.Fade(time, Color.black);
		}

		void FadeWhite(float time)
		{
			m_fader.Fade(time, Color.white);
		}

		void FadeClear(float time)
		{
			// Clear is white with zero alpha, so the fade runs to transparent.
			m_fader.Fade(time, new Color(1f, 1f, 1f, 0f));
		}

		void FadeColor(float time, Color col)
		{
			m_fader.Fade(time, col);
		}

		void FreeAllEnemy()
		{
			for (int i = 0; i < mEnemyPoolList.Count; ++i)
			{
				EnemyPoolInfo epi = mEnemyPoolList[i];
				epi.DetachAll();
			}
		}

		void KillAllCommandFx()
		{
			// Kills every effect still tracked from ch_fx events and empties the dictionary, so
			// keys do not carry over into the next event.
			foreach (ShFxObject fx in mDicEmittedCommandFx.Values)
			{
				fx.Kill();
			}
			mDicEmittedCommandFx.Clear();
		}

		public string userCaptionLabel { get; private set; }
		public ShPlayer userCaptionPlayer { get; private set; }

		#region sh_replay

		/// <summary>
		/// 指定のフレームで使用するエフェクトの情報
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 1)]
		public struct PvpFrameData
		{
			/// <summary>
			/// Frameイベント
			/// </summary>
			public CutSceneFrameData.FrameEvent frameEvent { get; set; }
			/// <summary>
			/// Frame発動タイミング
			/// </summary>
			public int frame { get; set; }
			/// <summary>
			/// エフェクト出現状態	1.出現 / 0.消失
			/// </summary>
			public bool flag { get; set; }
			/// <summary>
			/// エフェクト名
			/// </summary>
			public string name { get; set; }
			/// <summary>
			/// エフェクト生成バインドノード名
			/// </summary>
			public string node { get; set; }
			/// <summary>
			/// 生成パーティクルインスタンス参照用Id
			/// </summary>
			public int uniqueId { get; set; }

			/// <summary>
			/// ch_dispから、表示状態のフラグを取り出します
			/// </summary>
			/// <param name="param"></param>
			public void ParseFlag(string param)
			{
				// Any positive integer gives true; zero, negative values and non-numeric text give
				// false.
				flag = false;
				int val;
				if (int.TryParse(param, out val))
				{
					if (0 < val)
					{
						flag = true;
					}
				}
			}

			/// <summary>
			/// SEが単数指定の場合は-1、
			/// SEのLoopが指定された時は、入力された値をUniqueIdとして取得する
			/// </summary>
			public void ParseUniqueId(string param)
			{
				uniqueId = 0;
				int val;
				int.TryParse(param, out val);
				uniqueId = val;
			}
		}

		/// <summary>
		/// PvP再生用のフレーム情報を解析し、1件ごとにコールバックする
		/// </summary>
		public static void ParseSpCutScriptForPVP(TextAsset textAsset, Action<PvpFrameData> onParse)
		{
			// Reads the same comma format as ParseEventScript but reports only effect, display, SE
			// and bg lines, each through one callback in file order and without sorting; fields
			// that fail to parse read as 0. For "12, ch_fx, 0, 1, 4, name, node" it reports frame
			// 12, flag true, id 4 and the name and node.
			if (null == textAsset)
			{
				return;
			}

			if (onParse == null)
			{
				return;
			}

			using (var stringReader = new StringReader(textAsset.text))
			{
				while (stringReader.Peek() > 0)
				{
					var pvpFrameData = new PvpFrameData();

					//一行読込
					string readed = stringReader.ReadLine();
					string[] splits = readed.Split(new char[] { ',' });

					if (splits.Length <= 1)
					{
						continue;
					}

					for (int i = 0; i < splits.Length; ++i)
					{
						splits[i] = splits[i].Replace(" ", string.Empty);
					}

					//データからFrameを引き抜く
					int num;
					if(int.TryParse(splits[0], out num))
					{
						pvpFrameData.frame = num;
					}

					//-----------------------------
					//エフェクトイベント抜き出し
					//-----------------------------
					{
						if (splits[1] == "ch_fx")								//エフェクト
						{
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.ChrFx;
							pvpFrameData.ParseFlag(splits[3]);
							pvpFrameData.ParseUniqueId(splits[4]);
							if (pvpFrameData.flag)
							{
								pvpFrameData.name = splits[5];
								pvpFrameData.node = splits[6];
							}
						}
						else if (splits[1] == "ch_disp")						//表示
						{
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.ChrDisplay;
							pvpFrameData.ParseFlag(splits[3]);
						}
						else if (splits[1] == "se")								//プレイヤーSE
						{
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.SE;
							pvpFrameData.name = splits[2];
						}
						else if (splits[1] == "se_loop_on")						//プレイヤーSELoop
						{
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.SELoopOn;
							pvpFrameData.name = splits[2];
							pvpFrameData.ParseUniqueId(splits[3]);
						}
						else if (splits[1] == "se_loop_off")					//プレイヤーSELoopOff
						{
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.SELoopOff;
							pvpFrameData.ParseUniqueId(splits[2]);
						}
						else if (splits[1] == "bg")								//背景
						{
							// For bg lines the uniqueId holds the texture field.
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.BG;
							pvpFrameData.ParseUniqueId(splits[4]);
						}
						else
						{
							pvpFrameData.frameEvent = CutSceneFrameData.FrameEvent.Invalid;
						}

						if (pvpFrameData.frameEvent != CutSceneFrameData.FrameEvent.Invalid)
						{
							onParse(pvpFrameData);
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// イベントを再生する
		/// </summary>
		/// <param name="csd"></param>
		/// <param name="playId">演出再生を行うデータのID</param>
		/// <param name="delay">イベント開始時に少し止める</param>
		void PlayEvent(CutSceneData csd, int playId = 0, float delay = 0, Action<PlayInfo> onPlayInfoEnd = null)
		{
			// Resets forceSkip and the skip timer, so every event becomes skippable only 1.5 s
			// after it starts, and begins a fresh borrowed-enemy dictionary.
			forceSkip = false;
			mPlayStartTime = TimeWrapper.time;

			//ゲームで使用するエネミーのアロケートテーブルをクリアする
			mDicEnemyAllocFromGame = new Dictionary<int, ShEnemyObject>();

			PlayInfo pi = mPlayInfoList[playId];
			pi.delay = delay;
			pi.cutSceneData = csd;
			// The cursor is rewound, and every event with a negative frame is then consumed as
			// setup before the animator starts. Extra nodes, enemy nodes and backgrounds are
			// applied; any other event at a negative frame is passed over.
			pi.cutSceneData.ResetFrameData();

			// Slot 0's effects use layer 19 and slot 1's layer 26, matching the masks of the upper
			// and lower cameras.
			int effectLayer = 19;
			if (playId != 0)
			{
				effectLayer = 26;
			}
			if (null != csd.cutSceneObject.fxObject)
			{
				Utility.SetLayerRecursively(csd.cutSceneObject.fxObject, effectLayer);
			}

			// Slot 0 places every actor slot on the node with the same index; slot 1 places only
			// actor slot 1, on node 0.
			if (playId == 0)
			{
				StandbyCharacterActor(pi);
			}
			else
			{
				StandbyOneCharacterNode(pi, 1, 0);
			}

			while (csd.currentFrameData != null && 0 > csd.currentFrameData.frame)
			{
				switch (csd.currentFrameData.frameEvent)
				{
				case CutSceneFrameData.FrameEvent.ExtraNode:
					StandbyExtraNode(csd.currentFrameData, pi);
					break;
				case CutSceneFrameData.FrameEvent.EneNode:
					StandbyEnemyNode(pi);
					break;
				case CutSceneFrameData.FrameEvent.EneNodes:
					StandbyEnemyNodes(pi);
					break;
				case CutSceneFrameData.FrameEvent.BG:
					EnableBackground(csd.currentFrameData.intArgs[2], playId);
					break;
				}
				csd.NextFrameData();
			}

			if (playId == 0)
			{
				ShCutSceneCamera.CameraId camId = ShCutSceneCamera.CameraId.Single;

				//演出用カメラ利用状態の設定
				if (!m_cameraCtrl.isSingleCamera)
				{
					camId = ShCutSceneCamera.CameraId.Double_Upper;
				}

				mPlayInfoList[0].Start(csd.cutSceneObject, camId, OnStateEnter1, OnStateUpdate1);
				mPlayInfoList[0].onPlayInfoEnd = onPlayInfoEnd;
			}
			else
			{
				mPlayInfoList[1].Start(csd.cutSceneObject, ShCutSceneCamera.CameraId.Double_Lower, OnStateEnter2, OnStateUpdate2);
				mPlayInfoList[1].onPlayInfoEnd = onPlayInfoEnd;
			}

			//一時停止設定
			if (0 < delay)
			{
				// A positive delay freezes the animator at speed 0; the value itself is kept only
				// in pi.delay.
				csd.cutSceneObject.SetSpeed(0);
			}

			//現在入力可能なデータの更新
			UpdateEvent(pi);

		}

		void PlayEvent(CommonSceneID sceneId)
		{
			PlayEvent(m_cutSceneDataTable[(int)sceneId]);
		}

		/// <summary>
		/// イベントの終了処理を行う
		/// </summary>
		void EndEvent()
		{
			KillAllCommandFx();
			ShUICutSceneController.Instance.DisableCaption();
			if (!mPlayInfoList[0].cutSceneData.endByProgram)
			{
				StopCurrentInfo();
			}

			// Borrowed enemies are re-enabled and handed back to the game; StandbyEnemyNode
			// disabled each one when it took it.
			foreach (ShEnemyObject go in mDicEnemyAllocFromGame.Values)
			{
				go.enabled = true;
				go.ReturnFromCutScene();
			}

			if(endEventCallback != null)
			{
				var tmp = endEventCallback;
				endEventCallback = null;
				tmp();
			}
		}

		/// <summary>
		/// 汎用モデルノードを設定する
		/// </summary>
		void StandbyExtraNode(CutSceneFrameData fd, PlayInfo pi)
		{
			Transform tform;
			// intArgs[0] picks extra model 0 or 1, and any other value is ignored; intArgs[1] is
			// the character node index it is parented to, with local values kept.
			switch (fd.intArgs[0])
			{
			case 0:
				tform = exModelObjects[0].transform;
				break;
			case 1:
				tform = exModelObjects[1].transform;
				break;
			default:
				return;
			}
			int bindNodeId = fd.intArgs[1];
			Transform parent = pi.cutSceneData.cutSceneObject.characterTformList[bindNodeId];
			tform.SetParent(parent, false);
		}

		/// <summary>
		/// 現在得られている情報をもとにプレイヤーの配置を行う
		/// </summary>
		void StandbyCharacterActor(PlayInfo pi)
		{
			for (int i = 0; i < mActorList.Count; ++i)
			{
				StandbyOneCharacterNode(pi, i, i);
			}
		}

		/// <summary>
		/// プレイヤーを設置する
		/// </summary>
		void StandbyOneCharacterNode(PlayInfo pi, int actorId, int nodeId)
		{
			// Empty actor slots and missing nodes are skipped.
			Actor actor = mActorList[actorId];
			if (actor == null)
			{
				return;
			}
			Transform tform = pi.cutSceneData.cutSceneObject.characterTformList[nodeId];
			if (null == tform)
			{
				return;
			}
			ChangeModelParentTransform(actor.player, tform);
		}

		/// <summary>
		/// エネミーのモデルをノードの子にする
		/// </summary>
		void StandbyEnemyNode(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			// Type 0 takes the next object from the pool at intArgs[2]. Other types borrow a live
			// enemy: type 2 uses the mission's boss id and the rest the id in intArgs[2], and with
			// no pool for that id a boss id is converted with MakeMiddleBossID. Dictionary.Add
			// throws on a repeat, so each enemy index may be borrowed once per event.
			int enemyIndex = fd.intArgs[0];
			int enemyType = fd.intArgs[1];
			Transform tform = pi.cutSceneData.cutSceneObject.enemyTformList[enemyIndex];
			switch (enemyType)
			{
			case 0:
				int allocAtSceneIndex = 0;
				allocAtSceneIndex = fd.intArgs[2];
				mEnemyPoolList[allocAtSceneIndex].AllocAndAttach(tform);
				break;
			default:
				//ボス
				int bossId;
				if (enemyType == 2)
				{
					bossId = ShMissionEventController.Instance.bossId;
				}
				else
				{
					bossId = fd.intArgs[2];
				}
				ShEnemyObject go = null;
				if (ShEnemyController.Instance.ExistPool(bossId))
				{
					go = ShEnemyController.Instance.Alloc(bossId);
				}
				else if (ShConst.IsBossID(bossId))
				{
					bossId = ShConst.MakeMiddleBossID(bossId);
					go = ShEnemyController.Instance.Alloc(bossId);
				}
				if (null != go)
				{
					go.enabled = false;
					go.transform.SetParent(tform, false);
					go.transform.ResetLocal();
					go.gameObject.SetActive(true);
					mDicEnemyAllocFromGame.Add(enemyIndex, go);
				}
				break;
			}
		}

		void StandbyEnemyNodes(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			int bindId = fd.intArgs[0];
			int bindIdCount = fd.intArgs[1];
			int CutSceneId = fd.intArgs[2];
			int allocAtSceneIndex = 0;
			if (CutSceneId == 0)
			{
				allocAtSceneIndex = fd.intArgs[3];
			}
			// The second value is an exclusive end, not a count: 2 and 5 fill nodes 2, 3 and 4
			// from one pool. The pool index comes from the fourth value only when the third is 0;
			// otherwise pool 0 is used.
			for (int i = bindId; i < bindIdCount; ++i)
			{
				Transform tform = pi.cutSceneData.cutSceneObject.enemyTformList[i];
				mEnemyPoolList[allocAtSceneIndex].AllocAndAttach(tform);
			}
		}

		/// <summary>
		/// カットシーンを停止させる
		/// </summary>
		void StopEvent()
		{
			// Stops both slots and resets every placed actor's neck, clearing angles set by
			// ch_neck events.
			StopCurrentInfo();

			for (int i = 0; i < mActorList.Count; ++i)
			{
				if (mActorList[i] == null)
				{
					continue;
				}
				mActorList[i].player.model.neckRoll.Reset();
			}
		}

		public bool skipped { get; private set; }

		/// <summary>
		/// カットシーンが再生中かどうかを返す
		/// </summary>
		bool IsPlayingEvent()
		{
			// A detected skip sets skipped, which stays true until the next PreProcess, and
			// reports the event as finished even if slots are still playing.
			if (IsSkip())
			{
				skipped = true;
				return false;
			}
			for (int i = 0; i < mPlayInfoList.Count; ++i)
			{
				if (mPlayInfoList[i].isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// スキップの判定を行う
		/// </summary>
		bool IsSkip()
		{
			// forceSkip ends an event at once. Otherwise nothing is skipped in the first 1.5 s
			// after PlayEvent or while enableSkip is false. The gesture is a tap: step 0 waits for
			// touch id 0 to begin while it is the only touch, and step 1 returns true if it ends
			// within 0.5 s of accumulated delta time, resetting to step 0 once 0.5 s passes.
			if (forceSkip)
			{
				return true;
			}

			float elasedTime = TimeWrapper.time - mPlayStartTime;
			if (SKIPPABLE_TIME > elasedTime)
			{
				return false;
			}

			if (!enableSkip)
			{
				return false;
			}

			switch (mSkipStep)
			{
			case 0:
				if (InputManager.Instance.ExistOnlyTouchID(0))
				{
					TouchInfo ti = InputManager.Instance.GetTouchInfo(0);
					if (ti.isBegan)
					{
						mSkipDuration = 0f;
						mSkipStep++;
					}
				}
				break;

			case 1:
				mSkipDuration += ShTimeBehaviour.deltaTime;
				if (0.5f < mSkipDuration)
				{
					mSkipStep = 0;
					return false;
				}
				if (InputManager.Instance.ExistOnlyTouchID(0))
				{
					TouchInfo ti = InputManager.Instance.GetTouchInfo(0);
					if (ti.isEnded)
					{
						mSkipStep = 0;
						return true;
					}
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// イベントを更新する
		/// </summary>
		void UpdateEvent(PlayInfo pi)
		{
			CutSceneData csd = pi.cutSceneData;

			if (csd.currentFrameData == null)
			{
				return;
			}

			// Fires every event whose frame is at or before the current frame, catching up when
			// frames are skipped. eventElasedTime is the lateness in seconds: an event at frame 30
			// handled at frame 33 gets 0.1 s, which ch_play adds to its offset and fade subtracts
			// from its duration.
			while (pi.frame >= csd.currentFrameData.frame)
			{
				//フレームの誤差
				pi.eventElasedTime = ((float)(pi.frame) - csd.currentFrameData.frame) / CUTSCENE_FPS;

				switch (csd.currentFrameData.frameEvent)
				{
					case CutSceneFrameData.FrameEvent.EnePlay:
						OnFrameEvent_EnemyPlayAnim(pi);
						break;
					case CutSceneFrameData.FrameEvent.EneSet:
						OnFrameEvent_EnemySetValue(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrPlay:
						OnFrameEvent_CharacterPlayAnim(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrFx:
						OnFrameEvent_CharacterFx(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrNeck:
						OnFrameEvent_CharacterNeck(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrVoice:
						OnFrameEvent_CharacterVoice(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrVoiceAll:
						OnFrameEvent_CharacterVoiceAll(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrDisplay:
						OnFrameEvent_CharacterDisplay(pi);
						break;
					case CutSceneFrameData.FrameEvent.Fade:
						OnFrameEvent_Fade(pi);
						break;
					case CutSceneFrameData.FrameEvent.Caption:
						OnFrameEvent_Caption(pi);
						break;
					case CutSceneFrameData.FrameEvent.ExtraPlay:
						OnFrameEvent_ExtraPlayAnim(pi);
						break;
					case CutSceneFrameData.FrameEvent.ChrSe:
						OnFrameEvent_CharacterSE(pi);
						break;
					case CutSceneFrameData.FrameEvent.SE:
						OnFrameEvent_SE(pi);
						break;
					case CutSceneFrameData.FrameEvent.SELoopOn:
						OnFrameEvent_SELoopOn(pi);
						break;
					case CutSceneFrameData.FrameEvent.SELoopOff:
						OnFrameEvent_SELoopOff(pi);
						break;
					case CutSceneFrameData.FrameEvent.SEShot:
						OnFrameEvent_SEShot(pi);
						break;
					default: break;
				}

				csd.NextFrameData();

				if (csd.currentFrameData == null)
				{
					break;
				}
			}
		}


		//ゲーム同期
		Actor GetActor(int aid, PlayInfo pi)
		{
			// Adds the slot id to the script's actor number, so slot 1's actor 0 is actor slot 1;
			// the sum must stay below 5.
			return mActorList[aid + pi.id];
		}

		/// <summary>
		/// コマンドエフェクトを再生させる
		/// </summary>
		void OnFrameEvent_CharacterFx(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			Transform tform;
			int actorId = fd.intArgs[0];
			// Actor numbers of 5 and above address extra models, so 6 uses exModelObjects[1].
			if (actorId < 5)
			{
				Actor aa = GetActor(actorId, pi);
				if (aa == null)
				{
					return;
				}

				tform = aa.player.modelController.high.transform;
			}
			else
			{
				tform = exModelObjects[actorId - 5].transform;
			}
			// The key puts the slot id in bit 16 and above, so both slots can use the same effect
			// id: effect 3 in slot 1 is 3 | 65536 = 65539. A switch-0 event needs an earlier
			// switch-1 event with the same key, because the indexer throws on a missing key; two
			// switch-1 events with one key throw on Add.
			int emittedId = fd.intArgs[2] | (pi.id << 16);
			if (fd.intArgs[1] == 0)
			{
				ShFxObject fx = mDicEmittedCommandFx[emittedId];
				fx.Kill();

				mDicEmittedCommandFx.Remove(emittedId);
				return;
			}

			string fxname = fd.strArgs[0];
			CommandFxInfo info = GetCommandFxInfo(pi.cutSceneData, fxname);
			if (info == null)
			{
				return;
			}

			string parentNodeName = fd.strArgs[1];
			// The effect is emitted at the node's position and parented to it so it follows the
			// node; its layer is then set by slot.
			Transform parent = Utility.SearchComponentRecursively<Transform>(parentNodeName, tform);
			ShFxObject fx2 = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(info.prefab, parent.position, 0f, true, false);
			fx2.transform.SetParent(parent);

			if (pi.id == 0)
			{
				Utility.SetLayerRecursively(fx2.gameObject, 19);
			}
			else
			{
				Utility.SetLayerRecursively(fx2.gameObject, 26);
			}
			mDicEmittedCommandFx.Add(emittedId, fx2);
		}

		/// <summary>
		/// カットシーンオブジェクトが持つエフェクト辞書から対応するエフェクト情報を検索・取得します
		/// </summary>
		CommandFxInfo GetCommandFxInfo(CutSceneData csd, string fxname)
		{
			// The global inspector table wins over the scene's own particle list when both define
			// a name.
			if (mDicCommandFxInfo.ContainsKey(fxname))
			{
				return mDicCommandFxInfo[fxname];
			}

			if (csd.dicCommandFxInfo.ContainsKey(fxname))
			{
				return csd.dicCommandFxInfo[fxname];
			}

			return null;
		}

		/// <summary>
		/// ゲームのエネミーに設定値を設定する
		/// </summary>
		void OnFrameEvent_EnemySetValue(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;

			int enemyIndex = fd.intArgs[0];
			// The enemy index must have been bound by an en_node event of a type other than 0;
			// pooled enemies are not in this dictionary.
			ShEnemyObject go = mDicEnemyAllocFromGame[enemyIndex];
			go.SetValue(fd.intArgs[1]);
		}

		/// <summary>
		/// 敵のアニメーションを再生させる
		/// </summary>
		void OnFrameEvent_EnemyPlayAnim(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;

			int enemyIndex = fd.intArgs[0];
			ShEnemyObject go = mDicEnemyAllocFromGame[enemyIndex];
			go.PlayAnim(fd.strArgs[0]);
		}

		/// <summary>
		/// プレイヤーのSeを再生する
		/// </summary>
		void OnFrameEvent_CharacterSE(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			// Extra-model actor numbers (5 and above) play nothing. For other actors the SE plays
			// only if the slot is occupied, and the call is not tied to the actor.
			if (5 <= fd.actorId)
			{
				return;
			}

			Actor actor = GetActor(fd.actorId, pi);
			if (actor == null)
			{
				return;
			}
			ShSound.PlaySE(fd.name, -1);
		}

		/// <summary>
		/// ゲームサウンドを再生する
		/// </summary>
		void OnFrameEvent_SE(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			ShSound.PlaySE(fd.name, -1);
		}

		/// <summary>
		/// ゲームサウンドを再生させる(loop)
		/// </summary>
		void OnFrameEvent_SELoopOn(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			// The script channel is shifted down by the slot id, so channel 7 plays on 7 in slot 0
			// and on 6 in slot 1.
			ShSound.PlayLoopSE(fd.name, (fd.channel - pi.id));
		}

		/// <summary>
		/// ゲームサウンドを終了させる(loop)
		/// </summary>
		void OnFrameEvent_SELoopOff(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			GameSound.StopLoopSE(fd.channel - pi.id);
		}

		/// <summary>
		/// 奥義のSeを再生する
		/// </summary>
		void OnFrameEvent_SEShot(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			Actor actor = GetActor(fd.actorId, pi);
			if (actor == null)
			{
				return;
			}

			if (null == actor.player)
			{
				return;
			}

			// Several se_shot events on one frame play only once, because prevShotSeFrame
			// remembers the last frame that played.
			if (pi.prevShotSeFrame == pi.frame)
			{
				return;
			}
			pi.prevShotSeFrame = pi.frame;

			ShSound.PlaySE_CutSceneShot(actor.player);
		}

		/// <summary>
		/// 汎用モデルを再生する
		/// </summary>
		void OnFrameEvent_ExtraPlayAnim(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			// Target 5 animates extra model 0 through its PlayerModelController, and 6 animates
			// extra model 1 through its EventCharacterModel; other values do nothing.
			switch (fd.intArgs[0])
			{
			case 5:
				PlayerModelController pmc = exModelObjects[0].GetComponentInChildren<PlayerModelController>();
				pmc.PlayAnimation(fd.strArgs[0], -1, 0f);
				break;
			case 6:
				EventCharacterModel emc = exModelObjects[1].GetComponentInChildren<EventCharacterModel>();
				emc.bodyAnimator.Play(fd.strArgs[0]);
				break;
			}
		}

		/// <summary>
		/// プレイヤーをアニメーションさせる
		/// </summary>
		void OnFrameEvent_CharacterPlayAnim(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;

			int actorId = fd.intArgs[0];
			Actor actor = GetActor(actorId, pi);
			if (actor == null)
			{
				return;
			}

			float playOffset = pi.eventElasedTime + fd.fltArgs[0];

			// The first ch_play for an actor jumps straight into the state at the offset, and
			// later ones cross-fade over fltArgs[1] seconds. The offset includes lateness: 0.1 s
			// late plus a 0.2 s script offset starts 0.3 s in.
			if (actor.animPlayCount == 0)
			{
				//アニメーションの再生時間を作る
				actor.player.PlayAnimInFixedTime(fd.strArgs[0], playOffset);
			}
			else
			{
				//アニメーションの再生時間を作る
				actor.player.CrossFadeAnimInFixedTime(
					fd.strArgs[0],
					fd.fltArgs[1],//クロスフェードの時間
					playOffset//オフセットタイム
					);
			}
			++actor.animPlayCount;
		}

		/// <summary>
		/// プレイヤーの視線を設定する
		/// </summary>
		void OnFrameEvent_CharacterNeck(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;

			int actorId = fd.intArgs[0];
			Actor actor = GetActor(actorId, pi);

			if (actor == null)
			{
				return;
			}

			actor.player.model.neckRoll.SetDirectAngle(
				fd.fltArgs[1],
				fd.fltArgs[0],
				fd.fltArgs[2],
				0f,
				0f
				);
		}

		/// <summary>
		/// 画面のフェードを設定を変更する
		/// </summary>
		void OnFrameEvent_Fade(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			// The remaining time is the script duration minus lateness, clamped at 0, so a 0.5 s
			// fade handled 0.1 s late runs for 0.4 s. Types 0 to 3 are white, clear, black with
			// alpha, and white with alpha.
			float timeLeft = fd.fltArgs[0] - pi.eventElasedTime;
			if (0 > timeLeft)
			{
				timeLeft = 0f;
			}

			switch (fd.intArgs[0])
			{
			case 0:
				FadeWhite(timeLeft);
				break;
			case 1:
				FadeClear(timeLeft);
				break;
			case 2:
				FadeColor(timeLeft, new Color(0f, 0f, 0f, fd.fltArgs[1]));
				break;
			case 3:
				FadeColor(timeLeft, new Color(1f, 1f, 1f, fd.fltArgs[1]));
				break;
			}
		}

		/// <summary>
		/// プレイヤーのボイスを再生する
		/// </summary>
		void OnFrameEvent_CharacterVoice(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;

			int actorId = fd.intArgs[0];
			Actor actor = GetActor(actorId, pi);
			if (actor == null)
			{
				return;
			}

			ShSound.PlayVoice(actor.player, fd.strArgs[0], 1f);
		}

		void OnFrameEvent_CharacterVoiceAll(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			// Volume is 1 over the square root of the occupied slot count, so four actors each
			// play at 0.5.
			float volume = 1f;
			int livingCount = GetActiveActorCount();
			if (1 < livingCount)
			{
				volume = 1f / (float)Mathf.Sqrt(livingCount);
			}

			ForEachActor((Actor a) =>
			{
				ShSound.PlayVoice(a.player, fd.name, volume);
			});
		}

		/// <summary>
		/// プレイヤーの表示状態を変更する
		/// </summary>
		void OnFrameEvent_CharacterDisplay(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;
			int actorId = fd.actorId;
			Actor player = GetActor(actorId, pi);
			if (player == null)
			{
				return;
			}
			bool display = false;
			// Any positive flag shows the actor's mesh, flying unit and weapon, and zero or a
			// negative value hides all three.
			if (0 < fd.intArgs[0])
			{
				display = true;
			}
			player.SetDisplay(display);
		}

		void OnFrameEvent_Caption(PlayInfo pi)
		{
			CutSceneFrameData fd = pi.cutSceneData.currentFrameData;

			// Window type 0 only hides the caption; type 1 uses caption window 0 and every other
			// type window 1. The actor field picks the text: -2 takes the one-shot user caption
			// and clears it, -1 a mob line from the battle bank, and anything else the actor's own
			// line, with type 3 showing it without voice. No message hides the caption.
			if (fd.intArgs[0] == CAPTION_WINDOW_TYPE_EMERGENCY)//緊急のセリフ
			{
				ShUICutSceneController.Instance.DisableCaption();
			}
			else//通常の「何かしゃべっている」
			{
				int captionWindowId = 1;
				if (fd.intArgs[0] == CAPTION_WINDOW_TYPE_NORMAL)
				{
					captionWindowId = 0;
				}
				ShUICutSceneController cutScene = ShUIController.Instance.cutScene;
				cutScene.EnableCaption(captionWindowId);

				string message = null;
				switch (fd.intArgs[1])
				{
				case -2:
					if (userCaptionPlayer != null)
					{
						MessageBank mb = MessageManager.Instance.GetBank("battle_chr");
						message = mb.GetMessageByLabel(userCaptionLabel, userCaptionPlayer.characterId);
						ShSound.PlayVoice(userCaptionPlayer, userCaptionLabel, 1);
						userCaptionPlayer = null;
					}
					break;
				case -1://トリガーの為の会話に紐づくモブ
					MessageBank mobBank = MessageManager.Instance.GetBank("battle");
					message = mobBank.GetMessageByLabel(fd.strArgs[0], 0);
					break;
				default://プレイヤーのしゃべった内容
					MessageBank chrBank = MessageManager.Instance.GetBank("battle_chr");
					int actorId = fd.intArgs[1];
					string voiceLabel = fd.strArgs[0];

					Actor actor = GetActor(actorId, pi);
					if (actor != null)
					{

						message = chrBank.GetMessageByLabel(voiceLabel, actor.player.characterId);
						if (fd.intArgs[0] != 3)
						{
							ShSound.PlayVoice(actor.player, voiceLabel, 1);
						}
					}
					break;
				}

				if (message != null)
				{
					cutScene.SetCaptionMessage(message);
				}
				else
				{
					ShUICutSceneController.Instance.DisableCaption();
				}
			}
		}

		/// <summary>
		/// 会話表示に使うユーザ情報を設定する
		/// </summary>
		/// <param name="player"></param>
		/// <param name="label"></param>
		public void SetUserCaption(ShPlayer player, string label)
		{
			// The pair is consumed by the next caption event whose actor field is -2, which clears
			// the player afterwards.
			userCaptionPlayer = player;
			userCaptionLabel = label;
		}
	}
}
