/*
 * Standalone slot view for one recycle reward: an icon loader plus a quantity text. Co_Restart and
 * Co_Clear raise the refresh count while they restart or clear the text, and Co_Clear also removes
 * the icon at once. SetItemData only records the item id and quantity and touches no UI.
 * RecycleConfirmWindowView uses its own nested class of the same name, not this type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class RecycleItemParam : UIObject
    {
        /// <summary>
        /// アイテム画像ローダ.
        /// </summary>
        [SerializeField]
        private LoadImageIcon m_ldImgItem;
        /// <summary>
        /// 数量テキスト.
        /// </summary>
        [SerializeField]
        private ReplaceTextFont m_rptxtQuantity;

        /// <summary>
        /// 数量.
        /// </summary>
        private int m_itemQuantity;
        /// <summary>
        /// アイテムID.
        /// </summary>
        private int m_itemID = -1;

        public override IEnumerator Co_Restart()
        {
            // The count stays raised until the quantity text restart finishes, and a missing text
            // skips the wait.
            AddRefreshCount();

            if(null != m_rptxtQuantity)
            {
                yield return StartCoroutine(m_rptxtQuantity.Co_Restart());
            }

            SubRefreshCount();
        }
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if(null != m_ldImgItem)
            {
                m_ldImgItem.RemoveImage();
            }

            if(null != m_rptxtQuantity)
            {
                // Clearing the text is awaited before the refresh count drops.
                yield return StartCoroutine(m_rptxtQuantity.Co_Clear());
            }

            SubRefreshCount();
        }


        /// <summary>
        /// Only stores the values; nothing on screen changes until other code reads them.
        /// </summary>
        public void SetItemData(int _itemID, int _quantity)
        {
            m_itemID = _itemID;
            m_itemQuantity = _quantity;
        }
    }

}
