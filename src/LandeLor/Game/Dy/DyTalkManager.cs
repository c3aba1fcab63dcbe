/*
 * Runs talk scripts through a DyEventScheduler: normal group talks, meetings, special events and
 * short scripted events are set up here, and the scheduler runs them while a per-frame delegate
 * (m_update) steps through small wait states. Start must run before Load, because Load passes the
 * scheduler the fukidashi manager and scene objects that Start fetched. During a normal talk a
 * coroutine polls touches each frame, so the player can tap characters for reactions, long-tap to
 * approach, confirm a single-character menu or pick up event items, pausing the talk through
 * IsPause. Short events are built by CoroutineLoadShortEvent, which turns an eShortEvent and an
 * int parameter list into a GroupState and loads it without starting it; the caller then calls
 * StartShortEvent and later FinishShortEvent, which unloads duplicate characters and any extra
 * weapon. Special events end by either requesting a battle or starting a menu transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;


namespace LandeLor.Game.Dy
{
	//会話全般制御
	public class DyTalkManager :MonoBehaviour
	{
		/// <summary>
		/// Members take values from 0 upward in declaration order, so Num equals the count of real
		/// types, 42, which is also the literal value of TRAINING_TYPE_MAX; the two are kept equal
		/// by hand.
		/// </summary>
		public enum eTrainingType : int {
			PushUp,				//腕立て(Jersey)
			CheerDance,			//応援団(Sportist)
			KawaraWari,			//瓦割(魔術先生・古代語)
			Shooting,			//シューティング

			Squat,				//スクワット(時間停止Twilightcostume)
			Yoga,				//ヨガ(瞑想Twilightcostume)
			Reading,			//読書(クリエイターズCS)
			SuikaWari,			//スイカ割(CU)

			Swimming,			//水泳
			TeaTime,			//お茶
			Musical,			//ミュージカル
			Waiter,				//ウェイター

			TrickOrTreat,		//TrickOrTreat
			Sleep,				//睡眠
			IdolLive,			//アイドルライブ
			Massage,			//マッサージ

			Massage2,			//マッサージ2
			JapaneseDance,		//日舞
			HappyMoments,		//ハッピーモーメンツ
			HeroTraining,		//ヒーロー

			Angel,				//天使魔女CS
			Devil,				//悪魔魔女CS
			Christmas,			//サンタ
			Santa,				//サンタ2

			Sweeper,			//ほうき
			Animal,				//動物1
			Heroine,			//ヒロイン
			Omikuji,			//おみくじ

			Animal2,			//動物2
			Sengoku,			//戦国
			Valentine,			//バレンタイン
			Senka,				//閃華

			Senka2,				//閃華2
			Alice,				//アリス
			Alice2,				//アリス2
			WorkingHeroine,		//労働ヒロイン

			Hanami,				//花見
			Monster,			//怪物
			RPG,				//RPG
			Legend,				//レジェンド

			Maid,				//メイド
			Wedding,			//花嫁

			Num,				//数
		};
		/// <summary>
		/// Selects which branch of CoroutineLoadShortEvent builds the group; every member except
		/// NONE has its own branch there, and IsSetOffset and IsSetPlace classify members for
		/// callers.
		/// </summary>
		public enum eShortEvent {
			/// <summary>
			/// NONE matches no branch, so a group loaded with it keeps whatever EventGroup,
			/// EventIdx and Place a new GroupState starts with.
			/// </summary>
			NONE,
			Training,				//特訓
			Training_Legend,		//伝説特訓
			VerionUpWeapon,			//武器
			VerionUpCostume,		//衣装
			Gacha,					//ガチャ
			Entrance,				//エントランス
			SpecialEvent,			//季節イベント
			LoginBonus,				//ログインボーナス

			Opening,				//オープニング
			Tutorial,				//チュートリアル

			_360Movie,				//360度カメラムービー

			Evsp01Map,				//イベントイベントマップ
			Evsp01Active,			//アクティブイベント
			EvBig1011Walk,			//夏②お出かけ
			EvBig1011Lead,			//夏②先導
			EvBig1011MaidSelect,	//夏②メイド選択
			EvBig1041BossMenu,		//夏④いたずら

			EvBig1051BossMenu,		//夏ハロ⑤いたずら
			EvBig1051Walk,			//夏ハロ⑤お出かけ
			EvBig1051Lead,			//夏ハロ⑤先導

			EvBig1071BossMenu,		//夏七夕①いたずら
			EvBig1071Activity,		//夏七夕①待機

			EvBig1071ActivityEvent,	//夏七夕①アクティブイベント

			GachaCamera,			//ガチャカメラ

			PvPTest,				//対戦動作確認

			EvBig1081BossMenu,		//夏⑧(膝枕)いたずら
			EvBig1081Walk,			//夏⑧(膝枕)お出かけ
			EvBig1081Lead,			//夏⑧(膝枕)先導
			EvBig1081Result,		//夏⑧(膝枕)移動

			EvBig1101BossMenu,		//夏⑩(水着)いたずら
			EvBig1101Activity,		//夏⑩(水着)待機
			EvBig1101ActivityEvent,	//夏⑩(水着)アクティブイベント

			EvBig1121BossMenu,      //夏⑫(花火)いたずら
			EvBig1121Walk,          //夏⑫(花火)お出かけ
			EvBig1121Event,         //夏⑫(花火)イベント

			EvBig1141BossMenu,      //夏⑭(舞浜)いたずら
			EvBig1141Walk,          //夏⑭(舞浜)お出かけ
			EvBig1141Event,         //夏⑭(舞浜)イベント

			EvBig1161BossMenu,      //夏⑯(渋谷)いたずら
			EvBig1161Walk,          //夏⑯(渋谷)お出かけ
			EvBig1161Event,         //夏⑯(渋谷)イベント

		};
		public enum eGachaType {
			Normal,
			Rare,
			MaxRare,
		}
		/// <summary>
		/// 個別コミュのリアクション (名前が台本のセクション名。TAP_/SWYPE_ は触った部位の名前から引く)
		/// </summary>
		public enum eCommuSingleReaction {
			/// <summary>
			/// INIT sits at -1 so TAP_HEAD starts at 0; IsCommuSingleTapReaction relies on the TAP_
			/// members being contiguous, and sections are looked up by ToString, so renaming or
			/// reordering members changes behaviour.
			/// </summary>
			INIT = -1,
			TAP_HEAD,
			TAP_CHEEK,
			TAP_BREAST,
			TAP_SHOULDER,
			TAP_STOMACH,
			TAP_WAIST,
			SWYPE_HEAD,
			SWYPE_CHEEK,
			SWYPE_BREAST,
			SWYPE_SHOULDER,
			SWYPE_STOMACH,
			SWYPE_WAIST,
			PINCH_SHOULDER,
			START_HEAD,
			LOOP_HEAD,
			END_HEAD,
			START_BREAST,
			LOOP_BREAST,
			END_BREAST,
			START_SHOULDER,
			LOOP_SHOULDER,
			END_SHOULDER,
			START_WAIST,
			LOOP_WAIST,
			END_WAIST,
			RESULT00,
			RESULT01,
		}
		/// <summary>個別コミュのリアクションの数 (INIT を除く)</summary>
		public static readonly int COMMU_SINGLE_REACTION_COUNT = LanbeTix.Utility.EnumCount<eCommuSingleReaction>() - 1;
		/// <summary>
		/// Nothing is subtracted here, so NONE is counted, unlike INIT in the reaction count above.
		/// </summary>
		public static readonly int SHORT_EVENT_COUNT = LanbeTix.Utility.EnumCount<eShortEvent>();
		public static readonly int GACHA_TYPE_COUNT = LanbeTix.Utility.EnumCount<eGachaType>();



		/// <summary>
		/// Time, in TimeWrapper.deltaTime units, that a finished normal talk lingers before
		/// UpdateNormal_EndWait resets the group.
		/// </summary>
		const float TALK_END_WAIT = 30.0f;
		/// <summary>
		/// While the player is working the camera or a menu, the remaining linger time is raised to
		/// at least this value and does not count down.
		/// </summary>
		const float TALK_END_CTRL_WAIT = 60.0f;
		/// <summary>
		/// A second copy of a character (upgraded costume, training break model) is loaded under
		/// its ID plus this offset, e.g. 7 becomes 1007; CoroutineFinishShortEvent unloads every
		/// member at or above this value.
		/// </summary>
		const int DUPLICATE_CHARA_OFFSET = 1000;
		const int COSTUME_ID_JERSEY = 6100021;
		public const int TRAINING_TYPE_MAX = 42;




		/// <summary>
		/// Root object of the fukidashi UI; Start reads its DyFukidashiManager and remembers its
		/// original parent so it can be reattached after being lent out.
		/// </summary>
		[SerializeField]
		GameObject m_fukidashiObj;

		DyFukidashiManager m_fukidashiManager;
		public GameObject FukidashiObj { get { return m_fukidashiObj; } }
		DyGroupSetting.GroupState m_groupState;
		DyEventScheduler m_scheduler;
		public DyEventScheduler Scheduler { get { return m_scheduler; } }

		float m_waitTime;
		public float TalkWaitTime { get { return m_waitTime; } }

		/// <summary>
		/// Current per-frame state; Update calls it every frame and the Start methods and Update
		/// states replace it to move through load, run, wait and finish stages. Every assignment is
		/// a method, so it is never null after Awake.
		/// </summary>
		System.Action m_update;


		//動的プレハブはここに保存しておく
		Transform m_fukidashiParent;
		/// <summary>
		/// Set by RequestFukidashiSalvage; the next Update reparents m_fukidashiObj back under
		/// m_fukidashiParent. RentalFukidachi clears it, so a rental after a request cancels the
		/// pending reattach.
		/// </summary>
		bool m_isSalvageFukidashi;



		/// <summary>
		/// The idle state is installed here so Update can call m_update before any talk has
		/// started.
		/// </summary>
		void Awake() {
			m_update = UpdateIdle;
		}

		/// <summary>
		/// Registers with the scene and caches components; Load uses the scheduler and fukidashi
		/// manager fetched here, so it must not run before Start.
		/// </summary>
		void Start() {
			if (DyScene.Instance != null) {
				DyScene.Instance.TalkManager = this;
			}

			m_fukidashiManager = m_fukidashiObj.GetComponent<DyFukidashiManager>();

			// The parent captured here is where a lent-out fukidashi object is returned to.
			m_fukidashiParent = m_fukidashiObj.transform.parent;
			m_isSalvageFukidashi = false;

			m_scheduler = GetComponent<DyEventScheduler>();
		}

		/// <summary>
		/// Wires the scheduler to the scene's player manager, camera and fukidashi manager, then
		/// starts fukidashi loading; poll IsLoading until it reports false.
		/// </summary>
		public void Load() {
			m_scheduler.Initialize(
				DyScene.Instance.PlayerManager,
				this,
				DyScene.Instance.CameraControl,
				m_fukidashiManager
			);
			m_fukidashiManager.Load();

		}

		public bool IsLoading {
			get {
				return m_fukidashiManager.IsLoading;
			}
		}

		/// <summary>
		/// Only flags the request; the reattach happens at the end of the next Update.
		/// </summary>
		public void RequestFukidashiSalvage() {
			m_isSalvageFukidashi = true;
		}

		/// <summary>
		/// Hands the fukidashi object to another owner and cancels any pending salvage so Update
		/// does not pull it back.
		/// </summary>
		public GameObject RentalFukidachi() {
			m_isSalvageFukidashi = false;
			return m_fukidashiObj;
		}

		/// <summary>
		/// Full reset: balloons cleared immediately, the group reference dropped, the linger timer
		/// zeroed, the scheduler stopped and the state returned to idle.
		/// </summary>
		public void ClearTalk() {
			m_fukidashiManager.Clear(true);

			m_groupState = null;
			m_waitTime = 0.0f;
			m_scheduler.Stop();
			m_update = UpdateIdle;
		}


		public void ClearFukidashi( bool isImmediate = false ) {
			m_fukidashiManager.Clear(isImmediate);
		}

		/// <summary>
		/// The state step runs first and the pending salvage second, so a salvage requested from
		/// inside a state still takes effect in the same frame.
		/// </summary>
		void Update() {
			m_update();

			//蘇生依頼がある場合は遅延張り付け
			if (m_isSalvageFukidashi) {
				m_fukidashiManager.transform.SetParent(m_fukidashiParent, false);
				RectTransform rectTrans = m_fukidashiObj.transform as RectTransform;
				// After reparenting with worldPositionStays false, the rect is resized to
				// SystemManager.BaseScreenSize.
				rectTrans.sizeDelta = SystemManager.BaseScreenSize;

				m_isSalvageFukidashi = false;
			}
		}
		void UpdateIdle() {
		}



		public bool IsLoadingScript() {
			return m_scheduler.IsLoading;
		}

		/// <summary>
		/// Stops the touch coroutine and camera callback first, then asks the scheduler to finish
		/// and yields until IsFinishing clears.
		/// </summary>
		public IEnumerator FinishScript() {

			FinishNormalTalk();

			m_scheduler.Finish();
			while (m_scheduler.IsFinishing) {
				yield return null;
			}
		}



		/// <summary>
		/// Returns the scheduler's result rather than the argument, so callers must use the
		/// returned value.
		/// </summary>
		public DyEventScheduler.ProgressInfo CopyScriptProgressInfo( DyEventScheduler.ProgressInfo info ) {
			info = m_scheduler.CopyProgressInfo(info);
			return info;
		}

		public void SetGaugeCallback( System.Action<float> callback ) {
			m_scheduler.GaugeCallback = callback;
		}

		public void SetResultCallback( System.Func<IEnumerator> callback ) {
			m_scheduler.ResultCallback = callback;
		}


		/// <summary>
		/// Starts every eligible group at the selected group's place, then waits until the
		/// scheduler has loaded. Each start resets the shared scheduler and overwrites m_groupState
		/// and m_update, so when several groups start, the one latest in the list is left running.
		/// </summary>
		public IEnumerator StartEvent( DyGroupSetting groupSetting, int selectGroup ) {
			List<DyGroupSetting.GroupState> groupList = groupSetting.GroupList;
			DyConst.ePlace place = groupList[selectGroup].Place;

			// Camera transforms are cleared for every group, including groups at other places,
			// before anything starts.
			for (int i = 0; i < groupList.Count; ++i) {
				DyGroupSetting.GroupState group = groupList[i];

				//カメラ引継ぎ
				//暫定で、さらにいまのところ空の場所以外に移動先が無いので、リセットするに留めておく。
				group.CameraTrans = null;

				if (group.Place == place) {
					bool isSelect = (selectGroup == i);

					// Checks run in this order: a normal-talk group or a special-event group
					// starts only when it is the selected one, while a group whose EventGroup is
					// 30 starts whether or not it was selected.
					if (group.IsNormalTalk) {
						if (isSelect) {
							StartNormalTalk(group);
						}
					}
					else if (EventID.IsSpecialEventGroup(group.EventGroup)) {
						//誰かと会話
						if (isSelect) {
							StartSpecialEvent(group);
						}
					}
					else if (group.EventGroup == 30) {
						//会議
						StartMeeting(group);
					}
				}
			}

			// Waits for the script load begun by whichever start ran last; if none ran, the
			// scheduler's IsLoading alone decides.
			while (IsLoadingScript()) {
				yield return null;
			}
		}
		/// <summary>
		/// Runs a group as a meeting with a field of view of 45 and an auto-started script, then
		/// hands control to UpdateMeeting_Wait.
		/// </summary>
		public void StartMeeting( DyGroupSetting.GroupState groupState ) {
			m_scheduler.Reset();

			DyScene.Instance.CameraControl.SetCameraFov(45.0f);

			m_scheduler.Setting(groupState, groupState.CameraTrans, true);
			m_scheduler.Execute(groupState.EventID, true);

			m_groupState = groupState;
			m_update = UpdateMeeting_Wait;
		}

		void UpdateMeeting_Wait() {
			if (!m_scheduler.IsExecuting) {
				// Once the script stops executing, Finish is requested without waiting for
				// IsFinishing and the menu transition starts in the same frame.
				m_scheduler.Finish();
				DyScene.Instance.MenuTransitionProgressTime(true,false);
				m_update = UpdateIdle;
			}
		}

		//会話メニュー
		public bool IsPause {
			get{
				return m_isPause;
			}

			// Pausing also sets the scheduler's IsPauseTapSkip, so the two flags always match.
			set{
				m_isPause = value;
				m_scheduler.IsPauseTapSkip = value;
			}
		}

		public void StartNormalTalk( DyGroupSetting.GroupState groupState, bool isAutoStart = true ) {

			StartNormalTalkInner(groupState, isAutoStart, false);
		}

		public void StartPvpTalk( DyGroupSetting.GroupState groupState, bool isAutoStart = true ) {

			StartNormalTalkInner(groupState, isAutoStart, true);
		}

		/// <summary>
		/// Shared start for normal and PvP talks. The scheduler is reset and configured before
		/// Execute; with isAutoStart false the script is loaded but waits for ExecuteNormalTalk.
		/// </summary>
		void StartNormalTalkInner( DyGroupSetting.GroupState groupState, bool isAutoStart, bool isPvp ) {

			m_groupState = groupState;
			m_isPvp = isPvp;

			m_scheduler.Reset();
			m_scheduler.Setting(m_groupState, m_groupState.CameraTrans, true);

			//引数情報にロード情報があるならば、死なないよう箱入れ
			m_groupState.CharaLoadInfo = null;

			// Tap skip is on only while a tutorial is active; reactions turn it on later from the
			// camera callback.
			m_scheduler.IsEnableTapSkip = TutorialManager.IsValid;

			// Without sub IDs the single EventID runs; otherwise the IDs are chained with EventID
			// first, e.g. EventID 5 with EventSubID {7, 9} runs {5, 7, 9}.
			if (m_groupState.EventSubID == null) {
				m_scheduler.Execute(m_groupState.EventID, isAutoStart, m_groupState.ProgressInfo);
			}
			else {
				int[] list = new int[m_groupState.EventSubID.Length + 1];
				list[0] = m_groupState.EventID;
				for (int i = 0; i < m_groupState.EventSubID.Length; ++i) {
					list[i + 1] = m_groupState.EventSubID[i];
				}
				m_scheduler.Execute(list, isAutoStart, m_groupState.ProgressInfo);
			}

			if (isAutoStart) {
				m_update = UpdateNormal_Load;
			}
			else {
				m_update = UpdateNormal_Idle; //自動スタートしない場合は話しかけ前扱い
			}

			// Touch handling starts only outside the tutorial, so during a tutorial no new touch
			// coroutine is created.
			if (!TutorialManager.IsValid) {
				m_touchCoroutine = CoroutineCharacterTouch();
				StartCoroutine(m_touchCoroutine);
			}

		}

		/// <summary>
		/// Starts a talk that was loaded with isAutoStart false; the state then follows the same
		/// load path as an auto-started talk.
		/// </summary>
		public void ExecuteNormalTalk() {
			m_scheduler.StartEvent();
			m_update = UpdateNormal_Load;
		}

		/// <summary>
		/// Stops touch polling and drops the camera's auto callback so a pending reaction or
		/// reversal callback cannot fire after the talk.
		/// </summary>
		void FinishNormalTalk() {
			if (m_touchCoroutine != null) {
				StopCoroutine(m_touchCoroutine);
				m_touchCoroutine = null;
			}

			DyScene.Instance.CameraControl.AutoCallback = null;
		}

		/// <summary>
		/// Waits for the script to load, then enables the view button. PvP talks go to the idle
		/// state and never reach the end timer from here; other talks go to UpdateNormal_Main.
		/// </summary>
		void UpdateNormal_Load() {
			if (!m_scheduler.IsLoading) {
				if (TutorialManager.IsValid) {
					TutorialManager.Instance.StartHomeEvent();
				}

				//ロードの返ってきたタイミングで出すので、ここミスるとタッチ無効になる可能性はあるが・・
				if (DyScene.Instance.CommonMenu != null) {
					DyScene.Instance.CommonMenu.SetEnableViewButton(true);
				}

				if (m_isPvp) {
					m_update = UpdateNormal_Idle;
				}
				else {
					m_update = UpdateNormal_Main;
				}
			}
		}
		/// <summary>
		/// When the script stops, tutorial talks finish the home event and stay idle; all others
		/// begin the linger countdown.
		/// </summary>
		void UpdateNormal_Main() {
			if (!m_scheduler.IsExecuting) {
				if (TutorialManager.IsValid) {
					TutorialManager.Instance.FinishHomeEvent();
					m_update = UpdateNormal_Idle;
				}
				else {
					m_update = UpdateNormal_EndStart;
				}
			}
		}

		void UpdateNormal_Idle() {
			// キャラを触れなくしたい時に使用
		}

		/// <summary>
		/// Arms the linger timer in its own frame before UpdateNormal_EndWait starts counting.
		/// </summary>
		void UpdateNormal_EndStart() {
			m_waitTime = TALK_END_WAIT;
			m_update = UpdateNormal_EndWait;
		}

		/// <summary>
		/// Counts down the linger time, then tears the talk down. Example: with 10 left the player
		/// opens a menu, the timer jumps to 60 and holds; once the menu closes it counts down from
		/// 60.
		/// </summary>
		void UpdateNormal_EndWait() {
			//フリック中のはトークがたまたま切れたとき、早めにトーク終わると違和感になるのでそれを受けて。

			bool isCtrl = DyScene.Instance.CameraControl.IsViewMode;
			isCtrl |= DyScene.Instance.FlowerMenu.IsOpen;

			if (DyScene.Instance.CommonMenu != null) {
				isCtrl |= DyScene.Instance.CommonMenu.slideMgr.isOpenMenu;
			}
			if (DyScene.Instance.CommonMenu4Menu != null) {
				isCtrl |= DyScene.Instance.CommonMenu4Menu.slideMgr.isOpenMenu;
			}

			isCtrl |= DyScene.Instance.CameraControl.IsMoving;
			isCtrl |= DyScene.Instance.CameraControl.IsTouched;
			isCtrl |= IsPause;

			if (isCtrl) {
				m_waitTime = Mathf.Max(m_waitTime, TALK_END_CTRL_WAIT);
				return;
			}

			float delta = TimeWrapper.deltaTime;
			m_waitTime -= delta;
			// The check is >= 0, so teardown happens only once the timer is strictly negative.
			if (m_waitTime >= 0.0f) {
				return;
			}

			// Teardown stops touch polling, clears the camera callback, hides the flower menu and
			// asks the scene to reset the group.
			StopCoroutine(m_touchCoroutine);
			m_touchCoroutine = null;
			DyScene.Instance.CameraControl.AutoCallback = null;
			DyScene.Instance.FlowerMenu.SetActive(false);

			DyScene.Instance.ResetGroup(true);
			m_update = UpdateIdle;
		}

		/// <summary>
		/// Waits until the common menu's slide is no longer shown, then opens the single-character
		/// menu for m_touchCharaID once, since the state is set to idle before the transition.
		/// </summary>
		void UpdateNormal_GotoCommuSingle() {
			if (DyScene.Instance.CommonMenu != null && DyScene.Instance.CommonMenu.slideMgr.isShow) {
				return;	// 黒幕が掛かるまで待つ
			}
			m_update = UpdateIdle;
			// Active events choose ActivePvp in PvP, else ActiveSuika for home big event 1001 or
			// ActiveTrickOrTreat for 1021; every other case, including active events with other
			// IDs, falls through to ActiveDepress.
			if (m_groupState.IsActiveEvent) {
				if (m_isPvp) {
					DyScene.Instance.MenuTransition(UIAssetManager.Type.ActivePvp, true, new object[] {m_touchCharaID});
					return; // DyScene側が閉じるからここでreturn
				}
				else {
					SchoolDatabase sdb = Database.Instance.school;
					if (sdb.currentHomeBigEvent == 1001) { // 夏イベ編（1st_a）
						DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveSuika, true, new object[] {m_touchCharaID});
						return; // DyScene側が閉じるからここでreturn
					}
					if (sdb.currentHomeBigEvent == 1021) { // 夏ハロイベ（1st_c）
						DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveTrickOrTreat, true, new object[] {m_touchCharaID});
						return; // DyScene側が閉じるからここでreturn
					}
				}
			}
			DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveDepress, true, new object[] {m_touchCharaID});
		}



		//本当はIsHomeくらいでみる
		IEnumerator m_touchCoroutine;
		/// <summary>
		/// Character confirmed in the single-character popup, passed to the menu transition in
		/// UpdateNormal_GotoCommuSingle.
		/// </summary>
		int m_touchCharaID;

		bool m_isPause;
		bool m_isPvp;



		/// <summary>
		/// Reused every frame; CheckTouch fills it by ref instead of a new instance being created.
		/// </summary>
		DyPlayerManager.PlayerTouchInfo m_touchInfo = new DyPlayerManager.PlayerTouchInfo();

        /// <summary>
        /// Runs once per frame for the life of a normal talk and acts only when no UI is under the
        /// pointer, the camera is not moving, no slide menu is open and the talk is not paused. It
        /// ends by itself only when the player confirms the single-character popup.
        /// </summary>
        IEnumerator CoroutineCharacterTouch()
        {
            while (true)
			{
				bool isControl =! Utility.IsPointerOverGameObject();
				isControl &= !DyScene.Instance.CameraControl.IsMoving;
				if (DyScene.Instance.CommonMenu != null) {
					isControl &= !DyScene.Instance.CommonMenu.slideMgr.isOpenMenu;
				}
				if (DyScene.Instance.CommonMenu4Menu != null) {
					isControl &= !DyScene.Instance.CommonMenu4Menu.slideMgr.isOpenMenu;
				}
				isControl &= !IsPause;

				if (isControl ) {
					DyPlayerManager pm = DyScene.Instance.PlayerManager;
					pm.CheckTouch(ref m_touchInfo );

					if (m_touchInfo.IsTouch) {

						bool isApproach = false;

						if (m_touchInfo.IsHitPlayer) {
							if (DyScene.Instance.CameraControl.IsViewMode) {
								//視線移動モード
								if (DyConst.IsTap(m_touchInfo.touch)) {
									// In view mode a tap toggles the chase target: tapping the
									// character already chased sets chaseChara to -1, tapping
									// another makes it the target; an original ID of 99 is
									// ignored.
									int charaID = CharacterLoader.GetOriginalCharaId(m_touchInfo.player.CharacterID);
									if (charaID != 99) {
										SchoolDatabase sdb = Database.Instance.school;
										if (sdb.chaseChara == charaID) {
											sdb.chaseChara = -1;
										}
										else {
											sdb.chaseChara = charaID;
										}
										DyScene.Instance.CommonMenu.SetChaseSetting(sdb.chaseChara);
									}
								}
								// View-mode touches end the frame here, skipping the tap-out
								// camera reversal below.
								yield return null;
								continue;
							}

							else {
								// Only members of the current group react, and only while the
								// camera is not already approaching a character.
								bool isInGroup = m_groupState.Member.Contains(m_touchInfo.player.CharacterID);
								if (isInGroup && !DyScene.Instance.CameraControl.IsApproachCharacter) {
									// A long tap zooms to the character and opens the flower menu;
									// isApproach then keeps the tap-out reversal below from
									// undoing the zoom.
									if (DyConst.IsLongTap(m_touchInfo.touch)) {
										//対戦、先生ここまで入らないので不要だがガード的に入れておく
										if (CharacterLoader.GetOriginalCharaId(m_touchInfo.player.CharacterID) != 99 && m_isPvp == false) {
											DyScene.Instance.CameraControl.ApproachCharacter(m_touchInfo.player, true);
											DyScene.Instance.FlowerMenu.Open(m_touchInfo.player);
											DyScene.Instance.CommonMenu.SetEnableViewButton(false);
											isApproach = true;
										}
									}
									else if (DyConst.IsTap(m_touchInfo.touch) && m_scheduler != null) {

										// Active events and Depress panels ask before leaving for
										// the single-character menu; the talk is parked in idle
										// and paused while the popup is up.
										if (m_groupState.IsActiveEvent || m_groupState.Panel == DyGroupSetting.GroupState.PanelType.Depress) {

											m_update = UpdateNormal_Idle;
											IsPause = true;

											int button = 0;
											yield return StartCoroutine(CoroutineToCommuSinglePopup(m_touchInfo.player.CharacterID, (int pushd) => { button = pushd; }));
											IsPause = false;

											// Button 1 commits: the character is remembered, the
											// menu slide is told to leave and this coroutine ends,
											// leaving UpdateNormal_GotoCommuSingle to finish the
											// transition.
											if (button == 1) {
												m_touchCharaID = m_touchInfo.player.CharacterID;
												m_update = UpdateNormal_GotoCommuSingle;
												if (DyScene.Instance.CommonMenu != null) {
													DyScene.Instance.CommonMenu.slideMgr.Leave(null);
												}
												yield break;
											}

											// Any other answer resumes the talk; PvP stays idle
											// because its talk never runs UpdateNormal_Main.
											if (m_isPvp == false) {
												m_update = UpdateNormal_Main;
											}
										}
										else {

											int touchChara = m_touchInfo.player.CharacterID;
											// A negative result means the script has no reaction
											// section for this character, so the tap starts
											// nothing here.
											int script = m_scheduler.IsExistReactionSection(touchChara);
											if (script >= 0) {

												bool isTap = true;

												if (isTap) {

													if (DyScene.Instance.CommonMenu != null) {
														DyScene.Instance.CommonMenu.SetEnableViewButton(false);
													}

													bool isCallback = false;
													DyScene.Instance.CameraControl.ApproachCharacter(m_touchInfo.player, false);
													// The reaction section starts only when the camera
													// invokes this callback, so it plays after the
													// approach; the callback clears itself and returns
													// true.
													DyScene.Instance.CameraControl.AutoCallback = () => {
														m_scheduler.IsEnableTapSkip = true;	//反応はタップで飛ばせて良し
														m_scheduler.StartReactionSection(touchChara, script);
														isCallback = true;
														DyScene.Instance.CameraControl.AutoCallback = null;

														return true;
													};

													// Waits for the callback, then for the reaction to
													// finish, before turning the camera back with
													// ReverseCallback.
													while (!isCallback) {
														yield return null;
													}

													if (m_isPvp == false) {
														m_update = UpdateNormal_Main;
													}

													while (m_scheduler.IsExecuting) {
														yield return null;
													}

													DyScene.Instance.CameraControl.ReverseFromCharacter();
													DyScene.Instance.CameraControl.AutoCallback = ReverseCallback;
												}
											}
										}
									}
								}
							}
						}
						else if (m_touchInfo.IsHitObj && DyConst.IsTap(m_touchInfo.touch) && m_touchInfo.hitObj.layer == 15) {
							m_update = UpdateNormal_Idle;
							IsPause = true;

							// Item taps on layer 15 remove the item from the scheduler before the
							// pickup request, and the talk resumes after the popup closes.
							DyEventItem item = m_touchInfo.hitObj.GetComponent<DyEventItem>();
							m_scheduler.RemoveItem(item);

							yield return StartCoroutine(CoroutinePickupItemPopup());

							IsPause = false;
							m_update = UpdateNormal_Main;
						}

						// Also runs after the branches above when they did not approach, so a
						// plain tap without drag ends by turning the camera back and hiding the
						// flower menu.
						if (!isApproach) {
							//枠外タッチをしたら視線を戻して欲しいため
							bool isTouchMove = m_touchInfo.touch.delta.sqrMagnitude > 0.0f;
							if (DyConst.IsTap(m_touchInfo.touch) && !isTouchMove) {
								DyScene.Instance.CameraControl.ReverseFromCharacter();
								DyScene.Instance.CameraControl.AutoCallback = ReverseCallback;
								DyScene.Instance.FlowerMenu.Hide();
							}
						}
					}
				}


				yield return null;
            }
        }


		/// <summary>
		/// Camera auto callback used after turning away from a character: resets the control param
		/// to 0, re-enables the view button and unregisters itself.
		/// </summary>
		bool ReverseCallback() {
			DyScene.Instance.CameraControl.CurrentControlParam = 0;
			if (DyScene.Instance.CommonMenu != null) {
				DyScene.Instance.CommonMenu.SetEnableViewButton(true);
			}
			DyScene.Instance.CameraControl.AutoCallback = null;

			return true;
		}

		//なるべく邪魔しない奴で
		IEnumerator CoroutineToCommuSinglePopup( int chara, System.Action<int> selected ) {
			// Stays -1 if the popup closes without onClick firing; the caller only acts on 1.
			int pushd = -1;

			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			// Button texts are set as No then Yes, and the caller treats index 1 as confirmation.
			popup.SetupButtonTexts(new PopupWindow.ButtonTextType[] { PopupWindow.ButtonTextType.No , PopupWindow.ButtonTextType.Yes});

			string message = null;

			// The message bank follows the event: pvp for PvP, big_event_1061 for home big event
			// 1001, big_event_1021 for other active events, and the day bank otherwise. Each event
			// bank is requested and awaited only when not already loaded.
			if (m_groupState.IsActiveEvent) {
				if (m_isPvp) {
					if (Singleton<MessageManager>.Instance.IsExistBank(MessageLoader.eSheet.pvp.ToString()) == false) {
						MessageLoader.Instance.Request(MessageLoader.eSheet.pvp);
						while (MessageLoader.Instance.IsLoading) {
							yield return null;
						}
					}
					message = string.Format(
							Singleton<MessageManager>.Instance.GetMessage(MessageLoader.eSheet.pvp.ToString(), "pvp_active_start"),
							Database.Instance.chara.GetFirstName(chara)
							);
				}
				else {
					SchoolDatabase sdb = Database.Instance.school;
					if (sdb.currentHomeBigEvent == 1001) { // 夏イベ編（1st_a）
						if (Singleton<MessageManager>.Instance.IsExistBank(MessageLoader.eSheet.big_event_1061.ToString()) == false) {
							MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1061);
							while (MessageLoader.Instance.IsLoading) {
								yield return null;
							}
						}
						message = string.Format(
								Singleton<MessageManager>.Instance.GetMessage(MessageLoader.eSheet.big_event_1061.ToString(), "active_start"),
								Database.Instance.chara.GetFirstName(chara)
								);
					}
					else {
						if (Singleton<MessageManager>.Instance.IsExistBank(MessageLoader.eSheet.big_event_1021.ToString()) == false) {
							MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1021);
							while (MessageLoader.Instance.IsLoading) {
								yield return null;
							}
						}
						message = string.Format(
								Singleton<MessageManager>.Instance.GetMessage(MessageLoader.eSheet.big_event_1021.ToString(), "active_tot_start"),
								Database.Instance.chara.GetFirstName(chara)
								);
					}
				}
			}
			else {
				message = string.Format(
							Singleton<MessageManager>.Instance.GetMessage("day", "commusingle_start"),
							Database.Instance.chara.GetFirstName(chara)
							);
			}
			popup.SetupText(null, message);

			popup.onClick = (int button) => { pushd = button; };

			popup.Open();
			// Polls visibility every frame, then clears onClick before reporting, so later uses of
			// the popup do not write into this coroutine's local.
			while (popup.visible) {
				yield return null;
			}

			popup.onClick = null;
			selected(pushd);
		}

		/// <summary>
		/// Claims the event pickup items from the server and shows the result. Touch apply slot 1
		/// is disabled for the whole exchange and re-enabled after the popup closes.
		/// </summary>
		IEnumerator CoroutinePickupItemPopup() {
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			SchoolDatabase sdb = Database.Instance.school;

			int itemID = sdb.currentHomeBigEventData.getItemID;
			int count = m_groupState.pickupCount;

			MenuTouchManager.Instance.SetEnableApply(1, false);

			// The request sends the current event ID and the group's pickupCount.
			Net.NetEventGetEventItemResult net = new Net.NetEventGetEventItemResult(sdb.currentHomeBigEventData.eventID, count);
			yield return StartCoroutine(Net.NetController.Instance.CoroutineRequest(net));

			// 送信失敗
			if (net.returnCode == -12802) {
				// With this return code the expired-event message is shown and pickupCount is
				// kept.
				sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
				sysPop.SetupText(null, Singleton<MessageManager>.Instance.GetMessage("day", "big_event_expired"));
			}
			else {
				string itemName = DyUtility.GetItemName(itemID);
				string message = null;
				if (sdb.currentHomeBigEvent == 1101) { // 夏イベ水着編
					if (Singleton<MessageManager>.Instance.IsExistBank(MessageLoader.eSheet.big_event_1101.ToString()) == false) {
						MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1101);
						while (MessageLoader.Instance.IsLoading) {
							yield return null;
						}
					}
					message = string.Format(
						Singleton<MessageManager>.Instance.GetMessage(MessageLoader.eSheet.big_event_1101.ToString(), "get_pickup_item"),
						itemName
					);
				}
				else {
					message = string.Format(
						Singleton<MessageManager>.Instance.GetMessage("day", "big_event_point_pickup"),
						itemName
					);
				}

				sysPop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
				sysPop.SetupItemQuantity(itemID, count);
				sysPop.SetupText(string.Empty, message);

				// Successful pickups reset the group's counter so the same items are not claimed
				// again.
				m_groupState.pickupCount = 0;
			}
			sysPop.Open();
			while (sysPop.visible) {
				yield return null;
			}
			// Clears the popup's item count after it closes.
			sysPop.itemNum = 0;
			MenuTouchManager.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// Pauses the talk while a notice is open, but only when touch polling has been started.
		/// </summary>
		public void NoticeCallback( bool isOpen ) {
			if (m_touchCoroutine == null) {
				return;
			}
			IsPause = isOpen;
		}



		//地理情報必要か
		public static bool IsSetOffset( eShortEvent se ) {
			// Static table: true only for the listed members, false for all others, including NONE
			// and Training.
			if (se == eShortEvent._360Movie		||
					se == eShortEvent.Tutorial	||
					se == eShortEvent.Opening	||

					se == eShortEvent.EvBig1011Lead			||
					se == eShortEvent.EvBig1041BossMenu		||
					se == eShortEvent.EvBig1051Lead			||
					se == eShortEvent.EvBig1071ActivityEvent	||
					se == eShortEvent.EvBig1081BossMenu		||
					se == eShortEvent.EvBig1081Walk			||
					se == eShortEvent.EvBig1081Lead			||
					se == eShortEvent.EvBig1081Result		||
					se == eShortEvent.EvBig1101BossMenu		||
					se == eShortEvent.EvBig1101ActivityEvent	||

					se == eShortEvent.EvBig1121BossMenu		||
					se == eShortEvent.EvBig1121Walk			||
					se == eShortEvent.EvBig1121Event			||

					se == eShortEvent.EvBig1141BossMenu		||
					se == eShortEvent.EvBig1141Walk			||
					se == eShortEvent.EvBig1141Event			||


					se == eShortEvent.EvBig1161BossMenu		||
					se == eShortEvent.EvBig1161Walk			||
					se == eShortEvent.EvBig1161Event			)
			{
				return true;
			}
			return false;
		}
		public static bool IsSetPlace( eShortEvent se ) {
			// True only for the listed lead, walk and activity members; EvBig1011Lead,
			// EvBig1051Lead and EvBig1071ActivityEvent appear in both this list and IsSetOffset.
			if (se == eShortEvent.EvBig1011Lead			||
					se == eShortEvent.EvBig1051Lead			||

					se == eShortEvent.EvBig1011Walk			||
					se == eShortEvent.EvBig1051Walk			||

					se == eShortEvent.EvBig1071Activity		||
					se == eShortEvent.EvBig1071ActivityEvent	||
					se == eShortEvent.EvBig1101Activity			)
			{
				return true;
			}
			return false;
		}

		//ここはイベントいろいろ以外は直書き
		public void LoadShortEvent(
					eShortEvent shortEvent,
					List<int> charaList,
					List<int> paramList
				)
		{
			// Starts loading without waiting; poll IsLoadingShortEvent, then call StartShortEvent.
			StartCoroutine(CoroutineLoadShortEvent(shortEvent, charaList, paramList));
		}

		public void LoadShortEvent(
							eShortEvent shortEvent,
							List<int> charaList,
							int mainIndex = 0,
							int subIndex = 0
					)
		{
			// Packs the indexes as paramList[0] and [1]. Training also reads [2], so it needs the
			// list overload with at least three entries.
			List<int> paramList = new List<int>(2);
			paramList.Add( mainIndex );
			paramList.Add( subIndex );
			StartCoroutine(CoroutineLoadShortEvent(shortEvent, charaList, paramList));
		}

		public void LoadShortEvent_SpecialEvent( int eventID ) {
			// The event ID goes in paramList[0], which the SpecialEvent branch passes to
			// GetEventData; the member list starts empty.
			LoadShortEvent(eShortEvent.SpecialEvent, null, eventID, 0);
		}

		public void LoadShortEvent_PvP(
					List<int> charaList,
					List< DyPlayerManager.CharaLoadInfo > charaInfo
				)
		{
			// PvP passes a null paramList, which the PvPTest branch never reads, and supplies its
			// own character load info.
			StartCoroutine(CoroutineLoadShortEvent(eShortEvent.PvPTest, charaList, null, charaInfo));
		}

		/// <summary>
		/// True from the start of CoroutineLoadShortEvent until the scheduler has loaded.
		/// </summary>
		public bool IsLoadingShortEvent { get; private set; }

		IEnumerator CoroutineLoadShortEvent(
								eShortEvent shortEvent,
								List<int> charaList,
								List<int> paramList,
								List< DyPlayerManager.CharaLoadInfo > charaInfo = null
							)
		{
			//たまにスクリプト待ち取りにいって永遠に読み込みされないことがあり、バラすときに処理されてしまう・・・なやましい
			IsLoadingShortEvent = true;

			// The indicator is shown, and later hidden, only if it was not already showing,
			// leaving a caller's indicator alone.
			bool isCallIndicator = ! Singleton<IndicatorController>.Instance.IsShow();
			if (isCallIndicator) {
				Singleton<IndicatorController>.Instance.Show();
			}

			m_scheduler.Reset();
			DyScene.Instance.CameraControl.SetCameraFov(45.0f);

			// Drops the reference from any earlier weapon upgrade before a new one may be loaded.
			m_addWeaponObj = null;

			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState();

			// A null list is replaced with an empty one so branches can Add and Clear members.
			if (charaList == null) {
				charaList = new List<int>();
			}
			group.Member = charaList;

			// paramList layout for training: [0] training type, [1] training level, [2] training
			// item, and optionally [3] costume ID and [4] costume level, used when the list has at
			// least five entries and [2] is 0 or less.
			if (shortEvent == eShortEvent.Training ||
							shortEvent == eShortEvent.Training_Legend) {

				group.EventGroup = 60;
				if (shortEvent == eShortEvent.Training) {
					group.EventIdx = 0;
				}
				else {
					group.EventIdx = 1;
				}
				charaInfo = DyPlayerManager.CreateCharaLoadInfoFromDB(group.Member);

				bool isTrainingItem = false;
				int costumeId;
				int costumeLv;
				if (paramList.Count >= 5 && paramList[2] <= 0) {
					costumeId = paramList[3];
					costumeLv = paramList[4];
				}
				else {
					// Otherwise the costume comes from GetTrainingCostume, whose return value says
					// a training item picked it.
					isTrainingItem = GetTrainingCostume(group.Member[0], paramList[0], paramList[1], paramList[2], out costumeId, out costumeLv);
				}
				// Level is at least 1: a costume found by training type with level 0 loads at
				// level 1.
				costumeLv = Mathf.Max(1, costumeLv);

				charaInfo[0].costumeId = costumeId;
				charaInfo[0].costumeLv = costumeLv;
				charaInfo[0].ownerId = charaInfo[0].charaId;

				//トレーニングアイテムで上位衣装を使用したとき、そのままだと元の衣装の素材や、
				//Lvによるパーツ表示アニメが出ない。
				//上位衣装と下位衣装を両方ロードし、上位衣装にして成長終わったのに下位衣装のパーツ表示がでる、
				//という手間が生じますが・・・
				if (isTrainingItem) {
					// With a training item, a second copy of the character is loaded in the same
					// costume at level 2 under the offset ID.
					DyPlayerManager.CharaLoadInfo breakModel = new DyPlayerManager.CharaLoadInfo();

					breakModel.charaId = charaInfo[0].charaId + DUPLICATE_CHARA_OFFSET;
					breakModel.ownerId = charaInfo[0].charaId;
					breakModel.costumeId = charaInfo[0].costumeId;
					breakModel.costumeLv = 2;//崩れ素材一覧がMAX指定持ってるはずだしＭＡＸで強制。

					charaInfo.Add(breakModel);

					//なんか違和感あるなら0,0入れて指定に近づけて
					int me = group.Member.Count;
					// Pads the member list with -1 until it holds two entries, then appends the
					// copy: member {12} becomes {12, -1, 1012}.
					while (me < 2) {
						group.Member.Add(-1);
						me++;
					}
					group.Member.Add(breakModel.charaId);
				}


				TrainingDatabase tdb = Database.Instance.training;
				DbTraining td = tdb.GetTrainingData(paramList[0]);

				// The training's event_id sets the tens digit: event_id 4 gives 40 for Training
				// and 41 for Training_Legend.
				group.EventIdx += td.event_id * 10;
			}
			else if (shortEvent == eShortEvent.VerionUpWeapon) {

				group.EventGroup = 61;
				group.EventIdx = 0;
				group.Place = DyConst.ePlace.UPGRADE;

				//武器をパラメータで指定
				if (paramList[0] > 0) {
					// A positive paramList[0] is the weapon ID and [1] its level; with 0 or less
					// no extra weapon is loaded.
					m_addWeaponID = paramList[0];
					m_addWeaponLv = paramList[1];
					GameAssetManager gameAsset = GameAssetManager.Instance;
					// LoadedVersionUpWeapon runs as the load callback and sets m_addWeaponObj; the
					// hash is kept so CoroutineFinishShortEvent can unload the asset.
					gameAsset.loadedCallback = LoadedVersionUpWeapon;

					DbWeapon wep = Database.Instance.weapon.GetDbData(m_addWeaponID);
					int typeIndex = GameAssetManager.MakeWeaponAssetIndex(wep.weapon_type_index, m_addWeaponLv);
					m_addWeaponHash = gameAsset.Load(GameAssetManager.FileType.Weapon, wep.weapon_type, typeIndex);
					while (gameAsset.isLoading) {
						yield return null;
					}

					// Registered under the weapon's type once loading has finished.
					m_scheduler.RegisterOuterObject(wep.weapon_type, m_addWeaponObj);
				}
			}
			else if (shortEvent == eShortEvent.VerionUpCostume) {
				group.EventGroup = 61;
				group.EventIdx = 10;
				group.Place = DyConst.ePlace.UPGRADE;

				// The first member is duplicated: member 7 becomes {7, 1007}; the copy wears
				// costume paramList[0] at level paramList[1] and keeps 7 as its owner.
				int charaId = group.Member[0];
				group.Member.Add(charaId);
				charaInfo = DyPlayerManager.CreateCharaLoadInfoFromDB(group.Member);
				charaInfo[1].charaId = charaId + DUPLICATE_CHARA_OFFSET;
				group.Member[1] = charaInfo[1].charaId;
				charaInfo[1].costumeId = paramList[0];
				charaInfo[1].costumeLv = paramList[1];
				charaInfo[1].ownerId = charaId;
			}
			else if (shortEvent == eShortEvent.Gacha) {

				group.EventGroup = 62;
				group.EventIdx = paramList[0];
				group.Place = DyConst.ePlace.GACHA;
			}
			else if (shortEvent == eShortEvent.GachaCamera) {

				group.EventGroup = 62;
				group.EventIdx = 10;
				group.Place = DyConst.ePlace.GACHA;
			}
			else if (shortEvent == eShortEvent.Entrance) {
				group.EventGroup = 63;
				group.EventIdx = 0;
				group.Place = DyConst.ePlace.INNER_COURT;
			}
			else if (shortEvent == eShortEvent.SpecialEvent) {
				SchoolDatabase sdb = Database.Instance.school;

				// The whole group is filled from the special event data whose ID is paramList[0].
				SchoolEventData ed = SchoolDatabase.GetEventData(sdb.specialEventData, paramList[0]);
				group.Set(ed);
			}
			else if (shortEvent == eShortEvent.LoginBonus) {
				group.EventGroup = 64;
				group.EventIdx = 0;
				group.Place = DyConst.ePlace.CLASS_ROOM;
			}
			else if (shortEvent == eShortEvent.Opening) {
				group.EventGroup = 65;
				// Only 0 and 1 set a place and members; other values leave the member list empty.
				group.EventIdx = paramList[0];
				group.Member.Clear();
				if (paramList[0] == 0) {	//0：トレセン
					group.Place = DyConst.ePlace.GYMNASIUM;
					group.Member.Add(0);
				}
				else
					if (paramList[0] == 1) {	//1：学校
						group.Place = DyConst.ePlace.CLASS_ROOM;
						group.Member.Add(0);
						group.Member.Add(1);
					}
			}
			else if (shortEvent == eShortEvent.Tutorial) {
				group.EventGroup = 65;
				// Tutorial steps share EventGroup 65 with Opening, offset by 10: step 2 becomes
				// EventIdx 12.
				group.EventIdx = 10 + paramList[0];
				group.Place = DyConst.ePlace.CLASS_ROOM;
				group.Member.Clear();
				group.Member.Add(0);
			}
			else if (shortEvent == eShortEvent._360Movie) {
				group.EventGroup = 69;
				// Indexes 0 to 3 pick fixed member lists; other indexes keep the caller's members.
				group.EventIdx = paramList[0];

				if (group.EventIdx == 0) {			//2：プロローグ（1文目）
					group.Place = DyConst.ePlace.INNER_COURT;
					group.Member.Clear();
					group.Member.Add(0);
					group.Member.Add(1);
					group.Member.Add(2);
					group.Member.Add(3);
					group.Member.Add(4);
					group.Member.Add(5);
					group.Member.Add(7);
					group.Member.Add(9);
					group.Member.Add(12);
					group.Member.Add(13);
					group.Member.Add(14);
					group.Member.Add(18);
					group.Member.Add(19);
				}
				else if (group.EventIdx == 1) {	//3：プロローグ（2文目）
					group.Place = DyConst.ePlace.CORRIDOR;
					group.Member.Clear();
					group.Member.Add(0);
					group.Member.Add(2);
					group.Member.Add(8);
					group.Member.Add(13);
					group.Member.Add(15);
					group.Member.Add(16);
					group.Member.Add(17);
					group.Member.Add(19);
				}
				else if (group.EventIdx == 2) {	//4：自己紹介
					group.Place = DyConst.ePlace.CLASS_ROOM;
					group.Member.Clear();
					group.Member.Add(0);
					group.Member.Add(2);
					group.Member.Add(4);
					group.Member.Add(5);
					group.Member.Add(7);
					group.Member.Add(9);
					group.Member.Add(12);
					group.Member.Add(13);
					group.Member.Add(17);
					group.Member.Add(19);
				}
				else if (group.EventIdx == 3) {	//46：Ｃメモリアルイベント婆抜け

					group.Place = DyConst.ePlace.GROUND;
					group.Member.Clear();
					group.Member.Add(0);
					group.Member.Add(2);
					group.Member.Add(13);
					group.Member.Add(14);
					group.Member.Add(19);

					charaInfo = DyPlayerManager.CreateCharaLoadInfoFromDB(group.Member);
					// Weapons are assigned by position in the member list just set, so
					// charaInfo[0] belongs to the first member listed.
					charaInfo[0].weaponId = 1;
					charaInfo[1].weaponId = 4;
					charaInfo[2].weaponId = 2;
					charaInfo[3].weaponId = 4;
					charaInfo[4].weaponId = 2;
				}
			}
			else if (shortEvent == eShortEvent.Evsp01Map) {
				group.EventGroup = 66;
				group.EventIdx = 0;
				group.Place = DyConst.ePlace.BATTLE_BG;
			}
			else if (shortEvent == eShortEvent.Evsp01Active) {
				group.EventGroup = 66;
				group.EventIdx = 10;
				group.Place = DyConst.ePlace.BEACH;
			}

			else if (shortEvent == eShortEvent.EvBig1011Walk) {
				// The EvBig branches use group 66 with a base index per event, plus paramList[0]
				// where added. Where Place is cast from paramList the caller must pass a valid
				// ePlace value; branches without a Place assignment keep the default. Example:
				// EvBig1121Event with paramList[0] = 3 gives EventIdx 823.
				group.EventGroup = 66;
				group.EventIdx = 100;
				group.Place = (DyConst.ePlace)paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1011Lead) {
				group.EventGroup = 66;
				group.EventIdx = 101 + paramList[0];
				group.Place = (DyConst.ePlace)paramList[1];
			}
			else if (shortEvent == eShortEvent.EvBig1011MaidSelect) {
				group.EventGroup = 66;
				group.EventIdx = 150;
				group.Place = DyConst.ePlace.MAID_CAFE;
			}
			else if (shortEvent == eShortEvent.EvBig1041BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 200 + paramList[0];
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1051BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 400;
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1051Walk) {
				group.EventGroup = 66;
				group.EventIdx = 401;
				group.Place = (DyConst.ePlace)paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1051Lead) {
				group.EventGroup = 66;
				group.EventIdx = 402 + paramList[0];
				group.Place = (DyConst.ePlace)paramList[1];
			}
			else if (shortEvent == eShortEvent.EvBig1071BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 500;
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1071Activity) {
				group.EventGroup = 66;
				group.EventIdx = 501;
				group.Place = (DyConst.ePlace)paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1071ActivityEvent) {
				group.EventGroup = 66;
				group.EventIdx = 502 + paramList[0];
				group.Place = (DyConst.ePlace)paramList[1];
			}
			else if (shortEvent == eShortEvent.PvPTest) {
				group.EventGroup = 67;
				group.EventIdx = 0;
				group.Place = DyConst.ePlace.PVP_BG_00;
			}
			else if (shortEvent == eShortEvent.EvBig1081BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 600 + paramList[0];
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1081Walk) {
				group.EventGroup = 66;
				group.EventIdx = 610 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1081Lead) {
				group.EventGroup = 66;
				group.EventIdx = 620 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1081Result) {
				group.EventGroup = 66;
				group.EventIdx = 630 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1101BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 700 + paramList[0];
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1101Activity) {
				group.EventGroup = 66;
				group.EventIdx = 710;
				group.Place = (DyConst.ePlace)paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1101ActivityEvent) {
				group.EventGroup = 66;
				group.EventIdx = 720 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1121BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 800 + paramList[0];
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1121Walk) {
				group.EventGroup = 66;
				group.EventIdx = 810 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1121Event) {
				group.EventGroup = 66;
				group.EventIdx = 820 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1141BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 900 + paramList[0];
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1141Walk) {
				group.EventGroup = 66;
				group.EventIdx = 910 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1141Event) {
				group.EventGroup = 66;
				group.EventIdx = 920 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1161BossMenu) {
				group.EventGroup = 66;
				group.EventIdx = 1000 + paramList[0];
				group.Place = DyConst.ePlace.NONE;
			}
			else if (shortEvent == eShortEvent.EvBig1161Walk) {
				group.EventGroup = 66;
				group.EventIdx = 1010 + paramList[0];
			}
			else if (shortEvent == eShortEvent.EvBig1161Event) {
				group.EventGroup = 66;
				group.EventIdx = 1020 + paramList[0];
			}

			// Null unless a branch built load info or PvP supplied it.
			group.CharaLoadInfo = charaInfo;

			m_groupState = group;
			// Loaded with auto start off, so nothing plays until StartShortEvent.
			m_scheduler.Setting(group, group.CameraTrans, false);
			m_scheduler.Execute(group.EventID, false);

			while (m_scheduler.IsLoading) {
				yield return null;
			}

			if (isCallIndicator) {
				Singleton<IndicatorController>.Instance.Hide();
			}

			IsLoadingShortEvent = false;
		}

		/// <summary>
		/// Starts a short event that CoroutineLoadShortEvent has finished loading.
		/// </summary>
		public void StartShortEvent() {
			m_scheduler.StartEvent();
		}

		public bool IsInShortEvent {
			get { return m_scheduler.IsExecuting; }
		}

		/// <summary>
		/// Jumps to a named section of the main script.
		/// </summary>
		public void SetShortEventSection(string section) {
			m_scheduler.ExecuteSectionInMainScript(section);
		}

		public bool IsExistShortEventSection(string section) {
			return m_scheduler.IsExistSectionInMainScript(section);
		}

		public void SkipShortEvent() {
			m_scheduler.Skip();
		}

		public void CancelShortEvent() {
			m_scheduler.CancelEvent();
		}

		public void FinishShortEvent() {
			// No group means no short event is loaded, so there is nothing to finish.
			if (m_groupState == null) {
				return;
			}
			StartCoroutine(CoroutineFinishShortEvent());
		}

		/// <summary>
		/// Waits for the scheduler to finish, releases any extra weapon, unloads duplicate
		/// characters and deactivates the player manager, then clears m_groupState.
		/// IsInFinishShortEvent stays true throughout.
		/// </summary>
		IEnumerator CoroutineFinishShortEvent() {
			IsInFinishShortEvent = true;

			m_scheduler.Finish();
			while (m_scheduler.IsFinishing) {
				yield return null;
			}

			if (m_addWeaponObj != null) {
				UnityEngine.Object.Destroy(m_addWeaponObj);
				m_addWeaponObj = null;

				//他の場所で参照を持っているならアンロードしない（破棄しない）
				bool isFind = false;

				// The weapon asset is unloaded only when no loaded player has the same weapon ID
				// and level; the instance was destroyed above either way.
				DyPlayerManager pm = DyScene.Instance.PlayerManager;
				for (int i = 0; i < pm.Count; ++i) {
					DyPlayer player = pm.GetPlayerScriptByIndex(i);
					if (player == null) {
						continue;
					}
					if (player.WeaponIndex == m_addWeaponID && player.WeaponLv == m_addWeaponLv) {
						isFind = true;
						break;
					}
				}

				if (!isFind) {
					GameAssetManager gameAsset = GameAssetManager.Instance;
					gameAsset.Unload(m_addWeaponHash, true);
				}
			}

			if (m_groupState.Member != null) {
				for (int i = 0; i < m_groupState.Member.Count; ++i) {
					int charaId = m_groupState.Member[i];
					// Members at or above the offset are unloaded and removed; i-- revisits the
					// index that now holds the next member.
					if (charaId >= DUPLICATE_CHARA_OFFSET) {
						DyScene.Instance.PlayerManager.Unload(charaId);
						m_groupState.Member.Remove(charaId);
						i--;
					}
				}
				// Reset and deactivation happen only when the group has a member list.
				DyScene.Instance.PlayerManager.Reset();
				DyScene.Instance.PlayerManager.SetActive(false);
			}
			m_groupState = null;
			
			IsInFinishShortEvent = false;
		}

		public bool IsInFinishShortEvent { get; private set; }

		/// <summary>
		/// 個別コミュのリアクションがタップによるものか
		/// </summary>
		public static bool IsCommuSingleTapReaction( eCommuSingleReaction reaction ) {
			// Relies on declaration order; a new TAP_ member must sit between TAP_HEAD and
			// TAP_WAIST.
			return reaction >= eCommuSingleReaction.TAP_HEAD && reaction <= eCommuSingleReaction.TAP_WAIST;
		}

		/// <summary>
		/// 個別コミュのリアクション (台本の同名セクション) があるか
		/// </summary>
		public bool IsExistCommuSingleReaction( eCommuSingleReaction reaction ) {
			// Looks up the section named after the enum member, e.g. TAP_HEAD.
			return m_scheduler.IsExistSectionInMainScript(reaction.ToString());
		}

		/// <summary>
		/// 個別コミュのリアクション (台本の同名セクション) を開始する。無ければ false
		/// </summary>
		public bool SetCommuSingleReaction( eCommuSingleReaction reaction, bool isEnableTapSkip ) {
			string section = reaction.ToString();
			// When the section is missing, tap skip is left unchanged and nothing starts.
			if (!m_scheduler.IsExistSectionInMainScript(section)) {
				return false;
			}
			m_scheduler.IsEnableTapSkip = isEnableTapSkip;
			m_scheduler.ExecuteSectionInMainScript(section);
			return true;
		}

		/// <summary>
		/// 個別コミュのリアクションを再生中か
		/// </summary>
		public bool IsInCommuSingleReaction {
			// Same scheduler flag as IsInShortEvent and IsInSpecialEvent.
			get { return m_scheduler.IsExecuting; }
		}

		public void SetCameraMotionEffectCallback( int index, System.Action callback ) {
			m_scheduler.SetCameraMotionEffectCallback(index, callback);
		}

		//武器
		GameObject m_addWeaponObj;
		/// <summary>
		/// Handle returned by GameAssetManager.Load and passed back to Unload.
		/// </summary>
		int m_addWeaponHash;
		/// <summary>
		/// ID and level are compared with each player's weapon before the shared asset is unloaded.
		/// </summary>
		int m_addWeaponID;
		int m_addWeaponLv;

		/// <summary>
		/// Instantiates the first loaded object and keeps only its weapon_R child when present,
		/// reparented under this object, destroying the rest; otherwise the whole instance is kept.
		/// Either way the result starts inactive.
		/// </summary>
		IEnumerator LoadedVersionUpWeapon(UnityEngine.Object[] objlist) {
			GameObject go = UnityEngine.Object.Instantiate(objlist[0]) as GameObject;
			Transform weaponR = go.transform.Find("weapon_R");

			//強制的に武器なら右配置にしておく
			if (weaponR != null) {
				weaponR.SetParent(this.transform, false);
				UnityEngine.Object.Destroy(go);
				m_addWeaponObj = weaponR.gameObject;
			}
			else {
				//途中でシーン切り替え、でほザビってエラーになるかもしれないけど・・・
				m_addWeaponObj = go;
				m_addWeaponObj.transform.SetParent(this.transform, false);
			}

			m_addWeaponObj.SetActive(false);
			yield return null;
		}

		/// <summary>
		/// Finds the costume for a character's training. A positive trainingItem is matched first
		/// against training_item_id for that owner, returning true with level 1; otherwise, or when
		/// unmatched, training_id is matched, returning false with trainingLv. The first match in
		/// database order wins; no match leaves 0 and 0 and returns false.
		/// </summary>
		public static bool GetTrainingCostume( int charaId, int trainingType, int trainingLv, int trainingItem, out int costumeId, out int costumeLv ) {
			costumeId = 0;
			costumeLv = 0;

			DressDatabase dress = Database.Instance.dress;

			//新衣装の訓練アイテムでの使用は、所持チェックせず使うようにする仕様とした

			if (0 < trainingItem) {
				for (int i = 0; i < dress.GetDbTotalCount(); ++i) {
					DbCostume data = dress.GetDbDataFromIndex(i);
					if (data.training_item_id == trainingItem && data.owner_id == charaId) {
						costumeId = data.costume_id;
						costumeLv = 1;
						return true;
					}
				}
			}

			for (int i = 0; i < dress.GetDbTotalCount(); ++i) {
				DbCostume data = dress.GetDbDataFromIndex(i);
				if (data.training_id == trainingType && data.owner_id == charaId) {
					costumeId = data.costume_id;
					costumeLv = trainingLv;
					return false;
				}
			}
			return false;
		}

		//特別イベント
		public void StartSpecialEvent( DyGroupSetting.GroupState groupState ) {
			// Runs a special event: net result reporting is enabled unless it is a friend event
			// battle, then the script auto-starts and UpdateSpecial_Wait follows it.
			SchoolDatabase sdb = Database.Instance.school;

			m_scheduler.Reset();
			if (!sdb.IsFriendEventBattle) {
				m_scheduler.IsCallNetResult = true;
			}

			DyScene.Instance.CameraControl.SetCameraSpecialEvent();

			m_scheduler.Setting(groupState, groupState.CameraTrans, true);
			m_scheduler.Execute(groupState.EventID, true);

			m_groupState = groupState;
			m_update = UpdateSpecial_Wait;
		}

		public void SkipSpecialEvent() {
			m_scheduler.Skip();
		}

		public bool IsInSpecialEvent {
			get { return m_scheduler.IsExecuting; }
		}

		/// <summary>
		/// Requests Finish when the script ends; UpdateSpecial_Finish waits for it to complete.
		/// </summary>
		void UpdateSpecial_Wait() {
			if (!m_scheduler.IsExecuting) {
				m_scheduler.Finish();
				m_update = UpdateSpecial_Finish;
			}
		}

		void UpdateSpecial_Finish() {
			if (m_scheduler.IsFinishing) {
				return;
			}

			// After finishing: with a battle ID set, group 20 fills the sortie first and any group
			// then requests the battle; without one, group 20 and other groups transition with
			// different flags.
			int eventGroup = EventID.GetGroup(m_groupState.EventID);
			SchoolDatabase sdb = Database.Instance.school;
			if (sdb.eventBattleID != string.Empty) {
				if (eventGroup == 20) {
					SetSpecialEventBattle(m_groupState.EventID);
				}
				StartCoroutine(CoroutineBattleStart());
			}
			else if (eventGroup == 20) {
				DyScene.Instance.MenuTransitionProgressTime(true, false);
			}
			else {
				DyScene.Instance.MenuTransitionProgressTime(false, true);
			}
			m_update = UpdateIdle;
		}

		/// <summary>
		/// Rebuilds the sortie from the event's battle members: empty slots become -1, e.g. {a,
		/// Empty, b} gives {a, -1, b}; the leader position is fixed at index 2.
		/// </summary>
		void SetSpecialEventBattle( int eventID ) {
			SchoolDatabase sdb = Database.Instance.school;
			SchoolEventData ed = SchoolDatabase.GetEventData(sdb.specialEventData, eventID);

			sdb.sortieData.ClearAll();
			sdb.sortieData.playAreaID.areaID = sdb.eventBattleID;

			List<int> sortieList = sdb.sortieData.sortieCharaList;
			for (int i = 0; i < ed.battleMember.Length; ++i) {
				if (ed.battleMember[i] == Character.Enum.Empty) {
					sortieList.Add(-1);
				}
				else {
					sortieList.Add((int)ed.battleMember[i]);
				}
			}
			sdb.sortieData.leaderPositionIndex = 2;
		}

		/// <summary>
		/// Requests battle start; on success calls GotoShooter, on failure transitions back with
		/// both flags false.
		/// </summary>
		IEnumerator CoroutineBattleStart() {
			bool isSuccess = false;
			yield return StartCoroutine(Formation.Co_RequestBattleStart((bool ret) => { isSuccess = ret; }));

			if (isSuccess) {
				//メモリが少ない端末は出撃キャラだけ残しておく
				if (GameManager.isLowMemory) {
					Singleton<IndicatorController>.Instance.Show();

					// On low-memory devices only sortie characters stay loaded: {3, -1, 8} keeps 3
					// and 8, and the rest are unloaded before these are loaded.
					SchoolDatabase sdb = Database.Instance.school;
					List<int> list = sdb.sortieData.sortieCharaList;
					List<int> newList = new List<int>(list.Count);
					for (int i = 0; i < list.Count; ++i) {
						if (list[i] >= 0) {
							newList.Add(list[i]);
						}
					}

					DyPlayerManager pm = DyScene.Instance.PlayerManager;
					pm.UnloadByQueue(newList);
					pm.Load(newList, -1, -1);
					while (pm.IsLoading) {
						yield return null;
					}
					pm.Reset();
					pm.SetActive(false);

					Singleton<IndicatorController>.Instance.Hide();
				}
				DyScene.Instance.GotoShooter();
			}
			else {
				DyScene.Instance.MenuTransitionProgressTime(false, false);
			}
		}
	}
}
