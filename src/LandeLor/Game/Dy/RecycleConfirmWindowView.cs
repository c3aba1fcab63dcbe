/*
 * Confirmation dialog for recycling an item that lists what the recycle returns. SetItemData
 * stores the item id, and Refresh rebuilds the content. Co_Refresh collects each positive sale
 * amount into a dictionary keyed by the id of the item shown. It then writes the message, fills
 * the item slots and picks a switch-animation frame from the entry count. Yes and No reach the
 * dialog from its button parts and go on to onClickYes and onClickNo. Co_Restart and Co_Clear
 * restart or clear each slot under the refresh counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI = UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class RecycleConfirmWindowView : UIObject
    {
        [SerializeField] private UI.Text m_uiMessage;
        /// <summary>
        /// The serialized slot list holds entries of the nested RecycleItemParam class, not the
        /// standalone UIObject of the same name. Slots are filled in order, and sale entries beyond
        /// the slot count are not shown.
        /// </summary>
        [SerializeField] private List<RecycleItemParam> m_rcyclItemList;

        private int m_itemID = -1;

        private AbsoluteLayout m_switchAnim;
        /// <summary>
        /// Holds the running refresh coroutine so that Refresh can stop it before starting a new
        /// one.
        /// </summary>
        private IEnumerator m_work;

        /// <summary>
        /// Reused on every refresh. Each key is an item id to display and each value is its
        /// quantity, and only amounts above zero are added.
        /// </summary>
        private Dictionary<int, int> m_tempSaleData = new Dictionary<int, int>();

        public System.Action onClickYes { get; set; }
        public System.Action onClickNo { get; set; }

        [Serializable]
        private class RecycleItemParam
        {
            public RectTransform m_root;
            public ViewBase m_rootView;
            public LoadImageIcon m_ldImgItem;
            public ReplaceTextFont m_rptxtQuantity;
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_window_recycle_pop2_pop") as AbsoluteLayout;
            m_switchAnim = layout.FindViewByExId("swtbl_window_recycle_pt_num_01") as AbsoluteLayout;

            if (m_rcyclItemList != null)
            {
                for (int i = 0; i < m_rcyclItemList.Count; ++i)
                {
                    // Resolves each slot's root RectTransform to its ViewBase through
                    // layoutRuntime. The method returns true whether or not the lookups find
                    // anything.
                    m_rcyclItemList[i].m_rootView = layoutRuntime.FindViewBase(m_rcyclItemList[i].m_root);
                }
            }

            return true;
        }

        public override IEnumerator Co_Restart()
        {
            // The refresh count is raised for the whole restart. Each slot's quantity text is
            // restarted and awaited in list order, and slots without a text are skipped.
            AddRefreshCount();
            if (m_rcyclItemList != null)
            {
                for (int i = 0; i < m_rcyclItemList.Count; ++i)
                {
                    RecycleItemParam itemParam = m_rcyclItemList[i];
                    if(null != itemParam.m_rptxtQuantity)
                    {
                        yield return StartCoroutine(itemParam.m_rptxtQuantity.Co_Restart());
                    }
                }
            }

            SubRefreshCount();
        }
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if (m_rcyclItemList != null)
            {
                for (int i = 0; i < m_rcyclItemList.Count; ++i)
                {
                    RecycleItemParam itemParam = m_rcyclItemList[i];
                    if(null != itemParam.m_ldImgItem)
                    {
                        // The icon is removed at once, but the quantity text clear is awaited
                        // before the next slot starts.
                        itemParam.m_ldImgItem.RemoveImage();
                    }

                    if(null != itemParam.m_rptxtQuantity)
                    {
                        yield return StartCoroutine(itemParam.m_rptxtQuantity.Co_Clear());
                    }
                }
            }

            SubRefreshCount();
        }

        public void SetItemData(int _itemID)
        {
            m_itemID = _itemID;
        }

        public void Refresh()
        {
            if (m_work != null)
            {
                // Stopping the previous run first means two refreshes never write the slots at the
                // same time.
                StopCoroutine(m_work);
            }
            m_work = Co_Refresh();
            StartCoroutine(m_work);
        }
        private IEnumerator Co_Refresh()
        {
            // There is no yield before the final yield break, so the whole body runs inside the
            // StartCoroutine call in Refresh.
            isRefreshing_ = true;

            int saleJewel = DyUtility.GetSaleJewel(m_itemID);
            int saleTP = DyUtility.GetSaleTP(m_itemID);
            int saleHighRankExItemQuantity = DyUtility.GetSaleHighRankExItemQuantity(m_itemID);
            int saleLowRankExItemQuantity = DyUtility.GetSaleLowRankExItemQuantity(m_itemID);

            // Example: a jewel amount of 50, a TP amount of 0, a high-rank quantity of 3 and a
            // low-rank quantity of 0 give two entries. That selects the non-empty message, fills
            // slots 0 and 1, and plays frame "2".
            m_tempSaleData.Clear();
            if (0 < saleJewel)
            {
                m_tempSaleData.Add(2000001, saleJewel); //ジュエル
            }
            if (0 < saleTP)
            {
                m_tempSaleData.Add(2100001, saleTP); //TP回復    
            }
            if (0 < saleHighRankExItemQuantity)
            {
                m_tempSaleData.Add(2900008, saleHighRankExItemQuantity); //強化ポイント（上位）
            }
            if (0 < saleLowRankExItemQuantity)
            {
                m_tempSaleData.Add(2900009, saleLowRankExItemQuantity); //強化ポイント（下位）
            }

            if(m_uiMessage != null)
            {
                string msg = string.Empty;
                // If the "day" message bank is missing, msg stays empty and the text is blanked.
                // Otherwise the message key depends on whether any sale entry exists, and both
                // messages take the item name as their format argument.
                if (Singleton<MessageManager>.Instance.IsExistBank("day"))
                {
                    if (0 < m_tempSaleData.Count)
                    {
                        msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_recycle_confirm");
                        msg = string.Format(msg, DyUtility.GetItemName(m_itemID));
                    }
                    else
                    {
                        msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_change_recycle_confirm_empty");
                        msg = string.Format(msg, DyUtility.GetItemName(m_itemID));
                    }
                }
                m_uiMessage.text = msg;
            }

            // 再利用アイテムセット.
            if (m_rcyclItemList != null)
            {
                int itemParamIdx = 0;
                foreach(var kvp in m_tempSaleData)
                {
                    // The loop stops once every slot is used, even if more entries remain.
                    if (m_rcyclItemList.Count <= itemParamIdx) { break; }
                    RecycleItemParam itemParam = m_rcyclItemList[itemParamIdx];
                    itemParam.m_ldImgItem.SetItemImage(kvp.Key, 1);
                    itemParam.m_rptxtQuantity.uiText.text = kvp.Value.ToString();
                    itemParamIdx++;
                }
            }

            if (m_switchAnim != null)
            {
                // The frame name is the entry count as text, from "0" to "4" with four possible
                // entries.
                string frameName = m_tempSaleData.Count.ToString();
                m_switchAnim.StartSiblingAnimGoStop(frameName, frameName);
            }

            m_work = null;
            isRefreshing_ = false;
            yield break;
        }

        /// <summary>
        /// Called by the Yes button part. Nothing happens when no handler is set, and the same
        /// holds for OnClick_No.
        /// </summary>
        public void OnClick_Yes()
        {
            if(onClickYes != null)
            {
                onClickYes();
            }
        }

        public void OnClick_No()
        {
            if(onClickNo != null)
            {
                onClickNo();
            }
        }

    }
}
