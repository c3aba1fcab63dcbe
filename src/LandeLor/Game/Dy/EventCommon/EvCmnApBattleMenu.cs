/*
 * Drives the AP battle menu of an event. It fetches the player's boss state from the server, loads
 * the event's setting, sound and message assets, and hands the boss record to its view, which
 * draws it and runs countdown timers. ExecuteStart starts the boss request, which runs alongside
 * the asset and message loading, and ExecuteEntryTransition waits on m_e_netresult_on_menu_start
 * before fading in. When the boss escape time or the AP recovery time passes, the view calls back;
 * both paths fetch boss info again and refresh the view. Button presses go through OnClick_Execute
 * to confirmation popups, AP recovery, the shop, or the formation screen with the sortie data
 * filled in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventCommon
{

    /// <summary>
    /// APバトル画面
    /// </summary>
    public class EvCmnApBattleMenu : MenuBase
    {
        #region methor

        /// <summary>
        /// Progress of the boss-info request. It is None before any request, Working while
        /// Co_RequestBossInfo waits on the network, and then Success or Fail; the entry and exit
        /// transitions branch on it.
        /// </summary>
        private enum eNetResult
        {
            None,
            Working,
            Success,
            Fail
        }

        /// <summary>
        /// メニュー開始時のボス情報通信結果
        /// </summary>
        private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

        /// <summary>
        /// ボス情報
        /// </summary>
        private NetEventGetSpaBossInfo.bossInfoData m_bossinfo;

        /// <summary>
        /// ビュー
        /// </summary>
        private EvCmnApBattleMenuView m_myView;

        /// <summary>
        /// Casts the base class's m_menuView once and caches it. The result is null if the view is
        /// not an EvCmnApBattleMenuView.
        /// </summary>
        private EvCmnApBattleMenuView myView
        {
            get
            {
                if (m_myView == null)
                {
                    m_myView = m_menuView as EvCmnApBattleMenuView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        protected override IEnumerator ExecuteSetup()
        {
            yield return StartCoroutine(base.ExecuteSetup());

            EvCmnApBattleMenuView view = myView;
            // The view's countdown coroutines call these when the boss escape date or the AP
            // recovery date is reached, which makes this menu fetch boss info again.
            view.onNotifyTimeExpired = OnNotifyTimeExpired;
            view.onNotifyApRecovered = OnNotifyApRecovered;
        }

        /// <summary>
        /// メニュー開始時の挙動
        /// </summary>
        protected override IEnumerator ExecuteStart()
        {
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            JoinOpenEventData joinEvData = sdb.joinOpenEventData;

            // ボスバトル情報リセット
            SortieData sortie = sdb.sortieData;
            // Clears the full-throttle and AP-battle flags left in the shared sortie data, so that
            // for this menu's battle they are set again only in onclick_area.
            sortie.ClearFullThrottle();
            sortie.ClearAPBattle();

            // ボス情報取得開始
            StartCoroutine(Co_RequestBossInfo());

            // The boss request is already running by this point. Unity runs a started coroutine up
            // to its first yield, so Co_RequestBossInfo has already set the state to Working
            // before the asset load begins.
            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(
                joinEvData.EventID,
                (OpenEventSettingAssetManager.openEventSettingAssets s) =>
                {
                    assets = s;
                }
            );
            // assets stays null until LoadStart calls the callback, so this loop waits one frame
            // at a time for the event's setting assets.
            while (assets == null)
            {
                yield return null;
            }

            // Both settings are read here because everything below depends on them: the message
            // bank name, the short event name, the recovery item ID and the BGM entry.
            m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
            m_menu_settings = assets.GetAssetObject("EvCmnApBattleMenuSettings") as EvCmnApBattleMenuSettings;

            // メッセージ
            if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank(m_menu_settings.MessageBank))
            {
                // The bank is requested only when the message manager does not hold it yet; the
                // loop then waits until the loader is idle.
                MessageLoader.eSheet eReqSheet = EvCmnUtil.ToMsgSheet(m_menu_settings.MessageBank);
                SingletonBehaviour<MessageLoader>.Instance.Request(eReqSheet);
                while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }
            // The three headers are prefixed to the view's countdown texts. If the bank is still
            // missing, they stay empty strings.
            LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_settings.MessageBank);
            if (msgBank != null)
            {
                EvCmnApBattleMenuView view = myView;
                view.StrBossTimeHeader      = msgBank.GetMessageByLabel("boss_appeartime_header", 0);
                view.StrRecoverTimeHeader   = msgBank.GetMessageByLabel("boss_recovertime_header", 0);
                view.StrRecoverMaxTimeHeader= msgBank.GetMessageByLabel("boss_recovermaxtime_header", 0);
            }

            // 引数
            if (TransitionArgs != null && 0 < TransitionArgs.Length)
            {
                // The first argument is the battle index passed to the short event. The second is
                // the area ID that onclick_area writes to the sortie data.
                m_battle_idx = (int)TransitionArgs[0];
                m_battle_area_id = (string)TransitionArgs[1];
            }

            yield return StartCoroutine(base.ExecuteStart());

            // Runs after the arguments and settings are set, because Co_ShortEventLoad reads
            // m_menu_settings.ShortEventName and m_battle_idx.
            yield return StartCoroutine(Co_ShortEventLoad());
        }

        /// <summary>
        /// 開始演出待機
        /// </summary>
        protected override IEnumerator ExecuteEntryTransition()
        {
            for (; ; )
            {
                // Waits only while the request is Working; Success, Fail and None all leave the
                // loop.
                if (m_e_netresult_on_menu_start != eNetResult.Working)
                {
                    break;
                }
                yield return null;
            }

            GameManager.FadeIn(0.4f);

            // On failure the fade-in still runs, but the BGM, the short event, the view refresh
            // and the base entry transition are all skipped.
            if (m_e_netresult_on_menu_start != eNetResult.Success)
            {
                yield break;
            }

            // BGM plays only if the event's sound setting defines an entry with this label.
            OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_BossMenu");
            if (bgmSetting!=null)
            {
                DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
            }

            DyTalkManager talkMgr = DyScene.Instance.TalkManager;

            // 立ち絵演出のショートイベントを開始
            talkMgr.StartShortEvent();

            // 内容更新
            EvCmnApBattleMenuView view = myView;
            // This is the first refresh after the boss info has reached the view, and it starts
            // the view's countdown timers.
            view.Refresh();

            yield return StartCoroutine(base.ExecuteEntryTransition());
        }

        /// <summary>
        /// 終了演出
        /// </summary>
        protected override IEnumerator ExecuteExitTransition()
        {
            // The base exit transition runs only when the entry transition also ran it, which
            // happens only after a successful request.
            if (m_e_netresult_on_menu_start == eNetResult.Success)
            {
                yield return StartCoroutine(base.ExecuteExitTransition());
            }

            DyTalkManager talkMgr = DyScene.Instance.TalkManager;

            // ショートイベント 終了演出
            talkMgr.FinishShortEvent();
            // The short event is finished in both cases. The menu exits only once the short event
            // reports that its finish is over.
            while (talkMgr.IsInFinishShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// イベント立ち絵表示
        /// </summary>
        /// <returns></returns>
        IEnumerator Co_ShortEventLoad()
        {
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;

            // The short event is chosen by the name in the event settings and receives the battle
            // index as its single int parameter.
            DyTalkManager.eShortEvent eSE = EvCmnUtil.ToShortEvent(m_menu_settings.ShortEventName);
            List<int> param = new List<int>(1);
            param.Add(m_battle_idx);

            talkMgr.LoadShortEvent(eSE, null, param);  

            while (talkMgr.IsLoadingShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// ボス情報取得
        /// </summary>
        /// <returns></returns>
        IEnumerator Co_RequestBossInfo()
        {
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            JoinOpenEventData joinEvData = sdb.joinOpenEventData;

            // Set before the first yield, so a caller that starts this coroutine sees Working at
            // once.
            m_e_netresult_on_menu_start = eNetResult.Working;

            int evId = joinEvData.EventID;

            // 内容取得
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
            // m_bossinfo is cleared first, so after a failed request it stays null. Co_TimeExpired
            // and OnClick_Execute treat null as "no boss info available".
            m_bossinfo = null;
            NetEventGetSpaBossInfo netSpaBossInfo = new NetEventGetSpaBossInfo(evId);
            yield return StartCoroutine(Co_RequestNet(netSpaBossInfo));
            if (!isLatestRequestNetSuccess)
            {
                m_e_netresult_on_menu_start = eNetResult.Fail;
                // Touch handling is re-enabled here as well as after success, so the disable call
                // made before the request is undone on both paths.
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                yield break;
            }
            m_e_netresult_on_menu_start = eNetResult.Success;

            EvCmnApBattleMenuView view = myView;
            // The view receives the returned record for display and timers, and this class keeps
            // it for its AP and cost checks.
            view.bossInfo = netSpaBossInfo.retData;

            m_bossinfo = netSpaBossInfo.retData;

            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
        }

        /// <summary>
        /// 時間切れ
        /// </summary>
        /// <returns></returns>
        IEnumerator Co_TimeExpired()
        {
            // Waits one second after the countdown ends before asking the server again.
            yield return new WaitForSeconds(1.0f);

            // ボス情報取得
            yield return StartCoroutine(Co_RequestBossInfo());
            // A failed request leaves m_bossinfo null, so nothing more is done.
            if (m_bossinfo == null)
            {
                yield break;
            }

            // 逃げている？
            if (m_bossinfo.retBossEscapeDate < 0)
            {
                // アナウンスポップアップ表示
                LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_settings.MessageBank);
                if (msgBank != null)
                {
                    // bClose is set by the popup's onClosed handler, which also unhooks itself,
                    // and the do-while below waits on it.
                    bool bClose = false;

                    string msg = msgBank.GetMessageByLabel("boss_menu_escape_already",0);

                    PopupWindow sysPop = GameManager.Instance.systemPopup;
                    sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                    sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
                    sysPop.SetupText(string.Empty, msg);
                    sysPop.onClosed = () =>
                    {
                        sysPop.onClosed = null;
                        bClose = true;
                    };
                    sysPop.Open();
                    do{
                        yield return null;
                    }
                    while(!bClose);
                }

                // A negative escape date is treated as the boss having left. After the notice is
                // closed, the short event is finished and the menu goes back to the previous menu.
                DyTalkManager talkMgr = DyScene.Instance.TalkManager;

                // ショートイベント 終了演出
                talkMgr.FinishShortEvent();
                while (talkMgr.IsInFinishShortEvent)
                {
                    yield return null;
                }

                // ひとつ前のメニューに戻す
                DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PREV, true, null);
            }
            else
            {
                // 情報更新
                EvCmnApBattleMenuView view = myView;
                // Otherwise the boss is still present, so the view is refreshed with the new
                // record.
                view.Refresh();
                while (view.isRefreshing_)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 残り時間切れは主にボス消滅を意味する
        /// </summary>
        public void OnNotifyTimeExpired()
        {
            // Called by the view's boss countdown. The work runs as a coroutine so the one-second
            // wait and the request do not block the caller.
            StartCoroutine(Co_TimeExpired());
        }

        /// <summary>
        /// AP回復
        /// </summary>
        /// <returns></returns>
        IEnumerator Co_ApRecovered()
        {
            // ボス情報取得
            yield return StartCoroutine(Co_RequestBossInfo());

            // 情報更新
            EvCmnApBattleMenuView view = myView;
            // Refreshes even if the request failed. In that case the view still holds the previous
            // record, because view.bossInfo is set only on success.
            view.Refresh();
            while (view.isRefreshing_)
            {
                yield return null;
            }
            yield break;

        }
        /// <summary>
        /// Called by the view's AP recovery countdown to fetch boss info again and refresh the
        /// view.
        /// </summary>
        public void OnNotifyApRecovered()
        {
            StartCoroutine(Co_ApRecovered());
        }

        /// <summary>
        /// バトル確認POPUP
        /// </summary>
        private IEnumerator Co_BattleConfirmPopup(EvCmnApBattleMenuBtnParts.CategoryType _category, int _cost, int _ap, Action<bool> _callback)
        {
            string msg = null;

            LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_settings.MessageBank);
            string text_id = string.Empty;
            // Any category other than the two battle types leaves text_id empty.
            switch (_category)
            {
                case EvCmnApBattleMenuBtnParts.CategoryType.BossBattle:       text_id = "boss_battle_confirm";        break;
                case EvCmnApBattleMenuBtnParts.CategoryType.BossPowerBattle:  text_id = "boss_power_battle_confirm";  break;
            }
            
            if (msgBank == null)
            {
                yield break;
            }
            
            // The message's {0} placeholder receives the AP cost; for example, a cost of 3 puts 3
            // in place of {0}.
            msg = msgBank.GetMessageByLabel(text_id,0);
            msg = string.Format(msg, _cost);

            bool isYes = false;
            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, msg);
            // The buttons are set up as No then Yes, so index 1 is Yes. isYes stays false if the
            // popup closes without a click.
            sysPop.onClick = (int _idx) => {
                sysPop.onClick = null;
                isYes = (_idx == 1);
            };
            // The caller's callback runs on close with the recorded choice. Each handler clears
            // itself so that later uses of the shared system popup do not call back into this one.
            sysPop.onClosed = () => {
                sysPop.onClosed = null;
                if (_callback != null)
                {
                    _callback(isYes);
                }
            };
            sysPop.Open();
            // Returns only once the popup is no longer visible, so by then the caller's flag has
            // been set.
            while (sysPop.visible)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 説明ボタン
        /// </summary>
        /// <param name="_cate"></param>
        public void OnClick_Description(EvCmnApBattleMenuBtnParts.CategoryType _cate)
        {
            switch(_cate)
            {
                case EvCmnApBattleMenuBtnParts.CategoryType.Boss:
                    // Only the Boss category has a description popup; other categories do nothing
                    // here.
                    EvCmnUtil.open_evnet_system_popup(m_menu_settings.MessageBank, "Detail_BossMenu", null);
                    break;
            }
        }

        /// <summary>
        /// 機能実行
        /// </summary>
        /// <param name="_cate">カテゴリ</param>
        /// <param name="_index">カテゴリ内での配置</param>
        public void OnClick_Execute(EvCmnApBattleMenuBtnParts.CategoryType _cate, int _index)
        {
            // Without boss info only the shop can be opened, because every other category needs AP
            // or cost values from m_bossinfo.
            if (m_bossinfo == null && _cate != EvCmnApBattleMenuBtnParts.CategoryType.Shop)
            {
                return;
            }
            switch (_cate)
            {
                case EvCmnApBattleMenuBtnParts.CategoryType.ApRecover:
                    // Recovery is offered only below max AP; for example, AP 5 of max 5 instead
                    // shows a message that recovery is not needed.
                    if(m_bossinfo.retAp < m_bossinfo.retApMax)
                    {
                        on_click_ap_recover(_cate);
                    }
                    else
                    {
                        EvCmnUtil.open_evnet_system_popup(m_menu_settings.MessageBank,
                                                          "boss_unnecessary_ap_recovered", null);
                    }
                    break;

                case EvCmnApBattleMenuBtnParts.CategoryType.BossBattle:
                case EvCmnApBattleMenuBtnParts.CategoryType.BossPowerBattle:
                    // Example: with AP 3 and a normal cost of 2, a normal battle goes to the
                    // confirm popup, while a power battle costing 5 goes to the not-enough-AP
                    // path.
                    int cost = (_cate == EvCmnApBattleMenuBtnParts.CategoryType.BossBattle)
                               ? m_bossinfo.retCostBattle
                               : m_bossinfo.retCostPowerBattle;
                    if (m_bossinfo.retAp >= cost)
                    {
                        // 確認ポップUPを挟んでバトル開始
                        on_click_battle(_cate, cost, m_bossinfo.retAp);
                    }
                    else
                    {
                        // APが足りないが押されているケース
                        StartCoroutine(co_battle_ap_not_enough(_cate));
                    }
                    break;

                case EvCmnApBattleMenuBtnParts.CategoryType.Shop:
                    // The shop transition does not use boss info, which is why it passes the null
                    // check above.
                    DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Shop, true, null);
                    break;

            }
        }

        /// <summary>
        /// バトルKICK
        /// </summary>
        void on_click_battle(EvCmnApBattleMenuBtnParts.CategoryType _category, int _cost, int _ap)
        {
            // A coroutine is needed because the confirmation popup is awaited before the area is
            // set.
            StartCoroutine(co_click_battle(_category, _cost, _ap));
        }
        System.Collections.IEnumerator co_click_battle(EvCmnApBattleMenuBtnParts.CategoryType _category, int _cost, int _ap)
        {
            // 確認ポップ
            bool isBattle = true;
            // isBattle starts true and is replaced by the popup's result when the popup's close
            // callback runs.
            yield return StartCoroutine(Co_BattleConfirmPopup(_category, _cost, _ap, (bool ret)=>{isBattle=ret;}));
            if (isBattle == false)
            {
                // YESを押されなかった時
                yield break;
            }


            // エリア決定
            bool isFull = (_category == EvCmnApBattleMenuBtnParts.CategoryType.BossPowerBattle) ? true : false;
            // Only a power battle sets the full-throttle flag in the sortie data.
            onclick_area(isFull);
        }

        /// <summary>
        /// バトルの際にAPが足りないが押されているケース
        /// </summary>
        System.Collections.IEnumerator co_battle_ap_not_enough(EvCmnApBattleMenuBtnParts.CategoryType _category)
        {
            bool isRecover = true;
            // isRecover starts true and takes the popup's Yes or No result when the popup closes.
            yield return StartCoroutine(co_battle_ap_no_enough_popup((bool ret) => { isRecover = ret; }));
            
            if (isRecover)
            {
                // APリカバリー
                EvCmnApBattleMenuBtnParts.CategoryType cate
                    = EvCmnApBattleMenuBtnParts.CategoryType.ApRecover;
                // A power battle offers full AP recovery; a normal battle offers normal AP
                // recovery.
                if (_category == EvCmnApBattleMenuBtnParts.CategoryType.BossPowerBattle)
                {
                    cate = EvCmnApBattleMenuBtnParts.CategoryType.ApFullRecover;
                }
                on_click_ap_recover(cate);
            }
        }

        /// <summary>
        /// バトルの際にAPが足りないが押されていた時のポップUPを表示し、返却値をコールバックで返す
        /// </summary>
        /// <returns></returns>
        private IEnumerator co_battle_ap_no_enough_popup(Action<bool> _callback)
        {
            string msg = null;

            LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_settings.MessageBank);
            string text_id = string.Empty;

            if (msgBank == null)
            {
                yield break;
            }

            msg = msgBank.GetMessageByLabel("boss_not_enough_ap", 0);

            bool isYes = false;
            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, msg);
            sysPop.onClick = (int _idx) => {
                sysPop.onClick = null;
                isYes = (_idx == 1);
            };
            sysPop.onClosed = () => {
                sysPop.onClosed = null;
                if (_callback != null)
                {
                    _callback(isYes);
                }
            };
            sysPop.Open();
            while (sysPop.visible)
            {
                yield return null;
            }
        }

        /// <summary>
        /// AP回復
        /// </summary>
        /// <param name="_category">回復種別</param>
        public void on_click_ap_recover(EvCmnApBattleMenuBtnParts.CategoryType _category)
        {
            StartCoroutine(co_click_ap_recover(_category));
        }
        System.Collections.IEnumerator co_click_ap_recover(EvCmnApBattleMenuBtnParts.CategoryType _category)
        {
            // A new RecoverPopupWindow component is added to this object for each recovery
            // request.
            RecoverPopupWindow recover_popup = gameObject.AddComponent<RecoverPopupWindow>();

            // AP回復アイテムIDと回復種別の設定
            RecoverPopupWindow.RecoverType rType = RecoverPopupWindow.RecoverType.RecoverAP;
            if (_category == EvCmnApBattleMenuBtnParts.CategoryType.ApFullRecover)
            {
                rType = RecoverPopupWindow.RecoverType.RecoverAPFull;

                // Full recovery asks for one item per missing AP point; for example, max 5 and
                // current 2 needs 3 items.
                recover_popup.NeedItemNum = m_bossinfo.retApMax - m_bossinfo.retAp;
            }

            recover_popup.mRecoverType = rType;
            recover_popup.ApRecoverItemID = m_menu_settings.ApRecoverItemID;

            // 回復POPUP表示
            recover_popup.Open();
            // Waits until the recovery popup hides before checking its outcome.
            while (recover_popup.mVisible)
            {
                yield return null;
            }

            // Only a successful recovery fetches boss info again and refreshes the view. For an
            // event-end failure the popup has already shown its own message.
            if (recover_popup.isSuccess)
            {
                // 回復成功
                yield return StartCoroutine(Co_ApRecovered());
            }
            else if (recover_popup.mFailedType == RecoverPopupWindow.FailedType.EventEnd)
            {
                // POPUP内でイベント終了のメッセージを表示しているのでここでは何もしない
            }
        }

        /// <summary>
        /// エリア決定
        /// </summary>
        void onclick_area(bool _is_full)
        {
            SortieData sortie = SingletonBehaviour<Database>.Instance.school.sortieData;

            // The area ID comes from the second transition argument read in ExecuteStart; with no
            // arguments it stays the empty string.
            sortie.playAreaID.areaID = m_battle_area_id;
            sortie.isFullThrottle = _is_full;
            sortie.isAPBattle = true;
            // The formation screen is opened with a single true as its transition argument.
            DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Formation,
                                            true,
                                            new object[] { true });
        }

        #endregion methor

        #region field
        /// <summary>
        /// Both are loaded in ExecuteStart from the event's assets and are null before then, so any
        /// method that reads them must run after that load.
        /// </summary>
        private EvCmnApBattleMenuSettings m_menu_settings;
        private OpenEventSoundSetting m_sound_settings;

        /// <summary>
        /// Both are set from TransitionArgs in ExecuteStart and keep their defaults, 0 and empty,
        /// when no arguments are given.
        /// </summary>
        int m_battle_idx;
        string m_battle_area_id = string.Empty;

        protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
        {
            // The base handler runs first; this override adds handling only for the
            // event-out-of-period code.
            yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

            string strErrMsgId = null;

            switch (_returnCode)
            {
                case NetConst.ReturnCode.EVENT_OUT_PERIOD:          // 期間外
                    strErrMsgId = "net_error_quest_expired";
                    break;
            }

            // Any other return code leaves strErrMsgId null, so no extra popup or transition
            // happens.
            if (strErrMsgId != null)
            {
                PopupWindow sysPop = GameManager.Instance.systemPopup;
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);

                // The text comes from the common message bank, not from the event's own bank.
                string strMessage = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", strErrMsgId);

                sysPop.SetupText(string.Empty, strMessage);
                sysPop.Open();
                while (sysPop.visible)
                {
                    yield return null;
                }
                // After the player closes the popup, the indicator and its tips are hidden and the
                // return menu is cleared before the transition to Home.
                Singleton<IndicatorController>.Instance.Hide();
                Singleton<IndicatorController>.Instance.HideTips();
                // 戻り先をイベントホームにしておく
                SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
                sdb.ClearReturnMenuFromShooter();
                DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Home, true, null);                
            }

        }
        #endregion

    }
}
