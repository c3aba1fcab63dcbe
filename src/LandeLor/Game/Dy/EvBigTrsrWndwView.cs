/*
 * Runs the treasure-box window: a controller pushes state through the Set* methods and
 * SetTreasureData, then calls Refresh, which runs Co_Refresh to update the labels, the reward list
 * and the box list, open the selected box and wait for animations. Co_Restart loads an item icon
 * for each box that has an attach point, numbers the boxes from 1 and routes their clicks to
 * onClickBox. Co_Clear frees those icons again. EvBigTrsrWndwViewBtnParts buttons forward their
 * decide events to the view's OnClick_* handlers, which raise the matching delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// お宝図.
    /// </summary>
    public class EvBigTrsrWndwView : UIObject
    {
        #region define

        #endregion

        #region serialize

        /// <summary>
        /// Digit display of the user's totalMC, written by RefreshHaveCost; it is skipped when not
        /// assigned.
        /// </summary>
        [SerializeField]
        private ManualNumberDigit m_uiHaveMC = null;

        /// <summary>
        /// メッセージ.
        /// </summary>
        [SerializeField]
        private Text m_uiMessage = null;

        /// <summary>
        ///報酬アイテムリスト.
        /// </summary>
        [SerializeField]
        private List<EvBigTrsrRewardItem> m_rewardItemList = null;

        /// <summary>
        /// ボックスアイテムリスト.
        /// </summary>
        [SerializeField]
        private List<EvBigTrsrBoxItem> m_boxItemList = null;

        /// <summary>
        /// チャンスボタン.
        /// </summary>
        [SerializeField]
        private EvBigTrsrWndwViewBtnParts m_chanceBtn = null;

        /// <summary>
        /// Enabled only when a chance exists; Co_Refresh picks the paid or the free chance message
        /// for it.
        /// </summary>
        [SerializeField]
        private Text m_uiChanceMessage = null;

        #endregion

        #region private params

        /// <summary>
        /// Layout view looked up in InitializeFromLayout; Co_Refresh enables it only when the
        /// chance exists and costs nothing.
        /// </summary>
        private LanbeTix.Gfx.ViewBase m_vbFirstFree;
        /// <summary>
        /// Negative means no chance, 0 a free chance and a positive value a paid one. For example,
        /// -1 hides the chance button, 0 shows the free message and this view, and 50 shows the
        /// paid message.
        /// </summary>
        private int m_chanceCostMC = -1;

        /// <summary>
        /// Private copy filled by SetTreasureData; entry i feeds reward item i, and its isGet flags
        /// are counted to detect the first opening.
        /// </summary>
        private List<NetTreasureItemData> m_treasureItemList = new List<NetTreasureItemData>();

        #endregion

        #region public property

        /// <summary>
        /// Only element 0 is used by Co_Refresh, as the content of the box whose index equals
        /// m_openBoxID.
        /// </summary>
        public List<NetGetItemData> m_getItemList = new List<NetGetItemData>();

        #endregion

        #region private params

        /// <summary>
        /// 開けるBOXのID.
        /// </summary>
        private int m_openBoxID = 0;

        /// <summary>
        /// 宝箱の値段.
        /// </summary>
        private int m_costMC = 0;

        /// <summary>
        /// ボックスのタイプ.
        /// </summary>
        private NetGetTreasure.eBoxType m_boxType;


        #endregion

        #region delegate method

        /// <summary>
        /// イベント : クリック (閉じる).
        /// </summary>
        public System.Action onClickClose { get; set; }
        /// <summary>
        /// イベント : クリック (星購入).
        /// </summary>
        public System.Action onClickShopMC { get; set; }
        /// <summary>
        /// イベント : クリック (チャンス).
        /// </summary>
        public System.Action onClickChance { get; set; }
        /// <summary>
        /// イベント : クリック (ボックス).
        /// </summary>
        public System.Action<int> onClickBox { get; set; }

        #endregion

        #region public method

        /// <summary>
        /// 初期化.
        /// </summary>
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout _layout, LanbeTix.Gfx.TexUVListManager _uvMan)
        {
            // m_animInOutAbs stays null if the id is missing or is not an AbsoluteLayout, so every
            // later use checks it for null.
            base.InitializeFromLayout(_layout, _uvMan);
            m_animInOutAbs = _layout.FindViewByExId("root_1_tresure_ha_reward_txt") as LanbeTix.Gfx.AbsoluteLayout;

            m_vbFirstFree = _layout.FindViewByExId("sw_bonus_btn_free_ic");
            return true;
        }

        /// <summary>
        /// 再開.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // The refresh count brackets the whole coroutine, including each yield.
            AddRefreshCount();

            if (m_uiMessage != null)
            {
                m_uiMessage.text = string.Empty;
            }

            if (m_uiChanceMessage != null)
            {
                m_uiChanceMessage.text = string.Empty;
            }

            if (m_animInOutAbs != null)
            {
                m_animInOutAbs.StartSiblingAnimDefault();
            }

            // Items restart one after another; each waits for the previous coroutine to finish.
            for (int i = 0; i < m_rewardItemList.Count; ++i)
            {
                EvBigTrsrRewardItem item = m_rewardItemList[i];
                yield return StartCoroutine(item.Co_Restart());
            }

            for (int i = 0; i < m_boxItemList.Count; ++i)
            {
                EvBigTrsrBoxItem item = m_boxItemList[i];
                yield return StartCoroutine(item.Co_Restart());

                // Only boxes that have an attach point get an item icon.
                if (item.attachItemIcon != null)
                {
                    // The load callback stores the icon, and the next line depends on that
                    // callback having run before this coroutine completes.
                    yield return StartCoroutine(Co_LoadUIObjectPref(
                        UIAssetManager.Type.CmnItemItem,
                        (loadObj) =>
                        {
                            item.itemIcon = loadObj.GetComponent<CmnItemItem>();
                        },
                        true));

                    // The icon is made untouchable so that touches go to the box item instead.
                    item.itemIcon.SetEnableTouch(false);

                    LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(item.attachItemIcon) as LanbeTix.Gfx.AbsoluteLayout;
                    DyUtility.SetParent(item.attachItemIcon, attachAbs, item.itemIcon.transform, false);
                }

                // Boxes are numbered from 1, so the first box gets index 1. Co_Refresh compares
                // this index with m_openBoxID, so SetOpenBoxID must use the same numbering.
                item.index = i + 1;
                item.onClickSelect = OnClick_Box;
                item.SetEnableTouch(true);
            }

            if (m_chanceBtn != null)
            {
                // The chance button stays hidden until Co_Refresh checks m_chanceCostMC.
                m_chanceBtn.SetVisible(false);
            }

            SubRefreshCount();
        }

        /// <summary>
        /// クリア.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            for (int i = 0; i < m_rewardItemList.Count; ++i)
            {
                EvBigTrsrRewardItem item = m_rewardItemList[i];
                yield return StartCoroutine(item.Co_Clear());
            }

            for (int i = 0; i < m_boxItemList.Count; ++i)
            {
                EvBigTrsrBoxItem item = m_boxItemList[i];
                yield return StartCoroutine(item.Co_Clear());

                // The icon is freed and the reference nulled so that the next Co_Restart loads a
                // fresh one.
                if (item.itemIcon != null)
                {
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, item.itemIcon.gameObject));
                    item.itemIcon = null;
                }
            }

            SubRefreshCount();
        }

        /// <summary>
        /// セットアップ　ボックスのタイプ.
        /// </summary>
        public void SetBoxType(NetGetTreasure.eBoxType _boxType)
        {
            m_boxType = _boxType;
        }

        /// <summary>
        /// 値段をセットアップ.
        /// </summary>
        public void SetCostMC(int _cost)
        {
            m_costMC = _cost;
        }

        /// <summary>
        /// 開けるボックスのIDをセットアップ.
        /// </summary>
        public void SetOpenBoxID(int _id)
        {
            m_openBoxID = _id;
        }

        /// <summary>
        /// チャンスの値段をセットアップ.
        /// </summary>
        public void SetChanceCostMC(int _cost)
        {
            m_chanceCostMC = _cost;
        }

        /// <summary>
        /// データをセットアップ.
        /// </summary>
        public void SetTreasureData(List<NetTreasureItemData> _treasureList, List<NetGetItemData> _getList)
        {
            // Both lists are cleared first, so a null argument leaves its list empty instead of
            // keeping old data.
            m_treasureItemList.Clear();
            m_getItemList.Clear();

            if (null != _treasureList)
            {
                m_treasureItemList.AddRange(_treasureList);
            }

            if (null != _getList)
            {
                m_getItemList.AddRange(_getList);
            }
        }

        /// <summary>
        /// リフレッシュ.
        /// </summary>
        public void Refresh()
        {
            // Not awaited; callers can check isRefreshing_ to see whether the refresh and its
            // animations are still running.
            StartCoroutine(Co_Refresh());
        }

        /// <summary>
        /// 所持コスト表示更新.
        /// </summary>
        public void RefreshHaveCost()
        {
            if (m_uiHaveMC != null)
            {
                UserData user = SingletonBehaviour<Database>.Instance.user;
                // totalMC is cast to int before display.
                m_uiHaveMC.SetNumber((int)user.totalMC, false);
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// コルーチン : リフレッシュ.
        /// </summary>
        private IEnumerator Co_Refresh()
        {
            // Stays true across every yield below and is reset only at the end of the coroutine.
            isRefreshing_ = true;

            bool isExistChance = (0 <= m_chanceCostMC);

            if (m_chanceBtn != null)
            {
                m_chanceBtn.SetVisible(isExistChance);
            }

            // メッセージ.
            if (m_uiMessage != null)
            {
                m_uiMessage.text = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_message");
                // string.Format puts m_costMC into the format item of the message looked up just
                // above.
                m_uiMessage.text = string.Format(m_uiMessage.text, m_costMC);
            }

            if (m_uiChanceMessage != null)
            {
                m_uiChanceMessage.enabled = isExistChance;
                
                // A cost of 0 takes the free branch; a negative cost also lands here, but the
                // label is disabled on the line above in that case.
                if(0 < m_chanceCostMC)
                {
                    m_uiChanceMessage.text = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_chance_message");
                }
                else
                {
                    m_uiChanceMessage.text = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_chance_free_message");
                }
            }

            if (m_vbFirstFree != null)
            {
                // Shown only for a free chance: 0 gives true, while both -1 and 50 give false.
                m_vbFirstFree.enabled = (isExistChance && !(0 < m_chanceCostMC));
            }

            // Reward items beyond the treasure list's length keep whatever they showed before.
            for (int i = 0; i < m_rewardItemList.Count; ++i)
            {
                EvBigTrsrRewardItem item = m_rewardItemList[i];

                if (i < m_treasureItemList.Count)
                {
                    NetTreasureItemData data = m_treasureItemList[i];
                    item.itemID = data.itemID;
                    item.itemQuantity = data.quantity;
                    item.isGet = data.isGet;
                    item.panelType = data.panelType;
                    item.UpdateDisplay();
                }
            }

            for (int i = 0; i < m_boxItemList.Count; ++i)
            {
                EvBigTrsrBoxItem item = m_boxItemList[i];
                // Every box gets the box type first; only the matching box below also gets item
                // data.
                item.boxType = m_boxType;
                item.UpdateDisplay();
            }

            bool doOpenBox = false;
            // When the list is empty, no box opens and doOpenBox stays false.
            if (0 < m_getItemList.Count)
            {
                NetGetItemData data = m_getItemList[0];

                for (int i = 0; i < m_boxItemList.Count; ++i)
                {
                    EvBigTrsrBoxItem item = m_boxItemList[i];
                    // The break below ensures at most one box opens per refresh, even if several
                    // indexes match.
                    if (item.index == m_openBoxID)
                    {
                        item.itemID = data.itemID;
                        item.itemQuantity = data.quantity;
                        item.boxType = m_boxType;
                        item.UpdateDisplay();

                        GameSound.PlaySE(GameSound.SeID.Menu_CommonOk);
                        item.Open();

                        item.SetEnableTouch(false);
                        doOpenBox = true;
                        break;
                    }
                }
            }

            RefreshHaveCost();

            // Counts the rewards already taken, which decides whether the label animation runs.
            int openCount = 0;
            for (int i = 0; i < m_treasureItemList.Count; ++i)
            {
                if (m_treasureItemList[i].isGet)
                {
                    ++openCount;
                }
            }

            // 1回目の開封時に報酬ラベルを変更.
            if (1 == openCount)
            {
                // Runs only when exactly one reward is taken. For example, isGet flags of true,
                // false, false give openCount 1 and hide the label, but a second pickup gives 2
                // and skips this step.
                if (m_animInOutAbs != null)
                {
                    m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

                    while (m_animInOutAbs.IsPlaying())
                    {
                        yield return null;
                    }
                }
            }

            if (doOpenBox)
            {
                // The loop waits on each box in turn until none is playing its animation, so the
                // refresh ends only after the opening animation.
                for (int i = 0; i < m_boxItemList.Count; ++i)
                {
                    EvBigTrsrBoxItem item = m_boxItemList[i];

                    while (item.isPlayAnim)
                    {
                        yield return null;
                    }
                }
            }

            isRefreshing_ = false;
        }


        /// <summary>
        /// 退場トランジション : main.
        /// </summary>
        protected override IEnumerator Co_LeaveMain()
        {
            // Plays the show-label animation, the counterpart of the hide step in Co_Refresh, and
            // holds the transition count until it finishes.
            AddTransitionCount();

            if (m_animInOutAbs != null)
            {
                m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

                while (m_animInOutAbs.IsPlaying())
                {
                    yield return null;
                }
            }

            SubTransitionCount();
        }

        #endregion

        #region event

        /// <summary>
        /// クリック : 閉じる.
        /// </summary>
        public void OnClick_Close()
        {
            // If no handler is assigned, the click does nothing; the same applies to the other
            // handlers below.
            if (null != onClickClose)
            {
                onClickClose();
            }
        }

        /// <summary>
        /// クリック : 星購入.
        /// </summary>
        public void OnClick_ShopMC()
        {
            if (null != onClickShopMC)
            {
                onClickShopMC();
            }
        }

        /// <summary>
        /// クリック : チャンス.
        /// </summary>
        public void OnClick_Chance()
        {
            if (null != onClickChance)
            {
                onClickChance();
            }
        }

        /// <summary>
        /// クリック : ボックス.
        /// </summary>
        public void OnClick_Box(int _index)
        {
            if (null != onClickBox)
            {
                onClickBox(_index);
            }
        }

        #endregion
    }

    /// <summary>
    /// お宝図 : 操作ボタンパーツ.
    /// </summary>
    public class EvBigTrsrWndwViewBtnParts : AnimButtonBaseEx
    {

        #region enum

        /// <summary>
        /// パーツの種類.
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// The default value matches no case in CallbackDecide, so a button left as Illegal
            /// never forwards a click.
            /// </summary>
            Illegal = 0,

            ShopMC,     // 星購入
            Close,      // 閉じる
            Chance,     // チャンス
        }

        #endregion

        #region serialize

        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;
        /// <summary>
        /// The view that receives the forwarded clicks; if it is null, decide events are dropped.
        /// </summary>
        [SerializeField]
        private EvBigTrsrWndwView m_root = null;

        #endregion

        #region property

        /// <summary>
        /// パーツタイプ.
        /// </summary>
        public PartsType partsType
        {
            get
            {
                return m_partsType;
            }
        }

        #endregion

        #region CallBack

        /// <summary>
        /// コールバック : 状態変更.
        /// </summary>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);
            // Only the change from Off to OffIdle counts as a decision; all other state changes
            // just run the base handling.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// コールバック : 決定.
        /// </summary>
        private void CallbackDecide()
        {

            if (m_root == null)
            {
                return;
            }

            // Each part type calls one matching view handler, which then raises that handler's
            // delegate.
            switch (m_partsType)
            {
                case PartsType.ShopMC: m_root.OnClick_ShopMC();
                    break;

                case PartsType.Close: m_root.OnClick_Close();
                    break;

                case PartsType.Chance: m_root.OnClick_Chance();
                    break;
            }
        }

        #endregion
    }
}
