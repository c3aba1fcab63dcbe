/*
 * Stage list menu that sizes its scroll content from StageMenu.extAreaList and fills each recycled
 * list item from that list. OnUpdateItem decides for each item whether it is locked and which lock
 * message it shows. It uses the event point and floor stored by SetCustomInfo and the lock strings
 * set by the owner.
 */
using System;
using UnityEngine;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1141 {
	public class StageMenuView : BaseRootMenuView {
		#region Protected Functions Overrides

		/// <summary>
		/// レイアウトからの初期化
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_quest_list") as LanbeTix.Gfx.AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// リストコンテンツの更新
		/// </summary>
		override protected void updateScrollContents() {
			StageMenu menu = m_master_menu as StageMenu;
			if(null != menu) {
				Vector2 size = m_scroll.GetItemSize();
				// Content height is item height times the entry count, so 120 per item and 8 areas
				// give 960.
				size.y *= menu.extAreaList.Count;

				m_scroll.UpdateContentSize(size);
			}
		}

		/// <summary>
		/// アイテムの更新
		/// </summary>
		override public void OnUpdateItem(int _id, int _dataIndex, GameObject _go) {
			StageMenu menu = m_master_menu as StageMenu;
			if(null == menu) {
				return;
			}

			// Slots past the list end are deactivated so recycled objects with no data are hidden.
			_go.SetActive(0 <= _dataIndex && (_dataIndex < menu.extAreaList.Count)); 
			if(_go.activeSelf) {	// メニュー開放時に全て作るためコンテンツ要素が0でない時だけ
				StageMenu.extAreaData areaData = menu.extAreaList[_dataIndex];
				LandeLor.Net.NetBattleGetStage.AreaData netAreaData = areaData.AreaData;

				StageMenuListItem item = _go.GetComponent<StageMenuListItem>();

				// 更新
				item.eventID = areaData.EventId;
				item.index = _dataIndex;
				item.areaData = netAreaData;
				item.stageIndex = areaData.Stage;
				item.strDifficulty = getDifficultyText(netAreaData);

				// 塔層エリアに対するロック
				bool isTowerAreaLocked = _dataIndex == 7 && m_floor < 100;

				// Data index 7 is locked while the stored floor is below 100, and that lock takes
				// precedence over the EP messages.
				item.LockMsg = string.Empty;

				// EP制ロック
				if(isTowerAreaLocked) {
					item.LockMsg = strLockFloor;
				} else if(!string.IsNullOrEmpty(strLockEP) && !string.IsNullOrEmpty(strLockPreArea)) {
					// Both EP strings must be non-empty. With 300 points against an unlockEP of
					// 500, the EP message is formatted with 500; otherwise the previous-area text
					// is used.
					item.LockMsg = m_eventPoint < item.areaData.unlockEP ? string.Format(strLockEP, item.areaData.unlockEP) : strLockPreArea;
				}

				item.UpdateDisplay();

				// Three cases: the floor lock disables touch, an event other than 1141 is always
				// open, and event 1141 follows the server's isUnlocked.
				if(isTowerAreaLocked)
				{
					item.SetEnableLock(true);
					item.SetEnableTouch(false);
				}
				else if (item.eventID != 1141) {	//	ビッグイベント1以外
					item.SetEnableLock(false);
					item.SetEnableTouch(true);
				}
				else {
					item.SetEnableLock(!netAreaData.isUnlocked);
					item.SetEnableTouch(netAreaData.isUnlocked);
				}
			}
		}

		#endregion
		#region Properties

		/// <summary>
		/// イベントPointの設定
		/// </summary>
		/// <remarks>
		/// カスタム情報のretRankingEPから取得
		/// </remarks>
		private int m_eventPoint = 0;

		/// <summary>
		/// 難易度ロック表示文言：EP値
		/// </summary>
		public string strLockEP = string.Empty;

		/// <summary>
		/// 難易度ロック表示文言：前エリア攻略EP引継ぎ表記
		/// </summary>
		public string strLockPreArea = string.Empty;

		/// <summary>
		/// 塔層３桁表示までのロック表示文言
		/// </summary>
		public string strLockFloor = string.Empty;

		#endregion

		#region extended Function

		/// <summary>
		/// A null result resets the event point to 0 but keeps the previous floor.
		/// </summary>
		public void SetCustomInfo(LandeLor.Net.NetEventGetRPGInfo _netResult) {
			m_eventPoint = 0;
			if(_netResult != null) {
				m_eventPoint = _netResult.retRankingEP;
				m_floor = _netResult.retPatrolCount;
			}
		}
		#endregion

		/// <summary>
		/// Starts at 1, so the index-7 entry is locked until SetCustomInfo supplies a floor of 100
		/// or more.
		/// </summary>
		private int m_floor = 1;
	}
}
