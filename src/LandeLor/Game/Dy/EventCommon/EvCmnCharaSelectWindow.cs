/*
 * Runs a modal character picker. OpenOnWindowManager opens it over the current screen, copies the
 * caller's list into a dictionary keyed by character ID, and sets a close callback that hands the
 * window back. Co_Open readies the view, resets the selection to -1, rebuilds the list and plays
 * the appear transition; Co_Close plays the leave transition and clears the list. A tap on a child
 * button reaches OnClick_Execute, which records the chosen ID, or -1 for cancel, and closes the
 * window. The close callback then reads SelectCharaId to get the result.
 */
namespace LandeLor.Game.Dy.EventCommon {
	using System.Collections;
	using System.Collections.Generic;
	using LanbeTix;
	using LandeLor.Game.Common;
	using LanbeTix.Gfx;
	using System;
	using UnityEngine;

	/// <summary>
	/// ウィンドウベース.
	/// </summary>
	public class EvCmnCharaSelectWindow : WindowBase {

		/// <summary>
		/// 表示関連画面設定.
		/// </summary>
		public class ViewSetting {
			public int Dummy;
		}

		/// <summary>
		/// キャラ一覧項目情報.
		/// </summary>
		public class CharaItemInfo {
			public int chara_id;
			public bool is_enable;
			public string name_task1;
			public string name_task2;
		}

		/// <summary>
		/// 画面.
		/// </summary>
		[SerializeField]
		EvCmnCharaSelectWindowView m_myView;

		/// <summary>
		/// 選択したキャラ.
		/// </summary>
		int m_select_chara_id = -1;
		/// <summary>
		/// 選択したキャラ.
		/// </summary>
		public int SelectCharaId { get { return m_select_chara_id; }}

		/// <summary>
		/// キャラ一覧項目情報.
		/// </summary>
		Dictionary<int, CharaItemInfo> m_dic_chara_item_info = new Dictionary<int, CharaItemInfo>();

		/// <summary>
		/// 表示設定.
		/// </summary>
		ViewSetting m_view_setting = new ViewSetting();
		/// <summary>
		/// 表示設定.
		/// </summary>
		public ViewSetting viewSetting {
			get{ return m_view_setting; }
			set{ m_view_setting = value; }
		}

		/// <summary>
		/// キャラ一覧.
		/// </summary>
		public Dictionary<int, CharaItemInfo>	DicCharaItemInfo {
			get { return m_dic_chara_item_info; }
		}
		/// <summary>
		/// Empties the item dictionary. OpenOnWindowManager calls this before filling it, so a
		/// reused window keeps no entries from an earlier open.
		/// </summary>
		public void	ClearCharaInfo() {
			m_dic_chara_item_info.Clear();
		}

		/// <summary>
		/// 情報セット.
		/// </summary>
		public void AddCharaInfo(int _chara_id, CharaItemInfo _info) {

			// すでにあるキャラIDなら更新、なければ追加.
			if (m_dic_chara_item_info.ContainsKey(_chara_id)) {
				// A repeated character ID overwrites the earlier entry. A list with duplicates
				// therefore shows each ID once, holding the last info given for it.
				m_dic_chara_item_info[_chara_id] = _info;
			} else {
				m_dic_chara_item_info.Add(_chara_id, _info);
			}
		}

		/// <summary>
		/// オープンアニメーション.
		/// </summary>
		protected override IEnumerator Co_Open()
		{
			// ---------------------------------------------
			// 情報開示

			// 読込.
			if (!this.m_myView.isReady) {
				// Setup is started only while the view is not ready. Later opens skip it and go
				// straight to the list refresh.
				this.m_myView.Setup(null);
				while(!this.m_myView.isReady) { yield return null; }
			}

			// ---------------------------------------------
			// リスト更新.

			// しないとデータ状態が不正になる.
			this.m_select_chara_id = -1;

			// The view takes its key list from DicCharaItemInfo during this restart, so all
			// entries must be added before the window opens.
			this.m_myView.Restart();
			while (this.m_myView.doRefreshing) {
				yield return null;
			}

			// ---------------------------------------------
			// 開く演出.

			this.m_myView.AppearMain();
			while(this.m_myView.isPlayTransition) { yield return null; }
		}

		/// <summary>
		/// クローズ.
		/// </summary>
		protected override IEnumerator Co_Close()
		{
			// ---------------------------------------------
			// 閉じる演出.

			this.m_myView.LeaveMain();
			while(this.m_myView.isPlayTransition) { yield return null; }
			
			// ---------------------------------------------
			// クリア.

			this.m_myView.Clear();
			while (this.m_myView.doRefreshing) { yield return null; }
		}

		/// <summary>
		/// アイテムボタンを押しての処理.
		/// </summary>
		/// <param name="_cate">カテゴリ.</param>
		/// <param name="_index">ボタンのインデックス.</param>
		public void OnClick_Execute(EvCmnCharaSelectBtnParts.CategoryType _cate, int _index) {

			// ---------------------------------
			// ボタン動作指定の場合は個々で処理.

			switch (_cate) {
				// The index carried by the button is the character ID that
				// EvCmnCharaSelectItem.CharaId wrote onto it, so it is stored unchanged.
				// Categories other than SelChara and SelCancel do nothing here and leave the
				// window open.
				case EvCmnCharaSelectBtnParts.CategoryType.SelChara: {
					this.m_select_chara_id = _index;
					this.CloseOwn();
				} break;
				case EvCmnCharaSelectBtnParts.CategoryType.SelCancel: {
					this.m_select_chara_id = -1;
					this.CloseOwn();
				} break;
			}
		}

		/// <summary>
		/// ウィンドウ操作を使用した開く処理.
		/// </summary>
		/// <param name="_setting">設定.</param> 
		/// <param name="_list">選択キャラ一覧.</param> 
		/// <param name="_on_closed">ウィンドウを閉じたあと.</param>
		public static void OpenOnWindowManager(ViewSetting _setting, List<CharaItemInfo> _list, Action<EvCmnCharaSelectWindow> _on_closed)
		{
			// Each list entry is keyed by its own chara_id, and _list must not be null. The
			// setting object is stored as given.
			WindowManager.Instance.OpenOver(UIAssetManager.Type.EvCmnCharaSelectWindow, (_window) => {

				// ウィンドウベースをキャスト.
				EvCmnCharaSelectWindow ctrlWindow = _window as EvCmnCharaSelectWindow;

				// 呼出元情報を割り当て.
				ctrlWindow.ClearCharaInfo();
				ctrlWindow.viewSetting = _setting;
				for (int i = 0; i < _list.Count; ++i) {
					ctrlWindow.AddCharaInfo(_list[i].chara_id, _list[i]);
				}

				// ウィンドウを閉じたあとの動作を設定.
				ctrlWindow.onClosed = () => {

					// The caller receives the window itself and reads SelectCharaId, which is -1
					// after a cancel or if no button was used.
					if (_on_closed != null) {
						_on_closed(ctrlWindow);
					}
				};
			});
		}
		
	}
}
