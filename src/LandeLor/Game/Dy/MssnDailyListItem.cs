/*
 * Shows one row of the daily mission list for a NetMissionData and a MissionType. Co_Restart and
 * Co_Clear load and free the reward icon prefab. InitializeFromLayout resolves the animated views
 * and builds UV tables for the type icons and button images. UpdateDisplay derives everything
 * shown from the data: the title, reward text, progress counts, progress bar, limit, type icons,
 * button image and button visibility. Presses arrive through MssnDailyListItemBtnParts at
 * OnClick_Receive, which either reports a completed mission through onClickRecieve or calls
 * onClickReview for a Review mission.
 */
namespace LandeLor.Game.Dy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using LandeLor.Game.Common;
    using LandeLor.Net;
    using LanbeTix;
    using LanbeTix.Gfx;

    /// <summary>
    /// デイリーミッション一覧　アイテム
    /// </summary>
    public class MssnDailyListItem : UIObject
    {
        /// <summary>
        /// Indexes m_missionBtnUVs by declaration order: eRecive is 0 (list_btn_01) and eReview is
        /// 1 (list_btn_02).
        /// </summary>
        enum EButtonType
        {
            eRecive,
            eReview,
        }

        /// <summary>
        /// view要素
        /// </summary>
        [SerializeField]
        private RectTransform m_attachItem;
        [SerializeField]
        private Text m_uiTitle;

        [SerializeField]
        private Text m_uiRewardText;
        [SerializeField]
        ManualNumberDigit m_uiTotalConditionNumber;
        [SerializeField]
        private ManualNumberDigit m_uiClearConditionNumber;

        [SerializeField]
        private Text m_uiLimit;

        /// <summary>
        /// ミッションデータ
        /// </summary>
        public NetMissionData missionData { get; set; }

        /// <summary>
        /// Chooses the database table for the title, the type icon UV and the Review behavior, and
        /// is passed as an int to onClickRecieve.
        /// </summary>
        public NetMissionConst.MissionType missionType { get; set; }
        public Action<int, int> onClickRecieve { get; set; }

        public Action onClickReview { get; set; }

        private CmnItemItem m_itemIcon = null;
        private ViewBase m_uiCompleteMark = null;
        private AbsoluteLayout m_animProgressAbs;
        private AbsoluteLayout m_progressBar;
        [SerializeField]
        private RawImageEx m_uiMissionType1;
        [SerializeField]
        private RawImageEx m_uiMissionType2;
        /// <summary>
        /// Indexed by (int)missionType. Entries 0 and 1 hold list_ic_daily and entries 2 through 12
        /// hold list_ic_event.
        /// </summary>
        private Rect[] m_missionTypeUVs;

        [SerializeField]
        private RawImageEx m_uiButtonImage;
        private Rect[] m_missionBtnUVs;
		
        [SerializeField]
        private List<MssnDailyListItemBtnParts> m_btnParts;
        /// <summary>
        /// 再起動
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Restart()
        {
            // The refresh count stays raised until the icon has been loaded and attached.
            AddRefreshCount();
            yield return StartCoroutine(Co_SetupItem());
            SubRefreshCount();
            yield break;
        }

        /// <summary>
        /// 開放
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if (m_itemIcon != null)
            {
                // Clearing the reference makes UpdateDisplay skip the icon until Co_Restart loads
                // a new one.
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_itemIcon.gameObject));
                m_itemIcon = null;
            }

            SubRefreshCount();
            yield break;
        }

        private IEnumerator Co_SetupItem()
        {
            // アイテムアイコン.
            if (m_attachItem != null)
            {
                // m_itemIcon is assigned inside the load callback, so the lines after this yield
                // depend on the load having completed.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, ((loadObj) =>
                {
                    m_itemIcon = loadObj.GetComponent<CmnItemItem>();
                })));
                // Touch is turned off on the icon, and the icon is parented under the layout view
                // that wraps m_attachItem.
                m_itemIcon.SetEnableTouch(false);
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItem as RectTransform) as AbsoluteLayout;
                DyUtility.SetParent(m_attachItem, attachAbs, m_itemIcon.transform, false);
            }

            yield break;
        }

        //!	レイアウト初期化
        public override bool  InitializeFromLayout(Layout layout, TexUVListManager uvMan )
        {
            base.InitializeFromLayout(layout, uvMan);

            // When a lookup does not yield an AbsoluteLayout, the field becomes null and
            // UpdateDisplay and SetAppeared skip that block.
            m_animInOutAbs = layout.FindViewByExId("root_mission_list_01_list") as AbsoluteLayout;
            m_animProgressAbs = layout.FindViewByExId("swfrm_mission_bar_anim_list_bar_01") as AbsoluteLayout;

            m_uiCompleteMark = layout.FindViewByExId("sw_mission_list_01_ic_success");
            m_progressBar = layout.FindViewByExId("sw_mission_list_01_bar") as AbsoluteLayout;

            // Each position in this list is the mission type value that missionTypeUV reads, so
            // the order follows NetMissionConst.MissionType.
            string[] textureIdList ={
                                        "list_ic_daily",
                                        "list_ic_daily",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                        "list_ic_event",
                                    };
            int num = textureIdList.Length;
            m_missionTypeUVs = new Rect[num];
            for (int i = 0; i < m_missionTypeUVs.Length; ++i)
            {
                TexUVData uv = uvMan.GetUVData(textureIdList[i].ToString());
                m_missionTypeUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
            }

            // The order matches EButtonType.
            string[] btnTypeList = 
                {
                "list_btn_01",
                "list_btn_02",
            };
            num = btnTypeList.Length;
            m_missionBtnUVs = new Rect[num];
            for (int i = 0; i < m_missionBtnUVs.Length; ++i)
            {
                TexUVData uv = uvMan.GetUVData(btnTypeList[i].ToString());
                m_missionBtnUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
            }
            
            return true;
        }

        /// <summary>
        /// ミッションID
        /// </summary>
        /// 
        public int missionID
        {
            get
            {
                if (missionData != null)
                {
                    return missionData.id;
                }

                // A value of -1 stands for no mission data and is also what onClickRecieve would
                // receive.
                return -1;
            }
        }

        /// <summary>
        /// タイトルテキスト.
        /// </summary>
        public string titleText
        {
            get
            {
                if (missionData != null)
                {
                    string result = string.Empty;
                    // Non-empty server text wins. Otherwise the name comes from the database by
                    // type: Daily and EventDaily read the daily mission table, Record and Event
                    // read the special table, and any other type, such as Review, gives an empty
                    // title.
                    if (!missionData.condition_text.Equals(string.Empty))
                    {
                        result = missionData.condition_text;
                    }
                    else
                    {
                        switch (missionType)
                        {
                            case NetMissionConst.MissionType.Daily:
                            case NetMissionConst.MissionType.EventDaily:
                                DbDailyMission dailyMissionData = Database.Instance.mission.GetDailyMissionData(this.missionID);
                                if (dailyMissionData != null)
                                {
                                    result = dailyMissionData.mission_name;
                                }
                                break;
                            case NetMissionConst.MissionType.Record:
                            case NetMissionConst.MissionType.Event:
                                DbSpecialMission specialMissionData = Database.Instance.mission.GetSpecialMissionData(this.missionID);
                                if (specialMissionData != null)
                                {
                                    result = specialMissionData.mission_name;
                                }
                                break;
                        }
                    }
                    return result;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 報酬テキスト.
        /// </summary>
        public string rewardText
        {
            get
            {
                if (missionData != null)
                {
                    string result = string.Empty;  
                    // Each pass overwrites result, so the text comes from the last reward item. A
                    // quantity of 2 or more fills the item_name_multi format with the name and the
                    // quantity; otherwise the bare name is used.
                    for (int i = 0; i < missionData.itemList.Count; i++)
                    {
                        if (2 <= missionData.itemList[i].quantiry)
                        {
                            result = MessageManager.Instance.GetMessage("item", "item_name_multi");
                            result = string.Format(result, DyUtility.GetItemName(missionData.itemList[i].itemID), missionData.itemList[i].quantiry);
                        }
                        else
                        {
                            result = DyUtility.GetItemName(missionData.itemList[i].itemID);
                        }
                    }
                    
                    return result;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 要求数
        /// </summary>
        public int conditionCount
        {
            get
            {
                if (missionData != null)
                {
                    return missionData.conditions;
                }

                return 0;
            }
        }

        /// <summary>
        /// 消化数
        /// </summary>
        public int clearConditionCount
        {
            get
            {
                if (missionData != null)
                {
                    return missionData.progress;
                }

                return 0;
            }
        }

        /// <summary>
        /// 期限テキスト
        /// </summary>
        public string limitText
        {
            get
            {
                if (missionData != null)
                {
                    // A limitDate of 0 shows no limit. A limit already in the past also gives
                    // empty text instead of a negative remaining time.
                    if (missionData.limitDate == 0)
                    {
                        return string.Empty;
                    }
                    long limit = missionData.limitDate - Utility.GetCurrentUnixTime();
                    if (limit < 0)
                    {
                        return string.Empty;
                    }

                    return DyUtility.GetRemainingTimeText(limit);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 報酬アイテムID
        /// </summary>
        public int itemID
        {
            get
            {
                // Only the first reward item sets the icon; -1 is returned when there are no
                // rewards.
                if (missionData != null
                    && missionData.itemList.Count > 0)
                {
                    return missionData.itemList[0].itemID;
                }

                return -1;
            }
        }

        /// <summary>
        /// ミッションタイプに基づいたUV矩形
        /// </summary>
        public Rect missionTypeUV
        {
            get
            {
                return m_missionTypeUVs[(int)missionType];
            }
        }

        /// <summary>
        /// 達成したかどうか
        /// </summary>
        bool complete
        {
            get
            {
                // With no mission data both counts are 0, so the row counts as complete; progress
                // above the requirement also counts.
                return conditionCount <= clearConditionCount;
            }
        }

        /// <summary>
        /// 表示の更新
        /// </summary>
        public void UpdateDisplay()
        {
            bool isClear = complete;
            bool review = (missionType == NetMissionConst.MissionType.Review) ? true : false;

            if (m_itemIcon != null)
            {
                m_itemIcon.itemID = itemID;
                m_itemIcon.itemNum = 0;
                m_itemIcon.UpdateDisplay();
            }

            if (m_uiTitle != null)
            {
                m_uiTitle.text = titleText;
            }

            if (m_uiRewardText != null)
            {
                m_uiRewardText.text = rewardText;
            }

            if (m_uiTotalConditionNumber != null)
            {
                m_uiTotalConditionNumber.SetNumber(conditionCount, false);
            }

            if (m_uiClearConditionNumber != null)
            {
                m_uiClearConditionNumber.SetNumber(clearConditionCount, false);
            }

            if (m_uiCompleteMark != null)
            {
                m_uiCompleteMark.enabled = isClear;
            }

            if (m_uiLimit != null)
            {
                m_uiLimit.text = limitText;
            }

            if (m_progressBar != null)
            {
                // The bar is hidden while progress is 0 and shown for any positive progress.
                if (clearConditionCount == 0)
                {
                    m_progressBar.enabled = false;
                }
                else
                {
                    m_progressBar.enabled = true;
                }
            }

            if (m_animProgressAbs != null)
            {
                if (clearConditionCount > 0)
                {
                    // Example: a progress of 3 against a requirement of 5 gives 3*100/5 = 60, and
                    // 2 of 3 gives 66 through integer division. At zero progress no animation call
                    // is made.
                    int parsent = clearConditionCount * 100 / conditionCount;

                    m_animProgressAbs.StartSiblingAnimGoStop(parsent, parsent);
                }
            }

            // EventDaily shows both icons: UV 1 (list_ic_daily) and UV 2 (list_ic_event). Review
            // and Daily hide both icons. Every other type shows one icon picked by missionTypeUV
            // and hides the second.
            if (missionType == NetMissionConst.MissionType.EventDaily)
            {
                if (m_uiMissionType1 != null)
                {
                    m_uiMissionType1.enabled = true;
                    m_uiMissionType1.uvRect = m_missionTypeUVs[1];
                }

                if (m_uiMissionType2 != null)
                {
                    m_uiMissionType2.enabled = true;
                    m_uiMissionType2.uvRect = m_missionTypeUVs[2];
                }
            }
            else if (missionType == NetMissionConst.MissionType.Review)
            {
                if (m_uiMissionType1 != null && m_uiMissionType2 != null)
                {
                    m_uiMissionType1.enabled = false;
                    m_uiMissionType2.enabled = false;
                }
            }
            else if (missionType != NetMissionConst.MissionType.Daily)
            {
                if (m_uiMissionType1 != null)
                {
                    m_uiMissionType1.enabled = true;
                    m_uiMissionType1.uvRect = missionTypeUV;
                }
                m_uiMissionType2.enabled = false;
            }
            else if (m_uiMissionType1 != null && m_uiMissionType2 != null)
            {
                m_uiMissionType1.enabled = false;
                m_uiMissionType2.enabled = false;
            }

            if (m_uiButtonImage != null)
            {
                // A complete mission always gets the receive image (list_btn_01); only an
                // incomplete Review mission gets list_btn_02.
                if (isClear)
                {
                    m_uiButtonImage.uvRect = m_missionBtnUVs[(int)EButtonType.eRecive];
                }
                else if (review)
                {
                    m_uiButtonImage.uvRect = m_missionBtnUVs[(int)EButtonType.eReview];
                }
                else
                {
                    m_uiButtonImage.uvRect = m_missionBtnUVs[(int)EButtonType.eRecive];
                }
            }

            if (m_btnParts != null)
            {
                for (int i = 0; i < m_btnParts.Count; i++)
                {
                    // The parts are shown whenever the row can act: it is complete, or it is a
                    // Review mission.
                    if (isClear || review)
                    {
                        m_btnParts[i].SetVisible(true);
                    }
                    else
                    {
                        m_btnParts[i].SetVisible(false);
                    }
                }
            }
        }

        /// <summary>
        /// 表示状態設定.
        /// </summary>
        /// <param name="isAppeared">表示状態.</param>
        public void SetAppeared(bool isAppeared)
        {
            if (m_animInOutAbs != null)
            {
                if (isAppeared)
                {
                    // st_in plays the row's entry animation, and st_wait holds it in the waiting
                    // state.
                    m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
                }
                else
                {
                    m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
                }
            }
        }

        /// <summary>
        /// 「受け取る」ボタンのクリック
        /// </summary>
        public void OnClick_Receive()
        {
            // Completion is checked first, so a completed Review mission goes to onClickRecieve.
            // An incomplete mission that is not a Review does nothing.
            if (complete)
            {
                if (onClickRecieve != null)
                {
                    onClickRecieve(missionID, (int)missionType);
                }
            }
            else if (missionType == NetMissionConst.MissionType.Review)
            {
                if (onClickReview != null)
                {
                    onClickReview();
                }
            }
        }

    }
}
