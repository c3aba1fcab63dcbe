/*
 * Drives the training character selection menu. ExecuteSetup waits for the view and wires its tap
 * callbacks, ExecuteStart fetches condition and event data over the network before the base start,
 * and ExecuteEntryTransition slides the UI in, fills the view from tempDatabase and waits on each
 * transition and rebuild. Selecting a character enables or blocks the decide button. When the
 * selected character is at the crystal cap, or nothing is selected when deciding, a one-button
 * system popup opens and touch on the list layer stays off until it closes. A valid pick is stored
 * in tempDatabase.trainingCharacterID before moving to the training selection menu.
 */
using LandeLor.Game.Common;
using System.Collections;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 育成画面のキャラ選択画面
    /// </summary>
    public class TrainigCharacterSelect : TrainingChild
    {
        //! このメニュー専用の View クラスをキャッシュしておく
        private TrnChrSelView m_myView;

        private TrnChrSelView myView
        {
            get
            {
                // The cast is retried on each access while the cache is null, and it yields null
                // if m_menuView is not a TrnChrSelView.
                if (m_myView == null) { m_myView = m_menuView as TrnChrSelView; }
                return m_myView;
            }
        }

        // =============================================================
        // 関数
        // =============================================================
        #region 初期化終了処理


        protected override IEnumerator ExecuteSetup()
        {
            myView.Setup(null);
            // The callbacks are wired only after the view reports ready, which is polled once per
            // frame.
            while (!myView.isReady)
            {
                yield return null;
            }
            
            // コールバックをセット
            myView.onClickSelect = OnClick_Select;
            myView.onClickCure = OnClick_Cure;
            myView.onClickDecide = OnClick_Decide;
            myView.onClickFilterSort = OnClick_CharaFilterSort;
        }

        protected override IEnumerator ExecuteStart()
        {
            // The two requests run one after another, and both finish before the base start logic
            // runs.
            yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
            yield return StartCoroutine(Co_RequestNet(new NetEventGetEvent()));
            yield return StartCoroutine(base.ExecuteStart());
        }

        #endregion 初期化終了処理



        #region Appear

        protected override IEnumerator ExecuteEntryTransition()
        {
            // 共通画面UIをスライドイン
            CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
            comMenu.slideMgr.Appear(null);

            myView.AppearMain();

            while (myView.isPlayTransition)
            {
                yield return null;
            }

            // データセット
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

            // キャラのリスト表示を更新
            if (TutorialManager.IsValid)
            {
                // During a valid tutorial the filtered list is rebuilt with no filter and sorted
                // by ID in descending order, while the keys passed to the view below still come
                // from the school database.
                DataUtility.FilterDataList(
                    DataConst.FilterKey.None,
                    tempDatabase.characterList,
                    tempDatabase.fsCharacterList);
                DataUtility.SortDataList(
                    DataConst.SortKey.ID,
                    DataConst.SortOrder.Desc,
                    tempDatabase.fsCharacterList);
            }

            myView.SetFilterSortKey(sdb.charaFilterKey, sdb.charaSortKey, sdb.charaSortOrder);
            myView.SetCharacterData(tempDatabase.characterList);
            myView.SetFilterSortCharacterData(tempDatabase.fsCharacterList);
            myView.Rebuild();
            // Each stage waits for the one before it: the rebuild must finish before AppearSub,
            // and the tips are hidden only after both transitions are done.
            while (myView.isRefreshing_)
            {
                yield return null;
            }

            myView.AppearSub();
            while (myView.isPlayTransition)
            {
                yield return null;
            }

            Singleton<IndicatorController>.Instance.HideTips();
        }
        #endregion Appear



        #region コールバック関数

        protected override IEnumerator Co_SuccessCure(int _characterID)
        {
            // After a cure the list is refreshed with _isReset set to false.
            myView.Refresh(_isReset: false);
            while (myView.isRefreshing_)
            {
                yield return null;
            }
        }

        protected override IEnumerator Co_ApplyCharaFilterSort(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
        {
            yield return StartCoroutine(base.Co_ApplyCharaFilterSort(_filterKey, _sortKey, _sortOrder));

            // Touch on the list layer stays off for the whole re-sort and refresh and is turned
            // back on only after isRefreshing_ clears, so taps on the list are ignored in between.
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, false);
            
            tempDatabase.ApplyFilterSort(_filterKey, _sortKey, _sortOrder);
            myView.SetFilterSortKey(_filterKey, _sortKey, _sortOrder);
            myView.SetFilterSortCharacterData(tempDatabase.fsCharacterList);
            myView.Refresh(_isReset: true);
            while (myView.isRefreshing_)
            {
                yield return null;
            }

            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, true);
        }

        protected override IEnumerator Co_CallbackComMenuTransitionMenu()
        {
            // Any pending model load in the view is stopped before the base transition runs.
            myView.ForceKillLoadModelTask();

            yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());
        }

        #endregion コールバック関数
        #region UI用コールバック関数

        /// <summary>
        /// キャラがタップされた時の処理
        /// </summary>
        public void OnClick_Select(int _charaID)
        {
            const bool isForceNonSelect = true;

            // 選択キャラを設定
            myView.SelectCharacter(_charaID);

            // Comparing with the true constant is the same as using the result directly, so the
            // decide button is blocked when nothing is selected (-1) or the selected character is
            // at the crystal cap.
            myView.SetImpossibleDecideButton(_charaID == -1 || tempDatabase.IsHaveCrystalMax(myView.selectedCharacterID) == isForceNonSelect);

            // This checks selectedCharacterID after SelectCharacter has run, while the popup text
            // is built from _charaID.
            if (tempDatabase.IsHaveCrystalMax(myView.selectedCharacterID))
            {
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, false);

                // クリスタル所持数上限になっているキャラが選択されたのでポップアップを表示
                CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
                PopupWindow sysPop = GameManager.Instance.systemPopup;

                string popupMsg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "training_have_max_crystal");
                popupMsg = string.Format(popupMsg, cdb.GetFullName(_charaID));

                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                sysPop.SetupText(string.Empty, popupMsg);
                // The handler first clears itself, so the shared system popup does not run it
                // again on a later close, then turns the list layer back on.
                sysPop.onClosed = delegate ()
                {
                    sysPop.onClosed = null;

                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, true);
                };

                sysPop.Open();
            }
        }

        /// <summary>
        /// 育成するボタンがタップされた時の処理
        /// </summary>
        public void OnClick_Decide()
        {
            // キャラ選択を確認
            // クリスタル所持数上限になっているキャラが選択されていないかを確認
            if (myView.selectedCharacterID == -1 ||
                tempDatabase.IsHaveCrystalMax(myView.selectedCharacterID))
            {
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, false);

                string popupMsg = string.Empty;
                // -1 is tested first, so with no selection the crystal check is never reached;
                // popupMsg stays empty only if neither branch matches.
                if (myView.selectedCharacterID == -1)
                {
                    popupMsg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "training_warning_not_select_character");
                }
                else if (tempDatabase.IsHaveCrystalMax(myView.selectedCharacterID))
                {
                    popupMsg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "training_warning_have_crystal_max");
                }

                PopupWindow popup = GameManager.Instance.systemPopup;

                popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                popup.SetupText(string.Empty, popupMsg);
                popup.onClosed = delegate ()
                {
                    popup.onClosed = null;

                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, true);
                };

                popup.Open();
            }
            else
            {
                // The chosen ID is written to tempDatabase before MenuTransition is called;
                // isDestroy is passed as false.
                tempDatabase.trainingCharacterID = myView.selectedCharacterID;

                DyScene.Instance.MenuTransition(UIAssetManager.Type.TrainingSelect, isDestroy: false);
            }
        }

        #endregion UI用コールバック関数
    } // TrainigCharacterSelect
} // LandeLor.Game.Dy
