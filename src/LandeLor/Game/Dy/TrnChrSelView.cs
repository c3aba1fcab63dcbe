/*
 * Runs the training character-select screen: a horizontally scrolled list of characters plus a
 * detail panel that can show the selected character's 3D model. The owner passes in a full list,
 * used to look characters up by id, and a filtered and sorted list, which backs the scroll items.
 * Rebuild sizes the scroll to the filtered list and requests a refresh. SelectCharacter updates
 * the highlight and the detail panel right away, then sets a flag that Update turns into one
 * RefreshAll on a later frame. RefreshAll cancels pending texture and model loads, restyles the
 * visible items, then loads the selected model and unloads the rest. Clicks only reach the owner
 * through the callback properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// TrnChrSelView
	// トレーニングのキャラ選択画面
	public class TrnChrSelView : UIObject
	{
		// UI set by inspector
		[SerializeField]
		UnlimitedScroll m_scroll = null;
		[SerializeField]
		TrnChrSelCharaListItem m_uiSelectChara = null;
		[SerializeField]
		FilterSortButton m_filterSortBtn = null;
		[SerializeField]
		RawImageEx m_message = null;
		[SerializeField]
		List<TrnChrSelViewBtnParts> m_btnPartsList = null;

		// UI
		AbsoluteLayout m_absSuccessRateUp = null;

		// others
		List<CharacterData> m_charaDataList = new List<CharacterData>();
		/// <summary>
		/// Backs the scroll: OnUpdateItem reads it by data index and the content width is scaled by
		/// its count. m_charaDataList is only searched by id.
		/// </summary>
		List<CharacterData> m_fsCharaDataList = new List<CharacterData>();

		// AllRefresh
		IEnumerator m_workAllRefresh = null;
		/// <summary>
		/// Handles to the running refresh steps, so RefreshAll and ForceKillLoadModelTask can stop
		/// them. They are set back to null when a step finishes.
		/// </summary>
		IEnumerator m_workRefreshUI = null;
		IEnumerator m_workRefreshModel = null;

		/// <summary>
		/// Set by Co_Rebuild and SelectCharacter and consumed in Update, so several requests in one
		/// frame lead to a single RefreshAll.
		/// </summary>
		bool m_doRefresh = false;

		// Callback
		public Action<int> onClickSelect { get; set; }	// キャラ選択
		public Action<int> onClickCure { get; set; }    // キャラ治療
		public Action onClickDecide { get; set; }		// 決定ボタン.
		public Action onClickFilterSort { get; set; }   // FilterSortボタン.

		// 選択中のキャラクタID
		public int selectedCharacterID { get; private set; }

		// Method
		protected override void Update()
		{
			base.Update();

			// Clearing the flag after RefreshAll means a request made during this frame's work
			// waits for the next Update.
			if (m_doRefresh)
			{
				RefreshAll();

				m_doRefresh = false;
			}
		}

		// UIObject
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Fills a field from the base class with the root element of this screen.
			m_animInOutAbs = layout.FindViewByExId("root_1_chara_select_chara") as AbsoluteLayout;
			m_absSuccessRateUp = layout.FindViewByExId("tra_sel_ic_bonus_img") as AbsoluteLayout;

			// The bonus icon stays hidden until Co_Rebuild checks whether the campaign is running.
			if (m_absSuccessRateUp != null)
			{
				m_absSuccessRateUp.enabled = false;
			}

			TexUVData uvData = uvMan.GetUVData("chara_select_guide_01");
			// m_message has no null check here, so it must be assigned in the inspector.
			m_message.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);

			return true;
		}

		/// <summary>
		/// Returns the screen to having no selection and the decide button disabled.
		/// SubRefreshCount runs only if this coroutine runs to its end.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(Co_CommonButton());
			yield return StartCoroutine(Co_SetupSelectCharacter());

			// 選択中のキャラをクリア
			selectedCharacterID = -1;

			// Shrinking the content to zero shows no items until the next Rebuild. An
			// uninitialised scroll is skipped here because Co_Rebuild initialises it.
			if (m_scroll.isInitialized)
			{
				m_scroll.UpdateContentSize(Vector2.zero);
				m_scroll.ResetPosition();
			}

			if (m_absSuccessRateUp != null)
			{
				m_absSuccessRateUp.enabled = false;
			}

			// 3Dモデルない前提
			m_uiSelectChara.modelCamera.gameObject.SetActive(false);
			m_uiSelectChara.modelImage.enabled = false;

			// キャラ情報
			m_uiSelectChara.characterData = null;
			m_uiSelectChara.UpdateDisplay();

			// 左右矢印ボタン
			UpdateArrowButton(false, false);

			// 決定ボタンを非活性にしておく
			SetImpossibleDecideButton(true);

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Stopping the refresh work first keeps a running model refresh from touching the
			// panel while it is cleared.
			ForceKillLoadModelTask();
			m_uiSelectChara.Clear();

			while (m_uiSelectChara.doRefreshing)
			{
				yield return null;
			}

			SubRefreshCount();
		}

		public void ForceKillLoadModelTask()
		{
			// Clearing the flag first stops the next Update from starting a new refresh right
			// after these coroutines are killed.
			m_doRefresh = false;

			if (m_workAllRefresh != null)
			{
				StopCoroutine(m_workAllRefresh);
				m_workAllRefresh = null;
			}

			if (m_workRefreshUI != null)
			{
				StopCoroutine(m_workRefreshUI);
				m_workRefreshUI = null;
			}

			if (m_workRefreshModel != null)
			{
				StopCoroutine(m_workRefreshModel);
				m_workRefreshModel = null;
			}
		}

		// Co_Restart
		IEnumerator Co_CommonButton()
		{
			if (m_filterSortBtn != null)
			{
				m_filterSortBtn.onClick = OnClick_FilterSort;
			}

			yield break;
		}

		// Co_Restart
		IEnumerator Co_SetupSelectCharacter()
		{
			// Order matters: wait for isReady, call Restart, then wait for doRefreshing to end
			// before hooking the cure callback.
			m_uiSelectChara.Setup(null);

			while (m_uiSelectChara.isReady == false)
			{
				yield return null;
			}

			m_uiSelectChara.Restart();

			while (m_uiSelectChara.doRefreshing)
			{
				yield return null;
			}

			m_uiSelectChara.onClickCure = OnClick_Cure;

			// 3Dモデルない前提
			m_uiSelectChara.modelCamera.gameObject.SetActive(false);
			m_uiSelectChara.modelImage.enabled = false;
		}

		// Main

		// キャラ情報をセット
		public void SetCharacterData(List<CharacterData> _charaDataList)
		{
			// Copies the entries into the view's own list, so later changes to the caller's list
			// are not seen until this is called again.
			m_charaDataList.Clear();
			m_charaDataList.AddRange(_charaDataList);
		}

		// フィルタ済みキャラ情報をセット
		public void SetFilterSortCharacterData(List<CharacterData> _charaDataList)
		{
			// Call this before Rebuild or Refresh(true), because both size the scroll from this
			// list.
			m_fsCharaDataList.Clear();
			m_fsCharaDataList.AddRange(_charaDataList);
		}

		// フィルタキー
		public void SetFilterSortKey(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			if (m_filterSortBtn != null)
			{
				m_filterSortBtn.SetupKey(_sortKey, _sortOrder);
			}
		}

		// 画面を作りなおす
		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		// 画面を作りなおす
		IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// 選択中のキャラをクリア
			selectedCharacterID = -1;

			if (m_absSuccessRateUp != null)
			{
				// The bonus icon is shown and its animation looped only while the success-rate
				// campaign is running.
				m_absSuccessRateUp.enabled = SingletonBehaviour<Database>.Instance.school.IsWithinEventCampaign(Net.NetEventCampaignData.CampaignType.TrainingSuccessRateUp);

				if (m_absSuccessRateUp.enabled == true)
				{
					m_absSuccessRateUp.StartSiblingAnimLoop("lo_");
				}
			}

			// The scroll is initialised lazily on the first rebuild. Co_Restart depends on this
			// when it skips its reset.
			if (m_scroll.isInitialized == false)
			{
				// スクロールを初期化
				yield return StartCoroutine(m_scroll.Co_Initialize());
			}

			// スクロールをリセット
			m_scroll.ResetPosition();

			Vector2 size = m_scroll.GetItemSize();
			// Content width is item width times the filtered count. For example, 200 × 12
			// characters gives 2400.
			size.x = size.x * m_fsCharaDataList.Count;
			m_scroll.UpdateContentSize(size);

			UpdateArrowButton(false, false);

			// リフレッシュ要求を出す
			m_doRefresh = true;

			// The refresh requested just above runs from Update, not inside this coroutine.
			isRefreshing_ = false;
		}

		// 再描画
		public void Refresh(bool _isReset)
		{
			StartCoroutine(Co_Refresh(_isReset));
		}

		// 再描画
		IEnumerator Co_Refresh(bool _isReset)
		{
			isRefreshing_ = true;

			m_uiSelectChara.UpdateDisplay();

			// True rebuilds the scroll geometry from the filtered list. False only redraws the
			// items already in place.
			if (_isReset == true)
			{
				// スクロールをリセット
				m_scroll.ResetPosition();

				Vector2 size = m_scroll.GetItemSize();
				size.x = size.x * m_fsCharaDataList.Count;
				m_scroll.UpdateContentSize(size);
			}
			else
			{
				// 現在の状態を再表示
				m_scroll.ForceCallUpdate();
			}

			isRefreshing_ = false;

			yield break;
		}

		// モデルやUIをリフレッシュ
		void RefreshAll()
		{
			// When the outer coroutine is stopped part way, the step it was waiting on keeps its
			// handle, so that step is stopped as well.
			if (m_workAllRefresh != null)
			{
				StopCoroutine(m_workAllRefresh);
			}

			if (m_workRefreshUI != null)
			{
				StopCoroutine(m_workRefreshUI);
				m_workRefreshUI = null;
			}

			if (m_workRefreshModel != null)
			{
				StopCoroutine(m_workRefreshModel);
				m_workRefreshModel = null;
			}

			m_workAllRefresh = Co_RefreshAll();
			StartCoroutine(m_workAllRefresh);
		}

		// Co_RefreshAll
		IEnumerator Co_RefreshAll()
		{
			// Cancels texture downloads and model loads, then waits for the cancel to finish. Only
			// after that does it update the UI and the model, one after the other.
			var playerMgr = DyScene.Instance.PlayerManager;
			var texLoader = SingletonBehaviour<TextureLoader>.Instance;

			// 実行中のイメージダウンロードタスクを中断
			texLoader.Cancel();

			// 読み込んでいるモデルをキャンセル & break
			playerMgr.LoadCancel();

			// KILLするまで待つ
			while (playerMgr.IsCanceling)
			{
				yield return null;
			}

			// UI更新
			m_workRefreshUI = Co_RefreshUI();
			// Each handle is stored while its step runs and cleared afterwards, so a later
			// RefreshAll stops only work that is still live.
			yield return StartCoroutine(m_workRefreshUI);
			m_workRefreshUI = null;

			// モデル更新
			m_workRefreshModel = Co_RefreshModel();
			yield return StartCoroutine(m_workRefreshModel);
			m_workRefreshModel = null;

			m_workAllRefresh = null;
		}

		// Co_RefreshAll
		IEnumerator Co_RefreshUI()
		{
			// Only active pooled items hold data, because OnUpdateItem deactivates slots past the
			// end of the list.
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf == true)
				{
					CmnCharaListItem item = go.GetComponent<CmnCharaListItem>();
					SetupCharacterItem(item, item.characterData);
				}
			}

			yield break;
		}

		// モデルリフレッシュ
		IEnumerator Co_RefreshModel()
		{
			var playerMgr = DyScene.Instance.PlayerManager;

			// モデルリフレッシュ
			m_uiSelectChara.modelCamera.gameObject.SetActive(false);
			m_uiSelectChara.modelImage.enabled = false;

			// Holds at most one id: the selection, or nothing when the id is -1.
			List<int> loadCharaList = new List<int>();
			if (selectedCharacterID != -1)
			{
				loadCharaList.Add(selectedCharacterID);
			}

			// With no selection the load is skipped, and UnloadWithOut is called with an empty
			// list.
			if (0 < loadCharaList.Count)
			{
				m_uiSelectChara.isEnableLoading = true;
				playerMgr.Load(loadCharaList, 6, -1);

				while (playerMgr.IsLoading)
				{
					yield return null;
				}
			}

			// 選択中のキャラ以外を削除
			playerMgr.UnloadWithOut(loadCharaList);

			if (selectedCharacterID != -1)
			{
				var sdb = SingletonBehaviour<Database>.Instance.school;

				// If no player script is returned, the model stays hidden and the panel keeps its
				// loading state.
				DyPlayer dyPlayer = playerMgr.GetPlayerScript(selectedCharacterID);
				if (dyPlayer != null)
				{
					m_uiSelectChara.isEnableLoading = false;

					m_uiSelectChara.modelImage.enabled = true;
					var modelCam = m_uiSelectChara.modelCamera;
					modelCam.gameObject.SetActive(true);
					// The camera and model are placed from values in the school database.
					modelCam.transform.localPosition = sdb.trainingModelCamPosition;
					modelCam.transform.localRotation = Quaternion.Euler(sdb.trainingModelCamRotation);
					modelCam.fieldOfView = sdb.trainingModelCamFov;

					dyPlayer.SetActive(true);
					dyPlayer.transform.localPosition = sdb.trainingModelPosition;
					dyPlayer.transform.localRotation = Quaternion.Euler(sdb.trainingModelRotation);
					// The id is formatted as two digits. For example, id 7 plays "jump_07".
					dyPlayer.SetMotion($"jump_{selectedCharacterID:D2}", 0.1f, true, 0.0f);

					// VOICEをトレーニング中にキャラ選択した時に再生する
					MenuSerifDatabase.PlayMenuVoice(selectedCharacterID, 113);
				}
			}

			yield break;
		}

		// リストの能力表示状態を更新
		public void RefreshListDispParam(DyConst.ParamDispMode mode)
		{
			// SetupCharacterItem sets showMode back to Condition, so the mode chosen here lasts
			// only until an item is set up again.
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf == true)
				{
					TrnChrSelCharaListItem item = go.GetComponent<TrnChrSelCharaListItem>();
					item.showMode = mode;
					item.UpdateDisplay();
				}
			}
		}

		// キャラを選択
		public void SelectCharacter(int _charaID)
		{
			selectedCharacterID = _charaID;

			// Visible items are restyled at once so the highlight moves without waiting. The model
			// load is deferred through the refresh flag.
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf == true)
				{
					var item = go.GetComponent<CmnCharaListItem>();
					SetupCharacterItem(item, item.characterData);
				}
			}

			m_uiSelectChara.characterData = GetCharacterData(selectedCharacterID);
			m_uiSelectChara.UpdateDisplay();

			// リフレッシュ要求だけ出す
			m_doRefresh = true;
		}

		// キャラアイテムに情報をセット
		void SetupCharacterItem(CmnCharaListItem _item, CharacterData _data)
		{
			_item.useType = CmnCharaListItem.UseType.Normal;
			_item.showMode = DyConst.ParamDispMode.Condition;
			_item.characterData = _data;

			// The selected item is marked as the training target and made untouchable, so it
			// cannot be picked again. All others stay touchable.
			_item.selectType = (selectedCharacterID != _data.id) ? CmnCharaItem.SelectType.None : CmnCharaItem.SelectType.Select;
			_item.trainingType = (selectedCharacterID != _data.id) ? CmnCharaItem.TrainingTargetType.None : CmnCharaItem.TrainingTargetType.Training;

			_item.SetEnableTouch(selectedCharacterID != _data.id);

			_item.onClickCharacter = OnClick_Character;
			_item.onClickCure = OnClick_Cure;

			_item.UpdateDisplay();
		}

		// 決定ボタンを非活性にする
		public void SetImpossibleDecideButton(bool _isImp)
		{
			// Only the Decide parts change. Disabling shows the impossible-touch look, and
			// enabling forces the idle state before touch is turned back on.
			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				TrnChrSelViewBtnParts btn = m_btnPartsList[i];
				if (btn.partsType == TrnChrSelViewBtnParts.PartsType.Decide)
				{
					if (_isImp == true)
					{
						btn.SetImpossibleTouch();
					}
					else
					{
						btn.ForceOffIdle();
					}

					btn.SetEnableTouch(!_isImp);
				}
			}
		}

		// リストアイテムを更新
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// A slot is active only when dataIndex is inside the filtered list. For example, with
			// 5 entries, index 5 is hidden.
			go.SetActive((m_fsCharaDataList != null) && (0 <= dataIndex) && (dataIndex < m_fsCharaDataList.Count));

			if (go.activeSelf == true)
			{
				var charaData = m_fsCharaDataList[dataIndex];

				var chara = go.GetComponent<CmnCharaListItem>();
				SetupCharacterItem(chara, charaData);
			}
		}

		// 左右矢印ボタンを更新
		void UpdateArrowButton(bool _isEnablePrev, bool _isEnableNext)
		{
			// Parts of any other type, including Decide, are left unchanged.
			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				TrnChrSelViewBtnParts btn = m_btnPartsList[i];
				if (btn.partsType == TrnChrSelViewBtnParts.PartsType.LeftArrow)
				{
					btn.SetVisible(_isEnablePrev);
				}
				else if (btn.partsType == TrnChrSelViewBtnParts.PartsType.RightArrow)
				{
					btn.SetVisible(_isEnableNext);
				}
			}
		}


		// Util
		public CharacterData GetCharacterData(int _id)
		{
			return DyUtility.GetCharacterData(m_charaDataList, _id);
		}


		// -- UI --
		// Callback System
		public void OnClick_Character(int _charaID)
		{
			// The view never changes the selection itself. It only forwards the id, and does
			// nothing when no callback is set.
			if (onClickSelect != null)
			{
				onClickSelect(_charaID);
			}
		}

		public void OnClick_Cure(int _charaID)
		{
			if (onClickCure != null)
			{
				onClickCure(_charaID);
			}
		}

		public void OnClick_Decide()
		{
			if (onClickDecide != null)
			{
				onClickDecide();
			}
		}

		public void OnClick_ArrowLeft() { }

		public void OnClick_ArrowRight() { }
		public void OnClick_ParamSwitch(DyConst.ParamDispMode _mode)
		{
			// リストアイテムの能力表示状態を更新
			RefreshListDispParam(_mode);
		}

		/// <summary>
		/// Only the callback is invoked. The sort key and order from the button are not passed on.
		/// </summary>
		public void OnClick_FilterSort(DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			if (onClickFilterSort != null)
			{
				onClickFilterSort();
			}
		}
	}
}
