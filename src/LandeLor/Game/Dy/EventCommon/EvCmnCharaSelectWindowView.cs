/*
 * Drives the scrolling list inside the character-select window. Co_Restart copies the parent
 * window's dictionary keys into m_chara_keys, which maps scroll data indices to character IDs.
 * Co_AppearMain initialises the scroll and widens its content to one item width per entry. The
 * scroll calls OnUpdateItem for each cell, and that method fills an EvCmnCharaSelectItem from the
 * matching info. Each coroutine raises the refresh or transition counter while it runs, so the
 * window can poll doRefreshing and isPlayTransition.
 */
namespace LandeLor.Game.Dy.EventCommon {
	using System.Collections;
	using System.Collections.Generic;
	using LanbeTix.Gfx;
	using LanbeTix;
	using LandeLor.Game.Common;
	using UnityEngine;

	/// <summary>
	/// キャラ選択画面表示.
	/// </summary>
	public class EvCmnCharaSelectWindowView : UIObject {

		/// <summary>
		/// 親ウィンドウ.
		/// </summary>
		[SerializeField]
		EvCmnCharaSelectWindow m_masterMenu;

		/// <summary>
		/// リストビュー.
		/// </summary>
		[SerializeField]
		UnlimitedScroll m_scroll;

		/// <summary>
		/// リフレッシュ・トランジション用ルートレイアウト.
		/// </summary>
		AbsoluteLayout m_absLytRoot;

		/// <summary>
		/// キー一覧.
		/// </summary>
		List<int>	m_chara_keys;

		/// <summary>
		/// レイアウトデータから初期化.
		/// </summary>
		/// <param name="layout">レイアウトデータ.</param>
		/// <param name="uvMan">UVセット.</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			// m_absLytRoot drives the default animation started in Co_Restart. m_animInOutAbs is
			// the root used for appear and leave.
			this.m_absLytRoot = layout.FindViewByExId("root_chara_select_pop_layout_root") as AbsoluteLayout;
			this.m_animInOutAbs = layout.FindViewByExId("root_chara_select_pop_chara_select") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// 更新開始.
		/// </summary>
		public override IEnumerator Co_Restart() {

			// データ参照中(削除中生成中)に他の処理を許可しないカウントを加算.
			this.AddRefreshCount();

			// キー一覧を作成.
			this.m_chara_keys = new List<int>(m_masterMenu.DicCharaItemInfo.Keys);

			// デフォルトアニメーション開始.
			this.m_absLytRoot.StartAllAnimDefault();
			yield return null;

			// データ参照中(削除中)に他の処理を許可しないカウントを減算.
			this.SubRefreshCount();
		}

		/// <summary>
		/// クリア.
		/// </summary>
		public override IEnumerator Co_Clear() {

			// データ参照中(削除中)に他の処理を許可しないカウントを加算.
			this.AddRefreshCount();

			// ビュー初期化.
			yield return StartCoroutine(this.m_scroll.Co_Clear());

			// データ参照中(削除中)に他の処理を許可しないカウントを減算.
			this.SubRefreshCount();
		}

		/// <summary>
		/// メインアニメ再生開始演出.
		/// </summary>
		protected override IEnumerator Co_AppearMain()
		{
			// トランジションカウント開始.
			this.AddTransitionCount();

			// ビュー初期化.
			yield return StartCoroutine(this.m_scroll.Co_Initialize());

			// キー一覧の数だけ拡大する.
			Vector2 size = this.m_scroll.GetItemSize();
			// Only the x size is scaled, by the entry count. For example, 3 characters with an
			// item width of 200 give a content width of 600, while the height stays one item tall.
			size.x = size.x * this.m_masterMenu.DicCharaItemInfo.Count;
			this.m_scroll.UpdateContentSize(size);
			
			// 基本動作.
			yield return StartCoroutine(base.Co_AppearMain());

			// トランジションカウント終了.
			this.SubTransitionCount();
		}

		/// <summary>
		/// メインアニメ再生終了演出.
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			// トランジションカウント開始.
			this.AddTransitionCount();

			// 基本動作.
			yield return StartCoroutine(base.Co_LeaveMain());

			// トランジションカウント終了.
			this.SubTransitionCount();
		}
		

		/// <summary>
		/// UnlimitedScrollの生成元から呼び出されるコールバック関数.
		/// アイテムリスト一覧の更新.
		/// </summary>
		/// <param name="_id">項目ID.</param>
		/// <param name="_dataIndex">配列データのインデックス.</param>
		/// <param name="_go">ゲームオブジェクト.</param>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{	
			// Cells whose data index falls outside 0 to Count-1 are deactivated. For example, with
			// 3 entries a cell at index 3 is hidden and not filled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < this.m_masterMenu.DicCharaItemInfo.Count);

			// 表示時のみの処理を実行.
			if (_go.activeSelf) {

				// The data index is mapped to a character ID through the key list built in
				// Co_Restart. That list and the dictionary must stay in step until the next
				// restart.
				int chara_id = this.m_chara_keys[_dataIndex];
				EvCmnCharaSelectWindow.CharaItemInfo info = this.m_masterMenu.DicCharaItemInfo[chara_id];
				EvCmnCharaSelectItem cell = _go.GetComponent<EvCmnCharaSelectItem>();
				{
					cell.CharaId	= info.chara_id;
					// The shown name comes from the character database by ID, because
					// CharaItemInfo carries no name.
					cell.CharaName	= SingletonBehaviour<Database>.Instance.chara.GetFirstName(info.chara_id);
					cell.IsEnable	= info.is_enable;
					cell.Task1Name	= info.name_task1;
					cell.Task2Name	= info.name_task2;
					// Runs last because it reads every field set above.
					cell.UpdateDisplay();
				}
			}
		}
	}
}
