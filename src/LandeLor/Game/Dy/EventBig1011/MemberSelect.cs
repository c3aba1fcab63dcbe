/*
 * Runs the event menu where the player picks the patrol party, and can switch into a cure mode to
 * pick characters for healing. ExecuteSetup connects the view's click events to the handlers here.
 * ExecuteStart fetches character conditions, loads the event's sound settings and fills the view
 * with every character. It also preselects the saved party, minus anyone absent, down or
 * exhausted. Search is allowed only with three selected members, and confirming it rewrites the
 * saved party in SchoolDatabase before moving to the walking menu. Cure mode collects up to five
 * characters and sends them together.
 */
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1011
{
    /// <summary>
    /// メンバー選択メニュー.
    /// </summary>
    public class MemberSelect : MenuBase
    {
        /// <summary>サウンド制御パラメータ.</summary>
        OpenEventSoundSetting m_sound_setting;

        /// <summary>自身のビュー.</summary>
        private MemberSelectView m_myView;

        /// <summary>
        /// Casts m_menuView to MemberSelectView on first use and caches it. If the cast gives null,
        /// nothing is cached and the cast is tried again on the next access.
        /// </summary>
        private MemberSelectView myView
        {
            get
            {
                if(m_myView == null)
                {
                    m_myView = m_menuView as MemberSelectView;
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
            myView.onClickChara = new System.Action<int>(OnClick_Chara);
            // A single-cure tap goes straight to OnClick_Cure with one id. Multi-cure taps only
            // build a list in OnClick_CureMulti, and the multi cure itself is sent from
            // OnClick_ExecCureMulti.
            myView.onClickCureSingle = new System.Action<int>(OnClick_Cure);
            myView.onClickCureMulti = new System.Action<int>(OnClick_CureMulti);
            myView.onClickBack = new System.Action(OnClick_Back);
            myView.onClickGoSearch = new System.Action(OnClick_GoSearch);
            myView.onClickCureMultiMode = new System.Action(OnClick_ExecCureMulti);
            myView.onClickCancelCureMulti = new System.Action(OnClick_CancelCureMulti);
        }

        /// <summary>
        /// スタート処理を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteStart()
        {
            // 親の処理を実行.
            yield return StartCoroutine(base.ExecuteStart());

            // API発行.
            yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));

            // Everything below depends on the condition list request succeeding. On failure the
            // view is left unfilled, and ExecuteEntryTransition also skips its work because it
            // checks the same flag.
            if(isLatestRequestNetSuccess)
            {
                SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
                CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;

                OpenEventSettingAssetManager.openEventSettingAssets assets = null;
                // LoadStart hands over the loaded assets through the callback. The loop below
                // yields each frame until that callback has set assets, so the menu waits here for
                // as long as the load takes.
                SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart
                    (
                        sdb.sortieData.playAreaID.eventID,
                        (OpenEventSettingAssetManager.openEventSettingAssets s) => { assets = s; }
                    );

                while (assets == null)
                {
                    yield return null;
                }

                // ExecuteEntryTransition reads m_sound_setting later for the menu BGM, so it is
                // set only after this success branch has run.
                m_sound_setting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

                // 表示キャラ情報.
                List<CharacterData> charaList = new List<CharacterData>();

                // 選択済みキャラ情報.
                List<int> selectCharaList = new List<int>();

                // Starts from the saved party in SchoolDatabase. Unavailable characters are then
                // removed while the full character list is scanned.
                for (int i = 0; i < sdb.SchoolFesMemberCount; i++)
                {
                    selectCharaList.Add(sdb.GetSchoolFesMember(i));
                }

                for (int i = 0; i < cdb.GetDataNum_(); i++)
                {
                    CharacterData charaData = cdb.GetDataByIndex_(i);
                    // Every character is shown, including unavailable ones; only the preselection
                    // is filtered.
                    charaList.Add(charaData);

                    // 未加入、または疲労、気絶しているキャラは選択済みから外す.
                    if (!charaData.IsAttendance || charaData.condition == DyConst.Condition.Down || charaData.condition == DyConst.Condition.Exhaustion)
                    {
                        // For example, a saved party of three with one member down leaves two
                        // selected, so the search button stays disabled until a third is picked.
                        // Remove does nothing for an unavailable character who was not in the
                        // party.
                        selectCharaList.Remove(charaData.id);
                        continue;
                    }
                }

                // キャラデータを設定.
                myView.SetCharacterData(charaList);

                // 編成済みメンバーを設定.
                myView.SetSelectMember(selectCharaList);

                // 再描画.
                myView.Rebuild();

                // Waits until the view's rebuild has finished before the search button state is
                // set from the selection count.
                while (myView.isRefreshing_)
                {
                    yield return null;
                }

                // 探索ボタン活性化.
                myView.SetValidGoSearch(3 <= myView.selectMemberCount);
            }
        }

        /// <summary>
        /// エンド処理を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteEnd()
        {
            // 親の処理を実行.
            yield return StartCoroutine(base.ExecuteEnd());
        }

        /// <summary>
        /// エントリー遷移を実行.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator ExecuteEntryTransition()
        {
            // The BGM and the base entry transition run only after a successful start. The BGM
            // entry is optional and is simply not played when the asset has no BGM_MemberSelect
            // setting.
            if (isLatestRequestNetSuccess)
            {
                SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
                SortieData sortieData = sdb.sortieData;

                OpenEventSoundSetting.Data bgmSetting = m_sound_setting.GetSoundSetting("BGM_MemberSelect");
                if (bgmSetting != null)
                {
                    DyScene.Instance.PlayBGM(bgmSetting.BgmID);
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
            // The base exit transition is likewise gated on the last request's success.
            if (isLatestRequestNetSuccess)
            {
                // 親の処理を実行.
                yield return StartCoroutine(base.ExecuteExitTransition());
            }
            
            // Returning to the previous menu keeps the shared CommonBG; any other destination
            // releases it.
            if (nextTransition == UIAssetManager.Type.PREV)
            {
                // 前メニューへ戻る場合.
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
        /// 回復に成功した時の動作.
        /// </summary>
        protected override IEnumerator Co_SuccessCure(int _characterID)
        {
            // A single cure only refreshes the view and leaves the current mode unchanged.
            myView.Refresh();
            yield break;
        }

        /// <summary>
        /// 回復に成功した時の動作.
        /// </summary>
        protected override IEnumerator Co_SuccessCure(int[] _characterIDs)
        {
            // After a multi cure the view is refreshed and put back into patrol mode, which ends
            // cure selection.
            myView.Refresh();
            myView.SwitchMode(MemberSelectView.Mode.Patrol);

            yield break;
        }

        /// <summary>
        /// キャラをクリックした時のコールバック.
        /// </summary>
        public void OnClick_Chara(int _charaID)
        {
            // Tapping a selected member removes them. Tapping an unselected one adds them, unless
            // three are already chosen, in which case a warning popup is shown instead. Either
            // way, the search button is re-evaluated at the end.
            if (myView.IsExistSelectMember(_charaID))
            {
                // 編成済みならば未編成に.
                myView.UnselectMember(_charaID);
            }
            else
            {
                // Three is both the cap for adding here and the minimum that OnClick_GoSearch and
                // the search button require.
                if (3 <= myView.selectMemberCount)
                {
                    // メンバー選択数がオーバー.
                    // タップ無効.
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

                    MessageBank bank = Singleton<MessageManager>.Instance.GetBank("big_event_1011");
                    string msg = bank.GetMessageByLabel("warning_patrol_member_over");

                    PopupWindow popup = GameManager.Instance.systemPopup;
                    popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                    popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                    popup.SetupText(string.Empty, msg);

                    popup.onClosed = () =>
                    {
                        popup.onClosed = null;
                        SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                    };
                    popup.Open();

                }
                else
                {
                    // 未編成ならば編成済みに.
                    myView.SelectMember(_charaID);

                }
            }

            // 探索ボタン活性化.
            myView.SetValidGoSearch(3 <= myView.selectMemberCount);
        }

        /// <summary>
        /// キャラをクリックした時のコールバック.
        /// </summary>
        public void OnClick_CureMulti(int _charaID)
        {
            // Tapping a queued character removes them from the cure list; otherwise the character
            // is added, unless five are already queued.
            if (myView.cureMemberList.Contains(_charaID))
            {
                myView.UnselectCureMember(_charaID);
            }
            else
            {
                // With five already queued, a warning is shown and touch input is blocked until
                // the popup closes, following the same pattern as OnClick_Chara.
                if (5 <= myView.cureMemberList.Count)
                {
                    // メンバー選択数がオーバー.
                    // タップ無効.
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

                    MessageBank bank = Singleton<MessageManager>.Instance.GetBank("big_event_1011");
                    string msg = bank.GetMessageByLabel("warning_cure_member_excessive");

                    PopupWindow popup = GameManager.Instance.systemPopup;
                    popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                    popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                    popup.SetupText(string.Empty, msg);

                    popup.onClosed = () =>
                    {
                        popup.onClosed = null;
                        SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                    };
                    popup.Open();

                }
                else
                {
                    // 未編成ならば回復に..
                    myView.SelectCureMember(_charaID);
                    // Adding the fifth character triggers the cure at once. For example, with four
                    // queued, the next tap makes the count five and OnClick_ExecCureMulti is
                    // called.
                    if (5 <= myView.cureMemberList.Count)
                    {
                        // OnClick_ExecCureMulti sends the queue only while the view is in Cure
                        // mode.
                        OnClick_ExecCureMulti();
                    }

                }
            }

            // 回復ボタン活性化.
            myView.SetValidCureMulti(0 < myView.cureMemberList.Count);
        }

        /// <summary>
        /// 戻るボタンをクリックした時のコールバック.
        /// </summary>
        public void OnClick_Back()
        {
            // Goes back through the scene's previous-menu transition.
            DyScene.Instance.PrevTransition();
        }

        /// <summary>
        /// 探索ボタンをクリックした時のコールバック.
        /// </summary>
        public void OnClick_GoSearch()
        {
            // Shows a shortage warning when fewer than three members are selected; the popup
            // handling matches OnClick_Chara.
            if (myView.selectMemberCount < 3)
            {
                // メンバー選択数が不足.
                // タップ無効.
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

                MessageBank bank = Singleton<MessageManager>.Instance.GetBank("big_event_1011");
                string msg = bank.GetMessageByLabel("warning_patrol_member_shortage");

                PopupWindow popup = GameManager.Instance.systemPopup;
                popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                popup.SetupText(string.Empty, msg);

                popup.onClosed = () =>
                {
                    popup.onClosed = null;
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                };
                popup.Open();

            }
            else
            {
                
                // The saved party is cleared and rebuilt in the view's selection order, so members
                // removed on this screen are dropped and the next ExecuteStart starts from this
                // list.
                SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

                // 学園祭メンバーリストをクリア.
                sdb.ClearSchoolFes();

                // 選択中のメンバーを学園祭メンバーリストに追加.
                for (int i = 0; i < myView.selectMemberCount; i++)
                {
                    sdb.AddSchoolFesMember(myView.GetSelectMember(i));
                }

                // エリア編成画面へ遷移.
                DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1011Walking);
            }

        }

        /// <summary>
        /// [回復]ボタンをクリックした時のコールバック.
        /// </summary>
        public void OnClick_ExecCureMulti()
        {
            // The same button both enters cure mode and confirms it. The first press switches the
            // view to Cure, a press while already in Cure sends the queued ids, and an empty queue
            // does nothing.
            if (myView.currentMode == MemberSelectView.Mode.Cure)
            {
                if(0 < myView.cureMemberList.Count)
                {
                    // ToArray hands a copy of the queue to OnClick_Cure as an int array.
                    OnClick_Cure(myView.cureMemberList.ToArray());
                }
            }
            else
            {
                // 回復モードへ.
                myView.SwitchMode(MemberSelectView.Mode.Cure);
            }
        }

        /// <summary>
        /// 巡回モードへ切替.
        /// </summary>
        public void OnClick_CancelCureMulti()
        {
            // Leaves cure mode without sending any cure.
            myView.SwitchMode(MemberSelectView.Mode.Patrol);
        }

        /// <summary>
        /// ComDevicee内メニュー遷移処理のコールバック.
        /// </summary>
        protected override IEnumerator Co_CallbackComMenuTransitionMenu()
        {
            // 親の処理を実行.
            yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());

            // API発行.
            yield return StartCoroutine(Co_RequestNet(new NetSchoolGetEvent()));
        }

        /// <summary>
        /// リクエスト/レスポンス通信時の例外エラー時のコールバック.
        /// </summary>
        /// <param name="_returnCode">リターンコード.</param>
        /// <param name="_net">通信データ.</param>
        protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
        {
            // Adds nothing to the base error handling; it only forwards the return code and
            // request.
            yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
        }
    }
}
