/*
 * Runs the PvP result menu. On start it loads a result setting asset, builds character status data
 * and requests the battle result, event data and ante-room data. It then waits for the event's
 * sound settings and fills the view. On entry it plays the result BGM and steps through two result
 * demos, a notification and a treasure check, with touch input off during each stage. View buttons
 * route back here: battle checks rival count and AP before moving to formation, recovery offers an
 * AP recovery popup and then refreshes AP, and the other buttons switch menus. Two network error
 * codes show a popup and then end the battle or return home.
 */
namespace LandeLor.Game.Dy.Pvp
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using LandeLor.Game.Common;
    using LandeLor.Net;
    using LanbeTix;

    public class Result : MenuBase
    {
        /// <summary>
        /// Set near the end of ExecuteStart from the event's setting assets. While it is null,
        /// ExecuteEntryTransition plays no result BGM.
        /// </summary>
        private OpenEventSoundSetting m_sound_settings;
        /// <summary>
        /// Built in ExecuteStart. GenerateNetRival looks up each party member's status here, so the
        /// battle and recovery requests depend on setup having reached that step.
        /// </summary>
        private PvpCharacterStatusMaking m_statusMaking;
        /// <summary>
        /// Handle returned by GameAssetManager.Load. ExecuteEnd passes it back to Unload.
        /// </summary>
        private int m_loadassetHash;
        /// <summary>
        /// Null while a load is pending. The load callback swaps in a new dictionary keyed by asset
        /// name, and Co_LoadSettingAsset polls for that change.
        /// </summary>
        private Dictionary<string, Object> m_loadedAssets;

        #region Properties.
        private ResultView myView
        {
            get { return this.m_menuView as ResultView; }
        }

        private int joinedEventID
        {
            // Falls back to 0 when no pvp database exists, and every request built from this ID
            // then carries 0.
            get { return (Database.Instance.pvp != null) ? Database.Instance.pvp.joinedEventID : 0; }
        }

        private ResultSetting resultSetting
        {
            get
            {
                // Yields null if nothing is loaded, the key is missing or the asset is not a
                // ResultSetting. ExecuteEnd uses that null to decide whether to unload.
                return (this.m_loadedAssets != null && this.m_loadedAssets.ContainsKey("ResultSetting"))
                    ? this.m_loadedAssets["ResultSetting"] as ResultSetting
                    : null;
            }
        }
        #endregion

        protected override IEnumerator ExecuteSetup()
        {
            yield return this.StartCoroutine(base.ExecuteSetup());

            // Wired after base setup, so every button and AP callback on the view lands in this
            // menu's handlers and coroutines.
            this.myView.onClickBattle = this.OnClick_Battle;
            this.myView.onClickLockerRoom = this.OnClick_LockerRoom;
            this.myView.onClickSchool = this.OnClick_School;
            this.myView.onClickRecoveryAP = this.OnClick_Recovery;
            this.myView.onCallbackApRecovery = this.OnCallbackApRecovery;
        }

        protected override IEnumerator ExecuteStart()
        {
            // 処理中インジケーター．
            IndicatorController indicator = Singleton<IndicatorController>.Instance;
            // The indicator stays up through all loading and requests. It is hidden on the early
            // failure exit and at the end.
            indicator.Show();

            yield return this.StartCoroutine(base.ExecuteStart());

            NetPvpEntryData entryData = null;
            // Entry data is optional: it is taken only from a first transition argument of type
            // NetPvpEntryData, and otherwise the view gets null.
            if (this.TransitionArgs != null && 0 < this.TransitionArgs.Length)
            {
                entryData = this.TransitionArgs[0] as NetPvpEntryData;
            }

            // リザルト設定のロード．
            yield return this.StartCoroutine(this.Co_LoadSettingAsset());

            // Must exist before any GenerateNetRival call, which reads character statuses from it.
            this.m_statusMaking = new PvpCharacterStatusMaking();
            this.m_statusMaking.Create(false);

            if (DyScene.Instance != null && DyScene.Instance.CameraControl != null)
            {
                DyScene.Instance.CameraControl.SetEmptyCamera();
            }

            // Kept after the request so the response data it holds can be handed to the view
            // through SetResultData.
            NetPvpResult netResult = new NetPvpResult(this.joinedEventID);
            yield return this.StartCoroutine(this.Co_RequestNet(netResult));
            // A failed result request hides the indicator and ends setup here, so the view is
            // never filled.
            if (!this.isLatestRequestNetSuccess)
            {
                indicator.Hide();
                yield break;
            }

            yield return this.StartCoroutine(this.Co_RequestNet(new NetEventGetEvent(NetEventGetEvent.SceneType.PvP)));

            // ロビー取得．
            yield return this.StartCoroutine(this.Co_RequestNet(new NetPvpAnteRoom(this.joinedEventID)));

            PvpDatabase pdb = Database.Instance.pvp;

            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // LoadStart reports through a callback. The loop below polls each frame until the
            // callback has stored the asset set.
            OpenEventSettingAssetManager.Instance.LoadStart(pdb.joinedEventID, (OpenEventSettingAssetManager.openEventSettingAssets s) => { assets = s; });
            while (assets == null)
            {
                yield return null;
            }

            // Null if the set has no asset by that name or it is of another type.
            this.m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

            // The view gets the player manager, result, party leader and entry data before
            // Refresh. Refresh may take several frames, so setup waits on isRefreshing_ before
            // hiding the indicator.
            this.myView.SetPlayerManager(DyScene.Instance.PlayerManager);
            this.myView.SetResultData(netResult);
            this.myView.SetCharaData(Database.Instance.pvp.playData.GetPlayerLeader());
            this.myView.SetEntryData(entryData);
            this.myView.Refresh();

            while (this.myView.isRefreshing_)
            {
                yield return null;
            }

            indicator.Hide();
        }

        protected override IEnumerator ExecuteEnd()
        {
            yield return this.StartCoroutine(base.ExecuteEnd());

            // Unloads only when a ResultSetting was actually loaded. The view's reference is
            // dropped first so it does not keep the asset after the bundle is released.
            if (this.resultSetting != null)
            {
                this.myView.resultSetting = null;

                this.m_loadedAssets.Clear();
                GameAssetManager.Instance.Unload(this.m_loadassetHash, true);
            }
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            // Started without waiting, so the entry transition returns at once while the result
            // sequence runs on its own.
            this.StartCoroutine(this.Co_Execute());

            if (null != this.m_sound_settings)
            {
                var setting = this.m_sound_settings.GetSoundSetting("BGM_Result");
                // A missing entry or a negative BgmID means no BGM is started.
                if (setting != null && 0 <= setting.BgmID)
                {
                    DyScene.Instance.PlayBGM(setting.BgmID, false);
                }
            }

            yield break;
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            // Menu移動時呼ばれる。
            if (this.IsVisible)
            {
                //サブメニューを閉じる。
                this.myView.LeaveSub();
                // The sub menu must finish its leave transition before the main menu starts
                // leaving, so the two play in order.
                while (this.myView.isPlayTransition)
                {
                    yield return null;
                }

                //メインメニューを閉じる。
                this.myView.LeaveMain();
                while (this.myView.isPlayTransition)
                {
                    yield return null;
                }
            }
        }

        private IEnumerator Co_Execute()
        {
            // Yields one frame first, so the demo starts after ExecuteEntryTransition has started
            // the BGM and returned.
            yield return null;

            // Touch is turned off while each stage plays and turned back on once it ends.
            MenuTouchManager.Instance.SetEnableApply(1, false);

            //リザルト再生。
            this.myView.PlayDemoFirst();

            while (this.myView.isPlayDemo)
            {
                yield return null;
            }

            MenuTouchManager.Instance.SetEnableApply(1, true);
            MenuTouchManager.Instance.SetEnableApply(1, false);

            // 2回目演出
            this.myView.PlayDemoSecond();

            while (this.myView.isPlayDemo)
            {
                yield return null;
            }

            MenuTouchManager.Instance.SetEnableApply(1, true);

            bool doneNotifyInfo = false;
            // TryNotify signals completion through the callback. The loop waits for that signal
            // before the treasure check.
            NotifyInfoWindow.TryNotify(() => { doneNotifyInfo = true; });

            while (!doneNotifyInfo)
            {
                yield return null;
            }

            MenuTouchManager.Instance.SetEnableApply(1, false);

            // Stays SUCCESS unless the treasure coroutine reports another code through the lambda.
            NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
            yield return this.StartCoroutine(TreasureWindow.Co_TryTreasure(TreasureWindow.ExecuteMode.Pvp, this.joinedEventID,
                                             (NetConst.ReturnCode _returnnCode) => { returnCode = _returnnCode; }));

            MenuTouchManager.Instance.SetEnableApply(1, true);

            // Any other code goes to Co_CatchNetExceptionError. There, PVP_BATTLE_DATA_NOT_FOUND
            // ends the battle and EVENT_OUT_PERIOD returns home.
            if (NetConst.ReturnCode.SUCCESS != returnCode)
            {
                this.StartCoroutine(this.Co_CatchNetExceptionError(returnCode, null));
                yield break;
            }
        }

        // バトル．
        private IEnumerator Co_Battle(int _cost)
        {
            // Waits for any request already in flight before sending its own.
            while (!NetController.Instance.isCompleted)
            {
                yield return null;
            }

            MenuTouchManager.Instance.SetEnableApply(1, false);

            // The opponent count request carries each party member's ID and status.
            NetPvpGetOpponentNum netRival = this.GenerateNetRival();
            yield return this.StartCoroutine(this.Co_RequestNet(netRival));
            if (!this.isLatestRequestNetSuccess)
            {
                yield break;
            }

            // 相手の人数が一人以上いないといけない．
            if (0 < netRival.retRivalNum)
            {
                // AP足りているか．
                PvpOwnDetailedStatus userStatus = Database.Instance.pvp.userStatus;
                // Example: crntAp 3 with _cost 5 opens a Yes/No popup. Yes (button index 1) runs
                // OnClick_Recovery after the popup closes. With crntAp 5 or more the menu moves to
                // formation in PvP mode.
                if (userStatus.crntAp < _cost)
                {
                    string msg = null;
                    {
                        MessageBank msgBank = MessageManager.Instance.GetBank("pvp");
                        msg = msgBank.GetMessageByLabel("pvp_entry_not_enough_ap");
                    }

                    bool isYes = false;
                    PopupWindow sysPop = GameManager.Instance.systemPopup;
                    sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
                    sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
                    sysPop.SetupText(string.Empty, msg);
                    // Each handler clears itself, so the shared system popup keeps no handler for
                    // its next use.
                    sysPop.onClick = (int _idx) =>
                    {
                        sysPop.onClick = null;

                        isYes = (_idx == 1);
                    };

                    sysPop.onClosed = () =>
                    {
                        sysPop.onClosed = null;

                        // The coroutine does not wait for the popup, so touch is turned back on in
                        // the close handler.
                        MenuTouchManager.Instance.SetEnableApply(1, true);

                        if (isYes)
                        {
                            this.OnClick_Recovery();
                        }
                    };

                    sysPop.Open();
                }
                else
                {
                    // フォーメーション遷移．
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true, new object[] { FormationSwitcher.FormationMode.PvP });
                }
            }
            else
            {
                // With no rival, a single OK popup shows and the player stays on this menu.
                string msg = null;
                {
                    MessageBank msgBank = MessageManager.Instance.GetBank("pvp");
                    msg = msgBank.GetMessageByLabel("pvp_not_exist_rival");
                }

                bool isYes = false;
                PopupWindow sysPop = GameManager.Instance.systemPopup;
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
                sysPop.SetupText(string.Empty, msg);

                sysPop.onClosed = () =>
                {
                    sysPop.onClosed = null;

                    MenuTouchManager.Instance.SetEnableApply(1, true);

                    if (isYes)
                    {
                        this.OnClick_Recovery();
                    }
                };

                sysPop.Open();
            }
        }

        // 外部からApが回復されたときにAPを更新する．
        private IEnumerator Co_ApRecovered()
        {
            // Waits for network idle, reloads the ante room to get current AP, then redraws only
            // the AP display.
            while (!NetController.Instance.isCompleted)
            {
                yield return null;
            }

            NetPvpAnteRoom netAnteRoom = new NetPvpAnteRoom(joinedEventID);
            yield return this.StartCoroutine(this.Co_RequestNet(netAnteRoom));
            if (!this.isLatestRequestNetSuccess)
            {
                yield break;
            }

            this.myView.RefreshAp();
        }

        // アクションポイント回復．
        private IEnumerator Co_ApRecovery()
        {
            while (!NetController.Instance.isCompleted)
            {
                yield return null;
            }

            // Touch stays off until the rival check and any confirmation popup are done.
            MenuTouchManager.Instance.SetEnableApply(1, false);

            NetPvpGetOpponentNum netRival = this.GenerateNetRival();
            yield return this.StartCoroutine(this.Co_RequestNet(netRival));
            if (!this.isLatestRequestNetSuccess)
            {
                yield break;
            }

            // Stays true when rivals exist, so recovery opens without asking. With no rival,
            // choosing No in the confirmation sets it to false.
            bool doRecover = true;

            if (netRival.retRivalNum <= 0)
            {
                string msg = null;
                {
                    MessageBank msgBank = MessageManager.Instance.GetBank("pvp");
                    msg = msgBank.GetMessageByLabel("pvp_not_exist_rival_recover_kakunin");
                }

                PopupWindow sysPop = GameManager.Instance.systemPopup;
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
                sysPop.SetupText(string.Empty, msg);
                sysPop.onClick = (int _idx) =>
                {
                    sysPop.onClick = null;

                    doRecover = (_idx == 1);
                };

                sysPop.Open();

                // Waits until the popup closes, so doRecover holds the player's final choice.
                while (sysPop.visible)
                {
                    yield return null;
                }
            }

            MenuTouchManager.Instance.SetEnableApply(1, true);

            if (doRecover)
            {
                PvpDatabase pdb = Database.Instance.pvp;

                // A new RecoverPopupWindow component is added to this object on each recovery. It
                // is polled until hidden, and only on success is AP re-fetched and redrawn.
                RecoverPopupWindow recover_popup = this.gameObject.AddComponent<RecoverPopupWindow>();
                recover_popup.mRecoverType = RecoverPopupWindow.RecoverType.RecoverAp4Pvp;
                recover_popup.EventId = pdb.joinedEventID;
                recover_popup.Open();

                while (recover_popup.mVisible) yield return null;
                if (recover_popup.isSuccess == true)
                {
                    yield return this.StartCoroutine(this.Co_ApRecovered());
                }
            }
        }

        /// <summary>
        /// Builds one character entry per party member from the status data made in ExecuteStart.
        /// An empty party yields a request with no characters.
        /// </summary>
        private NetPvpGetOpponentNum GenerateNetRival()
        {
            PvpPlayData playData = Database.Instance.pvp.playData;

            NetPvpGetOpponentNum netRival = new NetPvpGetOpponentNum(this.joinedEventID);
            for (int i = 0; i < playData.playerMemberList.Count; i++)
            {
                CharacterData cdata = playData.playerMemberList[i];

                PvpCharacterData c = this.m_statusMaking.GetCharacterData(cdata.id);
                netRival.AddCharacter(c.characterId, c.totalStatusNoSkill);
            }

            return netRival;
        }

        // アセットのロード．
        private IEnumerator Co_LoadSettingAsset()
        {
            // The callback is set on the shared manager instance, so this waits for any running
            // load before replacing it.
            while (GameAssetManager.Instance.isLoading)
            {
                yield return null;
            }

            // Reset so the poll below waits for this load's callback and not a dictionary from an
            // earlier load.
            this.m_loadedAssets = null;
            GameAssetManager.Instance.loadedCallback = this.Co_AssetloadCallback;
            this.m_loadassetHash = GameAssetManager.Instance.Load(GameAssetManager.FileType.MenuSetting, 6);

            while (this.m_loadedAssets == null)
            {
                yield return null;
            }

            // Hands the setting to the view, or null if no ResultSetting was among the loaded
            // assets.
            this.myView.resultSetting = this.resultSetting;
        }

        private IEnumerator Co_AssetloadCallback(Object[] _loaded)
        {
            this.m_loadedAssets = new Dictionary<string, Object>();
            // Keys are object names. Two loaded objects with the same name make Dictionary.Add
            // throw.
            foreach (Object obj in _loaded)
            {
                this.m_loadedAssets.Add(obj.name, obj);
            }

            yield break;
        }

        // エラー終了したとき．
        private IEnumerator Co_ErrorEnd()
        {
            // 処理中インジケーター．
            IndicatorController indicator = Singleton<IndicatorController>.Instance;
            // Shows the indicator, waits for network idle and sends the battle-end request. It
            // then moves to the locker room whether or not that request succeeded.
            indicator.Show();

            while (!NetController.Instance.isCompleted)
            {
                yield return null;
            }

            yield return this.StartCoroutine(this.Co_RequestNet(new NetPvpBattleEnd(this.joinedEventID)));

            indicator.Hide();

            this.OnClick_LockerRoom();
        }

        protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
        {
            // The base handling runs first. Only the two codes below get a popup and a follow-up
            // action here, and any other code ends after the base step.
            yield return this.StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
            MessageBank msgBank = MessageManager.Instance.GetBank("common");
            string message = null;
            System.Action callback = null;
            switch (_returnCode)
            {
                case NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
                    message = "エラーが発生した為、このバトルは無効となりました。\nロッカールームへ戻ります";
                    // Deferred until the OK popup has closed, then runs the battle-end request and
                    // returns to the locker room.
                    callback = () => { this.StartCoroutine(this.Co_ErrorEnd()); };
                    break;

                case NetConst.ReturnCode.EVENT_OUT_PERIOD:
                    message = MessageManager.Instance.GetMessage("common", "net_error_quest_expired");
                    callback = () => { this.OnClick_School(); };
                    break;
            }

            if (message != null)
            {
                // Touch is off while the popup is visible and is turned back on before the
                // callback runs.
                MenuTouchManager.Instance.SetEnableApply(1, false);

                PopupWindow popup = GameManager.Instance.systemPopup;
                popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
                popup.SetupText(string.Empty, message);

                popup.Open();

                while (popup.visible)
                {
                    yield return null;
                }

                MenuTouchManager.Instance.SetEnableApply(1, true);

                if (callback != null)
                {
                    callback();
                }
            }
        }

        public void OnClick_Recovery()
        {
            // Runs the rival check, the optional confirmation and the AP recovery popup.
            this.StartCoroutine(this.Co_ApRecovery());
        }

        public void OnClick_Battle(int _cost)
        {
            // _cost is the AP the battle needs. It is compared with the current AP after the rival
            // check.
            this.StartCoroutine(this.Co_Battle(_cost));
        }

        public void OnClick_LockerRoom()
        {
            // PVP Root遷移．
            DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpRootMenu, true);
        }

        public void OnClick_School()
        {
            SchoolDatabase schoolData = Database.Instance.school;
            // Clears the school's stored return menu before moving to Home.
            schoolData.ClearReturnMenuFromShooter();
            // Home遷移．
            DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true);
        }

        public void OnCallbackApRecovery()
        {
            // Used when AP is recovered outside this menu, to re-fetch and redraw it.
            this.StartCoroutine(this.Co_ApRecovered());
        }
    }
}
