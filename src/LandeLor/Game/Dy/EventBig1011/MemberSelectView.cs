/*
 * Shows a scrolling list of characters in two modes, Patrol and Cure, and turns taps into
 * callbacks for the owning screen. The caller fills the data with SetCharacterData and
 * SetSelectMember, then calls Rebuild, which returns to Patrol and sizes the scroll content to one
 * item height per character. OnUpdateItem binds a scroll item to a character and reads its
 * selected state from the Patrol selection list or the Cure list, according to the current mode.
 * SwitchMode changes the message image and button states and empties the Cure list. The Select and
 * Unselect methods each edit one list and redraw any visible item showing that character.
 */
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1011 {
	public class MemberSelectView : UIObject {
		/// <summary>
		/// モード
		/// </summary>
		public enum Mode {
			Patrol,
			Cure,
		};

		/// <summary>
		/// These UV names are indexed by (int)Mode, so their order must follow the enum: index 0 is
		/// used for Patrol and index 1 for Cure. Adding a mode without adding a name here puts the
		/// message lookup out of range.
		/// </summary>
		private static List<string> MESSAGE_UV_NAME = new List<string>() {
			"member_list_msg",
			"member_list_msg_kaihuku",
		};

		[SerializeField]
		private UnlimitedScroll m_scroll;
		[SerializeField]
		private RawImageEx m_uiMessage;

		[SerializeField]
		private MemberSelectViewBtnParts m_btnGoSearch;		// お見舞いに行くボタン
		[SerializeField]
		private MemberSelectViewBtnParts m_btnCureMulti;    // 一括回復ボタン
		[SerializeField]
		private MemberSelectViewBtnParts m_btnCancelCureMulti;    // キャンセルボタン

		// 画面モード
		private Mode m_currentMode = Mode.Patrol;

		// メッセージUV.
		private Rect[] m_messageUVs;

		// メンバー情報.
		private List<CharacterData> m_charaDataList = new List<CharacterData>();

		// 選択したメンバーIDリスト.
		private List<int> m_selectList = new List<int>();
		// 回復させるメンバーIDリスト.
		private List<int> m_cureList = new List<int>();

		// メンバー選択画面コールバック.
		public Action<int> onClickChara { get; set; }
		// 個別回復ボタンコールバック.
		public Action<int> onClickCureSingle { get; set; }
		// 一括回復ボタンコールバック.
		public Action<int> onClickCureMulti { get; set; }
		// 戻るボタンコールバック.
		public Action onClickBack { get; set; }
		// お見舞いに行くボタンコールバック.
		public Action onClickGoSearch { get; set; }
		// 一括回復モードボタンコールバック.
		public Action onClickCureMultiMode { get; set; }
		// 一括回復キャンセルボタンコールバック.
		public Action onClickCancelCureMulti { get; set; }

		/// <summary>
		/// レイアウト情報から初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_member_list_list") as AbsoluteLayout;

			// メッセージのUV取得.
			m_messageUVs = new Rect[MESSAGE_UV_NAME.Count];
			// A name the UV manager does not know leaves a zero-size rectangle in its slot, so the
			// array still has one entry per name and the indexing in Co_Rebuild and SwitchMode
			// stays in range.
			for(int i = 0; i < m_messageUVs.Length; ++i) {
				TexUVData texUVData = uvMan.GetUVData(MESSAGE_UV_NAME[i]);
				if(texUVData != null) {
					m_messageUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
				} else {
					m_messageUVs[i] = new Rect(0.0f,0.0f,0.0f,0.0f);
				}
			}

			return true;
		}

		/// <summary>
		/// 再初期化
		/// </summary>
		public override IEnumerator Co_Restart() {
			// The refresh counter stays raised for the whole restart. The shared event background
			// is loaded and set as the canvas back only when no valid instance exists yet, and the
			// scroll is initialized after that.
			AddRefreshCount(); {
				if(!CommonBG.IsValid()) {
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1011CommonBG, (loadObj) => {
						CommonBG.Instance = loadObj.GetComponent<CommonBG>();
					}, true));
					TransitionManager.SetCanvasBack(CommonBG.Instance.gameObject);
				}

				yield return StartCoroutine(m_scroll.Co_Initialize());
			} SubRefreshCount();
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear() {
			AddRefreshCount(); {
				yield return StartCoroutine(m_scroll.Co_Clear());
			} SubRefreshCount();
		}

		#region Data
		/// <summary>
		/// 現在の画面モード
		/// </summary>
		public Mode currentMode {
			get { return m_currentMode; }
		}

		/// <summary>
		/// メンバー情報を設定.
		/// </summary>
		public void SetCharacterData(List<CharacterData> _dataLiat) {
			// The entries are copied into the view's own list, so later changes to the caller's
			// list do not reach the display. Null leaves the list empty.
			m_charaDataList.Clear();
			if(_dataLiat != null) {
				m_charaDataList.AddRange(_dataLiat);
			}
		}
		/// <summary>
		/// 選択中の巡回メンバーリストを設定.
		/// </summary>
		public void SetSelectMember(List<int> _dataList) {
			// Also copied. Null clears the Patrol selection.
			m_selectList.Clear();
			if(_dataList != null) {
				m_selectList.AddRange(_dataList);
			}
		}
		#endregion

		/// <summary>
		/// 再構築
		/// </summary>
		public void Rebuild() {
			StartCoroutine(Co_Rebuild());
		}
		/// <summary>
		/// 再構築
		/// </summary>
		private IEnumerator Co_Rebuild() {
			// Rebuild always starts in Patrol mode. The Cure list is not touched here; only
			// SwitchMode empties it.
			isRefreshing_ = true;		// 内部更新中の設定.

			m_currentMode = Mode.Patrol;

			// メッセージ
			if(m_uiMessage != null && m_messageUVs != null) {
				m_uiMessage.uvRect = m_messageUVs[(int)m_currentMode];
			}

			// 一括回復キャンセルボタンはCureのみ表示
			if(m_btnCancelCureMulti != null) {
				m_btnCancelCureMulti.SetVisible(m_currentMode == Mode.Cure);
			}
			// 一括回復ボタンの有効化
			SetValidCureMulti(m_currentMode == Mode.Patrol);

			// スクロール初期化.
			Vector2 size = m_scroll.GetItemSize();
			size.y *= m_charaDataList.Count;
			m_scroll.UpdateContentSize(size);

			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// 再表示
		/// </summary>
		public void Refresh() {
			// Unlike Rebuild, this leaves the mode, the lists and the content size as they are.
			m_scroll.ForceCallUpdate();
		}

		/// <summary>
		/// モード変更
		/// </summary>
		public void SwitchMode(Mode _mode) {
			m_currentMode = _mode;
			// The Cure list is emptied on every switch, in either direction, so each Cure session
			// starts with nothing picked. The Patrol selection is kept.
			m_cureList.Clear();

			// メッセージ
			if(m_uiMessage != null && m_messageUVs != null) {
				m_uiMessage.uvRect = m_messageUVs[(int)m_currentMode];
			}

			// 一括回復キャンセルボタンはCureのみ表示
			if(m_btnCancelCureMulti != null) {
				m_btnCancelCureMulti.SetVisible(m_currentMode == Mode.Cure);
			}
			// 一括回復ボタンの有効化
			SetValidCureMulti(m_currentMode == Mode.Patrol);

			// 全アイテム強制再表示
			m_scroll.ForceCallUpdate();
		}

		/// <summary>
		/// 選択したメンバー数を取得.
		/// </summary>
		public int selectMemberCount {
			get { return m_selectList.Count; }
		}
		/// <summary>
		/// 選択したメンバーIDを取得.
		/// </summary>
		public int GetSelectMember(int _index) {
			// Any index outside the list, negative ones included, returns -1 instead of throwing.
			if(0 <= _index && _index < m_selectList.Count) {
				return m_selectList[_index];
			}
			return -1;
		}

		/// <summary>
		/// 一括回復するメンバーリストを取得.
		/// </summary>
		public List<int> cureMemberList {
			// This returns the view's own list rather than a copy. Changes the caller makes alter
			// what OnUpdateItem shows as selected in Cure mode, and the next SwitchMode empties
			// the list.
			get { return m_cureList; }
		}

		/// <summary>
		/// 指定のメンバーIDが選択リストに含まれているか.
		/// </summary>
		public bool IsExistSelectMember(int _charaId) {
			return m_selectList.Contains(_charaId);
		}

		/// <summary>
		/// メンバーの選択状態をオン.
		/// </summary>
		public void SelectMember(int _id) {
			// A duplicate ID is ignored, so each ID appears at most once and the single Remove in
			// UnselectMember is enough to take it out.
			if(!m_selectList.Contains(_id)) {
				m_selectList.Add(_id);
			}

			// 表示更新.
			for(int i = 0; i < m_scroll.GetItemCount(); ++i) {
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeSelf) {
					MemberListItem item = go.GetComponent<MemberListItem>();
					if(item.characterID == _id) {
						item.isSelect = true;
						item.UpdateDisplay();
					}
				}
			}
		}
		/// <summary>
		/// メンバーの選択状態をオフ.
		/// </summary>
		public void UnselectMember(int _id) {
			// If the ID is not in the list, the list stays unchanged, but any matching visible
			// item is still redrawn as unselected.
			if(m_selectList.Contains(_id)) {
				m_selectList.Remove(_id);
			}

			// 表示更新.
			for(int i = 0; i < m_scroll.GetItemCount(); ++i) {
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeSelf) {
					MemberListItem item = go.GetComponent<MemberListItem>();
					if(item.characterID == _id) {
						item.isSelect = false;
						item.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// メンバーの選択状態をオン.
		/// </summary>
		public void SelectCureMember(int _id) {
			// Same as SelectMember, but this writes the Cure list, which OnUpdateItem reads only
			// in Cure mode. The flag on a matching visible item is set whatever the current mode.
			if(!m_cureList.Contains(_id)) {
				m_cureList.Add(_id);
			}

			// 表示更新.
			for(int i = 0; i < m_scroll.GetItemCount(); ++i) {
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeSelf) {
					MemberListItem item = go.GetComponent<MemberListItem>();
					if(item.characterID == _id) {
						item.isSelect = true;
						item.UpdateDisplay();
					}
				}
			}
		}
		/// <summary>
		/// メンバーの選択状態をオフ.
		/// </summary>
		public void UnselectCureMember(int _id) {
			// Mirror of SelectCureMember: the ID leaves the Cure list and any matching visible
			// item is drawn unselected.
			if(m_cureList.Contains(_id)) {
				m_cureList.Remove(_id);
			}

			// 表示更新.
			for(int i = 0; i < m_scroll.GetItemCount(); ++i) {
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeSelf) {
					MemberListItem item = go.GetComponent<MemberListItem>();
					if(item.characterID == _id) {
						item.isSelect = false;
						item.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// お見舞いボタン有効設定.
		/// </summary>
		public void SetValidGoSearch(bool _isValid) {
			// When enabled, the button is forced back to its off-idle state; when disabled, it is
			// shown as untouchable. In both cases the touch flag follows the argument, and a
			// missing button is skipped.
			if(m_btnGoSearch != null) {
				if(_isValid) {
					m_btnGoSearch.ForceOffIdle();
				} else {
					m_btnGoSearch.SetImpossibleTouch();
				}
				m_btnGoSearch.SetEnableTouch(_isValid);
			}
		}
		/// <summary>
		/// 一括回復有効設定.
		/// </summary>
		public void SetValidCureMulti(bool _isValid) {
			// Rebuild and SwitchMode pass true only in Patrol mode, so the bulk cure button cannot
			// be pressed while a Cure selection is open.
			if(m_btnCureMulti != null) {
				if(_isValid) {
					m_btnCureMulti.ForceOffIdle();
				} else {
					m_btnCureMulti.SetImpossibleTouch();
				}
				m_btnCureMulti.SetEnableTouch(_isValid);
			}
		}
		#region Callbacks
		/// <summary>
		/// リストの更新処理
		/// </summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go) {
			// The scroll can ask for indexes outside the data. Such items are deactivated and
			// skipped, so the list is read only with an index known to be in range. With 3
			// characters, index 3 or -1 gives an inactive item.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_charaDataList.Count);

			if(_go.activeSelf) {
				// メンバー情報.
				CharacterData characterData = m_charaDataList[_dataIndex];

				// 選択状態.
				bool isSelected = false;
				// Patrol mode reads the selection list and Cure mode reads the Cure list, so the
				// same character can show different states in the two modes.
				switch(currentMode) {
					case Mode.Patrol: isSelected = m_selectList.Contains(characterData.id); break;
					case Mode.Cure: isSelected = m_cureList.Contains(characterData.id); break;
				}

				// データに合わせて文字変更.
				MemberListItem item = _go.GetComponent<MemberListItem>();
				item.isSelect = isSelected;
				item.mode = currentMode;
				item.charaData = characterData;
				item.UpdateDisplay();
				// The handlers are reassigned on every update, so an item always reports to this
				// view whatever it showed before.
				item.onClickChara = OnClick_Chara;
				item.onClickCureSingle = OnClick_CureSingle;
				item.onClickCureMulti = OnClick_CureMulti;
			}
		}

		/// <summary>
		/// メンバー選択ボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_Chara(int _charaID) {
			// Each handler below calls its public callback only when one is set, so a tap with no
			// callback wired does nothing.
			if(onClickChara != null) {
				// イベント発行.
				onClickChara(_charaID);
			}
		}
		/// <summary>
		/// 個別回復ボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_CureSingle(int _charaID) {
			if(onClickCureSingle != null) {
				// イベント発行.
				onClickCureSingle(_charaID);
			}
		}
		/// <summary>
		/// 一括回復ボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_CureMulti(int _charaID) {
			if(onClickCureMulti != null) {
				// イベント発行.
				onClickCureMulti(_charaID);
			}
		}

		/// <summary>
		/// 戻るボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_Back() {
			if(onClickBack != null) {
				// イベント発行.
				onClickBack();
			}
		}

		/// <summary>
		/// お見舞いボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_GoSearch() {
			if(onClickGoSearch != null) {
				// イベント発行.
				onClickGoSearch();
			}
		}

		/// <summary>
		/// 一括回復ボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_CureMulti() {
			// This overload takes no ID and raises onClickCureMultiMode, for the bulk cure mode
			// button. The overload that takes a character ID raises onClickCureMulti instead.
			if(onClickCureMultiMode != null) {
				// イベント発行.
				onClickCureMultiMode();
			}
		}

		/// <summary>
		/// 一括回復キャンセルボタンコールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_CancelCureMulti() {
			if(onClickCancelCureMulti != null) {
				// イベント発行.
				onClickCancelCureMulti();
			}
		}
		#endregion
	}
}
