/*
 * Drives an event menu's root screen: it fills a scrolling list of area entries, shows the owned
 * event-item count and sets the state of the active-event button. It gets all its data from the
 * BaseRootMenu component on the same GameObject, which InitializeFromLayout caches, so that call
 * must come before any other method here. Rebuild refreshes the item count and the button, then
 * resizes the scroll content to fit the area list. The scroll then calls OnUpdateItem for each
 * recycled row to bind it to an area entry, and getDifficultyText supplies each row's difficulty
 * label.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Game.Dy.EventPic.Base
{
    public class BaseRootMenuView : UIObject
    {
        /// <summary>
        /// Serialized scroll that hosts the recycled area rows; updateScrollContents sizes its
        /// content and the rows are filled through OnUpdateItem.
        /// </summary>
        [SerializeField] protected UnlimitedScroll m_scroll;
        public UnlimitedScroll scroll {
            get {
                return m_scroll;
            }
        }
        
        [SerializeField] protected UnityEngine.UI.Text m_txtCondition;
        /// <summary>
        /// Number display for the owned active-event item quantity; it may be left unassigned, and
        /// RefreshHaveEventItem skips it when null.
        /// </summary>
        [SerializeField] protected ManualNumberDigit m_uiHaveItem;
        [SerializeField] protected BaseRootMenuViewBtnParts m_btnActiveEvent;

        [SerializeField] protected LandeLor.Game.Common.UIAssetManager.Type m_scrollItemType    = LandeLor.Game.Common.UIAssetManager.Type.UNDEFINED;
        [SerializeField] protected int                                   m_scrollItemNum     = 10;
        
        /// <summary>
        /// Sibling BaseRootMenu cached in InitializeFromLayout; rebuilding, row binding and item
        /// refresh all read their data from it.
        /// </summary>
        protected BaseRootMenu m_master_menu;
        
        
        /// <summary>
        /// Starts at -1, so under AchieveZeroCond the button stays untouchable until a caller sets
        /// this to 0.
        /// </summary>
        protected int m_activeEventCondValue = -1;
        public int ActiveEventCondValue
        {
            get
            {
                return m_activeEventCondValue;
            }
            set
            {
                m_activeEventCondValue = value;
            }
        }
        
        /// <summary>
        /// Composite format string whose {0} receives m_activeEventCondValue when the condition
        /// text is rebuilt.
        /// </summary>
        protected string m_strFmtActiveEventCond = string.Empty;
        public string StrFmtActiveEventCond
        {
            get
            {
                return m_strFmtActiveEventCond;
            }
            set
            {
                m_strFmtActiveEventCond = value;
            }
        }

        /// <summary>
        /// Checked for null in Co_Rebuild; when present, it is enabled only while the condition
        /// value is non-zero.
        /// </summary>
        protected LanbeTix.Gfx.ViewBase m_vbRootTextCond   = null;
        //イズメソ
        #region //!< イズメソ

        public override bool InitializeFromLayout (LanbeTix.Gfx.Layout layout,LanbeTix.Gfx.TexUVListManager uvMan)
        {
            //--------------------------------------------------------
            // 親クラスの初期化IF関数コール
            //--------------------------------------------------------
            base.InitializeFromLayout (layout,uvMan);

            //--------------------------------------------------------
            // メンバー制御系
            //--------------------------------------------------------
            m_master_menu = this.GetComponent<BaseRootMenu>();


            // The cached menu component is not checked here, so later calls rely on BaseRootMenu
            // being on the same GameObject.
            return true;
        }
        
        /// <summary>
        /// The scroll re-initialisation runs between AddRefreshCount and SubRefreshCount, so the
        /// refresh count stays raised until the nested coroutine finishes; Co_Clear below uses the
        /// same bracket.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount ();
            yield return StartCoroutine (m_scroll.Co_Initialize());
            SubRefreshCount ();
        }

        public override IEnumerator Co_Clear ()
        {
            AddRefreshCount ();
            yield return StartCoroutine (m_scroll.Co_Clear());
            SubRefreshCount ();
        }
        
        /// <summary>
        /// 再構成する
        /// </summary>
        public virtual void Rebuild()
        {
            // Co_Rebuild has no waiting step, so all of its work runs inside this StartCoroutine
            // call before Rebuild returns.
            StartCoroutine(Co_Rebuild());
        }

        /// <summary>
        /// 再構成する
        /// </summary>
        protected virtual IEnumerator Co_Rebuild()
        {
            // isRefreshing_ stays true only for the span of this synchronous body.
            isRefreshing_ = true;
        
            RefreshHaveEventItem();

            // Only None and AchieveZeroCond change the button here; with UseEventItem or Illegal
            // the button keeps its current state.
            if (m_master_menu.ActiveEventCond == EventPicCommon.eActiveEventCond.None)
            {
                if (null != m_btnActiveEvent)
                {
                    m_btnActiveEvent.SetVisible(false);
                    m_btnActiveEvent.SetEnableTouch(false);
                }
            }
            else if (m_master_menu.ActiveEventCond == EventPicCommon.eActiveEventCond.AchieveZeroCond)
            {
                // A value of 0 means the condition is met and the button becomes touchable; any
                // other value, including the initial -1, marks it impossible and blocks touch.
                if (ActiveEventCondValue == 0)
                {
                    m_btnActiveEvent.ForceOffIdle();
                    m_btnActiveEvent.SetEnableTouch(true);
                }
                else
                {
                    m_btnActiveEvent.SetImpossibleTouch();
                    m_btnActiveEvent.SetEnableTouch(false);
                }
            
                if (null != m_vbRootTextCond)
                {
                    m_vbRootTextCond.enabled = !(0 == ActiveEventCondValue);
                }
            
                if (null != m_txtCondition)
                {
                    // For example, a value of 3 is inserted at {0} in m_strFmtActiveEventCond.
                    m_txtCondition.text = string.Format(m_strFmtActiveEventCond, m_activeEventCondValue);
                }
            }

            updateScrollContents();

            isRefreshing_ = false;
            yield break;
            
        }
    
        /// <summary>
        /// スクロールバーの更新
        /// </summary>
        protected virtual void updateScrollContents()
        {
            // The scroll's own item size is reused, and only the height is scaled by the area
            // count while the width is kept. For example, rows 120 high with 5 areas give a
            // content height of 600.
            Vector2 itemSize = m_scroll.GetItemSize();
            itemSize.y *= m_master_menu.AreaDataList.Count;
        
            m_scroll.UpdateContentSize(itemSize);
        }

        /// <summary>
        /// Pushes the menu's owned quantity into the digit display, passing false as the second
        /// SetNumber argument.
        /// </summary>
        public virtual void RefreshHaveEventItem()
        {
            if(m_uiHaveItem != null)
            {
                m_uiHaveItem.SetNumber(m_master_menu.activeEventItemOwnQuantity, false);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public virtual void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
        {
            // The object is shown only for indexes inside AreaDataList. With 5 areas, indexes -1
            // and 5 are hidden, and the binding below is skipped for them.
            _go.SetActive((0 <= _dataIndex) && (_dataIndex < m_master_menu.AreaDataList.Count));
            if( _go.activeSelf )
            {
                LandeLor.Net.NetBattleGetStage.AreaData areaData = m_master_menu.AreaDataList[_dataIndex];
                
                BaseAreaListItem baseAreaListItem   = _go.GetComponent<BaseAreaListItem>();
                baseAreaListItem.eventID            = m_master_menu.eventID;
                baseAreaListItem.index              = _dataIndex;
                baseAreaListItem.areaData           = areaData;
                baseAreaListItem.strDifficulty      = getDifficultyText(areaData);
                baseAreaListItem.UpdateDisplay();

                // Locked areas get the lock overlay and refuse touch, and unlocked areas are the
                // reverse, so the two calls always take opposite values.
                baseAreaListItem.SetEnableLock( ! areaData.isUnlocked );
                baseAreaListItem.SetEnableTouch( areaData.isUnlocked );
            }
        }
        
        /// <summary>
        /// Returns an empty string when the area is null, the menu is not cached, or the menu's
        /// message bank does not exist.
        /// </summary>
        public virtual string getDifficultyText( LandeLor.Net.NetBattleGetStage.AreaData _areaData )
        {
            if(( null != _areaData )
            && (null != m_master_menu )
            && ( LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank(m_master_menu.MessageBankName) ))
            {
                //"area_difficulty_01" とか "area_difficulty_02" とか
                string messageLabel = string.Format("area_difficulty_{0:D2}", _areaData.difficultyValue);
            
                // The label uses a two-digit zero-padded number, so difficultyValue 3 looks up
                // "area_difficulty_03" and 12 looks up "area_difficulty_12".
                return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage(m_master_menu.MessageBankName, messageLabel);
            }
            else
            {
                return string.Empty;
            }
        }
        //イズメソ
        #endregion //!< イズメソ


    }
}
