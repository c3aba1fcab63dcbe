/*
 * Runs the guided first-play tutorial as a single persistent component that survives scene loads.
 * Awake picks the starting stage from the saved tutorial phase, creates a root object under the
 * first canvas, and loads the tutorial message sheet and two UI prefabs. Each time the home is
 * built, GetGroup returns the home group with an event ID for the current stage and starts that
 * stage's coroutine. Stage coroutines wait on flags that other screens set through the public
 * signal methods, dim buttons, show arrows and messages, advance m_step and save the phase to the
 * server. The last stage calls Finish, which tears everything down.
 */
namespace LandeLor.Game.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using LandeLor.Game.Dy;
	using LandeLor.Net;

	public class TutorialManager : MonoBehaviour
	{
		private static TutorialManager s_instance;

		public static TutorialManager Instance
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Instance is assigned in Awake and set back to null in Finish, so this is false both
		/// before the tutorial starts and right after it ends.
		/// </summary>
		public static bool IsValid
		{
			get { return (s_instance != null); }
		}

		/// <summary>
		/// False until CoroutineLoad has created both the message and the arrow UI. Until then
		/// m_messageUI and m_arrowUI are null.
		/// </summary>
		public bool IsLoaded { get; private set; }

		/// <summary>
		/// Created in Awake under the first canvas found and holds the tutorial UI between scenes.
		/// Finish destroys it and sets it to null.
		/// </summary>
		public Transform rootParent { get; private set; }

		private readonly int STEP_COUNT = LanbeTix.Utility.EnumCount<Step>();
		/// <summary>
		/// Current position in the tutorial. It is given to every TutorialButton to choose what to
		/// highlight, and GetGroup compares it by enum order to pick the stage.
		/// </summary>
		private Step m_step;
		/// <summary>
		/// Set by TouchButton. SetButtonLayer clears it, so every wait loop that follows
		/// SetButtonLayer waits for a new touch.
		/// </summary>
		private bool m_isTouchButton = false;
		/// <summary>
		/// The flags below are set by the public signal methods and polled each frame by the stage
		/// coroutines. GetGroup clears the home-event, gacha and training flags.
		/// </summary>
		private bool m_isStartHomeEvent = false;
		private bool m_isFinishHomeEvent = false;
		private bool m_isFinishGacha = false;
		private bool m_isFinishVersionUp = false;
		private bool m_isFinishTraining = false;
		private TutorialMessage m_messageUI;
		private TutorialArrow m_arrowUI;
		private TutorialButton[] m_buttons;

		/// <summary>
		/// Reused buffer of the labels for the message being shown. CoroutineMessage clears it at
		/// the start of each message.
		/// </summary>
		private List<string> m_messageLabelList = new List<string>(0x10);
		/// <summary>
		/// Indexed by (int)Message, so order and count must match that enum (22 entries each). Each
		/// entry is the first label of a run that CoroutineMessage extends with the following
		/// numbers.
		/// </summary>
		private static string[] s_messageLabel = new string[]
		{
			"battle_0000",
			"gacha_0000",
			"versionup_0000",
			"versionup_0100",
			"versionup_0200",
			"versionup_0300",
			"training_0000",
			"training_0100",
			"training_0200",
			"training_0300",
			"training_0400",
			"training_0500",
			"training_0600",
			"training_0700",
			"quest_0000",
			"quest_0050",
			"quest_0100",
			"quest_1000",
			"quest_2000",
			"quest_3000",
			"quest_4000",
			"quest_9000",
		};

		/// <summary>
		/// Order matters, because GetGroup picks the stage with &lt; comparisons against GachaHome,
		/// VersionUpHome, TrainingHome and FinishHome.
		/// </summary>
		public enum Step
		{
			BattleHome,
			BattleFormation,
			BattleBattle,
			GachaHome,
			GachaGacha,
			GachaFinish,
			VersionUpHome,
			VersionUpTop,
			VersionUpSelect,
			VersionUpDecide,
			VersionUpFinish,
			TrainingHome,
			TrainingCharaSelect,
			TrainingCharaDecide,
			TrainingTypeSelect,
			TrainingTypeDecide,
			TrainingSupport,
			TrainingSupportSelect,
			TrainingItem,
			TrainingStart,
			TrainingFinish,
			FinishHome,
			GachaHomeGacha,
			VersionUpHomeFV,
			TrainingHomeTraining,
		}

		/// <summary>
		/// Each value is an index into s_messageLabel, so adding or reordering a value needs the
		/// same change in that array.
		/// </summary>
		public enum Message
		{
			Formation,
			Gacha,
			VersionUpTop,
			VersionUpSelect,
			VersionUpDecide,
			VersionUpStart,
			TrainingCharaSelect,
			TrainingCharaDecide,
			TrainingSelect,
			TrainingDecide,
			TrainingSupport,
			TrainingItem,
			TrainingStart,
			TrainingFinish,
			QuestShot,
			QuestShotArea,
			QuestShotEnd,
			QuestFormationTop,
			QuestFormationSelect,
			QuestSpecialShot,
			QuestFreePlay,
			QuestFinish,
		}

		private void Awake()
		{
			TutorialManager.s_instance = this;
			GameObject.DontDestroyOnLoad(this);

			// ステップ読み込み
			if (UserData.Instance.tutorialPhase <= UserData.TutorialPhase.HM1)
			{
				// Relies on TutorialPhase ordering. Any phase up to HM1 restarts the battle stage,
				// a phase after HM1 up to HM2 resumes at GachaHome, and so on. Anything after HM4
				// goes straight to FinishHome.
				m_step = Step.BattleHome;
			}
			else if (UserData.Instance.tutorialPhase <= UserData.TutorialPhase.HM2)
			{
				m_step = Step.GachaHome;
			}
			else if (UserData.Instance.tutorialPhase <= UserData.TutorialPhase.HM3)
			{
				m_step = Step.VersionUpHome;
			}
			else if (UserData.Instance.tutorialPhase <= UserData.TutorialPhase.HM4)
			{
				m_step = Step.TrainingHome;
			}
			else
			{
				m_step = Step.FinishHome;
			}

			// Turns off menu touch channel 1 for the whole tutorial. Finish turns it back on, and
			// SetTouchEnable toggles it in between.
			MenuTouchManager.Instance.SetMasterEnable(1, false);

			// 親となるキャンバスを探す
			Canvas[] canvases = GameManager.Instance.transform.GetComponentsInChildren<Canvas>(true);
			// Uses the first Canvas under GameManager, including inactive ones. An empty result
			// throws IndexOutOfRangeException here.
			Canvas canvas = canvases[0];

			// 親の位置を決めておく
			int index = WindowManager.Instance.attachSystemObj.transform.GetSiblingIndex() + 1;
			// Places the root just after attachSystemObj, clamped to the last existing child. For
			// example, a sibling index of 3 in a canvas with 4 children gives 4, which is clamped
			// to 3.
			index = Mathf.Clamp(index, 0, canvas.transform.childCount - 1);

			// 親GameObject作成
			GameObject root = new GameObject("TutorialRoot");
			this.rootParent = root.transform;
			this.rootParent.SetParent(canvas.transform, false);
			this.rootParent.SetSiblingIndex(index);

			IsLoaded = false;

			// Loading continues over later frames, so Awake returns with IsLoaded still false.
			StartCoroutine(CoroutineLoad());
		}

		/// <summary>
		/// Requests the tutorial message sheet and waits for it. It then loads the message prefab
		/// and the arrow prefab one after the other. Each load callback stores the new instance in
		/// the local go, which is polled every frame.
		/// </summary>
		private IEnumerator CoroutineLoad()
		{
			MessageLoader.Instance.Request(MessageLoader.eSheet.tutorial);

			while (MessageLoader.Instance.IsLoading)
			{
				yield return null;
			}

			// UI生成
			GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.TutorialMessage, delegate(GameObject ngo) { go = ngo; });
			while (go == null)
			{
				yield return null;
			}
			go.transform.SetParent(this.rootParent, false);
			m_messageUI = go.GetComponent<TutorialMessage>();

			// go must be reset here, or the second wait loop would end at once on the message
			// object.
			go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.TutorialArrow, delegate(GameObject ngo) { go = ngo; });
			while (go == null)
			{
				yield return null;
			}
			go.transform.SetParent(this.rootParent, false);
			m_arrowUI = go.GetComponent<TutorialArrow>();

			IsLoaded = true;
		}

		/// <summary>
		/// Undoes Awake. It turns touch back on, releases the message sheet, destroys both UIs,
		/// unloads the tutorial asset bundle, notifies the school database, and destroys the root
		/// and this component.
		/// </summary>
		public void Finish()
		{
			MenuTouchManager.Instance.SetMasterEnable(1, true);

			// メッセージ開放
			MessageLoader.Instance.Release(MessageLoader.eSheet.tutorial);

			// UI開放
			m_messageUI.transform.SetParent(null, false);
			m_arrowUI.transform.SetParent(null, false);
			GameObject.Destroy(m_messageUI.gameObject);
			GameObject.Destroy(m_arrowUI.gameObject);

			// AssetBundleアンロード
			GameManager.Instance.uiAssetManager.UnloadAssetBundle(UIAssetManager.AssetBundle.tutorial, false);

			// The finish notice is only recorded when a Database exists. Without one it is
			// skipped.
			if (Database.Instance != null)
			{
				Database.Instance.school.isNotifyTutorialFinish = true;
			}

			if (this.rootParent != null)
			{
				GameObject.Destroy(this.rootParent.gameObject);
				this.rootParent = null;
			}

			// Clearing the instance makes IsValid false immediately, while Destroy only takes
			// effect at the end of the frame.
			s_instance = null;
			GameObject.Destroy(gameObject);
		}

		public void SetTouchEnable(bool on)
		{
			MenuTouchManager.Instance.SetMasterEnable(1, on);
		}

		/// <summary>
		/// These three setters are called when the gacha, version-up and training screens finish.
		/// They release the final wait loop in the matching stage coroutine.
		/// </summary>
		public void SetGachaFinish()
		{
			m_isFinishGacha = true;
		}

		public void SetVersionUpFinish()
		{
			m_isFinishVersionUp = true;
		}

		public void SetTrainingFinish()
		{
			m_isFinishTraining = true;
		}

		/// <summary>
		/// Builds a one-group list with member 0 in the class room. The event ID depends on the
		/// stage, and the matching stage coroutine is started.
		/// </summary>
		public List<DyGroupSetting.GroupState> GetGroup()
		{
			// Resets the signals so the new stage coroutine waits for fresh ones from this home
			// visit.
			m_isStartHomeEvent = false;
			m_isFinishHomeEvent = false;
			m_isFinishGacha = false;
			m_isFinishTraining = false;

			// ホームに登場させるグループの情報を作る
			List<DyGroupSetting.GroupState> groupStates = new List<DyGroupSetting.GroupState>(1);
			DyGroupSetting.GroupState groupState = new DyGroupSetting.GroupState();

			// Ensures only one stage coroutine runs. It also stops any message or loading
			// coroutine still running on this component.
			StopAllCoroutines();

			groupState.Place = DyConst.ePlace.CLASS_ROOM;
			groupState.Member.Add(0x00000000);

			// Picks the stage by range. For example, m_step = VersionUpSelect (8) is not below
			// VersionUpHome (6) but is below TrainingHome (11), so it gets event 65001200 and
			// CoroutineVersionUpHome.
			if (m_step < Step.GachaHome)
			{
				groupState.SetEventID(65001000);
				StartCoroutine(CoroutineBattleHome());
			}
			else if (m_step < Step.VersionUpHome)
			{
				groupState.SetEventID(65001100);
				StartCoroutine(CoroutineGachaHome());
			}
			else if (m_step < Step.TrainingHome)
			{
				groupState.SetEventID(65001200);
				StartCoroutine(CoroutineVersionUpHome());
			}
			else if (m_step < Step.FinishHome)
			{
				groupState.SetEventID(65001300);
				StartCoroutine(CoroutineTrainingHome());
			}
			else
			{
				groupState.SetEventID(65001400);
				StartCoroutine(CoroutineFinishHome());
			}

			groupStates.Add(groupState);

			return groupStates;
		}

		/// <summary>
		/// StartHomeEvent and FinishHomeEvent mark the start and end of the home event. Stage
		/// coroutines wait on them before saving the phase.
		/// </summary>
		public void StartHomeEvent()
		{
			m_isStartHomeEvent = true;
		}

		public void FinishHomeEvent()
		{
			m_isFinishHomeEvent = true;
		}

		public void TouchButton()
		{
			m_isTouchButton = true;
		}

		/// <summary>
		/// Collects every TutorialButton under the current transition canvas, including inactive
		/// ones. Each gets the current step and the optional param. The array is cached for
		/// ResetButtonLayer. With no canvas it returns early, leaving the touch flag and cached
		/// buttons unchanged.
		/// </summary>
		private void SetButtonLayer(object[] param = null)
		{
			Canvas canvas = TransitionManager.GetCanvas();
			if (canvas == null)
			{
				return;
			}
			m_isTouchButton = false;

			Transform parent = canvas.transform;
			m_buttons = parent.GetComponentsInChildren<TutorialButton>(true);

			for (int i = 0; i < m_buttons.Length; i++)
			{
				m_buttons[i].SetButtonLayer(m_step, param);
			}
		}

		/// <summary>
		/// Works on the buttons cached by the last SetButtonLayer call, so it must follow one.
		/// </summary>
		private void ResetButtonLayer()
		{
			for (int i = 0; i < m_buttons.Length; i++)
			{
				m_buttons[i].ResetButtonLayer();
			}
		}

		/// <summary>
		/// Enables or disables every ScrollRect under the current transition canvas. Stages call it
		/// with false before a guided step and with true afterwards.
		/// </summary>
		private void EnableScroll(bool on)
		{
			Canvas canvas = TransitionManager.GetCanvas();
			if (canvas == null)
			{
				return;
			}

			Transform parent = canvas.transform;
			UnityEngine.UI.ScrollRect[] scrolls = parent.GetComponentsInChildren<UnityEngine.UI.ScrollRect>(true);

			for (int i = 0; i < scrolls.Length; i++)
			{
				scrolls[i].enabled = on;
			}
		}

		/// <summary>
		/// Moves both UIs under this object, which persists across scene loads, so they survive the
		/// scene change. It always returns true.
		/// </summary>
		public bool PrepareSceneChange()
		{
			m_messageUI.transform.SetParent(transform, false);
			m_arrowUI.transform.SetParent(transform, false);
			return true;
		}

		/// <summary>
		/// SetParent adds each object as the last child, so the message ends up drawn above the
		/// arrow.
		/// </summary>
		public void SetUIToCanvas(Transform canvas)
		{
			m_arrowUI.transform.SetParent(canvas, false);
			m_messageUI.transform.SetParent(canvas, false);
		}

		/// <summary>
		/// Back in the day scene, menu touch goes off again and the UI returns under rootParent.
		/// </summary>
		public void ReturnToDayScene()
		{
			MenuTouchManager.Instance.SetMasterEnable(1, false);
			SetUIToCanvas(this.rootParent);
		}

		/// <summary>
		/// True while CoroutineMessage is running. Stage coroutines poll it after StartMessage to
		/// wait for the message to close.
		/// </summary>
		public bool IsDisplayMessage { get; private set; }

		/// <summary>
		/// With no wait time, each page advances on a tap. The other overload advances after
		/// waitSeconds when that value is positive.
		/// </summary>
		public void StartMessage(Message message, bool isDisplayBG = true)
		{
			StartCoroutine(CoroutineMessage(message, isDisplayBG, 0.0f));
		}

		public void StartMessage(Message message, bool isDisplayBG, float waitSeconds)
		{
			StartCoroutine(CoroutineMessage(message, isDisplayBG, waitSeconds));
		}

		/// <summary>
		/// Builds the list of pages, opens the bubble, and shows each page. It waits for the text
		/// animation, then for the delay or a tap, and finally plays the close animation.
		/// </summary>
		private IEnumerator CoroutineMessage(Message message, bool isDisplayBG, float waitSeconds)
		{
			this.IsDisplayMessage = true;

			// 再生するメッセージのラベルを作る
			string[] split = s_messageLabel[(int)message].Split('_');
			// For example, "quest_0050" splits into "quest" and "0050", so index starts at 51 and
			// the first label probed is "quest_0051".
			int index = int.Parse(split[1]) + 1;
			m_messageLabelList.Clear();
			m_messageLabelList.Add(s_messageLabel[(int)message]);
			bool isExist = true;
			do
			{
				// The loop stops at the first label missing from the "tutorial" sheet, so a gap in
				// the numbering ends the run.
				string label = string.Format("{0}_{1:D4}", split[0], index);
				isExist = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistMessage("tutorial", label);
				if (isExist)
				{
					m_messageLabelList.Add(label);
					++index;
				}
			} while (isExist);

			m_messageUI.Enter(isDisplayBG);

			// メッセージラベルの数回ループ
			for (int i = 0; i < m_messageLabelList.Count; ++i)
			{
				m_messageUI.SetText(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("tutorial", m_messageLabelList[i]));
				// Waits for the open animation and for any text swap in TutorialMessage to finish.
				while (m_messageUI.IsPlaying | m_messageUI.IsChange)
				{
					yield return null;
				}

				if (waitSeconds > 0.0f)
				{
					yield return new WaitForSeconds(waitSeconds);
				}
				else
				{
					yield return StartCoroutine(this.CoroutineWaitTap());
				}
			}

			m_messageUI.Leave();
			while (m_messageUI.IsPlaying)
			{
				yield return null;
			}

			IsDisplayMessage = false;
		}

		public void EnterArrow(TutorialArrow.Type type)
		{
			m_arrowUI.Enter(type);
		}

		public void LeaveArrow()
		{
			m_arrowUI.Leave();
		}

		/// <summary>
		/// Checks touch 0 every frame and ends only on a tap. There is no timeout.
		/// </summary>
		private IEnumerator CoroutineWaitTap()
		{
			while (true)
			{
				LanbeTix.TouchInfo ti = LanbeTix.InputManager.Instance.GetTouchInfo(0);
				if ((ti != null) && (DyConst.IsTap(ti)))
				{
					break;
				}

				yield return null;
			};
		}

		/// <summary>
		/// First waits until the current transition targets the given screen, then waits for that
		/// transition to finish.
		/// </summary>
		private IEnumerator CoroutineWaitTransition(UIAssetManager.Type target)
		{
			while (TransitionRoot.crnt.transitionName != target)
			{
				yield return null;
			}

			while (TransitionRoot.crnt.IsExecTransition)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Only moves the phase forward. The phase is set locally and then sent to the server. When
		/// the saved phase is already at or past the target, nothing is sent, so resumed tutorials
		/// do not repeat the request.
		/// </summary>
		private IEnumerator CoroutineUpdatePhase(UserData.TutorialPhase phase)
		{
			if (UserData.Instance.tutorialPhase < phase)
			{
				UserData.Instance.tutorialPhase = phase;
				yield return NetController.Instance.CoroutineRequest(new NetUserUpdTutorialPhase(phase));
			}
		}

		private IEnumerator CoroutineBattleHome()
		{
			// イベント開始待ち
			while (!m_isStartHomeEvent)
			{
				yield return null;
			}

			// Saves phase OP when the home event starts and HM1 when it ends.
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.OP));
			m_arrowUI.Enter(TutorialArrow.Type.BattleHome);

			// イベント終了待ち
			while (!m_isFinishHomeEvent)
			{
				yield return null;
			}
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.HM1));

			// [出撃]ボタンを暗くする
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();

			m_arrowUI.Leave();

			// 出撃先の画面が開くまで待つ
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.Formation));

			// Set before the message so the formation screen's buttons react to the new step.
			m_step = Step.BattleFormation;
			// メッセージ：出撃
			StartMessage(Message.Formation);
			while (this.IsDisplayMessage)
			{
				yield return null;
			}

			// 自動で「巡回クエスト」を受注状態にしておく
			SchoolDatabase sdb = Database.Instance.school;
			// Clears the sortie data and sets the play area directly, so the formation screen
			// starts with that area selected.
			sdb.sortieData.ClearAll();
			sdb.sortieData.playAreaID.areaID = "U_01_001_N_0000_01";

			// 「巡回クエスト1-1」で出撃決定を押させる
			m_arrowUI.Enter(TutorialArrow.Type.BattleFormation);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			// The next GetGroup call then moves on to the gacha stage.
			m_step = Step.GachaHome;
		}

		/// <summary>
		/// This stage only waits for the home event to end and does not wait for it to start.
		/// </summary>
		private IEnumerator CoroutineGachaHome()
		{
			// イベント終了待ち
			while (!m_isFinishHomeEvent)
			{
				yield return null;
			}
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.HM2));

			// [メニューを開く]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.GachaHomeMenu);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Enter(TutorialArrow.Type.GachaHomeGacha);
			// Changing the step after the menu touch makes the next SetButtonLayer highlight the
			// gacha entry.
			m_step = Step.GachaHomeGacha;

			// [ガチャ]ボタンを暗くする
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();

			m_arrowUI.Leave();

			// ガチャ一覧画面が開くまで待つ
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.GachaTop));
			m_step = Step.GachaGacha;

			EnableScroll(false);

			// メッセージ：ガチャ一覧画面
			StartMessage(Message.Gacha);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// 「チュートリアルガチャを引く」ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.GachaGacha);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			EnableScroll(true);

			// Released by SetGachaFinish.
			while (!m_isFinishGacha)
			{
				yield return null;
			}

			m_step = Step.GachaFinish;
			yield return StartCoroutine(this.CoroutineWaitTap());

			m_step = Step.VersionUpHome;

			// ショートイベント終了
			DyScene.Instance.TalkManager.FinishShortEvent();
			while (DyScene.Instance.TalkManager.IsInFinishShortEvent)
			{
				yield return null;
			}

			DyScene.Instance.MenuTransitionProgressTime(false, false);
		}

		private IEnumerator CoroutineVersionUpHome()
		{
			// イベント開始待ち
			while (!m_isStartHomeEvent)
			{
				yield return null;
			}

			// Saves phase AD at the event start and HM3 at its end.
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.AD));

			// メッセージ：ADVが終了するまで待つ
			while (!m_isFinishHomeEvent)
			{
				yield return null;
			}
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.HM3));

			// [メニューを開く]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.VersionUpHomeMenu);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Enter(TutorialArrow.Type.VersionUpHomeFV);
			// Changing the step after the menu touch makes the next SetButtonLayer highlight the
			// formation entry.
			m_step = Step.VersionUpHomeFV;

			// [ブラッシュ・フォーメーション]ボタンを暗くする
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();

			m_arrowUI.Leave();

			// 能力値強化系画面のトップが開くまで待つ
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.StrategySelect));
			m_step = Step.VersionUpTop;

			// メッセージ：能力値強化系画面トップ
			StartMessage(Message.VersionUpTop);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// [エポニヤ]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.VersionUpTop);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.EnhanceSelect));

			EnableScroll(false);

			// メッセージ：強化対象選択
			m_step = Step.VersionUpSelect;
			StartMessage(Message.VersionUpSelect);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// [エポニヤ]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.VersionUpSelect);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			EnableScroll(true);

			// 強化確定画面が開くまで待つ
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.EnhanceConfirm));
			m_step = Step.VersionUpDecide;

			// メッセージ：強化確定画面
			StartMessage(Message.VersionUpStart);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			m_arrowUI.Enter(TutorialArrow.Type.VersionUpDecide);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			// Released by SetVersionUpFinish.
			while (!m_isFinishVersionUp)
			{
				yield return null;
			}

			m_step = Step.VersionUpFinish;
			yield return StartCoroutine(this.CoroutineWaitTap());

			m_step = Step.TrainingHome;
			DyScene.Instance.MenuTransitionProgressTime(false, false);
		}

		private IEnumerator CoroutineTrainingHome()
		{
			while (!m_isFinishHomeEvent)
			{
				yield return null;
			}
			// This stage saves phase HM4 after the home event ends.
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.HM4));

			// [メニューを開く]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingHomeMenu);
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Enter(TutorialArrow.Type.TrainingHomeTraining);
			m_step = Step.TrainingHomeTraining;

			// [合宿]ボタンを暗くする
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();

			m_arrowUI.Leave();

			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.TrainingCharacterSelect));
			EnableScroll(false);
			m_step = Step.TrainingCharaSelect;

			// メッセージ：キャラクターを選ぶ
			StartMessage(Message.TrainingCharaSelect);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// チュートリアルで育成対象にしたいキャラクターを暗くする、必ずしもそのキャラを押させるとは限らない
			m_arrowUI.Enter(TutorialArrow.Type.TrainingCharaSelect);
			// SetButtonLayer passes this extra value to each TutorialButton along with the step.
			SetButtonLayer(new object[] { 2 });
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			// メッセージ：キャラクターを決める
			StartMessage(Message.TrainingCharaDecide);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// [けってい]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingCharaDecide);
			m_step = Step.TrainingCharaDecide;
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			EnableScroll(true);

			// 育成種別の選択ダイアログが開くまで待つ
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.TrainingSelect));

			EnableScroll(false);

			// メッセージ：育成対象を選ぶ
			StartMessage(Message.TrainingSelect);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// 「こうげき練習」ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingTypeSelect);
			m_step = Step.TrainingTypeSelect;
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			// Pauses half a second between touching the training type and showing the decide
			// message.
			yield return new WaitForSeconds(0.5f);

			// メッセージ：育成対象を決める
			StartMessage(Message.TrainingDecide);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// [けってい]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingTypeDecide);
			m_step = Step.TrainingTypeDecide;
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			EnableScroll(true);

			// サポートの編成をせよ、の画面が開くまで待つ
			yield return StartCoroutine(CoroutineWaitTransition(UIAssetManager.Type.TrainingSupportSelect));

			// メッセージ：サポートの編成
			StartMessage(Message.TrainingSupport);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// [サポートせんたく]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingSupport);
			m_step = Step.TrainingSupport;
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			// サポート選択ダイアログが開くまで待つ
			while ((!WindowManager.Instance.isAnyVisible) || (WindowManager.Instance.isAnyTransition))
			{
				yield return null;
			}

			EnableScroll(false);

			// チュートリアル用のサポートキャラクターを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingSupportSelect);
			m_step = Step.TrainingSupportSelect;
			SetButtonLayer(new object[] { 1 });
			while (!m_isTouchButton)
			{
				yield return null;
			}
			// Scrolling is turned back on before the button layer is reset.
			EnableScroll(true);
			ResetButtonLayer();
			m_arrowUI.Leave();

			// メッセージ：サポートのアイテム
			StartMessage(Message.TrainingItem);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// 紹介用のアイテムを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingItem);
			m_step = Step.TrainingItem;
			// SetButtonLayer passes this extra value to each TutorialButton along with the step.
			SetButtonLayer(new object[] { 5000002 });
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			// メッセージ：合宿を開始
			StartMessage(Message.TrainingStart);
			while (IsDisplayMessage)
			{
				yield return null;
			}

			// [スタート]ボタンを暗くする
			m_arrowUI.Enter(TutorialArrow.Type.TrainingStart);
			m_step = Step.TrainingStart;
			SetButtonLayer();
			while (!m_isTouchButton)
			{
				yield return null;
			}
			ResetButtonLayer();
			m_arrowUI.Leave();

			EnableScroll(true);

			// Released by SetTrainingFinish.
			while (!m_isFinishTraining)
			{
				yield return null;
			}

			// メッセージ:最後のメッセージ
			StartMessage(Message.TrainingFinish);
			while (IsDisplayMessage)
			{
				yield return null;
			}
			yield return StartCoroutine(this.CoroutineWaitTap());

			m_step = Step.FinishHome;
			DyScene.Instance.MenuTransitionProgressTime(false, false);
		}

		/// <summary>
		/// Saves phase END and checks two kinds of login bonus. If either exists, it fades out and
		/// opens the login bonus screen with both results. Otherwise it rebuilds the home group. In
		/// both cases it turns on the resume timeout watcher and calls Finish.
		/// </summary>
		private IEnumerator CoroutineFinishHome()
		{
			// イベント終了待ち
			while (!m_isFinishHomeEvent)
			{
				yield return null;
			}
			yield return StartCoroutine(CoroutineUpdatePhase(UserData.TutorialPhase.END));

			bool isExist = false;
			// ログインボーナスがあるか
			NetLoginBonusExist netLogin = new NetLoginBonusExist();
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(netLogin));
			isExist = netLogin.retIsExist;

			// キャラクターストーリー限定のログインボーナスがあるか
			NetLoginBonusCampaignLoginBonusExist netCampaignLogin = new NetLoginBonusCampaignLoginBonusExist();
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(netCampaignLogin));
			// The OR makes either bonus enough to open the login bonus screen.
			isExist |= netCampaignLogin.retIsExist;

			if (isExist)
			{
				// エフェクト
				GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);
				while (GameManager.Instance.fullscreenFader.isFading)
				{
					yield return null;
				}
				TransitionRoot.ChangeTransition(UIAssetManager.Type.LoginBonus, true, new object[] { netLogin, netCampaignLogin });
			}
			else
			{
				// ホームに戻る
				DyScene.Instance.ResetGroup(true);
			}

			GameManager.Instance.resumeTimeoutWatcher.IsValid = true;

			Finish();
		}
	}
}
