/*
 * Shows one entry of a point-exchange list: it holds a Net.NetExchangeData, derives the title,
 * cost, owned count, remaining count and state flags from it, and writes them into serialized
 * widgets and layout views. InitializeFromLayout looks up the layout views and panel UV rects,
 * then draws once. Co_Restart loads the icon, new and sale prefabs into their attach points and
 * redraws; Co_Clear frees them. The exchangeData setter does not redraw, so a change appears only
 * after UpdateDisp. Button parts call OnClick_Exchange or OnClick_ReleaseTerms, which pass the
 * data to the assigned callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    // 交換リスト用のアイテム
    public class ShopPtExchangeListItem : UIObject
    {
        /// <summary>
        /// Attach points for the prefabs loaded in Co_Restart; a null attach point skips loading
        /// that prefab, and the matching m_uiIcon, m_uiNew or m_uiSale field stays null.
        /// </summary>
        [SerializeField]
        private RectTransform m_attachIcon = null;
        [SerializeField]
        private RectTransform m_attachNew = null;
        [SerializeField]
        private RectTransform m_attachSale = null;
        [SerializeField]
        private Text m_uiTitle = null;
        [SerializeField]
        private Text m_uiContent = null;

        [SerializeField]
        private ManualNumberDigit m_uiPrice = null;
        [SerializeField]
        private ManualNumberDigit m_uiHaveQuantity = null;
        [SerializeField]
        private ManualNumberDigit m_uiRestExchangeQuantity = null;
        [SerializeField]
        private LoadImageIcon m_uiCostImage = null;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiPanelImage = null;
        [SerializeField]
        private ShopPtExchangeListItemBtnParts m_selectBtn = null;
        [SerializeField]
        private ShopPtExchangeListItemBtnParts m_releaseBtn = null;

        /// <summary>
        /// Prefab instances created by the Co_Setup methods and released by Co_Clear; they are null
        /// until loaded, and UpdateDisp skips each one that is null.
        /// </summary>
        private CmnItemItem m_uiIcon = null;
        private CmnNewItem m_uiNew = null;
        private CmnSaleItem m_uiSale = null;
        /// <summary>
        /// Layout views looked up by external id in InitializeFromLayout; UpdateDisp skips any that
        /// are null.
        /// </summary>
        private LanbeTix.Gfx.ViewBase m_noneLimitView = null;
        private LanbeTix.Gfx.ViewBase m_soldOutView = null;
        private LanbeTix.Gfx.ViewBase m_dailyView = null;
        private LanbeTix.Gfx.ViewBase m_haveQuantityBGView = null;
        private LanbeTix.Gfx.ViewBase m_restQuantityBG;

        /// <summary>
        /// Panel UV rects indexed by (int)ShowType, so their order must match the enum: Normal 0
        /// and Sale 1 use the on image, SoldOut 2 and Locked 3 use the off image.
        /// </summary>
        private Rect[] m_panelUVs;

        public Action<Net.NetExchangeData> onClickExchange { get; set; }
        public Action<Net.NetExchangeData> onClickReleaseTerms { get; set; }

        /// <summary>
        /// The values double as indexes into m_panelUVs; a new member needs a matching UV name in
        /// InitializeFromLayout, or the panel lookup goes out of range.
        /// </summary>
        public enum ShowType
        {
            Normal = 0
            , Sale
            , SoldOut
            , Locked
        }

        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            m_noneLimitView = layout.FindViewByExId("sw_shop_pt_btn_sel_mugen");
            m_soldOutView = layout.FindViewByExId("sw_shop_pt_btn_sel_soldout");
            m_dailyView = layout.FindViewByExId("sw_shop_pt_btn_sel_higawari");
            m_haveQuantityBGView = layout.FindViewByExId("sw_shop_pt_btn_sel_have_item_base");
            m_restQuantityBG = layout.FindViewByExId("sw_shop_pt_btn_sel_ato");

            string[] panelUvNames = new string[] {
                "exchange_sel_btn",
                "exchange_sel_btn",
                "exchange_sel_btn_off",
                "exchange_sel_btn_off"
            };
            m_panelUVs = new Rect[panelUvNames.Length];
            for (int ii=0; ii<panelUvNames.Length; ++ii)
            {
                TexUVData uvData = uvMan.GetUVData(panelUvNames[ii]);
                // A UV name missing from the manager yields an empty Rect, so every slot is filled
                // and the array always has one entry per ShowType.
                m_panelUVs[ii] = (uvData != null) ? LayoutUGUIUtility.MakeUnityUVRect(uvData) : new Rect();
            }
            
            // The icon, new and sale prefabs are not loaded yet, so this first draw skips them;
            // Co_Restart redraws once they exist.
            UpdateDisp();
            return true;
        }

        /// <summary>
        /// Loads the three prefabs one after another, waiting for each, then redraws so the new
        /// instances receive the current data; AddRefreshCount and SubRefreshCount bracket the
        /// whole sequence.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            yield return StartCoroutine(Co_SetupIcon());
            yield return StartCoroutine(Co_SetupNew());
            yield return StartCoroutine(Co_SetupSale());
            UpdateDisp();
            SubRefreshCount();
        }

        /// <summary>
        /// Returns each loaded prefab under the same asset type it was loaded with and nulls the
        /// field, so UpdateDisp skips it until a later Co_Restart loads a fresh instance.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            if (m_uiIcon != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_uiIcon.gameObject));
                m_uiIcon = null;
            }
            if (m_uiNew != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_uiNew.gameObject));
                m_uiNew = null;
            }
            if (m_uiSale != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnSaleItem, m_uiSale.gameObject));
                m_uiSale = null;
            }
            SubRefreshCount();
        }

        private IEnumerator Co_SetupIcon()
        {
            if (m_attachIcon != null)
            {
                // m_uiIcon is assigned inside the load callback, so the reparenting below must run
                // only after this yield completes.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, loadObj =>
                {
                    m_uiIcon = loadObj.GetComponent<CmnItemItem>();
                }));

                // The loaded instance is placed under the attach point, using the layout's
                // AbsoluteLayout view for that RectTransform; the New and Sale setups follow the
                // same steps.
                var attachAbs = layoutRuntime.FindViewBase(m_attachIcon) as LanbeTix.Gfx.AbsoluteLayout;
                DyUtility.SetParent(m_attachIcon, attachAbs, m_uiIcon.transform);
            }
        }

        private IEnumerator Co_SetupNew()
        {
            if (m_attachNew != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, loadObj =>
                {
                    m_uiNew = loadObj.GetComponent<CmnNewItem>();
                }));

                var attachAbs = layoutRuntime.FindViewBase(m_attachNew) as LanbeTix.Gfx.AbsoluteLayout;
                DyUtility.SetParent(m_attachNew, attachAbs, m_uiNew.transform);
            }
        }
        
        private IEnumerator Co_SetupSale()
        {
            if (m_attachSale != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnSaleItem, loadObj =>
                {
                    m_uiSale = loadObj.GetComponent<CmnSaleItem>();
                }));

                var attachAbs = layoutRuntime.FindViewBase(m_attachSale) as LanbeTix.Gfx.AbsoluteLayout;
                DyUtility.SetParent(m_attachSale, attachAbs, m_uiSale.transform);
            }
        }

        public int index { get; set; }
        public Net.NetExchangeData exchangeData { get; set; }

        /// <summary>
        /// Returns -1 when no data is set; the item and cost properties below follow the same
        /// pattern, using -1 or 0.
        /// </summary>
        public int exchangeID
        {
            get { return (exchangeData != null) ? exchangeData.ID : -1; }
        }

        public int itemID
        {
            // Reads only the first result entry, so exchange data must carry at least one result
            // item; quantity does the same.
            get { return (exchangeData != null) ? exchangeData.resultItemList[0].itemID : -1; }
        }

        public int quantity
        {
            get { return (exchangeData != null) ? exchangeData.resultItemList[0].quantity : -1; }
        }

        public string titleText
        {
            get
            {
                // With quantity 3, the item_name_multi message is used as a format string with the
                // item name as argument 0 and 3 as argument 1. With quantity 1 or less, the plain
                // item name is returned. With no data, the result is an empty string.
                string titleText = string.Empty;
                if (exchangeData != null)
                {
                    int id = itemID;
                    int num = quantity;
                    if (1 < num)
                    {
                        titleText = Singleton<MessageManager>.Instance.GetMessage("item", "item_name_multi");
                        titleText = string.Format(titleText, DyUtility.GetItemName(id), num);
                    }
                    else
                    {
                        titleText = DyUtility.GetItemName(id);
                    }
                }
                return titleText;
            }
        }

        public string contentText
        {
            get { return (exchangeData != null) ? exchangeData.comment : string.Empty; }
        }

        public int costItemID
        {
            // Only the first cost entry is used, for both the cost icon and the price.
            get { return (exchangeData != null) ? exchangeData.costItemList[0].itemID : -1; }
        }

        public int cost
        {
            get { return (exchangeData != null) ? exchangeData.costItemList[0].quantity : 0; }
        }

        public int haveQuantity
        {
            // Looks up how many of the result item the user owns, not the cost item.
            get { return (exchangeData != null) ? SingletonBehaviour<Common.Database>.Instance.user.GetOwnDataQuantity(itemID) : 0; }
        }

        public int restExchangeQuantity
        {
            // Clamped at zero: a limit of 5 with 2 exchanged gives 3, and a limit of 5 with 7
            // exchanged gives 0.
            get { return (exchangeData != null) ? Mathf.Max(exchangeData.exchangeLimitQuantity - exchangeData.exchangeQuantity, 0) : 0; }
        }

        public bool isLimited
        {
            get { return (exchangeData != null) ? exchangeData.IsLimited() : false; }
        }

        public bool isDaily
        {
            get { return (exchangeData != null) ? exchangeData.isDaily : false; }
        }

        public bool isNew
        {
            // Fixed at false, so UpdateDisp always hides the new badge.
            get { return false; }
        }

        public bool isSoldOut
        {
            get { return (exchangeData != null) ? exchangeData.IsSoldOut() : false; }
        }

        public bool isSale
        {
            get { return (exchangeData != null) ? exchangeData.isSale : false; }
        }

        public bool isLocked
        {
            get { return (exchangeData != null) ? exchangeData.IsLocked() : false; }
        }

        /// <summary>
        /// Hidden for weapon, dress, accessory and wing result items and when no data is set; shown
        /// for any other item type.
        /// </summary>
        public bool isShowHaveQuantity
        {
            get
            {
                if (exchangeData != null)
                {
                    switch (DyConst.GetItemType(itemID))
                    {
                        case DyConst.ItemType.Weapon:
                        case DyConst.ItemType.Dress:
                        case DyConst.ItemType.Accessory:
                        case DyConst.ItemType.Wing:
                            { return false; }
                        default:
                            { return true; }
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        public void SetEnableTouchSelect(bool _isEnable)
        {
            if (m_selectBtn != null)
            {
                m_selectBtn.SetEnableTouch(_isEnable);
            }
        }

        /// <summary>
        /// Visibility and touch are switched together, so a hidden release button never takes
        /// input.
        /// </summary>
        public void SetEnableReleaseTerms(bool _isEnable)
        {
            if (m_releaseBtn != null)
            {
                m_releaseBtn.SetVisible(_isEnable);
                m_releaseBtn.SetEnableTouch(_isEnable);
            }
        }

        /// <summary>
        /// Checked in priority order: an entry that is both locked and on sale reports Locked,
        /// which selects the off panel at index 3.
        /// </summary>
        public ShowType showType
        {
            get
            {
                if (isLocked) { return ShowType.Locked; }
                if (isSoldOut) { return ShowType.SoldOut; }
                if (isSale) { return ShowType.Sale; }
                return ShowType.Normal;
            }
        }

        public void UpdateDisp()
        {
            // isEnable stays true, so the remaining-count background below is shown exactly when
            // isLimited is true.
            bool isEnable = true;
            
            if (m_uiIcon != null)
            {
                m_uiIcon.itemID = itemID;
                // The icon gets a count of 0; quantities above 1 appear in the title text instead.
                m_uiIcon.itemNum = 0;
                m_uiIcon.UpdateDisplay();
            }
            if (m_uiTitle != null)
            {
                m_uiTitle.text = titleText;
            }
            if (m_uiContent != null)
            {
                m_uiContent.text = contentText;
            }
            if (m_uiPrice != null)
            {
                // 交換不可の場合はコスト数値が出ない。
                m_uiPrice.SetEnable(!isLocked);
                if (m_uiPrice.GetEnable())
                {
                    m_uiPrice.SetNumber(cost);
                }
            }
            if (m_uiHaveQuantity != null)
            {
                // 所持数フィールドの表示を切り替える
                if (isShowHaveQuantity)
                {
                    m_uiHaveQuantity.SetEnable(true);
                    m_uiHaveQuantity.SetNumber(haveQuantity);
                }
                else
                {
                    m_uiHaveQuantity.SetEnable(false);
                }
            }
            if (m_uiRestExchangeQuantity != null)
            {
                // 残交換数を切り替える
                if (isLimited)
                {
                    m_uiRestExchangeQuantity.SetEnable(true);
                    m_uiRestExchangeQuantity.SetNumber(restExchangeQuantity);
                }
                else
                {
                    m_uiRestExchangeQuantity.SetEnable(false);
                }
            }
            if (m_uiCostImage != null)
            {
                m_uiCostImage.SetItemImage(costItemID, 1);
            }
            if (m_uiNew != null)
            {
                m_uiNew.SetEnable(isNew);
            }
            if (m_uiSale != null)
            {
                m_uiSale.SetEnable(isSale);
            }
            if (m_noneLimitView != null)
            {
                // The unlimited marker is always hidden, whatever the data.
                m_noneLimitView.enabled = false;
            }
            if (m_soldOutView != null)
            {
                m_soldOutView.enabled = isSoldOut;
            }
            if (m_dailyView != null)
            {
                m_dailyView.enabled = isDaily;
            }
            if (m_haveQuantityBGView != null)
            {
                m_haveQuantityBGView.enabled = isShowHaveQuantity;
            }
            if (m_uiPanelImage != null && m_panelUVs != null)
            {
                // The cast of showType selects the panel UV; InitializeFromLayout fills all four
                // slots, so every ShowType has an entry.
                m_uiPanelImage.uvRect = m_panelUVs[(int)showType];
            }
            if (m_restQuantityBG != null)
            {
                m_restQuantityBG.enabled = (isLimited == isEnable);
            }
        }

        public void OnClick_Exchange()
        {
            // Passes the current exchangeData, which is null if none was set; nothing happens when
            // no callback is assigned.
            if (onClickExchange != null) { onClickExchange(exchangeData); }
        }

        public void OnClick_ReleaseTerms()
        {
            if (onClickReleaseTerms != null) { onClickReleaseTerms(exchangeData); }
        }
    }
}
