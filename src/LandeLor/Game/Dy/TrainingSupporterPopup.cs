/*
 * Shows a popup for choosing a support character for a training and reports the choice. A caller
 * fills `config` with the training character, the candidate list, the current support ID, the
 * training ID and an optional click callback, and then opens the window. `Co_Open` sets the view
 * up on first use and drops the training character from a copy of the candidates. It then filters
 * and sorts that copy with the school database keys and hands it to the view before running the
 * appear transitions. Tapping a character stores its ID in `selectCharacterID`, calls
 * `config.onClickChara` with this popup and closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// トレーニングサポーター選択ポップ.
	/// </summary>
	public class TrainingSupporterPopup : WindowBase {

		//=========================================================
		#region クラス

		/// <summary>
		/// パラメーター.
		/// </summary>
		public class ConfigStatus {
			/// <summary>トレーニングを行うキャラ.</summary>
			public CharacterData trainingCharaData = null;
			/// <summary>サポートになりうるキャラリスト.</summary>
			public List<CharacterData> charaDataList = null;
			/// <summary>現在選択中のキャラID.</summary>
			public int supportCharaID = -1;
			/// <summary>トレーニングID.</summary>
			public int trainingID = -1;

			/// <summary>
			/// Goes through `Clear` so a new instance starts with the same -1 and null defaults
			/// that a reset gives.
			/// </summary>
			public ConfigStatus() {
				Clear();
			}

			/// <summary>中身を空にする.</summary>
			public void Clear() {
				trainingCharaData = null;
				supportCharaID = -1;
				trainingID = -1;
				charaDataList = null;
				// The callback is reset with the data, so a cleared config never reports a
				// selection to an earlier caller.
				onClickChara = null;
			}

			/// <summary>
			/// Receives the popup itself, so the handler reads the chosen ID from
			/// `selectCharacterID`; it runs before the popup closes.
			/// </summary>
			public Action<TrainingSupporterPopup> onClickChara { get; set; }
		}

		#endregion
		//=========================================================
		#region フィールド(シリアライズ)

		[UnityEngine.SerializeField] TrnSprtPopView m_myView = null;

		#endregion
		//=========================================================
		#region フィールド.

		List<CharacterData> m_charaDataList = new List<CharacterData>();
		/// <summary>
		/// Holds the filtered and sorted candidates that the view actually shows; `m_charaDataList`
		/// is only the working copy without the training character.
		/// </summary>
		List<CharacterData> m_fsCharaDataList = new List<CharacterData>();

		/// <summary>
		/// Kept for the popup's whole lifetime and read on each open, so callers change its fields
		/// in place rather than replace it.
		/// </summary>
		ConfigStatus m_config = new ConfigStatus();

		#endregion
		//=========================================================
		#region WindowBase.

		/// <summary>
		/// レイアウトからの初期化.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			// Lets the base window close on a touch outside its area; `CallbackTouch` skips the
			// base handling while a tutorial runs.
			isCloseOutOfRange = true;

			return true;
		}

		#endregion
		//=========================================================
		#region パブリックメンバ.

		/// <summary>
		/// 現在のパラメーター.
		/// </summary>
		public ConfigStatus config { get { return m_config; } }

		/// <summary>
		/// トレーニングを行うキャラクターを設定する。
		/// </summary>
		public void SetTrainingCharacterData(CharacterData _data) {
			// Goes straight to the view; `Co_Open` later overwrites it with
			// `config.trainingCharaData`, so a value set here lasts only until the next open.
			m_myView.SetTrainingCharacterData(_data);
		}

		/// <summary>
		/// サポートになりうるキャラクターリストを設定する。
		/// </summary>
		public void SetCharacterDataList(List<CharacterData> _dataList) {
			// Also overwritten on open by the filtered list built from `config.charaDataList`.
			m_myView.SetCharacterData(_dataList);
		}

		#endregion
		//=========================================================
		#region プロパティ.

		/// <summary>
		/// 選んだキャラID.
		/// </summary>
		public int selectCharacterID {
			// Starts each open as `config.supportCharaID` and changes only when a character is
			// tapped, so it still holds that starting ID if the popup closes another way.
			get; private set;
		}

		#endregion
		//=========================================================
		#region WindowBaseイベント

		/// <summary>
		/// 開く処理.
		/// </summary>
		protected override IEnumerator Co_Open() {
			// 初期化
			if (m_myView.isReady == false) {
				// Setup and the hookup of the select callback run only while the view is not
				// ready, so they happen once across repeated opens; `Restart` runs on every open.
				m_myView.Setup(null);
				while (m_myView.isReady == false) {
					yield return null;
				}

				m_myView.onClickSelect = OnClick_Chara;
			}

			m_myView.Restart();
			while (m_myView.doRefreshing) {
				yield return null;
			}


			// 現在トレーニング中のキャラを除いた、サポート可能キャラのみを対象とする.
			int trainingCharaID = -1;
			if (config.trainingCharaData != null) {
				// If there is no training character the ID stays -1, and the removal loop below
				// removes only a candidate whose ID is -1.
				trainingCharaID = config.trainingCharaData.id;
			}
			// Seeds the result with the current support ID, so a caller reading it after the popup
			// closes without a tap gets the previous choice.
			selectCharacterID = config.supportCharaID;

			m_charaDataList.Clear();
			m_fsCharaDataList.Clear();

			// `charaDataList` must be set before the popup opens, because `List.AddRange` throws
			// on a null collection.
			m_charaDataList.AddRange(config.charaDataList);
			for (int i = 0; i < m_charaDataList.Count; i++) {
				if (m_charaDataList[i].id == trainingCharaID) {
					m_charaDataList.RemoveAt(i);
					// Stops after the first match, so only one entry with the training character's
					// ID is removed; any duplicates stay in the list.
					break;
				}
			}

			var sdb = SingletonBehaviour<Database>.Instance.school;
			// The trimmed list is the input and the cleared `m_fsCharaDataList` is the output,
			// both driven by the school database's stored filter and sort settings.
			DataUtility.FilterDataList(sdb.charaFilterKey, m_charaDataList, m_fsCharaDataList);
			DataUtility.SortDataList(sdb.charaSortKey, sdb.charaSortOrder, m_fsCharaDataList);

            if (TutorialManager.IsValid)
            {
                // During a tutorial this pass runs after the normal sort to move the character
                // whose ID is 1 ahead. The comparison returns -1 only when the left item has ID 1,
                // and treats every other pair as equal.
                m_fsCharaDataList.Sort(delegate(CharacterData _x, CharacterData _y)
                {
                    if (_x != _y)
                    {
                        if (_x.id == 1)
                        {
                            return -1;
                        }
                    }
                    return 0;
                });
            }


			// The view gets every value before `Rebuild`, and the support ID lets it mark the
			// character that is selected now.
			m_myView.SetTrainingID(config.trainingID);
			m_myView.SetTrainingCharacterData(config.trainingCharaData);
			m_myView.SetSupportCharacterID(config.supportCharaID);
			m_myView.SetCharacterData(m_fsCharaDataList);

			// リビルド.
			m_myView.Rebuild();

			// リビルド完了間
			while (m_myView.isRefreshing_) {
				yield return null;
			}

			// 出現演出.
			m_myView.AppearMain();
			// The main part appears fully before the sub part starts; `Co_Close` runs these steps
			// in the reverse order.
			while (m_myView.isPlayTransition) {
				yield return null;
			}
			m_myView.AppearSub();
			while (m_myView.isPlayTransition) {
				yield return null;
			}
		}

		/// <summary>
		/// 閉じる処理.
		/// </summary>
		protected override IEnumerator Co_Close() {
			// 消える演出.
			m_myView.LeaveSub();
			while (m_myView.isPlayTransition) {
				yield return null;
			}
			m_myView.LeaveMain();
			while (m_myView.isPlayTransition) {
				yield return null;
			}

			// The view is cleared on every close, but it stays set up, so the next `Co_Open` only
			// restarts it.
			m_myView.Clear();
			while (m_myView.doRefreshing) {
				yield return null;
			}
		}


		#endregion
		//=========================================================
		#region コールバック

		/// <summary>
		/// 選択したか.
		/// </summary>
		public void OnClick_Chara(int _id) {
			// The ID is stored before the callback runs, so the callback sees the new value.
			selectCharacterID = _id;
			if (config.onClickChara != null) {
				config.onClickChara(this);
			}

			// Closes after every tap, whether or not a callback is set.
			CloseOwn();
		}

		/// <summary>
		/// CallbackTouch.
		/// </summary>
		public override void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, List<UnityEngine.GameObject> _results) {
			// チュートリアル中は、画面外押下での戻るを無効にする.
			if (TutorialManager.IsValid) {
				// Returning here skips all of the base touch handling, including any close on an
				// outside tap, for as long as the tutorial is active.
				return;
			}
			base.CallbackTouch(_state, _touchInfo, _results);
		}
		#endregion
	}
}
