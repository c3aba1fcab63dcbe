/*
 * Stage list view that sizes its scroll content from the master StageMenu's extAreaList and fills
 * each recycled row from it. The lock message of a row compares the total event points stored by
 * SetAliceInfo with the area's unlockEP. Rows of event 1101 follow the area's unlock flag; rows of
 * other events are always open.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1101 {
/// <summary>
/// ステージ選択メニュータイトル
/// </summary>
public class StageMenuView : BaseRootMenuView {
	//============================================================
	// フィールド
	public string strLockEP = string.Empty;
	/// <summary>
	/// A lock message is made only when both format strings are non-empty.
	/// </summary>
	public string strLockPreArea = string.Empty;
	private int m_eventPoint;

	//================================================================
	// レイアウトシステムから初期化
	public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
		//--------------------------------------------------------------
		base.InitializeFromLayout(layout, uvMan);
		//--------------------------------------------------------------

		// 画面出入りアニメビュー
		m_animInOutAbs = layout.FindViewByExId("root_1_quest_list") as AbsoluteLayout;

		return true;
	}

	/// <summary>
	/// アリス情報を設定
	/// </summary>
	public void SetAliceInfo(NetEventGetAliceInfo _netResult) {
		// A null result leaves the event points at zero.
		m_eventPoint = 0;
		if (_netResult != null) {
			m_eventPoint = _netResult.retTotalEP;
		}
	}

	protected override void updateScrollContents() {
		StageMenu	masterMenu	= m_master_menu as StageMenu;

		if (null != masterMenu) {
			Vector2 itemSize = m_scroll.GetItemSize();
			// Only the height is scaled: an item height of 80 with 12 areas gives 960.
			itemSize.y *= masterMenu.extAreaList.Count;
			m_scroll.UpdateContentSize(itemSize);
		}
	}

	public override void OnUpdateItem(int _id, int _dataIndex, GameObject _go) {
		StageMenu	masterMenu	= m_master_menu as StageMenu;

		if (null == masterMenu) {
			return;
		}

		// マスターメニューに登録しているリスト以上は操作しない
		_go.SetActive((0 <= _dataIndex) && (_dataIndex < masterMenu.extAreaList.Count));

		if (_go.activeSelf) {
			StageMenu.extAreaData	extArea	= masterMenu.extAreaList[_dataIndex];

			NetBattleGetStage.AreaData	areaData	= extArea.AreaData;

			// ステージデータセット
			StageMenuListItem	item	= _go.GetComponent<StageMenuListItem>();

			item.eventID		= extArea.EventId;
			item.index			= _dataIndex;
			item.areaData		= areaData;
			item.stageIndex	= extArea.Stage;
			item.strDifficulty = getDifficultyText(areaData);
			item.LockMsg = string.Empty;
			if( !string.IsNullOrEmpty(strLockEP) && !string.IsNullOrEmpty(strLockPreArea) ){
				// With unlockEP 5000 and 3000 points, the EP format gets 5000. With enough points,
				// the previous-area message is used instead.
				item.LockMsg = ( m_eventPoint < item.areaData.unlockEP) ? 
				string.Format(strLockEP, item.areaData.unlockEP) : 
				strLockPreArea
				;
			}
			//
			item.UpdateDisplay();

			// Only event 1101 rows obey isUnlocked; any other event's row is unlocked and
			// touchable.
			if(item.eventID != 1101) {
				item.SetEnableLock(false);
				item.SetEnableTouch(true);
			} else {
				item.SetEnableLock(!areaData.isUnlocked);
				item.SetEnableTouch(areaData.isUnlocked);
			}
		}
	}
}

}
