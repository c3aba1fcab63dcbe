/*
 * Stage list view for the event menu. SetAliceInfo stores the player's total event points, and
 * updateScrollContents sizes the scroll content from the StageMenu's extended area list.
 * OnUpdateItem fills each recycled row with its area, difficulty text and lock message. Lock state
 * comes from the server area data only for the 1121 schedule event; rows of any other event are
 * shown unlocked and touchable.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Synchronous;

namespace LandeLor.Game.Dy.EventBig1121
{
    /// <summary>
    /// エリアメニュー用のビュー.
    /// </summary>
    public class StageMenuView : LandeLor.Game.Dy.EventPic.Base.BaseRootMenuView
    {
        /// <summary>
        /// Format templates for lock messages; the EP template receives the required unlock EP as
        /// argument 0. Lock text appears only when both templates are non-empty.
        /// </summary>
        public string strLockEP = string.Empty;
        public string strLockPreArea = string.Empty;

        private int m_eventPoint;
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_1_quest_list") as AbsoluteLayout;
            return true;
        }
        public void SetAliceInfo(NetEventGetAliceInfo _netResult)
        {
            m_eventPoint = 0;
            if(null != _netResult)
            {
                // A null result leaves the points at 0, so every area with a positive unlock EP
                // gets the EP message.
                m_eventPoint = _netResult.retTotalEP;
            }
        }
        //=================================================//

        protected override void updateScrollContents()
        {
            var prjEvMenu = m_master_menu as StageMenu;

            if (null != prjEvMenu)
            {
                var itemSize = m_scroll.GetItemSize();
                // Height is item height times the area count; when the master is not a StageMenu,
                // the content size is left unchanged.
                itemSize.y *= prjEvMenu.extAreaList.Count;
                this.m_scroll.UpdateContentSize(itemSize);
            }
        }

		/// <summary>
		/// 更新.
		/// </summary>
		public override void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
        {
            var prjEvMenu = m_master_menu as StageMenu;

            if (null == prjEvMenu)
            {
                // Rows are left untouched when the master menu is not a StageMenu.
                return;
            }

            // Indices outside the area list deactivate the row.
            _go.SetActive(0 <= _dataIndex && _dataIndex < prjEvMenu.extAreaList.Count);

            if (_go.activeSelf)
            {
                StageMenu.extAreaData extArea = prjEvMenu.extAreaList[_dataIndex];
                NetBattleGetStage.AreaData area = extArea.AreaData;

                var listItem = _go.GetComponent<StageMenuListItem>();

                // エリアを表示用に変換しておく.
                listItem.eventID = extArea.EventId;
                listItem.index   = _dataIndex;
                listItem.areaData  = area;
                listItem.stageIndex = extArea.Stage; 

                listItem.strDifficulty = getDifficultyText(area);
                listItem.LockMsg = string.Empty;

                if(!string.IsNullOrEmpty(strLockEP) && !string.IsNullOrEmpty(strLockPreArea))
                {
                    // Points below the unlock EP select the EP message; for example, 300 points
                    // against an unlockEP of 500 formats strLockEP with 500. Otherwise the
                    // previous-area message is used. The text is set whether or not the area is
                    // locked, and only the lock visuals depend on isUnlocked.
                    listItem.LockMsg = m_eventPoint < listItem.areaData.unlockEP ?
                        string.Format(strLockEP, listItem.areaData.unlockEP) :
                        strLockPreArea;
                }

                // 更新する.
                listItem.UpdateDisplay();

                { // ロック周りをセットする.
                    // Areas from other events are never locked here, whatever their isUnlocked
                    // value.
                    if(listItem.eventID != (int)eScheduleEvent.ScheduleEvent_1121)
                    {
                        listItem.SetEnableLock(false);
                        listItem.SetEnableTouch(true);
                    }
                    else
                    {
                        listItem.SetEnableLock(!area.isUnlocked);
                        listItem.SetEnableTouch(area.isUnlocked);
                    }
                }
            }
        }
    }
}
