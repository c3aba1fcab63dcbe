/*
 * Shows one row of the friend mission list for a NetFriendMissionData. The reward icon prefab is
 * loaded and freed the same way as the daily row. InitializeFromLayout resolves the animated
 * views, builds the two checkbox UVs and maps each condition RectTransform to its layout view.
 * UpdateDisplay fills index-aligned per-condition lists (checkbox, text, root view) and hides the
 * slots beyond the condition count. It also sets the character icons, the progress animation and
 * the completion mask and buttons, using event_num as the completion threshold. OnClick_Receive
 * reports the mission ID with a type of -1.
 */
namespace LandeLor.Game.Dy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;
    using LandeLor.Game.Common;
    using LandeLor.Net;
    using LanbeTix;
    using LanbeTix.Gfx;

    /// <summary>
    /// フレンドミッション一覧　アイテム
    /// </summary>
    public class MssnFriendListItem : UIObject
    {
        /// <summary>
        /// view要素
        /// </summary>
        [SerializeField]
        private RectTransform m_attachItem;
        [SerializeField]
        private Text m_uiTitle;
        [SerializeField]
        ManualNumberDigit m_uiTotalConditionNumber;
        [SerializeField]
        private ManualNumberDigit m_uiClearConditionNumber;
        /// <summary>
        /// This list, m_uiConditionTextList and m_rtConditionList are indexed by condition number;
        /// slots at or past conditionCount are hidden.
        /// </summary>
        [SerializeField]
        private List<RawImageEx> m_uiCheckBoxList;
        [SerializeField]
        private List<Text> m_uiConditionTextList;
        [SerializeField]
        private List<RectTransform> m_rtConditionList;
        [SerializeField]
        private Text m_uiLimit;

        /// <summary>
        /// ミッションデータ
        /// </summary>
        public NetFriendMissionData missionData { get; set; }

        public Action<int, int> onClickRecieve { get; set; }

        private CmnItemItem m_itemIcon = null;
        private ViewBase m_uiCompleteMark = null;
        private List<ViewBase> m_uiConditionRootList = null;
        private AbsoluteLayout m_animProgressAbs;
        private AbsoluteLayout m_animSwitchCharacterAbs;
        /// <summary>
        /// Index 0 holds list_check_01 for an unmet condition and index 1 holds list_check_02 for a
        /// met one.
        /// </summary>
        private Rect[] m_checkBoxUVs;
        [SerializeField]
        private List<RectTransform> m_attachCharaList;
        /// <summary>
        /// Entry i shows the character charactorList[i].
        /// </summary>
        [SerializeField]
        private List<LoadImageIcon> m_uiCharaIcon;
        [SerializeField]
        private RawImageEx m_uiMissionType;
        private Rect[] m_missionTypeUVs;
        [SerializeField]
        private RawImageEx m_uiCompleteMask;
        [SerializeField]
        private List<MssnFriendListItemBtnParts> m_btnParts;
        [SerializeField]
        private Text m_uiRewardText;

        public int index;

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
                // m_itemIcon is set inside the callback, so the lines after the yield depend on
                // the load having finished.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, ((loadObj) =>
                {
                    m_itemIcon = loadObj.GetComponent<CmnItemItem>();
                })));
                m_itemIcon.SetEnableTouch(false);
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItem as RectTransform) as AbsoluteLayout;
                DyUtility.SetParent(m_attachItem, attachAbs, m_itemIcon.transform, false);
            }

            yield break;
        }

        // レイアウト初期化.
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_mission_list_02_list") as AbsoluteLayout;
            m_animProgressAbs = layout.FindViewByExId("swfrm_mission_bar_anim_list_bar_01") as AbsoluteLayout;
            // Its sibling animation is selected by character count minus one in UpdateDisplay.
            m_animSwitchCharacterAbs = layout.FindViewByExId("swtbl_icon_chara_chara_01") as AbsoluteLayout;

            m_uiCompleteMark = layout.FindViewByExId("sw_mission_list_02_ic_success");

            // チェックUV.
            StringBuilder ui = new StringBuilder("list_check_{0:D2}".Length + 8);
            m_checkBoxUVs = new Rect[2];
            for (int i = 0; i < m_checkBoxUVs.Length; ++i)
            {
                ui.Clear();
                ui.AppendFormat("list_check_{0:D2}", i + 1);
                TexUVData uv = uvMan.GetUVData(ui.ToString());
                m_checkBoxUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
            }

            // 条件のルートリスト.
            m_uiConditionRootList = new List<ViewBase>(m_rtConditionList.Count);
            for (int i = 0; i < m_rtConditionList.Count; ++i)
            {
                m_uiConditionRootList.Add(layoutRuntime.FindViewBase(m_rtConditionList[i]));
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
                string result = string.Empty;
                if (missionData != null)
                {
                    // Unlike the daily row, the title always comes from the friend mission table;
                    // -1 or an unknown ID gives empty text.
                    DbFriendMission friendMissionData = Database.Instance.mission.GetFriendMissionData(missionID);
                    if (friendMissionData != null)
                    {
                        result = friendMissionData.mission_name;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// イベント要求数.
        /// </summary>
        public int eventCount
        {
            get
            {
                if (missionData != null)
                {
                    // event_num is the threshold UpdateDisplay compares progress against for
                    // completion; it is separate from the size of the condition list.
                    return missionData.event_num;
                }

                return 0;
            }
        }

        /// <summary>
        /// 要求数.
        /// </summary>
        public int conditionCount
        {
            get
            {
                if (missionData != null)
                {
                    return missionData.conditionList.Count;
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
        /// 条件が達成されているかどうか
        /// </summary>
        /// <param name="_index">条件のインデックス</param>
        public bool IsClearCondition(int _index)
        {
            // An index past the condition list reports not cleared instead of throwing; clear_flag
            // must be exactly 1.
            if (_index >= missionData.conditionList.Count)
            {
                return false;
            }

            return missionData.conditionList[_index].clear_flag == 1;
        }

        /// <summary>
        /// 条件テキスト.
        /// </summary>
        /// <param name="_index">条件のインデックス</param>
        public string GetConditionText(int _index)
        {
            if (_index >= missionData.conditionList.Count)
            {
                return string.Empty;
            }

            return missionData.conditionList[_index].condition_text;
        }

        /// <summary>
        /// キャラクターの数
        /// </summary>
        public int characterCount
        {
            get
            {
                if (missionData != null)
                {
                    return missionData.charactorList.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// キャラクターIDの取得.
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public int GetCharacterID(int _index)
        {
            // Out-of-range indexes and missing data give -1.
            if (missionData != null
                && 0 <= _index && _index < characterCount)
            {
                return missionData.charactorList[_index];
            }

            return -1;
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
                    if (missionData.limitDate == 0)
                    {
                        return string.Empty;
                    }
                    // There is no check for a past limit here, so a negative difference goes
                    // straight to GetRemainingTimeText.
                    long limit = missionData.limitDate - Utility.GetCurrentUnixTime();

                    return DyUtility.GetRemainingTimeText(limit);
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
                // Always empty, so each update clears m_uiRewardText.
                return string.Empty;
            }
        }

        /// <summary>
        /// 報酬のアイテムID.
        /// </summary>
        public int itemID
        {
            get
            {
                if (missionData != null
                    && missionData.itemList.Count > 0)
                {
                    return missionData.itemList[0].itemID;
                }

                return -1;
            }
        }

        /// <summary>
        /// 表示の更新.
        /// </summary>
        public void UpdateDisplay()
        {
            // Example: with event_num 3 and progress 3 the row is complete, even when the digits
            // show a condition list of 5.
            bool isClear = eventCount <= clearConditionCount;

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

            if (m_uiTotalConditionNumber != null)
            {
                m_uiTotalConditionNumber.SetNumber(conditionCount, false);
            }

            if (m_uiClearConditionNumber != null)
            {
                m_uiClearConditionNumber.SetNumber(clearConditionCount, false);
            }

            // 要件別フラグ.
            if (m_uiCheckBoxList != null && m_checkBoxUVs != null)
            {
                for (int i = 0; i < m_uiCheckBoxList.Count; ++i)
                {
                    // Example: with 2 conditions and 4 checkboxes, boxes 0 and 1 get check UV 0 or
                    // 1 from clear_flag, and boxes 2 and 3 are hidden.
                    if (i >= conditionCount)
                    {
                        m_uiCheckBoxList[i].enabled = false;
                        continue;
                    }

                    int clear = 0;
                    if (IsClearCondition(i))
                    {
                        clear = 1;
                    }

                    m_uiCheckBoxList[i].uvRect = m_checkBoxUVs[clear];
                    m_uiCheckBoxList[i].enabled = true;
                }
            }

            if (m_uiConditionTextList != null)
            {
                for (int i = 0; i < m_uiConditionTextList.Count; ++i)
                {
                    if (i >= conditionCount)
                    {
                        m_uiConditionTextList[i].enabled = false;
                        continue;
                    }

                    m_uiConditionTextList[i].enabled = true;
                    m_uiConditionTextList[i].text = GetConditionText(i);
                }
            }

            if (m_uiRewardText != null)
            {
                m_uiRewardText.text = rewardText;
            }

            if (m_uiCompleteMark != null)
            {
                m_uiCompleteMark.enabled = isClear;
            }

            if (m_animProgressAbs != null)
            {
                // The zero-condition case gives 0 instead of dividing. Example: 1 of 4 gives
                // 1*100/4 = 25.
                int parsent = conditionCount > 0 ? clearConditionCount * 100 / conditionCount : 0;

                m_animProgressAbs.StartSiblingAnimGoStop(parsent, parsent);
            }

            if (m_uiCharaIcon != null
                && 0 < m_uiCharaIcon.Count)
            {
                // The loop runs over the mission's characters, not over the icon list; each icon
                // loads the Icon image for its character ID.
                for (int i = 0; i < characterCount; ++i)
                {
                    int charaID = GetCharacterID(i);
                    LoadImageIcon charaIcon = m_uiCharaIcon[i];
                    if (charaIcon != null)
                    {
                        charaIcon.SetCharacterImage(TextureLoader.CharaPackType.Icon, charaID);
                    }
                }
            }

            if (m_uiMissionType != null)
            {
                // The type icon is always hidden for friend missions.
                m_uiMissionType.enabled = false;
            }

            if (m_animSwitchCharacterAbs != null)
            {
                // Example: 3 characters select sibling animation index 2.
                int characterIndex = characterCount - 1;

                m_animSwitchCharacterAbs.StartSiblingAnimGoStop(characterIndex, characterIndex);
            }

            if (m_uiLimit != null)
            {
                m_uiLimit.text = limitText;
            }

            if (m_uiConditionRootList != null)
            {
                for (int i = 0; i < m_uiConditionRootList.Count; ++i)
                {
                    // Only the first conditionCount condition roots are enabled.
                    m_uiConditionRootList[i].enabled = (i < conditionCount);
                }
            }

            if (m_uiCompleteMask != null)
            {
                if (isClear)
                {
                    m_uiCompleteMask.enabled = true;
                }
                else
                {
                    m_uiCompleteMask.enabled = false;
                }
            }

            if (m_btnParts != null)
            {
                for (int i = 0; i < m_btnParts.Count; i++)
                {
                    // The receive buttons appear only when isClear, matching the complete mask
                    // above.
                    if (isClear)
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
            // Makes no completion check of its own and passes -1 as the type, unlike the daily
            // row, which passes its mission type.
            if (onClickRecieve != null)
            {
                onClickRecieve(missionID, -1);
            }
        }

    }
}
