/*
 * Item cell that shows one item ID's image on every icon in a list, shows its quantity, and
 * reports taps through onClickItem. Co_Restart prepares each icon in turn, then resets the cell to
 * an empty state (ID -1, quantity 0) and redraws it. Co_Clear clears the icons, again one at a
 * time. Both coroutines sit between AddRefreshCount and SubRefreshCount. The CmnItemItemBtnParts
 * buttons call back into OnClick_Item. OverrideButton can reroute the Item-type part's input to
 * another button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnItemItem : UIObject
    {
        [UnityEngine.SerializeField]
        private List<CmnItemItemBtnParts> m_btnList;
        [UnityEngine.SerializeField]
        protected List<LoadImageIcon> m_uiItemIcon;
        [UnityEngine.SerializeField]
        private ManualNumberDigit m_uiNum;

        /// <summary>
        /// After a restart this holds -1, which UpdateDisplay passes to each icon's SetItemImage.
        /// </summary>
        private int m_itemID;
        private int m_num;
        public bool m_isAlwaysVisibleQuantity;

        public Action<int, int> onClickItem { get; set; }

        public override IEnumerator Co_Restart()
        {
            // This is paired with SubRefreshCount at the end, so the count stays raised through
            // both the image setup and the redraw.
            AddRefreshCount();
            yield return StartCoroutine(Co_SetupImage());

            // Reset happens only after the icons are prepared, so the redraw below reaches icons
            // that have already been restarted.
            itemID = -1;
            itemNum = 0;
            isAlwaysVisibleQuantity = false;
            UpdateDisplay();

            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            for (var i = 0; i < m_uiItemIcon.Count; ++i)
            {
                var image = m_uiItemIcon[i];
                image.Clear();

                // The loop waits for this icon's clear to finish before it starts the next one, so
                // the icons clear one after another.
                while (image.doRefreshing)
                {
                    yield return null;
                }
            }
            SubRefreshCount();
        }

        private IEnumerator Co_SetupImage()
        {
            for (var i = 0; i < m_uiItemIcon.Count; ++i)
            {
                var image = m_uiItemIcon[i];
                image.Setup();
                // Each icon must report isReady before Restart, and must finish refreshing before
                // the next icon is set up.
                while (!image.isReady)
                {
                    yield return null;
                }
                image.Restart();
                while (image.doRefreshing)
                {
                    yield return null;
                }
            }
        }

        public int itemID
        {
            get { return m_itemID; }
            set { m_itemID = value; }
        }

        public int itemNum
        {
            get { return m_num; }
            set { m_num = value; }
        }

        public bool isAlwaysVisibleQuantity
        {
            get { return m_isAlwaysVisibleQuantity; }
            set { m_isAlwaysVisibleQuantity = value; }
        }

        public virtual void UpdateDisplay()
        {
            if (m_uiItemIcon != null)
            {
                for (var i = 0; i < m_uiItemIcon.Count; ++i)
                {
                    var icon = m_uiItemIcon[i];
                    if (icon != null)
                    {
                        icon.SetItemImage(itemID);
                    }
                }
            }

            if (m_uiNum != null)
            {
                // The quantity shows when it is forced visible or greater than one. For example,
                // itemNum 1 is hidden unless isAlwaysVisibleQuantity is set, and itemNum 2 is
                // shown. The number is set even while hidden.
                m_uiNum.SetEnable(isAlwaysVisibleQuantity || 1 < itemNum);
                m_uiNum.SetNumber(itemNum, false);
            }
        }

        public void SetEnableTouch(bool _isEnable)
        {
            if (m_btnList != null)
            {
                for (int i = 0; i < m_btnList.Count; i++)
                {
                    m_btnList[i].SetEnableTouch(_isEnable);
                }
            }
        }

        /// <summary>
        /// Reports the current ID and quantity. Nothing happens when no handler is assigned.
        /// </summary>
        public void OnClick_Item()
        {
            if (onClickItem != null)
            {
                onClickItem(itemID, itemNum);
            }
        }

        /// <summary>
        /// Only the first part whose type is Item gets the override; later parts are left as they
        /// are. Unlike SetEnableTouch, this does not check m_btnList for null, so the list must be
        /// assigned before this is called.
        /// </summary>
        public void OverrideButton(AnimButtonBaseEx btn)
        {
            for (int i = 0; i < m_btnList.Count; i++)
            {
                if (m_btnList[i].partsType == CmnItemItemBtnParts.PartsType.Item)
                {
                    m_btnList[i].overrideButton = btn;
                    break;
                }
            }
        }
    }
}
