/*
 * Shows the result screen after a training and plays the training sequence on it. `Co_Restart`
 * loads the crystal icon and sets up the status, crystal and support sub-views. `Co_Rebuild` then
 * fills them from a `TrnTempDatabase`, sets every animation to its default state and loads the
 * short talk event. `StartTraining` plays the sequence: intro, talk event, jingle, voice, success
 * animation, then either the goal sequence with a count-up of the stats or the plain popup.
 * `Update` turns any finished touch during that sequence into `m_isSkipDemo`, which every wait
 * checks. Button parts and the support view report taps back through the public `onClick...`
 * actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// トレーニング結果画面のUI.
	/// </summary>
	public class TrnRetView : UIObject
	{
		//=========================================================
		#region フィールド(SerializeField)

		/// <summary>結晶アタッチ用トランス.</summary>
		[SerializeField] RectTransform m_attachCrystal = null;
		/// <summary>トレーニング名.</summary>
		[SerializeField] Text m_uiTrainingName = null;
		/// <summary>キャラ上昇値.</summary>
		[SerializeField] CmnTrainingStatusItem m_uiTrainingStatus = null;
		/// <summary>結晶ステータス.</summary>
		[SerializeField] TrnCrystalStatus m_uiCrystalStatus = null;
		/// <summary>コンディションアイコン.</summary>
		[SerializeField] ConditionIcon m_uiConditionIcon = null;
		/// <summary>事件簿アイコン.</summary>
		[SerializeField] EventConditionIcon m_uiEventConditionIcon = null;
		/// <summary>トレーニング履歴.</summary>
		[SerializeField] TrnTrainingHistoryView m_uiHistory = null;
		/// <summary>支援.</summary>
		[SerializeField] TrnSupportView m_uiSupport = null;
		/// <summary>費用行リスト.</summary>
		[SerializeField] List<ManualNumberDigit> m_uiCost = null;
		/// <summary>ボタンのパーツリスト.</summary>
		[SerializeField] List<TrnRetViewBtnParts> m_btnPartsList = null;
		/// <summary>演出待ちの時間.</summary>
		[SerializeField, Range(0f, 20f)] float m_waitAppearCrystal = 2f;

		#endregion
		//=========================================================
		#region フィールド

		/// <summary>success/結果演出.</summary>
		AbsoluteLayout m_animResultSwitchAbs;
		/// <summary>複数結果のスイッチ演出.</summary>
		List<AbsoluteLayout> m_animResultAbs;
		/// <summary>目標演出.</summary>
		AbsoluteLayout m_animGoalAbs;
		/// <summary>継続/決定演出.</summary>
		AbsoluteLayout m_animDecideAbs;
		/// <summary>スキル演出.</summary>
		AbsoluteLayout m_animSkillAbs;
		/// <summary>結晶アイテム.</summary>
		CmnListCrystalItem m_crystalItem;

		/// <summary>目標達成したか.</summary>
		bool m_isGoal = false;
		/// <summary>成功タイプ.</summary>
		TrainingSuccessType m_successType = TrainingSuccessType.Normal;
		/// <summary>トレーニングを行ったキャラID.</summary>
		int m_trainingCharaID = -1;
		/// <summary>トレーニング情報.</summary>
		NetCharacterTrainingData m_trainingData;
		/// <summary>リザルト情報.</summary>
		NetTrainingResult m_resultData;
		/// <summary>支援アイテムID.</summary>
		int m_supportItemID = -1;
		/// <summary>演出スキップ.</summary>
		bool m_isSkipDemo = false;

		/// <summary>リビルド中か.</summary>
		bool m_isRefreshing = false;
		/// <summary>トレーニング中（演出中）か.</summary>
		bool m_isPlayingTraining = false;
		/// <summary>後片付け中か.</summary>
		bool m_isEventClearing = false;

		#endregion
		//=========================================================
		#region プロパティ

		public Action<int> onClickSupportItem { get; set; }
		/// <summary>
		/// Each of these actions is optional; the matching `OnClick_` method calls it only when it
		/// is non-null.
		/// </summary>
		public Action onClickSupportItemGuide { get; set; }
		public Action onClickExit { get; set; }
		public Action onClickOK { get; set; }
		public Action onClickContinue { get; set; }
		public Action onClickCure { get; set; }
		public Action onClickCrystal { get; set; }

		#endregion
		//=========================================================
		#region MonoBehaviourイベント

		protected void Update()
		{
			// Once a skip is recorded, further taps are ignored until `Co_StartTraining` or
			// `Co_TrainingDemo` clears the flag for the next stage.
			if (m_isSkipDemo) {
				return;
			}

			if (isPlayingTraining == false) {
				return;
			}

			// Any touch that has ended counts, whichever index it has; the rest of the loop is
			// skipped once one is found.
			if (0 < InputManager.Instance.TouchCount) {
				for (int i = 0; i < InputManager.Instance.TouchCount; i++) {
					TouchInfo touchInfo = InputManager.Instance.GetTouchInfo(i);
					if (touchInfo.isEnded) {
						m_isSkipDemo = true;
						break;
					}
				}
			}
		}

		#endregion
		//=========================================================
		#region UIObjectイベント

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// `m_animInOutAbs` drives the main sequence; every `go_`/`st_` label pair used later
			// is played on it or on one of the animations looked up below.
			m_animInOutAbs = layout.FindViewByExId("root_1_result_2_mov") as AbsoluteLayout;

			m_animGoalAbs = layout.FindViewByExId("sw_mov_goal_mov") as AbsoluteLayout;
			m_animDecideAbs = layout.FindViewByExId("swtbl_btn_decide_tra_btn1") as AbsoluteLayout;
			m_animResultSwitchAbs = layout.FindViewByExId("swtbl_mov_result_01") as AbsoluteLayout;
			m_animSkillAbs = layout.FindViewByExId("sw_res_goal_prm_mov_skill_prm_skill") as AbsoluteLayout;

			m_animResultAbs = new List<AbsoluteLayout>();
			// One animation per success type, looked up by the type's integer value; with four
			// values the IDs are `sw_mov0_mov` to `sw_mov3_mov`. `Co_StartTraining` indexes this
			// list with `(int)m_successType`, so the enum values must run from 0 without gaps.
			for (int i = 0; i < Utility.EnumCount<TrainingSuccessType>(); i++) {
				m_animResultAbs.Add(layout.FindViewByExId(string.Format("sw_mov{0}_mov", i)) as AbsoluteLayout);
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// The add/sub pair brackets the whole setup as one refresh. The three steps run one
			// after another, and the crystal item must exist before `Co_RebuildUI` checks it.
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupCrystal());
			yield return StartCoroutine(Co_SetupStatus());
			yield return StartCoroutine(Co_SetupSupport());

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_crystalItem != null) {
				// The crystal item is freed and set to null, so the next `Co_SetupCrystal` loads a
				// new one rather than reusing it.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnListCrystalItem, m_crystalItem.gameObject));
				m_crystalItem = null;
			}

			// Each sub-view is cleared and awaited in turn before the refresh count drops.
			m_uiTrainingStatus.Clear();
			while (m_uiTrainingStatus.doRefreshing) {
				yield return null;
			}

			m_uiCrystalStatus.Clear();
			while (m_uiCrystalStatus.doRefreshing) {
				yield return null;
			}

			m_uiSupport.Clear();
			while (m_uiSupport.doRefreshing) {
				yield return null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// 結晶.
		/// </summary>
		IEnumerator Co_SetupCrystal()
		{
			// Without an attach point no crystal item is loaded, `m_crystalItem` stays null, and
			// the null checks in `Co_RebuildUI` skip it.
			if (m_attachCrystal != null) {
				// 結晶
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnListCrystalItem, (GameObject loadObj) => {
					// The component is taken in the load callback, and it is used right after the
					// yield, so the load must call back before the coroutine finishes.
					m_crystalItem = loadObj.GetComponent<CmnListCrystalItem>();
				}, true));
				// 属性だけにしておく
				m_crystalItem.useType = CmnListCrystalItem.UseType.Icon;
				m_crystalItem.SetEnableTouch(false);
				var attachAbs = layoutRuntime.FindViewBase(m_attachCrystal) as AbsoluteLayout;
				DyUtility.SetParent(m_attachCrystal, attachAbs, m_crystalItem.transform, false);
			}
		}

		/// <summary>
		/// キャラ上昇値.
		/// </summary>
		IEnumerator Co_SetupStatus()
		{
			// Each sub-view goes through `Setup`, waits for `isReady`, then `Restart`, and waits
			// while `doRefreshing` is set; the crystal status follows only after the training
			// status is done.
			m_uiTrainingStatus.Setup(null);
			while (m_uiTrainingStatus.isReady == false) {
				yield return null;
			}
			m_uiTrainingStatus.Restart();
			while (m_uiTrainingStatus.doRefreshing) {
				yield return null;
			}

			// 結晶情報
			m_uiCrystalStatus.Setup(null);
			while (m_uiCrystalStatus.isReady == false) {
				yield return null;
			}
			m_uiCrystalStatus.Restart();
			while (m_uiCrystalStatus.doRefreshing) {
				yield return null;
			}
		}

		/// <summary>
		/// 支援.
		/// </summary>
		IEnumerator Co_SetupSupport()
		{
			m_uiSupport.Setup(null);
			while (m_uiSupport.isReady == false) {
				yield return null;
			}
			m_uiSupport.Restart();
			while (m_uiSupport.doRefreshing) {
				yield return null;
			}

			// The handlers are attached only after the support view has finished restarting.
			m_uiSupport.onClickItem = OnClick_SupportItem;
			m_uiSupport.onClickItemCostume = OnClick_SupportItemCostume;
			m_uiSupport.onClickGuide = OnClick_SupportItemGuide;
		}

		#endregion
		//=========================================================
		#region アクセサ

		/// <summary>
		/// リビルド中か.
		/// </summary>
		public bool isRefreshing {
			get { return m_isRefreshing; }
		}

		/// <summary>
		/// トレーニング実行中（演出中）か.
		/// </summary>
		public bool isPlayingTraining {
			get { return m_isPlayingTraining; }
		}

		/// <summary>
		/// イベントクリア中か.
		/// </summary>
		public bool isEventClearing {
			get { return m_isEventClearing; }
		}

		/// <summary>
		/// 選択中の支援アイテムID.
		/// </summary>
		public int selectedSupportItemID {
			get {
				if (m_uiSupport != null) {
					// Gives -1 when no support view is assigned, which is the same "none" value
					// used for `m_supportItemID`.
					return m_uiSupport.selectedItem;
				}

				return -1;
			}
		}

		/// <summary>着せ替え有効無効.</summary>
		public bool IsValidItemCostume { get; private set; }

		#endregion
		//=========================================================
		#region パブリックメンバ

		/// <summary>
		/// 再構築.
		/// </summary>
		public void Rebuild(TrnTempDatabase _tempDB, bool canContinue)
		{
			// Fire-and-forget; callers poll `isRefreshing` to know when the UI and the talk event
			// are ready.
			StartCoroutine(Co_Rebuild(_tempDB, canContinue));
		}

		/// <summary>
		/// 再構築.
		/// </summary>
		public IEnumerator Co_Rebuild(TrnTempDatabase _tempDB, bool canContinue)
		{
			// `m_isRefreshing` stays true across both the UI rebuild and the event load. It is
			// separate from the refresh count used by `Co_Restart` and `Co_Clear`.
			m_isRefreshing = true;

			// 目標達成したかどうか
			// 今後の演出でスキルは解禁するか状態による
			m_isGoal = _tempDB.trainingResult.retIsGoalTraining;
			// Stored here because `Co_StartTraining`, `Co_LeaveMain` and `RefreshContinueStatus`
			// all branch on these values later, not on the database.
			m_successType = _tempDB.trainingResult.retSuccessType;
			m_trainingCharaID = _tempDB.trainingCharacterID;

			yield return StartCoroutine(Co_RebuildUI(_tempDB, canContinue));
			yield return StartCoroutine(Co_RebuildEvent(_tempDB));

			m_isRefreshing = false;
		}

		/// <summary>
		/// リビルドUI.
		/// </summary>
		IEnumerator Co_RebuildUI(TrnTempDatabase _tempDB, bool canContinue)
		{
			// キャラ
			var charaData = _tempDB.GetSelectedCharacterData();

			// トレーニング
			m_trainingData = _tempDB.GetSelectedCharacterTrainingData();
			var addTrainingData = _tempDB.GetSelectedTrainingData();

			// 結果
			m_resultData = _tempDB.trainingResult;

			// 支援アイテム
			m_supportItemID = _tempDB.supportItemID;
			IsValidItemCostume = _tempDB.IsValidSupportItemCostume;

			// 演出XML
			m_animInOutAbs.StartSiblingAnimDefault();
			m_animGoalAbs.StartSiblingAnimDefault();
			m_animResultSwitchAbs.StartSiblingAnimDefault();
			m_animSkillAbs.StartSiblingAnimDefault();
			for (int i = 0; i < m_animResultAbs.Count; i++) {
				m_animResultAbs[i].StartSiblingAnimDefault();
			}

			int idx = (int)m_successType;
			// Starts and stops on the same index, so the switch just shows the frame for this
			// success type.
			m_animResultSwitchAbs.StartSiblingAnimGoStop(idx, idx);

			// トレーニング名
			if (m_uiTrainingName != null) {
				// The message key uses the training ID padded to four digits; for example ID 12
				// looks up `training_name_0012`.
				m_uiTrainingName.text = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("training",
					string.Format("training_name_{0:D4}", _tempDB.trainingID));
			}

			// キャラ上昇値
			if (m_uiTrainingStatus != null) {
				// 現在値
				m_uiTrainingStatus.charaStatus = charaData.status;
				// 増減値
				m_uiTrainingStatus.isVisibleAddParam = true;  // 増減値表示中
				// The stored values are what the character had before this training; the `next`
				// values below add this run's gains, so stored power 120 with 15 gained shows 120
				// going to 135.
				m_uiTrainingStatus.power = m_trainingData.storagePower;
				m_uiTrainingStatus.physical = m_trainingData.storagePhysical;
				m_uiTrainingStatus.mental = m_trainingData.storageMental;
				m_uiTrainingStatus.girlPower = m_trainingData.storageGirlPower;

				// 結果値
				m_uiTrainingStatus.nextPower = m_uiTrainingStatus.power + m_resultData.retGainedPower;
				m_uiTrainingStatus.nextPhysical = m_uiTrainingStatus.physical + m_resultData.retGainedPhysical;
				m_uiTrainingStatus.nextMental = m_uiTrainingStatus.mental + m_resultData.retGainedMental;
				m_uiTrainingStatus.nextGirlPower = m_uiTrainingStatus.girlPower + m_resultData.retGainedGirlPower;

				m_uiTrainingStatus.UpdateDisplay();
			}

			// 結晶情報
			if (m_uiCrystalStatus != null) {
				m_uiCrystalStatus.crystalData = _tempDB.trainingResult.retCrystalData;
				m_uiCrystalStatus.UpdateDisplay();
			}

			// 履歴
			if (m_uiHistory != null) {
				m_uiHistory.charaTrainingData = m_trainingData;
				m_uiHistory.UpdateDisplay();
			}

			// 支援
			if (m_uiSupport != null) {
				m_uiSupport.UpdateDisplay();
				m_uiSupport.SelectItem(m_supportItemID);
				m_uiSupport.InitValidItemCostume(IsValidItemCostume);
			}

			// 消費
			if (m_uiCost != null) {
				// The same training cost is written to every digit row in the list.
				int cost = _tempDB.GetSelectedTrainingData().trainingCost;
				for (int i = 0; i < m_uiCost.Count; i++) {
					m_uiCost[i].SetNumber(cost, false);
				}
			}

			// 結晶.
			if (m_crystalItem != null) {
				m_crystalItem.useType = CmnListCrystalItem.UseType.Icon;
				m_crystalItem.crystalData = _tempDB.trainingResult.retCrystalData;
				m_crystalItem.UpdateDisplay();
			}

			// ステータス状態によるボタン制御.
			RefreshContinueStatus(charaData, canContinue, m_resultData.retIsGoalTraining);

			yield break;
		}

		/// <summary>
		/// リビルドイベント.
		/// </summary>
		IEnumerator Co_RebuildEvent(TrnTempDatabase _tempDB)
		{
			// キャラ演出リクエスト.
			var talkMgr = DyScene.Instance.TalkManager;

			// The training character always comes first; the support character is added only when
			// its ID is not -1.
			List<int> characterList = new List<int>();
			characterList.Add(_tempDB.trainingCharacterID);
			if (_tempDB.supportCharacterID != -1) {
				characterList.Add(_tempDB.supportCharacterID);
			}

			var eventType = DyTalkManager.eShortEvent.Training;
			List<int> paramList = new List<int>();
			paramList.Add(_tempDB.trainingID);
			paramList.Add(_tempDB.trainingLv);
			// With the costume flag on, the list is `[trainingID, trainingLv, supportItemID,
			// costumeID, costumeVersion]`; otherwise it is `[trainingID, trainingLv, 0]`.
			if (_tempDB.IsValidSupportItemCostume) {
				paramList.Add(_tempDB.supportItemID);
				paramList.Add(_tempDB.trainingCostumeID);
				paramList.Add(_tempDB.trainingCostumeVersion);
			} else {
				paramList.Add(0);
			}
			// This one support item ID switches to the other training event type; every other ID
			// keeps `Training`.
			if (_tempDB.supportItemID == 5000002 /* レジェンドグミ */) {
				eventType = DyTalkManager.eShortEvent.Training_Legend;
			}

			talkMgr.LoadShortEvent(eventType, characterList, paramList);
			while (talkMgr.IsLoadingShortEvent) {
				yield return null;
			}
		}

		/// <summary>
		/// イベントの後片付け.
		/// </summary>
		public void ClearEvent()
		{
			this.StartCoroutine(Co_ClearEvent());
		}

		/// <summary>
		/// イベントの後片付け.
		/// </summary>
		public IEnumerator Co_ClearEvent()
		{
			// Callers can poll `isEventClearing` until the talk manager reports that the short
			// event has finished.
			m_isEventClearing = true;

			var talkMgr = DyScene.Instance.TalkManager;
			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent) {
				yield return null;
			}

			m_isEventClearing = false;
		}

		/// <summary>
		/// 支援アイテムリフレッシュ.
		/// </summary>
		public void RefreshSupportItems()
		{
			m_uiSupport.UpdateDisplay();
		}

		/// <summary>
		/// 支援選択をセット.
		/// </summary>
		public void SelectSupportItem(int _id)
		{
			m_uiSupport.SelectItem(_id);
		}

		/// <summary>
		/// ステータス状態による継続ボタンの有効無効（病気、スキャンダル）.
		/// </summary>
		public void RefreshContinueStatus(CharacterData _charaData, bool _canContinue, bool _isGoal)
		{
			if (m_uiConditionIcon != null) {
				m_uiConditionIcon.SetCondition(_charaData.condition);
			}

			if (m_uiEventConditionIcon != null) {
				m_uiEventConditionIcon.SetCondition(_charaData.eventCondition);
			}

			if (m_animDecideAbs != null) {
				int animIdx = 0;
				// Either condition picks animation index 1 for the decide button; otherwise it
				// uses index 0.
				if (_charaData.isApraxiaCondition || _isGoal) {
					// 失語症、達成なら治療アニメ
					animIdx = 1;
				}

				m_animDecideAbs.StartSiblingAnimGoStop(animIdx, animIdx);
			}

			// Only parts of type `Continue` are changed. A blocked part gets the impossible-touch
			// state, and an allowed one is forced back to idle. `m_btnPartsList` must be assigned,
			// since it is read without a null check.
			for (int i = 0; i < m_btnPartsList.Count; i++) {
				var parts = m_btnPartsList[i];
				if (parts.partsType == TrnRetViewBtnParts.PartsType.Continue) {
					if (_canContinue == false) {
						parts.SetImpossibleTouch();
					} else {
						parts.ForceOffIdle();
					}

					parts.SetEnableTouch(_canContinue);
				}
			}
		}

		/// <summary>
		/// トレーニンを始める.
		/// </summary>
		public void StartTraining(CommonMenu2 _comMenu = null)
		{
			this.StartCoroutine(Co_StartTraining(_comMenu));
		}

		/// <summary>
		/// トレーニンを始める.
		/// </summary>
		IEnumerator Co_StartTraining(CommonMenu2 _comMenu)
		{
			// From here until the end of the coroutine, `Update` watches for taps that skip.
			m_isPlayingTraining = true;
			m_isSkipDemo = false;
			m_animInOutAbs.StartSiblingAnimIn();
			// A tap during the intro makes this wait end at once; the flag is still set when the
			// talk event starts and ends it right away.
			yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

			// トレーニング演出
			yield return StartCoroutine(Co_TrainingDemo());
			// The flag is cleared again, so a tap that skipped the talk event does not also skip
			// the result animations; they need a new tap.
			m_isSkipDemo = false;

			GameSound.StopBGM(0.0f);
			// 成功、大成功はファンファーレを変える
			int jingleID = (1 < (int)m_successType) ? 1001 : 1000;
			GameSound.PlayJingle(jingleID);

			// 結果ボイス
			int voiceID = 119;
			// High and VeryHigh share voice 118; a type not listed here keeps the starting value
			// 119.
			switch (m_successType) {
				case TrainingSuccessType.VeryHigh:
					voiceID = 118;
					break;
				case TrainingSuccessType.High:
					voiceID = 118;
					break;
				case TrainingSuccessType.Normal:
					voiceID = 119;
					break;
				case TrainingSuccessType.Failure:
					voiceID = 120;
					break;
			}
			MenuSerifDatabase.PlayMenuVoice(m_trainingCharaID, voiceID);

			// 成否表示
			var animResultAbs = m_animResultAbs[(int)m_successType];

			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

			animResultAbs.StartSiblingAnimGoStop("go_in", "st_out");
			yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));
			yield return StartCoroutine(Co_WaitAnim(animResultAbs));


			// 成否表示が終わるまで待つ.
			m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_stop_02");
			yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

			// Waits for the jingle to finish or for a tap, then stops it in either case before the
			// BGM restarts.
			while (!m_isSkipDemo && GameSound.IsPlayingJingle()) {
				yield return null;
			}
			GameSound.StopJingle();

			PlayBGM();

			// 目標ならポップからの結晶演出.
			if (m_isGoal) {
				// ポップ出現演出.
				m_isSkipDemo = false;  // 歯を食いしばってるポップが出てるときはスキップしない.
				// The wait ends after `m_waitAppearCrystal` seconds of accumulated frame time, 2
				// by default, or earlier on a tap. The flag was cleared just above, so only a tap
				// made during this wait counts.
				float delta = 0.0f;
				while (m_isSkipDemo == false && delta < m_waitAppearCrystal) {
					yield return null;

					delta += TimeWrapper.deltaTime;
				}

				MenuSerifDatabase.PlayMenuVoice(m_trainingCharaID, 121);

				m_animInOutAbs.StartSiblingAnimGoStop("go_in_04", "st_in_04");
				m_animGoalAbs.StartSiblingAnimGoStop("go_in", "st_out");

				yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

				// 加算結果値
				int resultPower = m_uiTrainingStatus.power + m_resultData.retGainedPower;
				int resultPhysical = m_uiTrainingStatus.physical + m_resultData.retGainedPhysical;
				int resultMental = m_uiTrainingStatus.mental + m_resultData.retGainedMental;
				int resultGirlPower = m_uiTrainingStatus.girlPower + m_resultData.retGainedGirlPower;

				// キャラ上昇値
				if (m_uiTrainingStatus != null) {
					// 増減値
					m_uiTrainingStatus.isVisibleAddParam = false;  // 増減値非表示中
					m_uiTrainingStatus.power = resultPower;
					m_uiTrainingStatus.physical = resultPhysical;
					m_uiTrainingStatus.mental = resultMental;
					m_uiTrainingStatus.girlPower = resultGirlPower;

					m_uiTrainingStatus.UpdateDisplay();
				}

				// 値がふえてく演出.
				m_animInOutAbs.StartSiblingAnimGoStop("go_in_07", "go_in_06");

				yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

				m_animInOutAbs.StartSiblingAnimGoStop("go_in_06", "st_in_06");

				// 加算値
				if (m_uiTrainingStatus != null) {
					var vfa = m_animInOutAbs.FrameAnimation;
					if (vfa.LabelDic.ContainsKey("go_in_06") && vfa.LabelDic.ContainsKey("st_in_06")) {
						float animFrameStart = vfa.LabelDic["go_in_06"].Time;
						float animFrameEnd = vfa.LabelDic["st_in_06"].Time;
						// The rate is 1 when `AnimCount` equals the `go_in_06` time and 0 when it
						// equals the `st_in_06` time. For example, with start 100, end 160 and
						// `AnimCount` 130, the rate is 1 - 30/60 = 0.5, so a total power of 135
						// shows as 67 after the int cast. Values below 0 are clamped.
						while (m_isSkipDemo == false && m_animInOutAbs.IsPlaying()) {
							// 残りフレームから進行率をだす
							float rate = 1.0f - ((vfa.AnimCount - animFrameStart) / (animFrameEnd - animFrameStart));
							if (rate < 0.0f) {
								rate = 0.0f;
							}

							m_uiTrainingStatus.isVisibleAddParam = false;  // 増減値非表示中
							m_uiTrainingStatus.power = (int)(resultPower * rate);
							m_uiTrainingStatus.physical = (int)(resultPhysical * rate);
							m_uiTrainingStatus.mental = (int)(resultMental * rate);
							m_uiTrainingStatus.girlPower = (int)(resultGirlPower * rate);

							m_uiTrainingStatus.UpdateDisplay();

							yield return null;
						}
					}
				}

				// 上昇値表示が終わるまで待つ.
				yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

				// メニュー左右UIを出しはじめる
				if (_comMenu != null) {
					_comMenu.slideMgr.Appear(null);
				}

				// スキルがあるか.
				bool isExistSkill = false;
				if (m_resultData != null && m_resultData.retCrystalData != null) {
					// A skill counts as present only when the result has crystal data with a skill
					// ID above 0.
					isExistSkill = (0 < m_resultData.retCrystalData.skillID);
				}

				m_animInOutAbs.StartSiblingAnimGoStop("go_in_05", "st_stop_05");
				if (isExistSkill) {
					// スキルがあるならスキル演出再生
					m_animSkillAbs.StartSiblingAnimGoStop("go_in_05", "st_in_05");
					yield return StartCoroutine(Co_WaitAnim(m_animSkillAbs));
				}

				yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

				// スキップしていて完了したらそのまま
				if (m_isSkipDemo) {
					// After a skip the main animation is placed straight on its final `st_stop_05`
					// frame, so the screen matches an unskipped run.
					m_animInOutAbs.StartSiblingAnimGoStop("st_stop_05", "st_stop_05");
				}

				if (isExistSkill) {
					// スキルがあるならスキルループ演出
					m_animSkillAbs.StartSiblingAnimLoop("logo_05", "loen_05");
				}
			} else {
				// メニュー左右UIを出しはじめる
				if (_comMenu != null) {
					_comMenu.slideMgr.Appear(null);
				}

				// 非目標達成はポップ表示まで演出.
				m_animInOutAbs.StartSiblingAnimGoStop("go_in_03", "st_stop_03");
				yield return StartCoroutine(Co_WaitAnim(m_animInOutAbs));

				if (m_isSkipDemo) {
					// As in the goal branch, a skip jumps to the final `st_stop_03` frame.
					m_animInOutAbs.StartSiblingAnimGoStop("st_stop_03", "st_stop_03");
				}
			}

			// Cleared only when the whole sequence has finished, so `Update` stops watching for
			// taps only then.
			m_isPlayingTraining = false;
		}

		/// <summary>
		/// トレーニング演出待ち.
		/// </summary>
		IEnumerator Co_TrainingDemo()
		{
			m_isSkipDemo = false;

			var talkMgr = DyScene.Instance.TalkManager;
			talkMgr.StartShortEvent();
			// A tap ends this loop early. The event is then asked to skip, and the final loop
			// still waits until the talk manager leaves the event.
			while (m_isSkipDemo == false && talkMgr.IsInShortEvent) {
				yield return null;
			}

			// スキップできたときはスキップ完了を待つ.
			if (m_isSkipDemo && talkMgr.IsInShortEvent) {
				talkMgr.SkipShortEvent();
			}

			// スキップ完了を待つ.
			while (talkMgr.IsInShortEvent) {
				yield return null;
			}
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// The exit labels match the state the sequence ended in: `_05` after the goal branch
			// and `_03` otherwise.
			if (m_isGoal) {
				m_animInOutAbs.StartSiblingAnimGoStop("go_out_05", "st_out_05");
			} else {
				m_animInOutAbs.StartSiblingAnimGoStop("go_out_03", "st_out_03");
			}

			// Unlike `Co_WaitAnim`, this wait ignores the skip flag, so the exit always plays to
			// its end.
			while (m_animInOutAbs.IsPlaying()) {
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>スキップされるまで演出の終了を待つコルーチン.</summary>
		IEnumerator Co_WaitAnim(AbsoluteLayout _abs)
		{
			// Returns at once whenever the skip flag is set, so after a tap every later wait ends
			// until the flag is cleared.
			while (m_isSkipDemo == false && _abs.IsPlaying()) {
				yield return null;
			}
		}

		void PlayBGM()
		{
			int bgmID = (m_supportItemID == 5000002) ? 1005 : 1005;
			GameSound.PlayBGM(bgmID, true);
		}

		#endregion
		//=========================================================
		#region コールバック

		/// <summary>
		/// 支援アイテム押下コールバック.
		/// </summary>
		public void OnClick_SupportItem(int _itemID)
		{
			if (onClickSupportItem != null) {
				onClickSupportItem(_itemID);
			}
		}

		public void OnClick_SupportItemGuide()
		{
			if (onClickSupportItemGuide != null) {
				onClickSupportItemGuide();
			}
		}

		/// <summary>
		/// 支援アイテム画像押下コールバック.
		/// </summary>
		public void OnClick_SupportItemCostume()
		{
			// Only toggles the value exposed through `IsValidItemCostume`; nothing here passes the
			// new value on to the support view.
			IsValidItemCostume = !IsValidItemCostume;
		}

		public void OnClick_Exit()
		{
			if (onClickExit != null) {
				onClickExit();
			}
		}

		public void OnClick_OK()
		{
			if (onClickOK != null) {
				onClickOK();
			}
		}

		public void OnClick_Continue()
		{
			if (onClickContinue != null) {
				onClickContinue();
			}
		}

		public void OnClick_Cure()
		{
			if (onClickCure != null) {
				onClickCure();
			}
		}

		public void OnClick_Crystal()
		{
			if (onClickCrystal != null) {
				onClickCrystal();
			}
		}

		#endregion

	}
}
