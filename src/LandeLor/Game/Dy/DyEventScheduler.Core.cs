/*
 * Holds the state and shared bookkeeping of the event scheduler: its managers, the current group
 * and part-to-character list, the parsed script data, the flags of a running event, the loaded
 * assets, and the placed items and effects. Initialize is called once with the scene managers;
 * before each event Reset clears the caller's options and Setting stores the group and camera
 * root, then Execute starts loading. Finish stops every coroutine and starts CoroutineFinish,
 * which releases everything that was loaded and clears IsFinishing only at its end. Parts index
 * into m_charaList, and a negative part means every part or none at all. Placed items and effects
 * are kept under "type_chara_index" string keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// イベントスケジューラ (本体: 状態、設定、キャラクター/アイテム/エフェクト/カメラの参照、スキップ、終了処理)
	/// </summary>
	public partial class DyEventScheduler : MonoBehaviour
	{
		#region 定数
		/// <summary>エフェクトをカメラ側へ寄せる量 (ストーリータイトル後のフェード時間にも使う)</summary>
		public const float EFFECT_FRONT_OFFSET = 0.5f;

		/// <summary>早送りスキップ中の首振り速度の倍率</summary>
		private const float RAPID_NECK_SPEED = 10.0f;

		/// <summary>口パクの 1 文字あたりの秒数 (初期値)</summary>
		private const float MOUTH_BASE_TIME = 0.1f;

		/// <summary>タップ送りを続けて受け付けない秒数</summary>
		private const float TAP_SKIP_INTERVAL = 0.1f;

		/// <summary>キャラクターが持たない固定武器 (位置指定だけの武器) の登録キーの始まり</summary>
		private const int FIX_WEAPON_FREE_KEY = 10000;

		/// <summary>条件分岐の種類の数</summary>
		private static readonly int IF_TERMS_COUNT = LanbeTix.Utility.EnumCount<IfTerms>();
		#endregion

		#region 参照
		/// <summary>
		/// The camera motion plays on this animator; IsInCameraMotion and SkipCameraMotion read its
		/// layer 0.
		/// </summary>
		[SerializeField]
		private Animator m_cameraAnimator = null;			// カメラモーションのアニメーター
		[SerializeField]
		private DyCameraNullCopy m_cameraNullCopy = null;	// カメラモーションのノードコピー

		/// <summary>
		/// Assigned in Initialize and used with no null checks afterwards, so Initialize has to run
		/// before Setting, Execute or Finish.
		/// </summary>
		private DyPlayerManager m_playerManager;
		private DyCameraControl m_cameraControl;
		private DyFukidashiManager m_fukidashiManager;
		#endregion

		#region 設定
		private DyGroupSetting.GroupState m_group;
		/// <summary>
		/// Index is the part number and the value is the character ID; an entry of -1 marks a part
		/// that IsValidPart rejects.
		/// </summary>
		private List<int> m_charaList;						// パート番号 → キャラクターID
		private Transform m_cameraRoot;
		private Transform m_pointRoot;
		private bool m_isRapidSkipFade = true;
		private DySoundManager.Bank m_forceBank = DySoundManager.Bank.None;
		#endregion

		#region スクリプト
		/// <summary>
		/// CurrentScriptData and GetMessageBank both use m_currentScriptData as an index into this
		/// list.
		/// </summary>
		private List<ScriptData> m_scriptData = new List<ScriptData>(6);
		private List<int> m_memberToScript = new List<int>(6);
		private int m_loadingScriptData;
		private int m_currentScriptData;
		private SchedulerBaseManager m_executeSBM;
		/// <summary>
		/// CountSkipEnd raises m_skipEndCount while parsing and ProgressSkipEnd moves
		/// m_skipEndProgress while running; IsRapidSkip holds while progress is below the count.
		/// Example: 3 ends counted and end 1 reached gives progress 2, which is below 3, so
		/// skipping stays rapid.
		/// </summary>
		private int m_skipEndCount;
		private int m_sectionJumpCount;
		private int m_skipEndProgress;
		#endregion

		#region 実行状態
		private bool m_isExecuting;
		private IEnumerator m_coroutineExecute;
		private IEnumerator m_coroutineSelection;
		/// <summary>
		/// An empty section together with actionPos 0 means the start of the main section, which
		/// ResetInner also restores.
		/// </summary>
		private ProgressInfo m_progressInfo = new ProgressInfo { section = string.Empty };	// 実行前はメインセクションの先頭
		private ProgressInfo m_inputProgressInfo;
		private string m_nextSection;
		private bool m_isInRapidSkip;
		private bool m_isPlaceChange;
		private bool m_isSkipInvalid;
		private float m_tapSkipTime;
		/// <summary>
		/// One flag per IfTerms value; IsAction requires all of them to be true, and ResetIfFlags
		/// sets them all back to true.
		/// </summary>
		private bool[] m_ifFlags = new bool[IF_TERMS_COUNT];
		/// <summary>
		/// Key is a character ID and value is the section that choosing that character jumps to.
		/// </summary>
		private Dictionary<int, string> m_dicSelection = new Dictionary<int, string>(8);
		private bool m_isInSelection;
		private DyPlayerManager.PlayerTouchInfo m_selectionTouchInfo = new DyPlayerManager.PlayerTouchInfo();
		private string m_prevMessage;
		private float m_mouthBaseTime = MOUTH_BASE_TIME;
		private float m_defaultMotionMixTime = DyPlayerBase.DEFAULT_MOTION_MIX_TIME;
		#endregion

		#region 読み込み
		private List<int> m_listAbHashCode = new List<int>(16);
		private List<RuntimeAnimatorController> m_listAnimatorController;
		private List<Transform> m_posDataList = new List<Transform>(4);
		private List<Texture> m_textureList = new List<Texture>(4);
		private DyFxCustomList m_customEffectList;
		private List<string> m_messageBankList = new List<string>(8);
		private string m_messageBankName;
		private List<DySoundManager.Bank> m_useBankList = new List<DySoundManager.Bank>(2);
		private List<string> m_voiceFileList = new List<string>(32);
		private GameSound.VoiceGroupID m_voiceGroupID = GameSound.VoiceGroupID.School;
		private bool m_isVoiceInstall;
		/// <summary>
		/// Starts at 1 and AddFukidashiCount only ever raises it, so it ends as the largest count
		/// any command registered.
		/// </summary>
		private int m_fukidashiCount = 1;
		private bool m_isSetPosition;
		private bool m_isUseStoryTitle;
		private bool m_isUsePrincessTitle;
		private bool m_isUsePrincessDoor;
		private bool m_isUseSubTitle;
		private bool m_isUseExtraSe;
		private StoryTitle m_storyTitleUI;
		private PrincessTitle m_princessTitleUI;
		private DyPrincessDoor m_princessDoor;
		private CmnSubText m_subTextUI;
		/// <summary>
		/// Keyed by the owning character ID, or by GetFreeFixWeaponKey for weapons that no
		/// character holds.
		/// </summary>
		private Dictionary<int, FixWeapon> m_dicFixWeapon = new Dictionary<int, FixWeapon>(4);
		private FixWeapon m_loadFixWeapon;
		private List<FlyUnit> m_flyUnitList = new List<FlyUnit>(4);
		private FlyUnit m_loadFlyUnit;
		private Dictionary<int, GameObject> m_dicOuterObject = new Dictionary<int, GameObject>(4);
		#endregion

		#region アイテム・エフェクト
		/// <summary>
		/// Type to total requested count, summed over every registration made while parsing.
		/// </summary>
		private Dictionary<int, int> m_dicItemRequestCount = new Dictionary<int, int>(16);
		private List<DyEventItemManager.eAssetBundle> m_listItemAssetBundle = new List<DyEventItemManager.eAssetBundle>(4);
		private Dictionary<string, DyEventItem> m_dicItem = new Dictionary<string, DyEventItem>(16);
		private bool m_isItemTypeConvertInExecute;
		private Dictionary<int, int> m_dicEffectRequestCount = new Dictionary<int, int>(16);
		/// <summary>
		/// Maps each custom effect to the pool type reserved for it, so the same effect always
		/// reuses one pool.
		/// </summary>
		private Dictionary<DyFxParticleObject, int> m_dicCustomEffectRegister = new Dictionary<DyFxParticleObject, int>(4);
		private Dictionary<string, DyFxParticleObject> m_dicEffect = new Dictionary<string, DyFxParticleObject>(16);
		#endregion

		#region プロパティ・コールバック
		/// <summary>スクリプトや素材を読み込み中か (進行情報から再開する時は再開位置まで進むまで)</summary>
		public bool IsLoading { get; private set; }

		/// <summary>終了処理中か</summary>
		public bool IsFinishing { get; private set; }

		/// <summary>交流イベントの結果通信 (school/setEventResult) を行うか</summary>
		public bool IsCallNetResult { get; set; }

		/// <summary>タップで待ちを飛ばせるか</summary>
		public bool IsEnableTapSkip { get; set; } = true;

		/// <summary>タップ送りを一時停止するか (メニュー表示中など)</summary>
		public bool IsPauseTapSkip { get; set; }

		/// <summary>ゲージ変化 (MoveGauge) の通知先</summary>
		public System.Action<float> GaugeCallback { get; set; }

		/// <summary>結果処理 (WaitResult) の実行内容</summary>
		public System.Func<IEnumerator> ResultCallback { get; set; }

		/// <summary>条件分岐 (CustomIf / WaitCustom) の判定</summary>
		public System.Func<string[], bool> CustomIfCallback { get; set; }

		/// <summary>アイテム種類の差し替え (種類, キャラクターID) → 種類</summary>
		public System.Func<DyEventItemManager.eType, int, DyEventItemManager.eType> ItemConvertCallback { get; set; }

		/// <summary>実行中のスクリプトデータ</summary>
		private ScriptData CurrentScriptData { get { return m_scriptData[m_currentScriptData]; } }

		/// <summary>今のスキップで早送りする (先にスキップ終点かセクション移動がある) か</summary>
		private bool IsRapidSkip { get { return (m_skipEndProgress < m_skipEndCount) || (m_sectionJumpCount > 0); } }

		/// <summary>カメラモーション再生中か</summary>
		private bool IsInCameraMotion
		{
			get
			{
				// True only while the camera object is active and layer 0 has not yet reached
				// normalized time 1.
				return m_cameraAnimator.gameObject.activeSelf && m_cameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
			}
		}
		#endregion

		#region 初期化・設定
		/// <summary>
		/// シーンの管理クラスを受け取ります
		/// </summary>
		public void Initialize(DyPlayerManager playerManager, DyTalkManager talkManager, DyCameraControl cameraControl, DyFukidashiManager fukidashiManager)
		{
			// Only these three managers are stored; the node copy is initialised once here.
			m_playerManager = playerManager;
			m_cameraControl = cameraControl;
			m_fukidashiManager = fukidashiManager;
			m_cameraNullCopy.Initialize();
		}

		/// <summary>
		/// 次のイベントの前に、呼び出し側の指定をすべて初期値に戻します
		/// </summary>
		public void Reset()
		{
			// Clears only what the caller sets per event; the group settings are reset separately
			// by Setting.
			IsCallNetResult = false;
			IsEnableTapSkip = true;
			IsPauseTapSkip = false;
			GaugeCallback = null;
			ResultCallback = null;
			CustomIfCallback = null;
			ItemConvertCallback = null;
			m_isItemTypeConvertInExecute = false;
			m_forceBank = DySoundManager.Bank.None;
			m_inputProgressInfo = null;
			m_currentScriptData = 0;
		}

		/// <summary>
		/// 実行するグループとカメラの基点を設定します
		/// </summary>
		/// <param name="isRapidSkipFade">早送りスキップの前後で画面をフェードするか</param>
		public void Setting(DyGroupSetting.GroupState group, Transform cameraTrans, bool isRapidSkipFade = true)
		{
			m_group = group;
			// m_charaList refers to the group's own Member list until ResetCast assigns a
			// different list.
			m_charaList = group.Member;
			m_cameraRoot = cameraTrans;
			m_pointRoot = null;
			m_isRapidSkipFade = isRapidSkipFade;
			m_mouthBaseTime = MOUTH_BASE_TIME;
			m_defaultMotionMixTime = DyPlayerBase.DEFAULT_MOTION_MIX_TIME;
			m_currentScriptData = 0;
			m_prevMessage = null;
			// Every condition flag goes back to true, so commands run until an if command clears
			// one.
			ResetIfFlags();
		}

		/// <summary>
		/// 読み込んで実行します (isReserved: 読み込み後にそのまま開始する)
		/// </summary>
		public void Execute(int eventID, bool isReserved)
		{
			// The single ID is wrapped in an array and passed with a null third argument.
			Execute(new int[] { eventID }, isReserved, null);
		}

		/// <summary>
		/// 追加SEのバンクを指定します
		/// </summary>
		public void SetSoundBank(DySoundManager.Bank bank)
		{
			m_forceBank = bank;
		}

		/// <summary>
		/// パートに割り当てるキャラクターを入れ替えます (-1 のパートは無効)
		/// </summary>
		public void ResetCast(List<int> charaList)
		{
			m_charaList = charaList;
		}

		/// <summary>
		/// 進行情報をコピーして返します
		/// </summary>
		public ProgressInfo CopyProgressInfo(ProgressInfo info)
		{
			if (info == null)
			{
				info = new ProgressInfo();
			}
			// Writes the current progress into info; a null argument gets a fresh object first,
			// and the filled object is returned.
			m_progressInfo.Copy(info);
			return info;
		}

		/// <summary>
		/// 実行状態を初期化します
		/// </summary>
		private void ResetInner()
		{
			// The selection coroutine is stopped before the selection table is cleared, so it
			// cannot act on choices that are about to be removed.
			if (m_coroutineSelection != null)
			{
				StopCoroutine(m_coroutineSelection);
				m_coroutineSelection = null;
			}
			m_dicSelection.Clear();
			m_isInSelection = false;
			m_nextSection = null;
			m_isInRapidSkip = false;
			m_isPlaceChange = false;
			m_isSkipInvalid = false;
			m_tapSkipTime = 0.0f;
			m_progressInfo.section = string.Empty;
			m_progressInfo.actionPos = 0;
			ResetIfFlags();

			// Besides the state fields, this clears the speech bubbles, stops the camera motion
			// and clears the node copy's destination.
			m_fukidashiManager.Clear(true);
			DisableCameraMotion();
			m_cameraNullCopy.ClearDestTransform();
		}

		/// <summary>
		/// キャラクターの体型を標準体型 (true) かキャラクター本来の体型 (false) にします
		/// </summary>
		private void SetCharacterDefaultBodySize(bool isDefault = false)
		{
			// Without a group or member list there is nothing to change.
			if (m_group == null || m_group.Member == null)
			{
				return;
			}
			for (int i = 0; i < m_group.Member.Count; ++i)
			{
				DyPlayer player = m_playerManager.GetPlayerScript(m_group.Member[i]);
				if (player == null)
				{
					continue;
				}
				if (isDefault)
				{
					player.ModelController.ChangeDefaultBodySize();
				}
				else
				{
					player.ModelController.ChangeCharacterBodySize();
				}
			}
		}

		/// <summary>
		/// 読み込むキャラクターの衣装を指定します (スクリプト解析時)
		/// </summary>
		private void SetCharacterCostumeInfo(int chara, int costumeID, int costumeLv)
		{
			// Only the first entry with a matching character ID is updated; no match leaves the
			// load info unchanged.
			if (m_group.CharaLoadInfo == null)
			{
				return;
			}
			for (int i = 0; i < m_group.CharaLoadInfo.Count; ++i)
			{
				DyPlayerManager.CharaLoadInfo info = m_group.CharaLoadInfo[i];
				if (info.charaId == chara)
				{
					info.costumeId = costumeID;
					info.costumeLv = costumeLv;
					break;
				}
			}
		}
		#endregion

		#region 終了
		/// <summary>
		/// 実行を止め、読み込んだものを全て解放します。IsFinishing が false になるまで待つこと
		/// </summary>
		public void Finish()
		{
			// StopAllCoroutines also ends the execute and selection coroutines, so their handles
			// are dropped here, and IsFinishing stays true until CoroutineFinish reaches its end.
			StopAllCoroutines();
			m_coroutineExecute = null;
			m_coroutineSelection = null;
			m_isExecuting = false;
			IsLoading = false;
			IsFinishing = true;
			StartCoroutine(CoroutineFinish());
		}

		private IEnumerator CoroutineFinish()
		{
			ResetInner();
			m_cameraNullCopy.ClearEffectNode();
			m_cameraNullCopy.ClearEffectNodeCallback();
			m_dicOuterObject.Clear();
			// Called with its default argument, so every member returns to the character's own
			// body size.
			SetCharacterDefaultBodySize();

			// エフェクト・アイテム
			ClearUseEffect();
			FinalizeEffect();
			ClearUseItem();
			FinalizeItem();
			m_isItemTypeConvertInExecute = false;

			// 固定武器・飛行ユニット
			foreach (FixWeapon fixWeapon in m_dicFixWeapon.Values)
			{
				// Entries whose weapon list was never filled are skipped; null weapons inside a
				// list are skipped too.
				if (fixWeapon.weaponList == null)
				{
					continue;
				}
				for (int i = 0; i < fixWeapon.weaponList.Count; ++i)
				{
					if (fixWeapon.weaponList[i] != null)
					{
						UnityEngine.Object.Destroy(fixWeapon.weaponList[i].gameObject);
					}
				}
			}
			m_dicFixWeapon.Clear();
			m_loadFixWeapon = null;
			for (int i = 0; i < m_flyUnitList.Count; ++i)
			{
				// Fly unit models are destroyed through their player; characters that are no
				// longer present are skipped.
				DyPlayer player = m_playerManager.GetPlayerScript(m_flyUnitList[i].charaID);
				if (player != null)
				{
					player.ModelController.DestroyFlyUnitModel();
				}
			}
			m_flyUnitList.Clear();
			m_loadFlyUnit = null;

			// 演出用UI
			if (m_storyTitleUI != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.StoryTitle, m_storyTitleUI.gameObject);
				m_storyTitleUI = null;
			}
			if (m_princessTitleUI != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.PrincessTitle, m_princessTitleUI.gameObject);
				m_princessTitleUI = null;
			}
			if (m_subTextUI != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnSubText, m_subTextUI.gameObject);
				m_subTextUI = null;
			}
			if (m_princessDoor != null)
			{
				m_princessDoor.Finish();
				m_princessDoor = null;
				// The 3D UI camera copy is switched back on only when a door was in use.
				DyScene.Instance.Enable3DUICameraCopy(true);
			}

			// サウンド
			for (int i = 0; i < m_useBankList.Count; ++i)
			{
				// Each sound bank unload is awaited before the next one starts.
				yield return DyScene.Instance.SoundManager.UnloadBank(m_useBankList[i]);
			}
			m_useBankList.Clear();

			// メッセージ
			for (int i = 0; i < m_messageBankList.Count; ++i)
			{
				Singleton<MessageManager>.Instance.ReleaseBank(m_messageBankList[i]);
			}
			m_messageBankList.Clear();
			m_messageBankName = null;
			m_prevMessage = null;

			// スクリプト
			for (int i = 0; i < m_scriptData.Count; ++i)
			{
				// Only script data that has a main part is cleared before the list is emptied.
				if (m_scriptData[i].m_main != null)
				{
					m_scriptData[i].Clear();
				}
			}
			m_scriptData.Clear();
			m_memberToScript.Clear();
			m_executeSBM = null;
			m_currentScriptData = 0;

			// 位置情報・テクスチャ・カメラモーション
			for (int i = 0; i < m_posDataList.Count; ++i)
			{
				UnityEngine.Object.Destroy(m_posDataList[i].gameObject);
			}
			m_posDataList.Clear();
			m_cameraRoot = null;
			m_pointRoot = null;
			m_textureList.Clear();
			m_customEffectList = null;
			m_cameraAnimator.runtimeAnimatorController = null;

			// アセットバンドル
			GameAssetManager gameAsset = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance;
			for (int i = 0; i < m_listAbHashCode.Count; ++i)
			{
				// Each asset bundle recorded during loading is unloaded by its hash code.
				gameAsset.Unload(m_listAbHashCode[i]);
			}
			m_listAbHashCode.Clear();

			// イベント用にインストールしたボイス
			if (m_isVoiceInstall)
			{
				FileUpdateManager fileUpdateManager = GameManager.Instance.fileUpdateManager;
				fileUpdateManager.DeleteStorage(m_voiceFileList);
				// Waits frame by frame until the file manager has finished deleting the event's
				// voice files.
				while (fileUpdateManager.IsExecuting)
				{
					yield return null;
				}
				m_isVoiceInstall = false;
			}
			m_voiceFileList.Clear();

			// Set last, so a caller waiting on IsFinishing sees false only after every release
			// above has finished.
			IsFinishing = false;
		}
		#endregion

		#region パート・キャラクター
		/// <summary>
		/// パートが有効か (負のパートは「全員/指定なし」で常に有効)
		/// </summary>
		private bool IsValidPart(int part)
		{
			// Example: with m_charaList = [12, -1], part 0 is valid, part 1 is not (ID -1) and
			// part 2 is not (out of range).
			if (part < 0)
			{
				return true;
			}
			return part < m_charaList.Count && m_charaList[part] >= 0;
		}

		/// <summary>パートの数</summary>
		private int GetPartCount()
		{
			return m_charaList.Count;
		}

		/// <summary>パートのキャラクターID</summary>
		private int GetCharacterIndex(int part)
		{
			// Indexes the list directly, so an out-of-range part throws instead of returning -1.
			return m_charaList[part];
		}

		/// <summary>パートのキャラクター (イベント用キャラクターを含む)</summary>
		private DyPlayerBase GetCharacterCommonScript(int part)
		{
			return m_playerManager.GetPlayerScriptBase(GetCharacterIndex(part));
		}

		/// <summary>パートのキャラクター (生徒)</summary>
		private DyPlayer GetCharacterScript(int part)
		{
			return m_playerManager.GetPlayerScript(GetCharacterIndex(part));
		}

		/// <summary>
		/// モーションの別名をパートのキャラクター用の名前にします
		/// </summary>
		private string GetMotionName(int part, string motionName)
		{
			SchoolDatabase school = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			return school.GetEventMotionName(motionName, GetCharacterIndex(part));
		}

		/// <summary>
		/// モーションの補間時間 (負なら既定値)
		/// </summary>
		private float GetMotionMixTime(float mixTime)
		{
			// Any negative value falls back to the default mix time that Setting stored.
			if (mixTime < 0.0f)
			{
				return m_defaultMotionMixTime;
			}
			return mixTime;
		}

		/// <summary>
		/// パートのキャラクターのお弁当設定
		/// </summary>
		private SchoolDatabase.LunchSetting GetLunchSetting(int part)
		{
			SchoolDatabase school = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			return school.GetLunchSettingFromCharacter(GetCharacterIndex(part));
		}

		/// <summary>
		/// 注視させます (part が負なら exPart 以外の全員)
		/// </summary>
		private void SetLookAt(int part, Vector3 target, int exPart)
		{
			// A non-negative part is used without a validity check; a negative part applies to
			// every valid part except exPart.
			if (part >= 0)
			{
				GetCharacterCommonScript(part).LookAtPosition(target);
				return;
			}
			for (int i = 0; i < GetPartCount(); ++i)
			{
				if (i == exPart || !IsValidPart(i))
				{
					continue;
				}
				GetCharacterCommonScript(i).LookAtPosition(target);
			}
		}

		/// <summary>
		/// 武器の表示 (固定武器を持つキャラクターは固定武器を切り替える)
		/// </summary>
		private void SetDisplayWeapon(DyPlayer chara, bool isDisplay)
		{
			FixWeapon fixWeapon;
			// A registered fixed weapon takes precedence: its objects are toggled and the
			// character's own weapon is left unchanged.
			if (m_dicFixWeapon.TryGetValue(chara.CharacterID, out fixWeapon) && fixWeapon.weaponList != null)
			{
				for (int i = 0; i < fixWeapon.weaponList.Count; ++i)
				{
					fixWeapon.weaponList[i].gameObject.SetActive(isDisplay);
				}
				return;
			}
			chara.SetDisplayWeapon(isDisplay);
		}

		/// <summary>
		/// 口パクを止めます
		/// </summary>
		private void SkipMouth()
		{
			// Parts with ID -1 are skipped, and so are characters the player manager does not
			// return.
			for (int i = 0; i < m_charaList.Count; ++i)
			{
				if (m_charaList[i] < 0)
				{
					continue;
				}
				DyPlayer player = m_playerManager.GetPlayerScript(m_charaList[i]);
				if (player != null)
				{
					player.SkipMouth();
				}
			}
		}

		/// <summary>
		/// 台詞の長さから口パクの時間を求めます
		/// </summary>
		private float GetMouthTime(string message)
		{
			// Example: 20 visible characters with the default 0.1 gives 2.0 seconds of mouth
			// movement.
			return DyUtility.GetLengthRichText(message) * m_mouthBaseTime;
		}
		#endregion

		#region メッセージ
		/// <summary>
		/// キャラクターの台詞のメッセージバンク名
		/// </summary>
		private string GetMessageBank(int chara)
		{
			// m_messageBankName is a format string: {0} takes the script data index and {1} the
			// character ID.
			return string.Format(m_messageBankName, m_currentScriptData, chara);
		}

		/// <summary>
		/// キャラクターの台詞
		/// </summary>
		private string GetMessage(string label, int chara)
		{
			return Singleton<MessageManager>.Instance.GetMessage(GetMessageBank(chara), label);
		}

		/// <summary>
		/// ストーリータイトルにイベントの題名を設定します
		/// </summary>
		private void SetStoryTitle()
		{
			// Falls back to the label "title" when the event has no title label, and reads it from
			// the bank of character 0.
			string label = "title";
			SchoolDatabase school = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			SchoolEventData eventData = SchoolDatabase.GetEventData(school.specialEventData, m_group.EventID);
			if (eventData != null && !string.IsNullOrEmpty(eventData.titleLabel))
			{
				label = eventData.titleLabel;
			}
			m_storyTitleUI.SetTitle(Singleton<MessageManager>.Instance.GetMessage(GetMessageBank(0), label));
		}
		#endregion

		#region 位置
		/// <summary>カメラ位置</summary>
		public Transform GetCameraPoint(int index)
		{
			return m_cameraRoot.GetChild(index);
		}

		/// <summary>配置位置</summary>
		public Transform GetPoint(int index)
		{
			return m_pointRoot.GetChild(index);
		}
		#endregion

		#region カメラモーション
		/// <summary>
		/// カメラモーションを再生します
		/// </summary>
		private void EnableCameraMotion(string motionName)
		{
			m_cameraAnimator.gameObject.SetActive(true);
			// Always starts from normalized time 0 on layer 0.
			m_cameraAnimator.Play(motionName, 0, 0.0f);
		}

		/// <summary>
		/// カメラモーションを止めます
		/// </summary>
		private void DisableCameraMotion()
		{
			// Stopping the motion also clears the effect nodes attached through the node copy.
			m_cameraAnimator.gameObject.SetActive(false);
			m_cameraNullCopy.ClearEffectNode();
		}

		/// <summary>
		/// カメラモーションを最後まで進めます
		/// </summary>
		private void SkipCameraMotion()
		{
			if (!IsInCameraMotion)
			{
				return;
			}
			// Jumps the current state to normalized time 1, and Update(0) applies that final pose
			// at once instead of on the next frame.
			AnimatorStateInfo info = m_cameraAnimator.GetCurrentAnimatorStateInfo(0);
			m_cameraAnimator.Play(info.shortNameHash, 0, 1.0f);
			m_cameraAnimator.Update(0.0f);
		}
		#endregion

		#region タップ・選択肢・条件
		/// <summary>
		/// タップで待ちを飛ばすか
		/// </summary>
		private bool IsTapSkip()
		{
			// A tap is rejected when skipping is disabled or paused, when there is no tap, or when
			// the pointer is over UI.
			if (!IsEnableTapSkip || IsPauseTapSkip)
			{
				return false;
			}
			TouchInfo touch = InputManager.Instance.GetTouchInfo(0);
			if (touch == null || !touch.IsTap() || LanbeTix.Utility.IsPointerOverGameObject())
			{
				return false;
			}
			// Example: last accepted tap at 5.00 s; a tap at 5.05 s is rejected, and one at 5.12 s
			// is accepted and becomes the new reference.
			float time = TimeWrapper.time;
			if (time - m_tapSkipTime < TAP_SKIP_INTERVAL)
			{
				return false;
			}
			m_tapSkipTime = time;
			return true;
		}

		/// <summary>
		/// 選択肢監視用のタッチ情報 (タッチが無ければ null)
		/// </summary>
		private DyPlayerManager.PlayerTouchInfo GetTouchInfo()
		{
			// One PlayerTouchInfo object is reused for every check; it is returned only while a
			// touch is present.
			m_playerManager.CheckTouch(ref m_selectionTouchInfo);
			if (!m_selectionTouchInfo.IsTouch)
			{
				return null;
			}
			return m_selectionTouchInfo;
		}

		/// <summary>
		/// 選んだキャラクターの選択肢のセクション (無ければ null)
		/// </summary>
		private string GetSelectedSection(int chara)
		{
			string section;
			if (m_dicSelection.TryGetValue(chara, out section))
			{
				return section;
			}
			return null;
		}

		/// <summary>
		/// 最初に登録された選択肢のセクション (スキップ時に選ぶ)
		/// </summary>
		private string GetFirstSection()
		{
			// Returns whichever value the dictionary enumerates first, or null when there are no
			// choices.
			foreach (string section in m_dicSelection.Values)
			{
				return section;
			}
			return null;
		}

		/// <summary>
		/// 選択肢を消します (part が負なら全て)
		/// </summary>
		private void DoClearSelection(int part)
		{
			if (part < 0)
			{
				m_dicSelection.Clear();
				return;
			}
			// A non-negative part removes the choice stored under that part's character ID.
			m_dicSelection.Remove(GetCharacterIndex(part));
		}

		/// <summary>
		/// 条件分岐の状態を設定します
		/// </summary>
		private void SetAction(IfTerms term, bool flag)
		{
			m_ifFlags[(int)term] = flag;
		}

		/// <summary>
		/// 全ての条件分岐が成立していて、命令を実行するか
		/// </summary>
		private bool IsAction()
		{
			// The flags are ANDed together; a single false flag stops commands from running.
			for (int i = 0; i < m_ifFlags.Length; ++i)
			{
				if (!m_ifFlags[i])
				{
					return false;
				}
			}
			return true;
		}

		private void ResetIfFlags()
		{
			for (int i = 0; i < m_ifFlags.Length; ++i)
			{
				m_ifFlags[i] = true;
			}
		}

		/// <summary>
		/// 呼び出し側の条件判定 (判定が無ければ不成立)
		/// </summary>
		private bool ExecuteCustomIf(string[] param)
		{
			// Without a callback the condition counts as failed, while ExecuteWaitCustom returns
			// at once instead of waiting.
			if (CustomIfCallback == null)
			{
				return false;
			}
			return CustomIfCallback(param);
		}

		/// <summary>
		/// 呼び出し側の条件が成立するまで待ちます
		/// </summary>
		private IEnumerator ExecuteWaitCustom(string[] param)
		{
			if (CustomIfCallback == null)
			{
				yield break;
			}
			// Checks the callback once per frame until it returns true.
			while (!CustomIfCallback(param))
			{
				yield return null;
			}
		}
		#endregion

		#region スキップ終点
		/// <summary>
		/// スキップ終点を数えます (解析時。終点の番号を返す)
		/// </summary>
		private int CountSkipEnd()
		{
			// Returns the value before the increment, so skip ends are numbered 0, 1, 2 in parse
			// order.
			return m_skipEndCount++;
		}

		/// <summary>
		/// スキップ終点を通過しました
		/// </summary>
		private void ProgressSkipEnd(int skipPos)
		{
			// Example: reaching end 0 sets progress to 1, so IsRapidSkip stays true only while
			// more ends remain.
			m_skipEndProgress = skipPos + 1;
		}
		#endregion

		#region 結果・ゲージ
		/// <summary>
		/// ゲージ変化を通知します
		/// </summary>
		private void UpdateGauge(float move)
		{
			if (GaugeCallback != null)
			{
				GaugeCallback(move);
			}
		}

		/// <summary>
		/// 呼び出し側の結果処理を実行します
		/// </summary>
		private IEnumerator ExecuteResult()
		{
			if (ResultCallback != null)
			{
				// Yields the enumerator returned by the callback, so the scheduler waits until it
				// finishes.
				yield return ResultCallback();
			}
		}

		/// <summary>
		/// 交流イベントの結果を送信し (school/setEventResult)、結果の種類と報酬を返します
		/// </summary>
		private IEnumerator RequestEventResult(System.Action<Net.NetSchoolSetEventResult.EventType, DyConst.eFriendEventResultType, List<Net.NetSchoolSetEventResult.ItemData>> callback)
		{
			int eventID = m_group.EventID;
			Net.NetSchoolSetEventResult net = new Net.NetSchoolSetEventResult(eventID);
			// The result type stays Normal unless the event data supplies another one, and the
			// callback is invoked once the request has finished.
			yield return StartCoroutine(Net.NetController.Instance.CoroutineRequest(net));

			DyConst.eFriendEventResultType resultType = DyConst.eFriendEventResultType.Normal;
			SchoolDatabase school = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			SchoolEventData eventData = SchoolDatabase.GetEventData(school.specialEventData, eventID);
			if (eventData != null)
			{
				resultType = eventData.evResType;
			}
			callback(net.GetEventType(), resultType, net.itemList);
		}
		#endregion

		#region 読み込み登録
		/// <summary>
		/// 必要な吹き出しの数を登録します
		/// </summary>
		private void AddFukidashiCount(int count)
		{
			// Example: with 1 stored, registering 3 gives 3, and registering 2 afterwards keeps 3.
			m_fukidashiCount = Mathf.Max(m_fukidashiCount, count);
		}

		/// <summary>
		/// ダウンロードするボイスを登録します
		/// </summary>
		private void AddVoiceFile(string voiceName)
		{
			// Duplicate file names are dropped, so each voice file is listed only once.
			string fileName = GameSound.GetVoiceFileName(m_voiceGroupID, voiceName);
			if (!m_voiceFileList.Contains(fileName))
			{
				m_voiceFileList.Add(fileName);
			}
		}

		/// <summary>
		/// 固定武器を登録します (chara が負ならキャラクターが持たない武器)
		/// </summary>
		private void RegisterFixWeapon(int chara, int weaponID, int index)
		{
			// Held weapons are keyed by character ID; unheld ones are keyed by weapon ID and index
			// through GetFreeFixWeaponKey.
			int key = chara;
			if (chara < 0)
			{
				key = GetFreeFixWeaponKey(weaponID, index);
			}
			// The first registration for a key wins, and later ones are ignored.
			if (m_dicFixWeapon.ContainsKey(key))
			{
				return;
			}
			FixWeapon fixWeapon = new FixWeapon();
			fixWeapon.charaID = key;
			fixWeapon.weaponID = weaponID;
			m_dicFixWeapon.Add(key, fixWeapon);
		}

		/// <summary>
		/// 固定武器 (キャラクターが持たない武器を優先し、無ければ index 番目にその武器を持つキャラクターのもの)
		/// </summary>
		private FixWeapon GetFixWeapon(int weaponID, int index)
		{
			FixWeapon fixWeapon;
			// An unheld weapon at this weapon ID and index is returned first; otherwise held
			// entries (key below FIX_WEAPON_FREE_KEY) with this weapon ID are counted in
			// enumeration order until the index-th one is reached.
			if (m_dicFixWeapon.TryGetValue(GetFreeFixWeaponKey(weaponID, index), out fixWeapon))
			{
				return fixWeapon;
			}
			int count = 0;
			foreach (FixWeapon w in m_dicFixWeapon.Values)
			{
				if (w.charaID < FIX_WEAPON_FREE_KEY && w.weaponID == weaponID)
				{
					if (count == index)
					{
						return w;
					}
					count++;
				}
			}
			return null;
		}

		private static int GetFreeFixWeaponKey(int weaponID, int index)
		{
			// Example: weapon 5 at index 2 gives 10000 + 50 + 2 = 10052.
			return FIX_WEAPON_FREE_KEY + weaponID * 10 + index;
		}

		/// <summary>
		/// 飛行ユニットを登録します
		/// </summary>
		private void RegisterFlyUnit(int chara, int modelID)
		{
			// Each character keeps one fly unit; a repeat registration keeps the first model ID.
			for (int i = 0; i < m_flyUnitList.Count; ++i)
			{
				if (m_flyUnitList[i].charaID == chara)
				{
					return;
				}
			}
			FlyUnit flyUnit = new FlyUnit();
			flyUnit.charaID = chara;
			flyUnit.modelID = modelID;
			m_flyUnitList.Add(flyUnit);
		}
		#endregion

		#region エフェクト
		/// <summary>
		/// エフェクトの必要数を登録します
		/// </summary>
		private void AddEffectCount(int type, int count)
		{
			int current;
			// TryGetValue leaves current at 0 for a new type, so the first call creates the entry.
			m_dicEffectRequestCount.TryGetValue(type, out current);
			m_dicEffectRequestCount[type] = current + count;
		}

		/// <summary>
		/// カスタムエフェクトを登録し、その登録番号を返します (見つからなければ -1)
		/// </summary>
		private int DoRegisterCustomEffect(string effectName)
		{
			if (m_customEffectList == null)
			{
				return -1;
			}
			DyFxParticleObject fx = m_customEffectList.Find(effectName);
			if (fx == null)
			{
				return -1;
			}
			int type;
			// An effect that is already registered returns its earlier pool type; a new one
			// reserves a pool and is entered with a count of 0.
			if (m_dicCustomEffectRegister.TryGetValue(fx, out type))
			{
				return type;
			}
			type = DyScene.Instance.FxManager.ReservePool();
			m_dicCustomEffectRegister.Add(fx, type);
			AddEffectCount(type, 0);
			return type;
		}

		/// <summary>
		/// 再生中エフェクトの登録名
		/// </summary>
		private string GetEffectDictionaryKey(DyFxManager.eType type, int chara, int index)
		{
			// Example: effect type 3, character 12, index 0 gives the key "3_12_0".
			return string.Format("{0}_{1}_{2}", (int)type, chara, index);
		}

		/// <summary>
		/// 再生中エフェクトを登録します
		/// </summary>
		private void AddEffectDictionary(DyFxParticleObject eff, string key)
		{
			// The indexer replaces any effect already stored under the same key.
			m_dicEffect[key] = eff;
		}

		/// <summary>
		/// 再生中エフェクトの登録を外して返します (無ければ null)
		/// </summary>
		private DyFxParticleObject RemoveEffectDictionary(string key)
		{
			DyFxParticleObject eff;
			if (m_dicEffect.TryGetValue(key, out eff))
			{
				m_dicEffect.Remove(key);
				return eff;
			}
			return null;
		}

		/// <summary>
		/// 再生中エフェクトを全て消します
		/// </summary>
		private void ClearUseEffect()
		{
			foreach (DyFxParticleObject eff in m_dicEffect.Values)
			{
				// Null entries are skipped; each live effect is killed and loses its marker before
				// the table is cleared.
				if (eff != null)
				{
					eff.Kill();
					eff.marker = null;
				}
			}
			m_dicEffect.Clear();
		}
		#endregion

		#region アイテム
		/// <summary>
		/// アイテムの種類を差し替えます (呼び出し側の差し替えと、パートのキャラクターのお弁当)。作れなければ -1
		/// </summary>
		private int ConvertItemType(int type, int part, bool isUseCallback)
		{
			// The caller's conversion runs only when isUseCallback is set, and it receives -1 as
			// the character for a negative or invalid part.
			if (isUseCallback && ItemConvertCallback != null)
			{
				int chara = -1;
				if (part >= 0 && IsValidPart(part))
				{
					chara = GetCharacterIndex(part);
				}
				type = (int)ItemConvertCallback((DyEventItemManager.eType)type, chara);
			}
			// Lunch items for a real part are converted through that character's lunch setting; a
			// character without one makes the item impossible and gives -1.
			if (part >= 0 && DyEventItemManager.IsLunchItem((DyEventItemManager.eType)type))
			{
				SchoolDatabase.LunchSetting lunch = GetLunchSetting(part);
				if (lunch == null)
				{
					return -1;
				}
				type = (int)lunch.GetItemType((DyEventItemManager.eType)type);
			}
			// Any negative type, whether from the callback or from the lunch setting, is reported
			// as -1.
			if (type < 0)
			{
				return -1;
			}
			return type;
		}

		/// <summary>
		/// アイテムの必要数を登録し、実際の種類を返します (作れなければ -1)
		/// </summary>
		private int AddItemCount(int type, int count, int part = -1)
		{
			// The count is added under the converted type, so the caller's replacement is the type
			// that gets loaded.
			type = ConvertItemType(type, part, true);
			if (type < 0)
			{
				return -1;
			}
			int current;
			m_dicItemRequestCount.TryGetValue(type, out current);
			m_dicItemRequestCount[type] = current + count;
			return type;
		}

		/// <summary>
		/// 解析時にアイテムの実際の種類を返します (パート指定でそのアイテムが無ければ -1)
		/// </summary>
		private int GetItemType(int type, int part)
		{
			type = ConvertItemType(type, part, true);
			// With a part given, a converted type that was never registered while parsing is
			// rejected with -1.
			if (part >= 0 && !m_dicItemRequestCount.ContainsKey(type))
			{
				return -1;
			}
			return type;
		}

		/// <summary>
		/// 実行時にアイテムの実際の種類を返します (実行中に追加したアイテムへの差し替えを含む)
		/// </summary>
		private int GetItemTypeInExecute(int type, int part)
		{
			// The caller's conversion applies here only while m_isItemTypeConvertInExecute is set;
			// lunch conversion always applies.
			return ConvertItemType(type, part, m_isItemTypeConvertInExecute);
		}

		private static string GetItemDictionaryKey(int type, int chara, int index)
		{
			return string.Format("{0}_{1}_{2}", type, chara, index);
		}

		/// <summary>
		/// 配置したアイテムを登録します
		/// </summary>
		private void AddItemDictionary(DyEventItem item, int type, int chara, int index)
		{
			m_dicItem[GetItemDictionaryKey(type, chara, index)] = item;
		}

		/// <summary>
		/// 配置したアイテム (無ければ null)
		/// </summary>
		public DyEventItem GetItemDictionary(int type, int chara = -1, int index = 0)
		{
			DyEventItem item;
			if (m_dicItem.TryGetValue(GetItemDictionaryKey(type, chara, index), out item))
			{
				return item;
			}
			return null;
		}

		/// <summary>
		/// 実行時に、パートと番号で配置したアイテムを返します (無ければ null)
		/// </summary>
		private DyEventItem GetItemInExecute(int type, int part, int index)
		{
			// Always applies the caller's conversion, then looks up the item under the part's
			// character ID, or -1 for a negative part.
			type = ConvertItemType(type, part, true);
			int chara = -1;
			if (part >= 0)
			{
				chara = GetCharacterIndex(part);
			}
			return GetItemDictionary(type, chara, index);
		}

		/// <summary>
		/// 配置したアイテムを片付けます
		/// </summary>
		public void RemoveItem(DyEventItem item)
		{
			string key = null;
			// Scans the table for this item and removes the first matching key; the item is killed
			// even when it was not registered.
			foreach (KeyValuePair<string, DyEventItem> pair in m_dicItem)
			{
				if (pair.Value == item)
				{
					key = pair.Key;
					break;
				}
			}
			if (key != null)
			{
				m_dicItem.Remove(key);
			}
			if (item != null)
			{
				item.Kill();
			}
		}

		/// <summary>
		/// 配置したアイテムを全て片付けます
		/// </summary>
		private void ClearUseItem()
		{
			// Kills every placed item that is still alive, then empties the table.
			foreach (DyEventItem item in m_dicItem.Values)
			{
				if (item != null)
				{
					item.Kill();
				}
			}
			m_dicItem.Clear();
		}
		#endregion
	}
}
