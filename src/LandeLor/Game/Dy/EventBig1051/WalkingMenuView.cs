/*
 * Drives a menu screen showing a row of character list items, a message frame, an event point
 * counter and a progress bar, and turns screen taps into a callback. Co_Restart loads one
 * character item per attach point and the message frame, then zeroes the points and disables
 * tapping; Co_Clear frees these loaded prefabs. Callers set eventPoint, barProgress and the member
 * list, then call Refresh to push them to the display, while PlayProgress animates the bar between
 * two values. Taps are polled in Update only after SetEnableScreenTap(true) and are forwarded to
 * onClickScreenTap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1051
{
    public class WalkingMenuView : BaseMenuView
    {
        /// <summary>
        /// Its local y sets the message frame's vertical position; x is fixed at 0.
        /// </summary>
        [SerializeField]
        RectTransform m_attachMessage = null;

        /// <summary>
        /// One character list item is loaded and parented under each of these attach points, so
        /// this count is the number of visible slots.
        /// </summary>
        [SerializeField]
        List<RectTransform> m_attachCharaList = null;

        List<CmnCharaListItem> m_charaItemList = null;
        MessageFrame m_msgFrame = null;

        [SerializeField]
        ManualNumberDigit m_uiEventPoint = null;

        List<CharacterData> m_memberCharaDataList = new List<CharacterData>();

        AbsoluteLayout m_absLytBar = null;

        ViewBase m_viewTapGuide = null;

        /// <summary>
        /// Gates tap polling in Update; Co_Restart turns it off and only SetEnableScreenTap turns
        /// it on.
        /// </summary>
        bool m_isEnableScreenTap = false;

        /// <summary>
        /// True from the start of the appear transition until the leave transition, including the
        /// message frame's close, has finished.
        /// </summary>
        bool m_isVisible = false;

        System.Action m_onClickScreenTap = null;

        public System.Action onClickScreenTap
        {
            get { return m_onClickScreenTap; }
            set { m_onClickScreenTap = value; }
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_ptr_chara") as LanbeTix.Gfx.AbsoluteLayout;
            m_viewTapGuide = layout.FindViewByExId("root_ptr_msg");
            m_absLytBar = layout.FindViewByExId("swfrm_ptr_bar_anim_load_bar_01") as AbsoluteLayout;

            return true;
        }

        protected override void Update()
        {
            if (m_isEnableScreenTap == false)
                return;

            // Touches over a UI object are skipped, so pressing a button on top of the screen does
            // not also count as a screen tap.
            if (Utility.IsPointerOverGameObject() == false)
            {
                TouchInfo touch = InputManager.Instance.GetTouchInfo(0);
                if (touch != null && DyConst.IsTap(touch))
                {
                    OnClick_ScreenTap();
                }
            }
        }

        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            // Character items and the message frame load one after the other, each waiting for its
            // own load to finish.
            yield return StartCoroutine(Co_SetupCharaItem());
            yield return StartCoroutine(Co_SetupMessageFrame());

            m_isEnableScreenTap = false;
            m_isVisible = false;

            // The point counter is reset before being shown, so the display starts at 0.
            eventPoint = 0;
            m_uiEventPoint.SetNumber(eventPoint, false);

            SetVisibleTapGuide(false);

            SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if (m_charaItemList != null)
            {
                for (int n = 0; n < m_charaItemList.Count; ++n)
                {
                    // Each item is returned through Co_FreePrefab with the same asset type it was
                    // loaded with.
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_charaItemList[n].gameObject));
                }

                m_charaItemList.Clear();
                m_charaItemList = null;
            }

            if (m_msgFrame != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MessageFrame, m_msgFrame.gameObject));
                m_msgFrame = null;
            }

            SubRefreshCount();
        }

        IEnumerator Co_SetupCharaItem()
        {
            m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);

            for (int i = 0; i < m_attachCharaList.Count; ++i)
            {
                CmnCharaListItem item = null;

                // item is assigned inside the load callback, so it is only read after this
                // coroutine has finished.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS,
                delegate (GameObject _loadObj)
                {
                    item = _loadObj.GetComponent<CmnCharaListItem>();
                }, true));

                item.useType = CmnCharaListItem.UseType.Result;
                item.isForceShowCondition = true;
                item.showMode = DyConst.ParamDispMode.Condition;                    
                item.SetEnableTouch(false);

                m_charaItemList.Add(item);

                RectTransform attachRT = m_attachCharaList[i];

                // The item is parented to the layout view that belongs to the attach
                // RectTransform, with the final argument false.
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
                DyUtility.SetParent(attachRT, attachAbs, item.rectTransform, false);
            }

        }

        IEnumerator Co_SetupMessageFrame()
        {
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.MessageFrame,
            delegate (GameObject _loadObj)
            {
                m_msgFrame = _loadObj.GetComponent<MessageFrame>();               
            }, true));

            m_msgFrame.SetFramePositionX(0f);
            m_msgFrame.SetFramePositionY(m_attachMessage.localPosition.y);
        }



        protected override IEnumerator Co_AppearMain()
        {
            m_isVisible = true;

            yield return StartCoroutine(base.Co_AppearMain());
        }

        protected override IEnumerator Co_LeaveMain()
        {
            AddTransitionCount();

            // The frame is closed and waited on only if a message is open. Its close starts before
            // the base leave so both run together, and the wait for it follows.
            bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
            if (doLeaveMsgFrame)
            {
                m_msgFrame.LeaveMain();
            }

            yield return StartCoroutine(base.Co_LeaveMain());

            if (doLeaveMsgFrame)
            {
                while (m_msgFrame.isPlayTransition)
                {
                    yield return null;
                }
            }

            m_isVisible = false;

            SubTransitionCount();
        }

        public MessageFrame msgFrame
        {
            get { return m_msgFrame; }
        }

        public bool isVisible
        {
            get { return m_isVisible; }
        }

        public int eventPoint { get; set; }
        public int barProgress { get; set; }

        public void SetMember(List<CharacterData> _dataList)
        {
            m_memberCharaDataList.Clear();
            if (_dataList != null)
                m_memberCharaDataList.AddRange(_dataList);
        }
        public void Refresh()
        {
            //ポイント更新
            m_uiEventPoint.SetNumber(eventPoint, false);

            //キャラ表示更新.
            for (int i = 0; i < m_charaItemList.Count; ++i)
            {
                CmnCharaListItem item = m_charaItemList[i];

                // Slots beyond the member count are hidden; with three slots and two members, the
                // third item is deactivated.
                if (i < m_memberCharaDataList.Count)
                {
                    CharacterData data = m_memberCharaDataList[i];
                    item.gameObject.SetActive(true);
                    item.characterData = data;
                    item.UpdateDisplay();
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }

            //進行度ゲージ更新
            if (m_absLytBar != null)
            {                
                // Equal start and end values hold the bar at barProgress without animating;
                // PlayProgress passes different values to animate it.
                m_absLytBar.StartSiblingAnimGoStop(barProgress, barProgress);
            }
        }

        public void PlayProgress(int _st, int _ed)
        {
            if (m_absLytBar != null)
            {
                m_absLytBar.StartSiblingAnimGoStop(_st, _ed);
            }
        }

        public void SetVisibleTapGuide(bool _isVisible)
        {
            // Toggles the view's enabled flag, and does nothing if the guide view was not found at
            // initialization.
            if (m_viewTapGuide != null)
                m_viewTapGuide.enabled = _isVisible;
        }

        public void SetEnableScreenTap(bool _isEnable)
        {
            m_isEnableScreenTap = _isEnable;
        }

        public void OnClick_ScreenTap()
        {
            // Does nothing when no callback is set.
            if (m_onClickScreenTap != null)
                m_onClickScreenTap();
        }
    }
}
