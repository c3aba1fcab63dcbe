/*
 * A window for choosing where a supporter goes in a team. The caller fills the static configStatus
 * before opening it. On entry the window copies the player manager, characters, supporter and
 * callbacks into the view, makes a working copy of the team, rebuilds the view and plays the main
 * entry, then the sub entry. A character press sets the supporter position on the working copy and
 * refreshes the view while touches are blocked, and supporterPosition reads the result. Cancel
 * marks the window so that closing clears the view's setting; decide leaves it as it is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class SupporterSettingWindow : WindowMenuBase
    {
        /// <summary>
        /// Settings handed over by the opener; Clear resets every field, including both callbacks.
        /// </summary>
        public class ConfigStatus
        {
            public DyPlayerManager dyPlayerMgr;
            public List<CharacterData> charaDataList;
            public TeamData teamData;
            public OtherUserData supporterData;

            /// <summary> 決定ボタン押下時通知 </summary>
            public System.Action<SupporterSettingWindow> onClickDecide { get; set; }

            /// <summary> キャンセルボタン押下時通知 </summary>
            public System.Action<SupporterSettingWindow> onClickCancel { get; set; }

            public ConfigStatus()
            {
                Clear();
            }

            public void Clear()
            {
                dyPlayerMgr = null;
                charaDataList = null;
                teamData = null;
                supporterData = null;

                onClickDecide = null;
                onClickCancel = null;
            }
        }

        /// <summary>
        /// Every window of this type shares it, so the values must be set just before each opening.
        /// teamData must not be null, because entry copies from it.
        /// </summary>
        public static ConfigStatus configStatus = new ConfigStatus();

        /// <summary> 決定ボタン押下時通知 </summary>
        public System.Action<SupporterSettingWindow> onClickDecide { get; set; }

        /// <summary> キャンセルボタン押下時通知 </summary>
        public System.Action<SupporterSettingWindow> onClickCancel { get; set; }

        private bool m_isCancel;
        private SpprtrSettingWindowView m_myView;
        /// <summary>
        /// The team snapshots: the config team is copied into m_prevTeamData, and that is copied
        /// into m_nextTeamData, which holds the edits.
        /// </summary>
        private TeamData m_prevTeamData = new TeamData();
        private TeamData m_nextTeamData = new TeamData();

        private SpprtrSettingWindowView myView
        {
            get
            {
                // Resolved from the menu view on first use and cached.
                if (m_myView == null)
                {
                    m_myView = m_menuView as SpprtrSettingWindowView;
                }
                return m_myView;
            }
        }

        public int supporterPosition
        {
            get { return m_nextTeamData.guestPosition; }
        }

        protected override IEnumerator ExecuteSetup()
        {
            yield return StartCoroutine(base.ExecuteSetup());

            // View events are connected at setup, before the entry transition supplies the data.
            myView.onClickChara = OnClick_Character;
            myView.onClickDecide = OnClick_Decide;
            myView.onClickCancel = OnClick_Cancel;
        }

        protected override IEnumerator ExecuteEnd()
        {
            //決定で終了した以外の時は復帰させる
            if (m_isCancel)
            {
                //インジケータ表示開始
                IndicatorController.Instance.Show();

                // Only a cancel clears the view's setting; an indicator covers the wait until the
                // view finishes refreshing.
                myView.ClearSetting();
                while (myView.isRefreshing)
                {
                    yield return null;
                }

                //インジケータ表示終了
                IndicatorController.Instance.Hide();
            }

            yield return StartCoroutine(base.ExecuteEnd());
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            //共通情報はこのクラスで保持してよい

            //スタティックな情報の受け取り
            m_isCancel = false;
            myView.SetPlayerManager( configStatus.dyPlayerMgr);
            myView.SetCharacterDataList(configStatus.charaDataList);
            myView.SetSupporterData(configStatus.supporterData);

            onClickDecide = configStatus.onClickDecide;
            onClickCancel = configStatus.onClickCancel;

            //編成クラス更新
            configStatus.teamData.CopyTo(m_prevTeamData);
            // Order matters here: m_prevTeamData is taken from the config team first, then
            // m_nextTeamData is taken from it.
            m_prevTeamData.CopyTo(m_nextTeamData);

            // Rebuild gets the config team, not the working copy.
            myView.Rebuild(configStatus.teamData);
            while (myView.isRefreshing)
            {
                yield return null;
            }

            // Main and sub entries play one after the other, each awaited before the next, and the
            // appeared callback fires last.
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

            onCallbackAppeared?.Invoke();
        }

        private IEnumerator Co_RefreshView(int _supporterPosition)
        {
            //タッチ時にブロック
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.CategoryType.Block, false);

            // Only the guest position changes; the rest of the working team stays as it was copied
            // at entry.
            m_nextTeamData.guestPosition = _supporterPosition;
            myView.Refresh(m_nextTeamData);
            while (myView.isRefreshing)
            {
                yield return null;
            }
            //タッチブロック解除
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.CategoryType.Block, true);
        }

        /// <summary> キャラクターボタンが押された時 </summary>
        public void OnClick_Character(int _position, int _charaID)
        {
            // Each press starts its own refresh coroutine.
            StartCoroutine(Co_RefreshView(_position));
        }

        public void OnClick_Decide()
        {
            onClickDecide?.Invoke(this);
        }

        public void OnClick_Cancel()
        {
            // The flag is set before the callback, so it is already in place when ExecuteEnd runs,
            // even if the callback closes the window.
            m_isCancel = true;
            onClickCancel?.Invoke(this);
        }
    }
}
