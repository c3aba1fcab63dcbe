/*
 * Item list menu. ItemList fetches owned items and then materials from the server, keeps only
 * shown entries with a positive quantity, passes both lists to ItmLstView, and plays the menu's
 * appear transitions. ItmLstView stores the lists and sizes its scroll content for their combined
 * count. Its OnUpdateItem fills a row for a data index, with items first and materials after them,
 * and it staggers row animations on show and hide. ItmLstListItem is one row: it loads its own
 * item icon prefab on restart, frees it on clear, and displays the ID's icon, count, name and
 * description.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;


namespace LandeLor.Game.Dy
{
	public class ItemList : MenuBase
	{
    #region privateMemberVariable
        private ItmLstView  m_myView = null;
        /// <summary>
        /// Casts the base m_menuView on first use; if the cast fails it stays null and is tried
        /// again on the next access.
        /// </summary>
        private ItmLstView  myView
        {
            get
            {
                if (m_myView == null)
                {
                    m_myView = m_menuView as ItmLstView;
                }
                return m_myView;
            }
        }
    #endregion // privateMemberVariable

    #region overrideMethod
        protected override IEnumerator ExecuteEntryTransition()
        {
            // Data is fetched and the view refreshed before any animation starts.
            yield return StartCoroutine(Co_Refresh());

            // 非同期でビュー更新
            CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
            // The null callback means the menu slide is not awaited and plays alongside the view's
            // appear transitions.
            comMenu.slideMgr.Appear(null);
            myView.AppearMain();
            while (myView.isPlayTransition)
            {
                yield return null;
            }
            myView.AppearSub();
            while (myView.isPlayTransition)
            {
                yield return null;
            }
        }
    #endregion // overrideMethod

    #region privateMethod
        /// <summary>
        /// リフレッシュ
        /// </summary>
        private IEnumerator Co_Refresh()
        {
            NetUserGetItemList netItem = new NetUserGetItemList();
            // Materials are requested only after the items request succeeds; if either request
            // fails, the view is not refreshed.
            yield return StartCoroutine(Co_RequestNet(netItem));
            if (isLatestRequestNetSuccess)
            {
                NetUserGeVersionUpMaterialList netMat = new NetUserGeVersionUpMaterialList();
                yield return StartCoroutine(Co_RequestNet(netMat));
                if (isLatestRequestNetSuccess)
                {
                    UserData udb = Database.Instance.user;
                    List<ItemOwnData> dataItemList = new List<ItemOwnData>();
                    for (int i = 0; i < udb.ownItemCount; i++)
                    {
                        ItemOwnData data = udb.GetOwnItemByIndex(i);
                        // Hidden entries and entries with zero or negative quantity are left out,
                        // so an owned item with quantity 0 is not listed.
                        if (!data.isShow)
                        {
                            continue;
                        }
                        if (data.quantity <= 0)
                        {
                            continue;
                        }
                        dataItemList.Add(udb.GetOwnItemByIndex(i));
                    }
                    List<ItemOwnData> dataMatList = new List<ItemOwnData>();
                    for (int i = 0; i < udb.ownMaterialCount; i++)
                    {
                        ItemOwnData data = udb.GetOwnMaterialByIndex(i);
                        if (!data.isShow)
                        {
                            continue;
                        }
                        if (data.quantity <= 0)
                        {
                            continue;
                        }
                        dataMatList.Add(udb.GetOwnMaterialByIndex(i));
                    }
                    // Refresh starts its own coroutine, and isRefreshing_ is polled until it has
                    // stored the lists.
                    myView.Refresh(dataItemList, dataMatList);
                    while (myView.isRefreshing_)
                    {
                        yield return null;
                    }
                }
            }
        }
    #endregion // privateMethod
    }


	public class ItmLstListItem : UIObject 
	{
    #region serializeField
        [SerializeField]
        private RectTransform   m_attachItem = null;
        [SerializeField]
        private ManualNumberDigit m_haveNum;
        [SerializeField]
        private Text            m_uiName = null;
        [SerializeField]
        private Text            m_uiDescription = null;
    #endregion // serializeField

    #region privateMemberVariable
        /// <summary>
        /// Owned by this row: loaded in Co_SetupItem and returned through Co_FreePrefab in
        /// Co_Clear.
        /// </summary>
        private CmnItemItem     m_itemIcon;
    #endregion // privateMemberVariable

    #region publicMemberVariable
        /// <summary>所持アイテムID</summary>
        public int itemID { get; set; }
        /// <summary>所持数</summary>
        public int itemNum { get; set; }
        /// <summary>
        /// Name and description are looked up from itemID on every read, so they follow the latest
        /// ID.
        /// </summary>
        public string itemName { get { return DyUtility.GetItemName(itemID); } }
        public string itemDescription { get { return DyUtility.GetItemDescription(itemID); } }
    #endregion // publicMemberVariable

	#region overrideMethod
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            // The icon is loaded and parented before the refresh count drops, so anything waiting
            // on the restart sees the icon in place.
            yield return StartCoroutine(Co_SetupItem());
            SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            if (m_itemIcon != null)
            {
                // The icon is set to null only after it is freed, so a later Co_Clear does not
                // free it twice.
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_itemIcon.gameObject));
                m_itemIcon = null;
            }
            SubRefreshCount();
            yield break;
        }
	#endregion // overrideMethod

    #region privateMethod
        /// <summary>
        /// アイテムアイコンを生成し親付け
        /// </summary>
        private IEnumerator Co_SetupItem()
        {
            if (m_attachItem != null)
            {
                // The callback stores the loaded component. The next line uses it directly, so the
                // loaded prefab needs a CmnItemItem; with no m_attachItem no icon is made and
                // UpdateDisplay skips it.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (GameObject loadObj) =>
                {
                    m_itemIcon = loadObj.GetComponent<CmnItemItem>();
                }
                , true
                ));
                m_itemIcon.SetEnableTouch(false);
                // 親付け
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
                DyUtility.SetParent(m_attachItem, attachAbs, m_itemIcon.transform, false);
            }
        }
    #endregion // privateMethod

    #region publicMethod
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // Fills the base class's animation root, which SetAppeared drives.
            m_animInOutAbs = layout.FindViewByExId("root_menu_item_list_item_item_list") as AbsoluteLayout;

            return true;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public void UpdateDisplay()
        {
            if (m_itemIcon != null)
            {
                m_itemIcon.itemID = itemID;
                // The icon's own count is zeroed; the owned count is shown by m_haveNum instead.
                m_itemIcon.itemNum = 0;
                m_itemIcon.UpdateDisplay();
            }
            if (m_haveNum != null)
            {
                m_haveNum.SetNumber(itemNum);
            }
            if (m_uiName != null)
            {
                m_uiName.text = itemName;
            }
            if (m_uiDescription != null)
            {
                m_uiDescription.text = itemDescription;
            }
        }

        /// <summary>
        /// 出現状態設定
        /// </summary>
        /// <param name="isAppeared">出現状態か</param>
        public void SetAppeared(bool isAppeared)
        {
            // A row that is filled while the list is already shown jumps to "st_in", and otherwise
            // waits in "st_wait" for its appear transition.
            if (m_animInOutAbs != null)
            {
                if (isAppeared)
                {
                    m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
                }
                else
                {
                    m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
                }
            }
        }
    #endregion // publicMethod
	}


	public class ItmLstView : UIObject
	{
    #region serializeField
        [SerializeField]
        private Text            m_uiEmptyMessage = null;
        [SerializeField]
        private Text            m_uiSwitchMessage = null;

        [SerializeField]
        private UnlimitedScroll m_scroll = null;
        /// <summary>ボタンパーツリスト</summary>
        [SerializeField]
        private List<ItmLstViewBtnParts> m_btnPartsList = null;
    #endregion // serializeField

    #region privateMemberVariable
        /// <summary>
        /// Items and materials are kept apart; OnUpdateItem maps indices to items first and then to
        /// materials.
        /// </summary>
        private List<ItemOwnData> m_itemDataList = new List<ItemOwnData>();
        private List<ItemOwnData> m_matDataList = new List<ItemOwnData>();
        private bool            m_isAppeared = false;
    #endregion // privateMemberVariable

        /// <summary>
        /// Delay between starting one row's transition and the next, limited to 0 to 20 seconds in
        /// the inspector.
        /// </summary>
        [SerializeField, Range(0f, 20f)]
        private float m_transitionItemInterval = 0.05f;
        public Action onClickSwitch { get; set; }

    #region publicMemberVariable
        /// <summary>全アイテムの数</summary>
        public int      totalItemCount  { get { return m_itemDataList.Count + m_matDataList.Count; } }
    #endregion // publicMemberVariable

    #region overrideMethod
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_1_menu_item_list_back") as AbsoluteLayout;

            return true;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            // The empty-list text is set here but stays hidden until Co_Refresh finds no entries.
            m_uiEmptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("day", "ITEM_LIST_EMPTY");
            m_uiEmptyMessage.enabled = false;
            m_uiSwitchMessage.enabled = false;

            yield return StartCoroutine(m_scroll.Co_Initialize());

            // 切替ボタン
            if (m_btnPartsList != null)
            {
                // Switch buttons are hidden on every restart.
                for (int i = 0; i < m_btnPartsList.Count; i++)
                {
                    if (m_btnPartsList[i].partsType == ItmLstViewBtnParts.PartsType.Switch)
                    {
                        m_btnPartsList[i].SetVisible(false);
                    }
                }
            }
            SubRefreshCount();
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            yield return StartCoroutine(m_scroll.Co_Clear());
            SubRefreshCount();
        }
    #endregion // overrideMethod

    #region publicMethod
        public void Refresh(List<ItemOwnData> _itemList, List<ItemOwnData> _matList)
        {
            StartCoroutine(Co_Refresh(_itemList, _matList));
        }

        public IEnumerator Co_Refresh(List<ItemOwnData> _itemList, List<ItemOwnData> _matList)
        {
            // The entries are copied into this view's own lists, so later changes to the caller's
            // lists do not change what is shown.
            isRefreshing_ = true;
            m_itemDataList.Clear();
            m_itemDataList.AddRange(_itemList);
            m_matDataList.Clear();
            m_matDataList.AddRange(_matList);
            m_uiEmptyMessage.enabled = (totalItemCount <= 0);
            // Content height is row height times the total count: a 120-high row with 5 items and
            // 3 materials gives 960, and the width is left as one row's width.
            Vector2 size = m_scroll.GetItemSize();
            size.y *= totalItemCount;
            m_scroll.UpdateContentSize(size);
            isRefreshing_ = false;
            yield break;
        }

        protected override IEnumerator Co_AppearSub()
        {
            AddTransitionCount();
            yield return StartCoroutine(Co_TransitionSub(true));
            // The flag is set only after every row has finished, so rows filled afterwards start
            // in the shown state.
            m_isAppeared = true;
            SubTransitionCount();
        }

        protected override IEnumerator Co_LeaveSub()
        {
            AddTransitionCount();
            yield return StartCoroutine(Co_TransitionSub(false));
            m_isAppeared = false;
            SubTransitionCount();
        }

        protected override IEnumerator Co_Show()
        {
            AddTransitionCount();
            // On show the background animates first and the rows follow; hide reverses this and
            // ends the background on "st_stop_01".
            m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }
            yield return StartCoroutine(Co_TransitionSub(true));
            SubTransitionCount();
        }

        protected override IEnumerator Co_Hide()
        {
            AddTransitionCount();
            yield return StartCoroutine(Co_TransitionSub(false));
            m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }
            SubTransitionCount();
        }

        /// <summary>
        /// The first loop starts each active row's transition, one per interval; the second waits
        /// for all of them to finish. With 10 active rows and 0.05 seconds, the starts are spread
        /// over about half a second.
        /// </summary>
        private IEnumerator Co_TransitionSub(bool _isAppear)
        {
            for (int i = 0; i < m_scroll.GetItemCount(); i++)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf == false)
                {
                    continue;
                }
                ItmLstListItem item = go.GetComponent<ItmLstListItem>();
                if (_isAppear)
                {
                    item.AppearMain();
                }
                else
                {
                    item.LeaveMain();
                }
                yield return new WaitForSeconds(m_transitionItemInterval);
            }
            for (int i = 0; i < m_scroll.GetItemCount(); i++)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf == false)
                {
                    continue;
                }
                ItmLstListItem item = go.GetComponent<ItmLstListItem>();
                while (item.isPlayTransition)
                {
                    yield return null;
                }
            }
        }

        public void OnUpdateItem(int id, int dataIndex, GameObject go)
        {
            // An index outside the combined range deactivates the row. With 3 items and 2
            // materials, index 4 maps to material 1, since 4 minus 3 is 1.
            bool active = (0 <= dataIndex && dataIndex < totalItemCount);
            go.SetActive(active);
            if (go.activeSelf)
            {
                ItmLstListItem listItem = go.GetComponent<ItmLstListItem>();
                if (dataIndex < m_itemDataList.Count)
                {
                    ItemOwnData itemData = m_itemDataList[dataIndex];
                    listItem.itemID = itemData.id;
                    listItem.itemNum = itemData.quantity;
                }
                else
                {
                    dataIndex -= m_itemDataList.Count;
                    ItemOwnData matData = m_matDataList[dataIndex];
                    listItem.itemID = matData.id;
                    listItem.itemNum = matData.quantity;
                }
                listItem.UpdateDisplay();
                // The row takes the view's current shown state so rows reused while scrolling
                // match the rest.
                listItem.SetAppeared(m_isAppeared);
            }
        }

        /// <summary>
        /// 切替ボタン押下
        /// </summary>
        public void OnClick_Switch()
        {
            
        }
    #endregion // publicMethod
    }

}
