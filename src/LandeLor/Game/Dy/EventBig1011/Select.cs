/*
 * Runs the event's top menu, from which the player goes to the walk member list, area select,
 * tearoom and shop menus. ExecuteStart makes sure the event message bank is loaded, loads the
 * event setting assets, then requests campus info and the event ranking in sequence. Only when
 * both succeed does it store the card count and bonus end time in SchoolDatabase and fill the
 * view. ExecuteEntryTransition plays the menu BGM and a random start voice for the first team's
 * leader. Warning, confirmation and description popups read their text from the same message bank.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1011
{
    public class Select : QuestMenuBase
    {
       
        /// <summary>サウンド制御パラメータ.</summary>
        OpenEventSoundSetting m_sound_settings;

        /// <summary>制御パラメータ.</summary>
        SelectSetting m_select_settings;
        /// <summary>自身のビュー.</summary>
        private SelectView m_myView;

        /// <summary>
        /// Casts m_menuView to SelectView on first use and caches it. A null cast result is not
        /// cached, so the cast is tried again later.
        /// </summary>
        private SelectView myView
        {
            get
            {
                if(m_myView == null)
                {
                    m_myView = m_menuView as SelectView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// セットアップ処理を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteSetup()
        {
            // 親の処理を実行.
            yield return StartCoroutine(base.ExecuteSetup());

            // 各種コールバック設定.
            myView.onClickPlay = new System.Action<SelectViewBtnParts.CategoryType>(OnClick_Play);
            // All three view callbacks are attached once during setup. The category argument tells
            // the handlers which button was pressed.
            myView.onClickDesc = new System.Action<SelectViewBtnParts.CategoryType>(OnClick_Desc);
            myView.onClickDetail = new System.Action(OnClick_Detail);
        }

        /// <summary>
        /// スタート処理を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteStart()
        {
            // 親の処理を実行.
            yield return StartCoroutine(base.ExecuteStart());

            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            SortieData sortieData = sdb.sortieData;

            // メッセージバンクが存在しているか.
            if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1011"))
            {
                // Requests the sheet only when the bank is absent, then yields each frame until
                // the loader reports it is no longer loading.
                SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1011);
                while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }

            // 開催設定のアセットバンドル読み込み.
            OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // The callback sets assets, and the loop below yields each frame until it has been
            // set.
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart
                (
                    sortieData.playAreaID.eventID,
                    (OpenEventSettingAssetManager.openEventSettingAssets s) => { assets = s; }
                );

            while(assets == null)
            {
                yield return null;
            }

            m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
            // Both settings are cast with as, so a missing or mismatched asset leaves the field
            // null.
            m_select_settings = assets.GetAssetObject("SelectSetting") as SelectSetting;

            // API発行.
            NetCampusGetInfo net = new NetCampusGetInfo(sortieData.playAreaID.eventID);
            // The ranking request is sent only if the campus info request succeeds.
            yield return StartCoroutine(Co_RequestNet(net));

            if(isLatestRequestNetSuccess)
            {
                int evId = sdb.sortieData.playAreaID.eventID;
                NetEventGetRanking netRank = new NetEventGetRanking(evId, "");
                yield return StartCoroutine(Co_RequestNet(netRank));
                if(isLatestRequestNetSuccess)
                {
                    // ステータス情報.
                    sdb.haveSchoolFesCard = net.retHaveCard;                // 所有している 保護者カード数.
                    sdb.schoolFesBonusEndDate = net.retBonusTimeEndDate;    // 学園祭ベーナスの終了時間.

                    // シーンに設定.
                    myView.SetEventData(sdb.haveSchoolFesCard, net.retBonusTimeEndDate);
                    myView.SetRankEventPoint(netRank.retRank, netRank.retTotalPoint);

                    // 再描画.
                    myView.Refresh();

                    // Waits for the refresh to finish, so the entry transition starts on a filled
                    // view.
                    while (myView.isRefreshing_)
                    {
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// エントリー遷移を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteEntryTransition()
        {
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            SortieData sortieData = sdb.sortieData;

            // Skipped entirely, including the base transition, when the latest request failed.
            if (isLatestRequestNetSuccess)
            {

                OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_Select");
                if (bgmSetting != null)
                {
                    DyScene.Instance.PlayBGM(bgmSetting.BgmID);
                }
                CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
                // The voice belongs to the leader of team index 0, looked up through
                // leaderPosition.
                TeamData teamData = cdb.GetTeamDataByIndex_(0);
                int charaID = teamData.GetCharacterID(teamData.leaderPosition);
                // The character id is used directly as the index into StartVoices, so negative ids
                // or ids beyond the table play no voice.
                if (0 <= charaID && charaID < m_select_settings.StartVoices.Count)
                { 
                    SelectSetting.chVoiceDat chVoices = m_select_settings.StartVoices[charaID];
                    int vCnt = chVoices.VoiceTable.Count;
                    if (vCnt > 0)
                    {
                        // The int overload of Random.Range excludes the upper bound, so with three
                        // voices idx is 0, 1 or 2.
                        int idx = (int)UnityEngine.Random.Range(0, vCnt);
                        SelectSetting.voiceDat vd = chVoices.VoiceTable[idx];
                        // A negative VoiceNo means this pick plays nothing; no other entry is
                        // tried.
                        if (0 <= vd.VoiceNo)
                        {
                            // The label prefix is 0 for the Battle group and 1 for any other
                            // group. For example, VoiceNo 12 in Battle gives 0_0012, which
                            // MakeCharacterLabel combines with the character id.
                            int vgId = vd.VoiceGrp == GameSound.VoiceGroupID.Battle ? 0 : 1;
                            GameSound.PlayVoice(0, vd.VoiceGrp, GameSound.MakeCharacterLabel(charaID, string.Format("{0}_{1:D4}", vgId, vd.VoiceNo)), 1.0f);
                        }
                    }
                    
                }

                // 親の処理を実行.
                yield return StartCoroutine(base.ExecuteEntryTransition());
            }
        }

        /// <summary>
        /// イグジット遷移を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteExitTransition()
        {
            // The base exit transition runs only when the last request succeeded.
            if (isLatestRequestNetSuccess)
            {
                // 親の処理を実行.
                yield return StartCoroutine(base.ExecuteExitTransition());
            }
            
            // Going on to the member list keeps CommonBG; any other destination releases it.
            if (nextTransition == UIAssetManager.Type.EvBig1011MemberList)
            {
                // 「育成者潜入チェック」へ遷移する場合.
                yield break;
            }
            else
            {
                // 共通背景を解放.
                if (null != CommonBG.Instance)
                {
                    CommonBG.Instance.Release();
                }
            }
        }



        /// <summary>
        /// プレイボタンがクリックされた時のコールバック.
        /// </summary>
        public void OnClick_Play(SelectViewBtnParts.CategoryType _cat)
        {
            // Each category leads to a different menu; the tearoom path needs checks and a
            // confirmation first.
            switch(_cat)
            {
            case SelectViewBtnParts.CategoryType.Walk:
                    {
                        DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1011MemberList, true, true);
                    }
                break;
            case SelectViewBtnParts.CategoryType.Shooting:
                {
                    // 「謎解き」へ遷移.
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1011AreaSelect);
                }
                break;
            case SelectViewBtnParts.CategoryType.GoTearoom:
                {
                    // 「メイドカフェ-メイン/受付.」へ遷移.
                    if(!DyActiveMaidCafe.IsExistCharacter())
                    {
                        // With no tearoom student available, only a warning is shown.
                        open_evnet_system_popup("Warning_TearoomNoStudent");
                    }
                    else
                    {
                        SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
                        // A card is required. With one or more, the player confirms before
                        // entering; with zero, a warning is shown. Nothing here changes
                        // haveSchoolFesCard.
                        if (sdb.haveSchoolFesCard > 0)
                        {
                            open_event_confirm_popup("Select_UseTearoomTicket", (bool _isYes) =>
                            {
                                // Only a Yes moves to the cafe menu. No, or closing the popup,
                                // leaves the player here.
                                if(_isYes)
                                {
                                    DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveMaidCafeMain);
                                }
                            });
                        }
                        else
                        {
                            open_evnet_system_popup("Warning_TearoomTicket");
                        }
                    }
                }
                break;
            case SelectViewBtnParts.CategoryType.Shop:
                {
                    // 「ショップ品ラインナップ.」へ遷移.
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Shop);
                }
                break;
            }
        }

        /// <summary>
        /// Shows a one-button notice with text from the event bank. If the bank or the label's text
        /// is missing, no popup opens at all.
        /// </summary>
        private void open_evnet_system_popup(string _text_id)
        {
            string text = null;
            MessageBank mb = Singleton<MessageManager>.Instance.GetBank("big_event_1011");
            if (null != mb && _text_id != null)
            {
                text = mb.GetMessageByLabel(_text_id);
            }
            if (null == text)
            {
                return;
            }
            PopupWindow sysPop = GameManager.Instance.systemPopup;

            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
            sysPop.SetupText(string.Empty, text);
            // onClosed removes itself, so the shared system popup does not run it again for a
            // later caller.
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
            };
            sysPop.Open();
        }

        /// <summary>
        /// Shows a two-button confirmation and reports the choice to _callback once the popup has
        /// closed, not at click time.
        /// </summary>
        private void open_event_confirm_popup(string _text_id, System.Action<bool> _callback)
        {
            string text = null;
            MessageBank mb = Singleton<MessageManager>.Instance.GetBank("big_event_1011");
            if (null != mb && _text_id != null)
            {
                text = mb.GetMessageByLabel(_text_id);
            }
            if (null == text)
            {
                return;
            }

            bool isYes = false;
            PopupWindow sysPop = GameManager.Instance.systemPopup;

            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, text);
            // Index 1 is counted as Yes, matching the No, Yes order given to SetupButtonText.
            // Closing without any click keeps isYes false.
            sysPop.onClick = (int _idx) =>
            {
                sysPop.onClick = null;
                isYes = (_idx == 1);
            };
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                // The callback is optional. A missing text returns early without calling it, so
                // callers get no answer in that case.
                if(_callback != null)
                {
                    _callback(isYes);
                }
            };
            sysPop.Open();
        }

        /// <summary>
        /// 説明ボタンがクリックされた時のコールバック.
        /// </summary>
        public void OnClick_Desc(SelectViewBtnParts.CategoryType _cat)
        {
            // Shop has no case here, so its description button shows nothing.
            switch(_cat)
            {
            case SelectViewBtnParts.CategoryType.Walk:
                {
                    open_evnet_system_popup("Detail_Walk");
                }
                break;
            case SelectViewBtnParts.CategoryType.Shooting:
                {
                    open_evnet_system_popup("Detail_Shooting");
                }
                break;
            case SelectViewBtnParts.CategoryType.GoTearoom:
                {
                    open_evnet_system_popup("Detail_Tearoom");
                }
                break;
            }
        }

        /// <summary>
        /// 連合生徒会詳細ボタンがクリックされた時のコールバック.
        /// </summary>
        public void OnClick_Detail()
        {
            // Opens the shared event detail menu with this event's number and two zero values.
            DyScene.Instance.MenuTransition(UIAssetManager.Type.EventBigDetail, true, 1011, 0L, 0L);
        }
    }
}
