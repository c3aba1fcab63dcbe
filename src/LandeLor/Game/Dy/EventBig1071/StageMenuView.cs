/*
 * Stage-select view that sizes its scroll area to the menu's extended area list and fills each
 * recycled list item from that list. It relies on m_master_menu being a StageMenu; when it is
 * anything else, scroll sizing and item updates both do nothing. Each item gets its event, area
 * and stage data before UpdateDisplay runs. Only event 1071 ties lock and touch to the area's
 * unlock flag.
 */
using System;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>
	/// ステージ選択メニューの表示.
	/// </summary>
	public class StageMenuView : LandeLor.Game.Dy.EventPic.Base.BaseRootMenuView
	{
		/// <summary>コンストラクタ.</summary>
		public StageMenuView()
		{
		}

		/// <summary>レイアウトを初期化.</summary>
		/// layoutそのもの、または a_layout/root_1_quest_list にAnimationをつけてください
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Found with an as-cast, so this stays null if the view is missing or is not an
			// AbsoluteLayout.
			this.m_animInOutAbs = layout.FindViewByExId("root_1_quest_list") as LanbeTix.Gfx.AbsoluteLayout;

			return true;
		}

		/// <summary>クエスト一覧のスクロール内容を更新.</summary>
		protected override void updateScrollContents()
		{
			StageMenu menu = this.m_master_menu as StageMenu;
			if (null != menu)
			{
				Vector2 sz = this.m_scroll.GetItemSize();
				// Content height is item height times entry count: a 100-high item with 6 entries
				// gives 600.
				sz.y *= menu.extAreaList.Count;
				this.m_scroll.UpdateContentSize(sz);
			}
		}

		/// <summary>リストアイテムの更新コールバック.</summary>
		public override void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			StageMenu menu = this.m_master_menu as StageMenu;
			if (null == menu)
			{
				return;
			}

			// Scroll cells are reused, so a cell whose data index falls outside the list is hidden
			// instead of filled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < menu.extAreaList.Count);
			if (_go.activeSelf)
			{
				// 拡張エリア情報
				// 詳細な情報が入っている
				StageMenu.extAreaData extAreaData = menu.extAreaList[_dataIndex];
				// エリア情報
				NetBattleGetStage.AreaData areaData = extAreaData.AreaData;
				//^ リストアイテム
				StageMenuListItem listItem = _go.GetComponent<StageMenuListItem>();
				listItem.eventID = extAreaData.EventId;
				listItem.index = _dataIndex;
				listItem.areaData = areaData;
				listItem.stageIndex = extAreaData.Stage;
				// Every field is assigned before UpdateDisplay so it renders this entry rather
				// than the cell's previous one.
				listItem.strDifficulty = this.getDifficultyText(areaData);
				listItem.UpdateDisplay();

				//** 氷菓イベントだけ
				if (listItem.eventID == 1071)
				{
					// A locked area shows the lock and ignores touches; an unlocked one is the
					// reverse.
					listItem.SetEnableLock(!areaData.isUnlocked);
					listItem.SetEnableTouch(areaData.isUnlocked);
				}
				else
				{
					//^ ロック機能をここで引っ掛けるよ
					listItem.SetEnableLock(false);		// ロック
					listItem.SetEnableTouch(true);
				}
			}
		}
	}
}
