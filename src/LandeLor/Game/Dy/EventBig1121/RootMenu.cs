/*
 * Root menu of this event. At start it launches a background chain of requests for event info,
 * spring info, ranking and the closet condition list, while it loads the message bank and the
 * event's setting assets. The entry transition waits for that chain. Only if every request
 * succeeded does it pass the results to the view, play an optional boss encounter and start the
 * post-entry work. That work tries the event treasure, refetches spring info when a treasure
 * opened, and then shows pending notifications. Touch input through MenuTouchManager is disabled
 * around each of these steps, and button handlers move to other menus through the
 * single-transition guard.
 */
using System;
using System.Collections;
using LanbeTix;
using LandeLor.Game.Common;
using Net = LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1121
{
    public class RootMenu : BaseMenu
    {
        /// <summary>
        /// State of the startup request chain: None before it starts, Working while it runs, then
        /// Success or Fail.
        /// </summary>
        private enum eNetResult
        {
            None,
            Working,
            Success,
            Fail,
        }
        /// <summary>
        /// Read by both transitions. Any value other than Success skips the view setup on entry and
        /// the leave animations on exit.
        /// </summary>
        private eNetResult m_e_netresult_on_menu_start = eNetResult.None;
        private MenuSetting m_menuSetting;
        private OpenEventSoundSetting m_sound_settings;

        private Net.NetEventGetSpringInfo m_netSpringInfo;
        private Net.NetEventGetRanking m_netRank;

        private RootMenuView m_myView;
        private RootMenuView myView
        {
            get
            {
                // Cached on first use. The cast gives null if m_menuView is not this event's view.
                if (null == m_myView) m_myView = m_menuView as RootMenuView;
                return m_myView;
            }
        }

        protected override IEnumerator ExecuteSetup()
        {
            yield return StartCoroutine(base.ExecuteSetup());
        }
        protected override IEnumerator ExecuteStart()
        {
            // Not awaited, so the requests run alongside the base start, the message loading and
            // the asset loading.
            StartCoroutine(co_networking_on_menu_startup());

            yield return StartCoroutine(base.ExecuteStart());
            var sdb = SingletonBehaviour<Database>.Instance.school;
            var joinEvData = sdb.joinOpenEventData;

            // キャラメッセージ
            if (!LanbeTix.MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME))
            {
                // Requests the sheet only when its bank is absent, then polls the loader until it
                // finishes.
                LanbeTix.SingletonBehaviour<MessageLoader>.Instance.Request(Const.MSG_BANK_SHEET);
                while (LanbeTix.SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }

            // 設定データ
            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // The callback stores the loaded asset set, and the loop below polls until it arrives.
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(joinEvData.EventID,
                (OpenEventSettingAssetManager.openEventSettingAssets s) =>
                {
                    assets = s;
                });
            while (null == assets)
            {
                yield return null;
            }

            // Each cast gives null if the named asset is missing or of another type.
            m_menuSetting = assets.GetAssetObject("MenuSetting") as MenuSetting;
            m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
            // Paired with UnRegisterExtraSe in ExecuteExitTransition.
            OpenEventSoundSetting.RegisterExtraSe(m_sound_settings);
        }
        protected override IEnumerator ExecuteEntryTransition()
        {
            // The chain sets Working before its first yield, so this loop holds entry until the
            // chain has reached Success or Fail.
            while (eNetResult.Working == m_e_netresult_on_menu_start)
            {
                yield return null;
            }

            // The fade-in happens whatever the outcome. On Fail, the menu stays without view data
            // and nothing further runs.
            GameManager.FadeIn(0.4f);

            if(eNetResult.Success == m_e_netresult_on_menu_start)
            {
                myView.menuSetting = m_menuSetting;
                myView.SetRankingInfo(m_netRank);
                myView.SetSpringInfo(m_netSpringInfo);
                // The view gets the setting, ranking and spring info before Refresh, and the loop
                // waits until its refresh ends.
                myView.Refresh();
                while (myView.isRefreshing_)
                {
                    yield return null;
                }

                bool bPlayEncount = false;
                bool bEncountRareBoss = false;
                // An encounter plays only when the boss area string is non-empty and the
                // first-boss flag is not None. For example, a non-empty area with flag Rare sets
                // both bPlayEncount and bEncountRareBoss to true.
                if (0 < m_netSpringInfo.retBossArea.Length &&
                    Net.NetEventGetSpringInfo.BossFirstType.None != m_netSpringInfo.retFlagBossFirst)
                {
                    bPlayEncount = true;
                    bEncountRareBoss = Net.NetEventGetSpringInfo.BossFirstType.Rare == m_netSpringInfo.retFlagBossFirst;
                }

                var comMenu = DyScene.Instance.CommonMenu4Menu;
                OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");

                // Without an encounter, the common menu slides in and the BGM starts before the
                // view appears. With one, both wait until the encounter finishes.
                if (!bPlayEncount)
                {
                    if (null != comMenu)
                    {
                        comMenu.slideMgr.Appear();
                    }

                    if (null != bgmSetting)
                    {
                        DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
                    }
                }

                if (null != m_menuView)
                {
                    m_menuView.AppearMain();
                    while (m_menuView.isPlayTransition)
                    {
                        yield return null;
                    }
                }

                if (bPlayEncount)
                {
                    bool bEndPlay = false;

                    // m_myView was cached by the myView accesses above. The callback sets bEndPlay
                    // when the encounter ends, and the loop below waits for it.
                    m_myView.PlayEncountBoss(
                        bEncountRareBoss,
                        () =>
                        {
                            bEndPlay = true;
                        }
                    );

                    var seSetting = m_sound_settings.GetSoundSetting("Se_EncountRare");
                    OpenEventSoundSetting.PlaySimple(m_sound_settings, seSetting);

                    while (!bEndPlay)
                    {
                        yield return null;
                    }

                    if (null != comMenu)
                    {
                        comMenu.slideMgr.Appear();
                    }
                    if (null != bgmSetting)
                    {
                        DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
                    }
                }

                // Not awaited, so the entry transition ends here while the treasure and
                // notification steps continue.
                StartCoroutine(Co_StartExecute());
            }
        }
        protected override IEnumerator ExecuteExitTransition()
        {
            var comMenu = DyScene.Instance.CommonMenu4Menu;
            comMenu.onClickBack = null;

            // PREV is resolved through TransitionRoot.GetCrntTransition, so the switch below
            // matches an actual destination.
            var nxtTrans = nextTransition;
            if (UIAssetManager.Type.PREV == nxtTrans)
                nxtTrans = TransitionRoot.GetCrntTransition();

            if(eNetResult.Success == m_e_netresult_on_menu_start)
            {
                bool bLeaveCommenu = false;
                // Only the battle menu, quest select and event detail destinations slide the
                // common menu out. The battle menu also fades the screen out.
                switch (nxtTrans)
                {
                    case UIAssetManager.Type.EvCmnApBattleMenu:
                        GameManager.FadeOut(0.4f);
                        bLeaveCommenu = true;
                        break;
                    case UIAssetManager.Type.QuestSelect:
                    case UIAssetManager.Type.EventBigDetail:
                        bLeaveCommenu = true;
                        break;
                }

                if (bLeaveCommenu)
                {
                    // The slide-out starts before the view leaves, so both animate together; its
                    // end is awaited only after the view's leave transitions.
                    DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();
                }

                // Leave animations run only while the menu is visible and a view exists, with sub
                // first and then main.
                if (IsVisible && null != m_menuView)
                {
                    m_menuView.LeaveSub();
                    while (m_menuView.isPlayTransition)
                    {
                        yield return null;
                    }

                    m_menuView.LeaveMain();
                    while (m_menuView.isPlayTransition)
                    {
                        yield return null;
                    }
                }

                if (bLeaveCommenu)
                {
                    while (DyScene.Instance.CommonMenu4Menu.slideMgr.isShow)
                    {
                        yield return null;
                    }
                }
            }

            // Runs whatever the startup outcome, undoing the sound registration made in
            // ExecuteStart.
            if (null != m_sound_settings)
            {
                OpenEventSoundSetting.UnRegisterExtraSe(m_sound_settings);
                m_sound_settings = null;
            }

            // Releases the menu setting held by both the view and this menu.
            myView.menuSetting = null;
            m_menuSetting = null;
        }

        //---------------------------------------------------------------
        // networking

        private IEnumerator co_networking_on_menu_startup()
        {
            // Results are cleared first and stored only after the whole chain succeeds, so any
            // failure leaves both null.
            m_netSpringInfo = null;
            m_netRank = null;

            var sdb = SingletonBehaviour<Database>.Instance.school;
            var joinEvData = sdb.joinOpenEventData;

            // Set before the first yield. Unity runs a started coroutine up to its first yield at
            // once, so the entry transition sees Working.
            m_e_netresult_on_menu_start = eNetResult.Working;

            int evId = joinEvData.EventID;

            // イベント情報とアイテム使用状況情報取得
            var netEvent = new Net.NetEventGetEvent(Net.NetEventGetEvent.SceneType.EventHome);
            // Requests run one after another. The first failure sets Fail and ends the chain, so
            // later requests are not sent.
            yield return StartCoroutine(Co_RequestNet(netEvent));
            if (!isLatestRequestNetSuccess)
            {
                m_e_netresult_on_menu_start = eNetResult.Fail;
                yield break;
            }

            // スプリング情報
            var netSpringInfo = new Net.NetEventGetSpringInfo(evId, true);
            yield return StartCoroutine(Co_RequestNet(netSpringInfo));
            if (!isLatestRequestNetSuccess)
            {
                m_e_netresult_on_menu_start = eNetResult.Fail;
                yield break;
            }

            // ランキング情報取得
            var netRank = new Net.NetEventGetRanking(evId, string.Empty);
            yield return StartCoroutine(Co_RequestNet(netRank));
            if (!isLatestRequestNetSuccess)
            {
                m_e_netresult_on_menu_start = eNetResult.Fail;
                yield break;
            }

            // なんか衣装除外
            yield return StartCoroutine(Co_RequestNet(new Net.NetClosetGetCharacterConditionList()));
            // This method keeps no reference to the closet request; only its success matters to
            // the chain.
            if (!isLatestRequestNetSuccess)
            {
                m_e_netresult_on_menu_start = eNetResult.Fail;
                yield break;
            }
            
            // Reached only after all four requests succeeded.
            m_netSpringInfo = netSpringInfo;
            m_netRank = netRank;
            m_e_netresult_on_menu_start = eNetResult.Success;
        }

        /// <summary>
        /// Post-entry work. It tries the event treasure with touch disabled, refreshes the spring
        /// info if a treasure opened, and then starts the notification step.
        /// </summary>
        private IEnumerator Co_StartExecute()
        {
            var comMenu = DyScene.Instance.CommonMenu4Menu;
            var sdb = SingletonBehaviour<Database>.Instance.school;

            // 宝箱開ける
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
            // Starts as SUCCESS, so the branches below treat the result as an opened treasure
            // unless the callback reports another code.
            Net.NetConst.ReturnCode returnCode = Net.NetConst.ReturnCode.SUCCESS;
            yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(
                sdb.joinOpenEventData.EventID, (Net.NetConst.ReturnCode _returnnCode) =>
            {
                returnCode = _returnnCode;
            }));
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

            comMenu.UpdateUserInfo();

            // Any code other than SUCCESS or EVENT_NOT_TREASURE goes to the network error handler
            // and ends this step, so notifications are skipped.
            if(Net.NetConst.ReturnCode.SUCCESS != returnCode &&
                Net.NetConst.ReturnCode.EVENT_NOT_TREASURE != returnCode)
            {
                StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
                yield break;
            }

            // Only SUCCESS reaches this block. A failed refetch keeps the old spring info, and the
            // method still goes on to notifications.
            if(Net.NetConst.ReturnCode.EVENT_NOT_TREASURE != returnCode)
            {
                // 開いた場合（次回開いた時用のデータ取得）
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
                var joinEvData = sdb.joinOpenEventData;
                var netSpringInfo = new Net.NetEventGetSpringInfo(joinEvData.EventID);
                yield return StartCoroutine(Co_RequestNet(netSpringInfo));
                if (isLatestRequestNetSuccess)
                {
                    m_netSpringInfo = netSpringInfo;
                    myView.SetSpringInfo(m_netSpringInfo);
                    myView.Refresh();
                    while (myView.isRefreshing_)
                    {
                        yield return null;
                    }
                }

                // Touch is re-enabled whether or not the refetch succeeded.
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
            }

            StartCoroutine(co_worker_try_notify());
        }

        private IEnumerator co_worker_try_notify()
        {
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

            bool doneNotifyInfo = false;
            // Touch stays disabled until the callback reports that notification handling is done.
            NotifyInfoWindow.TryNotify(() =>
            {
                doneNotifyInfo = true;
            });
            while (!doneNotifyInfo)
            {
                yield return null;
            }

            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
        }

        private IEnumerator co_worker_open_friend_history()
        {
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

            var sdb = SingletonBehaviour<Database>.Instance.school;
            var joinEvData = sdb.joinOpenEventData;
            int evId = joinEvData.EventID;
            // The friend history for the joined event is fetched first. On failure no window
            // opens, and endTransition stays UNDEFINED, so no transition follows.
            var netFriend = new Net.NetFriendGetEffectFriendHist(evId);
            yield return StartCoroutine(Co_RequestNet(netFriend));

            var endTransition = UIAssetManager.Type.UNDEFINED;
            if(isLatestRequestNetSuccess)
            {
                bool flagEndWindow = false;
                // The open callback hands over the window, so the fetched list and a close handler
                // can be attached. The close handler copies EndTransition out, clears the list and
                // removes itself.
                WindowManager.Instance.OpenOver(UIAssetManager.Type.EvBig1121FriendHistoryWindow, (WindowBase _window) =>
                {
                    var ctrlWindow = _window as FriendHistoryWindow;
                    ctrlWindow.HistoryMemList = netFriend.retHistoryList;
                    ctrlWindow.onClosed = () =>
                    {
                        endTransition = ctrlWindow.EndTransition;
                        flagEndWindow = true;
                        ctrlWindow.HistoryMemList = null;
                        ctrlWindow.onClosed = null;
                    };
                });
                // The do-while yields at least one frame before it checks whether the window has
                // closed.
                do
                {
                    yield return null;
                } while (!flagEndWindow);
            }
            
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

            // A transition is requested only when the window was closed with its close button, and
            // it still passes through the guard in MenuTransition.
            if(UIAssetManager.Type.UNDEFINED != endTransition)
            {
                MenuTransition(endTransition, false);
            }
        }

        public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
        {
            // Ignored once any transition has been requested.
            if (IsCallNextTransition) return;

            int evId = SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID;

            switch (_cat)
            {
                case BaseMenuBtnParts.CategoryType.Patrol:
                    MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu, false);
                    break;
                case BaseMenuBtnParts.CategoryType.StageNml:
                    // The stage menu receives the spring info from startup, or the refetched info
                    // after an opened treasure.
                    MenuTransition(UIAssetManager.Type.EvBig1121StageMenu, false, new object[] { m_netSpringInfo });
                    break;
                case BaseMenuBtnParts.CategoryType.Boss:
                    // Records this menu as the return target before moving to the battle menu,
                    // which receives the existing-boss flag and a new copy of the boss area string
                    // made by string.Copy.
                    SingletonBehaviour<Database>.Instance.school.SetReturnMenuFromShooter(transitionName);
                    string bossName = string.Copy(m_netSpringInfo.retBossArea);
                    int bossFlag = m_netSpringInfo.retFlagExistBoss;
                    MenuTransition(UIAssetManager.Type.EvCmnApBattleMenu, false, new object[] { bossFlag, bossName });
                    break;
                case BaseMenuBtnParts.CategoryType.Customize:
                    MenuTransition(UIAssetManager.Type.Enhance, false, new object[] { EnhSelView.UseType.Costume, SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID });
                    break;
                case BaseMenuBtnParts.CategoryType.Customize2: // 強化素材
                    MenuTransition(UIAssetManager.Type.Enhance, false, new object[] { EnhSelView.UseType.Weapon, SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID });
                    break;
                case BaseMenuBtnParts.CategoryType.Shop:
                    // Shop, exchange and detail pass true for _isDestroy, while the other
                    // destinations keep this menu.
                    MenuTransition(UIAssetManager.Type.Shop, true);
                    break;
                case BaseMenuBtnParts.CategoryType.Exchange:
                    // Exchange receives the event shop type, the event id and 0. Detail receives
                    // the event id and two zero longs.
                    MenuTransition(UIAssetManager.Type.ShopPtRoot, true, new object[] { Net.ExchangeShopType.Event, evId, 0 });
                    break;
                case BaseMenuBtnParts.CategoryType.Detail:
                    MenuTransition(UIAssetManager.Type.EventBigDetail, true, new object[] { evId, (long)0, (long)0 });
                    break;
            }
        }
        public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
        {
            // Only History is handled. It runs the friend history flow in its own coroutine, under
            // the same guard.
            if (IsCallNextTransition) return;
            switch (_cate)
            {
                case BaseMenuBtnParts.CategoryType.History:
                    StartCoroutine(co_worker_open_friend_history());
                    break;
            }
        }
        public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cat)
        {
            // Each listed category shows its description popup by text id from the event's message
            // bank; other categories show nothing.
            if (IsCallNextTransition) return;

            switch (_cat)
            {
                case BaseMenuBtnParts.CategoryType.Patrol:
                    open_evnet_system_popup("Detail_Patrol");
                    break;
                case BaseMenuBtnParts.CategoryType.StageNml:
                    open_evnet_system_popup("Detail_Normal");
                    break;
                case BaseMenuBtnParts.CategoryType.Boss:
                    open_evnet_system_popup("Detail_Boss");
                    break;
            }
        }
    }
}
