/*
 * Shows the event root screen as a scroll list of areas. SetAreaData and SetHaveEventItem only
 * store data. Rebuild sizes the scroll content by area count and shows the owned-item number. The
 * scroll calls OnUpdateItem to bind each cell. Button and cell clicks go to delegates set by the
 * owner, and a click whose delegate is unassigned does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventPic3001
{
    public class RootMenuView : UIObject
    {   
        [SerializeField]
        private UnlimitedScroll m_scroll;
        [SerializeField]
        private ManualNumberDigit m_uiHaveItem;

        private int m_eventID;
        private int m_haveEventItemNum;
        private List< NetBattleGetStage.AreaData > m_areaDataList = new List< NetBattleGetStage.AreaData>();

        #region Delegate
        public System.Action onClickHowToPlay{
            get; set;
        }
        public System.Action onClickGoToRoom
        {
            get; set;
        }
        public System.Action onClickUseEventItem
        {
            get; set;
        }
        public System.Action<int> onClickArea
        {
            get; set;
        }
        #endregion
        public override bool InitializeFromLayout(Layout layout,TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout,uvMan);
            base.m_animInOutAbs = layout.FindViewByExId("root_1_event_pic_list") as AbsoluteLayout;
            return true;
        }

        /// <summary>
        /// The refresh count is raised before the scroll is initialized and lowered after it
        /// finishes, covering the whole asynchronous step.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            yield return StartCoroutine(m_scroll.Co_Initialize());
            SubRefreshCount();
        }
        
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            yield return StartCoroutine(m_scroll.Co_Clear());
            SubRefreshCount();
        }

        /// <summary>
        /// Copies the given elements into this view's own list, so later adds or removes on the
        /// caller's list have no effect. A null list leaves the view empty. Nothing is redrawn
        /// until Rebuild.
        /// </summary>
        public void SetAreaData( int _eventID, List< NetBattleGetStage.AreaData > _dataList )
        {
            m_eventID = _eventID;
            m_areaDataList.Clear();
            if(_dataList != null)
            {
                m_areaDataList.AddRange( _dataList );
            }
        }

        /// <summary>
        /// Only stores the number; it is shown at the next RefreshHaveEventItem or Rebuild.
        /// </summary>
        public void SetHaveEventItem( int _num )
        {
            m_haveEventItemNum = _num;
        }

        public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}
		/// <summary>
		/// Contains no yield before the end, so Unity runs it fully inside StartCoroutine, and
		/// isRefreshing_ is already false when Rebuild returns. Example: an item height of 120 and
		/// 5 areas give a content height of 600, with x unchanged.
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
            isRefreshing_ = true;
            RefreshHaveEventItem();
			var contenSize = m_scroll.GetItemSize();
			contenSize.y = contenSize.y * m_areaDataList.Count;
			m_scroll.UpdateContentSize(contenSize);
			isRefreshing_ = false;
			yield break;
		}

        public void RefreshHaveEventItem()
        {
            if( m_uiHaveItem != null )
            {
                m_uiHaveItem.SetNumber( m_haveEventItemNum, false );
            }
        }

		// スクロールアイテム更新処理.
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			// Cells whose data index is outside the list are hidden; only active cells are bound.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_areaDataList.Count );
			if(_go.activeSelf)
			{
				var data = m_areaDataList[ _dataIndex ];
				var panel = _go.GetComponent< RootMenuListItem >();
                // eventID and index are set before UpdateDisplay, because the area name lookup
                // needs eventID. Locked areas get the lock state and no touch; unlocked areas get
                // touch enabled.
                panel.eventID = m_eventID;
                panel.index = _dataIndex;
				panel.areaData = data;
                panel.UpdateDisplay();
				panel.SetEnableLock( !data.isUnlocked );
                panel.SetEnableTouch( data.isUnlocked );
                panel.onClickSelect = OnClick_Area;

			}
		}


        #region OnClick
        public void OnClick_HowToPlay()
        {
            if(onClickHowToPlay != null)
            {
                onClickHowToPlay();
            }
        }

        public void OnClick_GoToRoom()
        {
            if(onClickGoToRoom != null)
            {
                onClickGoToRoom();
            }
        }

        public void OnClick_UseEventItem()
        {
            if(onClickUseEventItem != null)
            {
                onClickUseEventItem();
            }
        }

        public void OnClick_Area( int _id)
        {
            if(onClickArea != null)
            {
                onClickArea(_id);
            }
        }
        #endregion
    }
}
