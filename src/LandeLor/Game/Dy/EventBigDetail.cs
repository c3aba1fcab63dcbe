/*
 * Runs an event detail screen. On start it takes an event ID from the transition arguments. On
 * entry it loads a background and a per-event settings asset, then opens the Top submenu. Each
 * submenu is loaded as a prefab, wired to this class's click handlers, filled with ranking data
 * fetched from the network and then shown, while a stack of menu types records the path so that
 * Back can return along it. When the settings asset is present it decides which prefab each
 * submenu uses, which related events get ranking requests and where the go-to-event button leads;
 * otherwise hard-coded switches choose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// The top of m_menuHistory always names the type of m_currentMenu, because freeing a menu
    /// looks up its prefab type from that top entry before the stack is pushed or popped.
    /// </summary>
    public class EventBigDetail : MenuBase
    {
        /// <summary>
    /// イベントID.
    /// </summary>
    private int m_eventID = -1;
        /// <summary>
        /// Null until the entry transition has loaded the settings asset, and null again once the
        /// exit transition ends.
        /// </summary>
        public EventDetailSetting DetailSetting{ get {return m_event_detail_setting;} }

        /// <summary>
        /// Background object, created by Co_SetupBg and released by Co_RemoveBg, which resets the
        /// field to null.
        /// </summary>
        private EventBigDetailBG m_bg;
        /// <summary>
        /// Ranking of this event kept from the last Top visit; the Ranking menu reuses it without a
        /// new request, and the go-to-event button ignores clicks while it is null.
        /// </summary>
        private NetEventGetRanking m_latestNetRanking;
        /// <summary>
        /// Menu currently shown; null between freeing one menu and loading the next.
        /// </summary>
        private EventBigDetailMenuBase m_currentMenu;
        /// <summary>
        /// End-date text given to every new menu through SetDates; it stays empty until a Top visit
        /// receives a ranking for this event.
        /// </summary>
        private string m_endDateString = string.Empty;
        /// <summary>
        /// Path of opened menus; pushed on forward moves and popped on Prev.
        /// </summary>
        private Stack<EvntBgConst.DetailMenu> m_menuHistory = new Stack<EvntBgConst.DetailMenu>();
        /// <summary>
        /// Set when a start arrives with a positive stored ID that differs from the new one, for
        /// example 1001 held and 1011 passed gives true, while -1 held gives false.
        /// </summary>
        private bool m_b_detect_change_event_id = false;
        /// <summary>
        /// Set to the most recently started instance in ExecuteStart.
        /// </summary>
        public static EventBigDetail DetailRoot
        {
            get;
            private set;
        }
        private EventDetailSetting m_event_detail_setting;
        protected override IEnumerator ExecuteStart()
        {
            yield return StartCoroutine(base.ExecuteStart());
            DetailRoot = this;

            // An empty history means the Top push made by Execute becomes the only entry, so Back
            // from Top leaves the scene.
            m_menuHistory.Clear();

            if (TransitionArgs != null)
            {
                int argIndex = 0;

                if (argIndex < TransitionArgs.Length)
                {
                    // The first transition argument must be a boxed int; the cast throws
                    // InvalidCastException for any other type.
                    int curEventID = (int)TransitionArgs[argIndex];
                    m_b_detect_change_event_id = false;
                    if(m_eventID > 0 && m_eventID != curEventID)
                    {
                        m_b_detect_change_event_id = true;
                    }
                    m_eventID = curEventID;
                }
            }
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            // The background has to exist before AppearMain is called below, and it uses
            // m_eventID, which ExecuteStart already set.
            yield return StartCoroutine(Co_SetupBg());

            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // The loader reports through a callback, so the loop below polls every frame until the
            // callback has stored the asset set.
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(m_eventID,
            (OpenEventSettingAssetManager.openEventSettingAssets  s)=>{
                assets = s;
            });

            while (assets == null) yield return null;

            // The as-cast gives null when the object is not an EventDetailSetting, and a null
            // setting sends every later lookup to the hard-coded fallbacks.
            m_event_detail_setting = assets.GetAssetObject("EventDetailSetting") as EventDetailSetting;

            GameManager.FadeIn(0.4f);

            m_bg.AppearMain();

            while (m_bg.isPlayTransition)
            {
                yield return null;
            }

            // Started without yielding, so the entry transition ends while the first menu is still
            // loading.
            StartCoroutine(Execute());
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            // The background's leave animation runs at the same time as the menu's, and the loop
            // further down waits for it.
            m_bg.LeaveMain();

            if (m_currentMenu != null)
            {
                m_currentMenu.LeaveMain();

                while (m_currentMenu.isPlayTransition)
                {
                    yield return null;
                }

                // The history top still names the current menu's type, which is needed to free the
                // right prefab.
                yield return StartCoroutine(Co_FreeMenu(m_menuHistory.Peek(), m_currentMenu));
                m_currentMenu = null;
            }

            while (m_bg.isPlayTransition)
            {
                yield return null;
            }
            m_event_detail_setting = null;
            // The background is released only after both leave animations have finished.
            yield return StartCoroutine(Co_RemoveBg());
        }

        private IEnumerator Execute()
        {
            // Waits one frame before opening Top.
            yield return null;

            StartCoroutine(Co_NextMenu(EvntBgConst.DetailMenu.Top));
        }

        /// <summary>
        /// 各メニュー取得.
        /// </summary>
        private IEnumerator Co_GetMenu(EvntBgConst.DetailMenu _menu, Action<EventBigDetailMenuBase> _callback)
        {
            // Gives UNDEFINED when no prefab type matches the menu.
            UIAssetManager.Type uiType = getDetailMenuUIAssetType( _menu );

            EventBigDetailMenuBase menu = null;
            GameManager.Instance.uiAssetManager.LoadPrefab(
                 uiType,
                 (GameObject loadObj) =>
                 {
                     menu = loadObj.GetComponent<EventBigDetailMenuBase>();
                 }
                 );

            while (menu == null) yield return null;

            // Menu setup order is Setup, wait until ready, Restart, then wait until it stops
            // refreshing, all done before parenting and wiring.
            menu.Setup(null);
            while (!menu.isReady) yield return null;
            menu.Restart();
            while (menu.doRefreshing) yield return null;

            // Passing false keeps the prefab's local position, rotation and scale under this
            // object.
            menu.transform.SetParent(transform, false);

            // Every menu gets the same handlers, so any button on any submenu leads back into this
            // class.
            menu.onClickBack = OnClick_Back;
            menu.onClickGoEvent = OnClick_GoEvent;
            menu.onClickRanking = OnClick_Ranking;
            menu.onClickFriendRanking = OnClick_FriendRanking;
            menu.onClickHistory = OnClick_History;
            menu.onClickWebManual = OnClick_WebManual;
            menu.onClickWebRewardPoint = OnClick_WebRewardPoint;
            menu.onClickWebRewardRank = OnClick_WebRewardRank;
            menu.onClickGoShopPt = OnClick_GoShopPt;
            menu.onClickWebExchange = OnClick_WebExchange;

            if (_callback != null)
            {
                _callback(menu);
            }
        }

        /// <summary>
        /// 各メニュー開放.
        /// </summary>
        private IEnumerator Co_FreeMenu(EvntBgConst.DetailMenu _menuType, EventBigDetailMenuBase _menu)
        {
            // The menu is cleared and its refresh awaited before the prefab goes back to the asset
            // manager.
            _menu.Clear();
            while (_menu.doRefreshing) yield return null;

            UIAssetManager.Type uiType = getDetailMenuUIAssetType(_menuType);

            GameManager.Instance.uiAssetManager.FreePrefab(uiType, _menu.gameObject);
        }

        /// <summary>
        /// メニュー遷移.
        /// </summary>
        private IEnumerator Co_NextMenu(EvntBgConst.DetailMenu _menu)
        {
            // Touch input stays off for the whole swap and is turned back on only after the new
            // menu has appeared.
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.SceneIndex.Menu, false);

            if (m_currentMenu != null)
            {
                m_currentMenu.LeaveMain();

                while (m_currentMenu.isPlayTransition)
                {
                    yield return null;
                }

                yield return StartCoroutine(Co_FreeMenu(m_menuHistory.Peek(), m_currentMenu));
                m_currentMenu = null;
            }

            // Prev pops the current entry and reloads the previous one. For example, with Top and
            // Ranking on the stack, Prev leaves Top, which reloads and sends its ranking requests
            // again.
            if (_menu == EvntBgConst.DetailMenu.Prev)
            {
                m_menuHistory.Pop();
            }
            else
            {
                m_menuHistory.Push(_menu);
            }

            // The callback runs before Co_GetMenu ends, so m_currentMenu is set by the time the
            // next line reads it.
            yield return StartCoroutine(Co_GetMenu(m_menuHistory.Peek(), (EventBigDetailMenuBase loadMenu) =>{
            m_currentMenu = loadMenu;
            }));
            // Shows the stored end date at first; Top replaces it below once fresh ranking data
            // arrives.
            m_currentMenu.SetDates(m_endDateString);

            switch (m_menuHistory.Peek())
            {
                case EvntBgConst.DetailMenu.Top:
                    {
                        Dictionary<int, NetEventGetRanking> dic_netrank = new Dictionary<int, NetEventGetRanking>();

                        // Requests run one after another, and a request that fails is simply left
                        // out. Without a setting, event 12 asks for 11 and then 12.
                        List<int> retEvIDs = getReqRankInfos(m_eventID);
                        for( int idx = 0; idx < retEvIDs.Count; ++ idx)
                        {
                            int evId = retEvIDs[idx];
                            NetEventGetRanking ranking_net = new NetEventGetRanking();
                            ranking_net.reqEventID = evId;
                            yield return StartCoroutine(Co_RequestNet(ranking_net));
                            if(isLatestRequestNetSuccess)
                            {
                                dic_netrank.Add(evId, ranking_net);
                            }
                        }

                        // The cached ranking and end date are refreshed only when this event's own
                        // request succeeded.
                        if(dic_netrank.ContainsKey(m_eventID))
                        {
                            m_latestNetRanking = dic_netrank[m_eventID];
                            m_currentMenu.SetNetRankingData(m_latestNetRanking);
                            m_currentMenu.SetUserList(m_latestNetRanking.retRankList);
                            m_endDateString = string.Copy( m_latestNetRanking.retEndData);
                            m_currentMenu.SetDates(m_endDateString);
                        }

                        // Reset to null first, so the menu gets null whenever no related request
                        // succeeded.
                        m_currentMenu.SetNetRelationalRankingData(null);
                        if(dic_netrank.Count > 0)
                            m_currentMenu.SetNetRelationalRankingData(dic_netrank);
                    }
                    break;

                case EvntBgConst.DetailMenu.Ranking:
                    // No request here; the data comes from the last Top visit.
                    if(m_latestNetRanking != null)
                    {
                        m_currentMenu.SetNetRankingData(m_latestNetRanking);
                        m_currentMenu.SetUserList(m_latestNetRanking.retRankList);
                    }
                    break;

                case EvntBgConst.DetailMenu.FriendRanking:
                    {
                        NetEventGetFriendRanking net = new NetEventGetFriendRanking();
                        net.reqEventID = m_eventID;

                        yield return StartCoroutine(Co_RequestNet(net));
                        // The list is handed over whether or not the request succeeded.
                        m_currentMenu.SetUserList(net.retRankList);
                    }
                    break;

                case EvntBgConst.DetailMenu.History:
                    {
                        EventBigHistory bris_history = m_currentMenu as EventBigHistory;
                        // Only event 1021 requests history data; for any other ID the History menu
                        // is shown without it.
                        switch (m_eventID)
                        {
                            case 1021:
                            {
                                NetEventGetSubAllRanking net = new NetEventGetSubAllRanking(m_eventID);
                                yield return StartCoroutine(Co_RequestNet(net));
                                if (isLatestRequestNetSuccess)
                                {
                                    bris_history.SetHistoryNetBase(net);
                                }
                            }
                            break;
                        }
                        
                    }
                    break;
            }

            // Rebuild, wait for refresh, appear, wait for the animation, and only then turn touch
            // back on.
            m_currentMenu.Rebuild();

            while (m_currentMenu.isRefreshing_)
            {
                yield return null;
            }

            m_currentMenu.AppearMain();

            while (m_currentMenu.isPlayTransition)
            {
                yield return null;
            }

            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.SceneIndex.Menu, true);
        }

        /// <summary>
        /// コルーチン : 背景セットアップ.
        /// </summary>
        private IEnumerator Co_SetupBg()
        {
            // Any previous background is freed first, so repeated entries never leave two
            // backgrounds.
            yield return StartCoroutine(Co_RemoveBg());

            GameManager.Instance.uiAssetManager.LoadPrefab(
                UIAssetManager.Type.EventBigDetailBG,
                (GameObject loadObj) =>
                {
                    m_bg = loadObj.GetComponent<EventBigDetailBG>();
                }
                );

            while (m_bg == null) yield return null;

            m_bg.Setup(null);
            while (!m_bg.isReady) yield return null;
            m_bg.Restart();
            while (m_bg.doRefreshing) yield return null;

            // Moves the background to the transition manager's back canvas so the menus draw above
            // it.
            TransitionManager.SetCanvasBack(m_bg.gameObject);

            m_bg.SetupImage(m_eventID);
        }

        /// <summary>
        /// コルーチン : 背景解除.
        /// </summary>
        private IEnumerator Co_RemoveBg()
        {
            // Does nothing when no background exists.
            if (m_bg != null)
            {
                m_bg.Clear();
                while (m_bg.doRefreshing) yield return null;

                GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.EventBigDetailBG, m_bg.gameObject);
                // Clearing the field makes later removals no-ops and lets Co_SetupBg's wait loop
                // detect the new instance.
                m_bg = null;
            }
        }

        /// <summary>
        /// クリック : 戻る.
        /// </summary>
        public void OnClick_Back()
        {
            // More than one entry means there is a menu to go back to; with only Top left, the
            // whole scene goes back.
            if (1 < m_menuHistory.Count)
            {
                StartCoroutine(Co_NextMenu(EvntBgConst.DetailMenu.Prev));
            }
            else
            {
                DyScene.Instance.PrevTransition();
            }
        }

        /// <summary>
        /// クリック : イベントへ.
        /// </summary>
        public void OnClick_GoEvent()
        {
            // Nothing happens until a Top visit has cached this event's ranking.
            if(m_latestNetRanking == null)
            {
                return;
            }
            int endFlag = m_latestNetRanking.retEndFlag;
            if (endFlag == (int)Kernel.eOpenEndFlag.OPENING)
            {
                SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
                // The sortie data and the join-event data both record this event before any
                // transition.
                school.sortieData.playAreaID.eventID = m_eventID;
                school.joinOpenEventData.EventID = m_eventID;

                UIAssetManager.Type nextTransition = UIAssetManager.Type.UNDEFINED;
                // The setting's transition takes priority; without it 1001 and 1011 have fixed
                // targets and every other ID goes to StageSelect.
                if(null != m_event_detail_setting )
                {
                    nextTransition = m_event_detail_setting.Transition.NextTransition;
                }
                else
                {
                    switch (m_eventID)
                    {
                        case 1001:
                            nextTransition = UIAssetManager.Type.EvBig1001AreaSelect;
                            break;

                        case 1011:
                            nextTransition = UIAssetManager.Type.EvBig1011MemberList;
                            break;

                        default:
                            nextTransition = UIAssetManager.Type.StageSelect;
                            break;
                    }
                }

                // StageSelect receives the quest type and the main and sub IDs directly, while any
                // other target is marked as a joined open event.
                switch(nextTransition)
                {
                    case UIAssetManager.Type.StageSelect:
                        {
                            school.sortieData.playAreaID.questType = (int)DyConst.QuestType.Event;
                            StageSelect.DirectQuestType = DyConst.QuestType.Event;
                            StageSelect.DirectMainID = DyConst.GetEventQuestMainID(m_eventID);
                            StageSelect.DirectSubID = DyConst.GetEventQuestSubID(m_eventID);
                            DyScene.Instance.MenuTransition(UIAssetManager.Type.StageSelect);
                        }
                    break;

                    default:
                        {
                            school.sortieData.playAreaID.questType = (int)DyConst.QuestType.JoinOpenEvent;
                            DyScene.Instance.MenuTransition(nextTransition);
                        }
                    break;
                }
            }
            else
            {
                // Touch stays off while the popup is open and is restored in onClosed.
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.SceneIndex.Menu, false);
                PopupWindow pw = GameManager.Instance.systemPopup;

                string message = string.Empty;
                // NOT_OPENED shows the not-held message, and any other non-opening flag is treated
                // as ended.
                if (endFlag == (int)Kernel.eOpenEndFlag.NOT_OPENED)
                {
                    message = "このイベントは開催されていません";
                }
                else
                {
                    message = "このイベントは終了しました。";
                }

                pw.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                pw.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                pw.SetupText(string.Empty,message);
                pw.onClosed = ()=>
                {
                    pw.onClick = null;
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.SceneIndex.Menu, true);
                };
                pw.Open();
            }
        }


        /// <summary>
        /// クリック : ランキング.
        /// </summary>
        public void OnClick_Ranking()
        {
            StartCoroutine(Co_NextMenu(EvntBgConst.DetailMenu.Ranking));
        }

        /// <summary>
        /// クリック : 友達ランキング.
        /// </summary>
        public void OnClick_FriendRanking()
        {
            StartCoroutine(Co_NextMenu(EvntBgConst.DetailMenu.FriendRanking));
        }

        /// <summary>
        /// クリック : 歴代成績.
        /// </summary>
        public void OnClick_History()
        {
            StartCoroutine(Co_NextMenu(EvntBgConst.DetailMenu.History));
        }

        /// <summary>
        /// クリック : ポイント交換所.
        /// </summary>
        public void OnClick_GoShopPt()
        {
            // Arguments are the shop type, this event ID and a zero.
            DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopPtRoot, true, new object[] { ExchangeShopType.Event, m_eventID, 0 });
        }

        /// <summary>
        /// クリック Web : 遊び方.
        /// </summary>
        public void OnClick_WebManual()
        {
            // An empty URL means no page exists for the event, so no web view opens.
            string url = DyUtility.GetBigEventManualURL(m_eventID);
            if (string.Empty != url)
            {
                DyUtility.ExecuteWebView(url);
            }
        }

        /// <summary>
        /// クリック Web : ポイント報酬.
        /// </summary>
        public void OnClick_WebRewardPoint()
        {
            string url = DyUtility.GetBigEventRewardPointURL(m_eventID);
            if (string.Empty != url)
            {
                DyUtility.ExecuteWebView(url);
            }
        }

        /// <summary>
        /// クリック Web : ランキング報酬.
        /// </summary>
        public void OnClick_WebRewardRank()
        {
            string url = DyUtility.GetBigEventRewardRankURL(m_eventID);
            if (string.Empty != url)
            {
                DyUtility.ExecuteWebView(url);
            }
        }

        /// <summary>
        /// クリック Web : オマケ配布所.
        /// </summary>
        public void OnClick_WebExchange()
        {
            string url = DyUtility.GetBigEventExchangeURL(m_eventID);
            if (string.Empty != url)
            {
                DyUtility.ExecuteWebView(url);
            }
        }
        
        /// <summary>
        /// Lists the event IDs whose rankings Top requests, either the setting's related IDs or a
        /// fixed fallback.
        /// </summary>
        private List<int> getReqRankInfos(int _event_id)
        {
            List<int> retEvIDs = new List<int>();

            if (null != m_event_detail_setting)
            {
                retEvIDs.AddRange(m_event_detail_setting.RelationalEventIDs);
            }
            else
            {
                switch (_event_id)
                {
                    // Example: 11 gives [11], 12 gives [11, 12], and 1001 gives [1001].
                    case 11:
                    case 12:
                        retEvIDs.Add(11);
                    if (_event_id == 12)
                        retEvIDs.Add(12);
                    break;

                    default:
                        retEvIDs.Add(_event_id);
                    break;
                }
            }

            return retEvIDs;
        }

        /// <summary>
        /// Without a setting, Prev and any other unlisted menu map to UNDEFINED. With a setting,
        /// the first MenuInfo with a matching type wins, and no match also gives UNDEFINED.
        /// </summary>
        public UIAssetManager.Type getDetailMenuUIAssetType(EvntBgConst.DetailMenu _menu)
        {
            if (null == m_event_detail_setting)
            {
                switch (_menu)
                {
                    case EvntBgConst.DetailMenu.Top:            return UIAssetManager.Type.EventBigDetailTop;
                    case EvntBgConst.DetailMenu.Ranking:        return UIAssetManager.Type.EventBigRanking;
                    case EvntBgConst.DetailMenu.FriendRanking:  return UIAssetManager.Type.EventBigFriendRanking;
                    case EvntBgConst.DetailMenu.History:        return UIAssetManager.Type.EventBigHistory;
                }
                return UIAssetManager.Type.UNDEFINED;
            }

            // The loop walks an array copy of MenuSettings.
            EventDetailSetting.MenuInfo[] menuInfo = m_event_detail_setting.MenuSettings.ToArray();
            foreach (EventDetailSetting.MenuInfo ele in menuInfo)
            {
                if (ele.MenuType == _menu)
                    return ele.MenuAsset;
            }

            return UIAssetManager.Type.UNDEFINED;
        }
        /// <summary>
        /// 各ページの通信の例外時: 共通の例外エラー処理を行う
        /// </summary>
        public void OnCallbackNetExceptionError(UrlRequest _urlReq)
        {
            // Passes the return code held in NetState to the shared error coroutine.
            StartCoroutine(Co_CatchNetExceptionError(NetState.returnCode));
        }

        public static void OnCallbackFailedNetBase(UrlRequest _urlReq)
        {
        }

    }

}
