/*
 * Runs the screen that lists trainings for the chosen character. Setup waits for its TrnSelView to
 * be ready and hooks its click callback. Entry refetches the training data and shows the common
 * menu, then plays the view's main appear, rebuilds the list and plays the item appear, each step
 * waiting for the previous one. A click either opens a system popup when the character's crystals
 * are at the maximum, or fills TrainingPopup's static configStatus and opens that popup over this
 * menu; the popup's OK, Cancel and skill-detail callbacks lead back here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// トレーニング対象キャラクター選択画面．
    /// </summary>
    public class TrainingSelect : TrainingChild
    {
        private TrnSelView m_myView = null;

        #region Access

        /// <summary>
        /// Lazily casts the base menu view; the result is null if that view is not a TrnSelView.
        /// </summary>
        private TrnSelView myView {
            get
            {
                if (m_myView == null)
                {
                    m_myView = m_menuView as TrnSelView;
                }
                return m_myView;
            }
        }

        #endregion

        #region Base methods

        /// @see ChildMenu.ExecuteSetup
        protected override IEnumerator ExecuteSetup()
        {
            // セットアップ
            myView.Setup();
            while (!myView.isReady)
            {
                yield return null;
            }

            // シグナルの登録
            myView.onClickTraining = OnClick_Training;
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            // トレーニングデータ取得
            NetTrainingGetTraining netGetTraining = new NetTrainingGetTraining();
            // Replaces tempDatabase.characterTrainingList with a freshly fetched copy on every
            // entry, the same way TrainingRoot.Co_RequestGetTraining fills it.
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(netGetTraining));

            tempDatabase.characterTrainingList = new List<NetCharacterTrainingData>();
            tempDatabase.characterTrainingList.AddRange(netGetTraining.retCharaTrainingList);

            // セットアップ
            CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
            comMenu.onClickBack = OnClick_Back;
            comMenu.slideMgr.Appear();

            // 遷移演出
            myView.AppearMain();
            while (myView.isPlayTransition)
            {
                yield return null;
            }

            // 一覧の更新
            myView.SetCharacterTrainingData(tempDatabase.GetSelectedCharacterTrainingData());
            myView.Rebuild();
            while (myView.isRefreshing_)
            {
                yield return null;
            }

            myView.AppearSub();
            while (myView.isPlayTransition)
            {
                yield return null;
            }

            IndicatorController.Instance.HideTips();
        }

        #endregion

        #region Event methods

        /// <summary>
        /// トレーニング項目クリック.
        /// </summary>
        public void OnClick_Training(int _trainingID)
        {
            // 体力上限の場合はポップアップ表示.
            if (tempDatabase.IsHaveCrystalMax(tempDatabase.trainingCharacterID))
            {
                // 操作を無効にしてポップアップ表示
                MenuTouchManager touchMng = MenuTouchManager.Instance;
                // Touch is disabled under the Popup key while the system popup is open. The
                // onClosed handler turns touch back on and clears itself, so the shared popup
                // doesn't keep this handler for later uses.
                touchMng.SetEnableApply(MenuTouchManager.Key.Popup, false);

                CharacterDatabase cdb = Database.Instance.chara;

                // システムポップアップ
                PopupWindow sysPop = GameManager.Instance.systemPopup;

                // メッセージ取得
                string msg = MessageManager.Instance.GetMessage("day", "training_have_max_crystal");
                // The message template's placeholder is filled with the selected character's full
                // name.
                msg = string.Format(msg, cdb.GetFullName(tempDatabase.trainingCharacterID));

                // ポップアップ開く
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                sysPop.SetupText(string.Empty, msg);
                sysPop.onClosed = () =>
                {
                    sysPop.onClosed = null;
                    touchMng.SetEnableApply(MenuTouchManager.Key.Popup, true);
                };
                sysPop.Open();
            }
            else
            {
                // 実行可能か.
                bool canExecute = true;
                // The popup still opens when the cost is not enough; canExecute only tells it
                // whether this training can be run.
                if (tempDatabase.IsHaveCrystalMax(tempDatabase.trainingCharacterID) ||
                    tempDatabase.IsNotEnoughCost(tempDatabase.trainingCharacterID, _trainingID))
                {
                    canExecute = false;
                }

                // ポップアップ情報設定
                TrainingPopup.configStatus.Clear();
                TrainingPopup.configStatus.charaData = tempDatabase.GetCharacterData(tempDatabase.trainingCharacterID);
                TrainingPopup.configStatus.canExecute = canExecute;
                TrainingPopup.configStatus.charaTainigData = tempDatabase.GetSelectedCharacterTrainingData();
                TrainingPopup.configStatus.trainigData = tempDatabase.GetTrainingData(tempDatabase.trainingCharacterID, _trainingID);
                TrainingPopup.configStatus.onClickOk = OnClick_TrainigPopupOK;
                TrainingPopup.configStatus.onClickCancel = OnClick_TrainigPopupCancel;
                TrainingPopup.configStatus.onClickSkillDetail = OnClick_TrainigPopupSkillDetail;

                DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.TrainingPopup);
            }
        }

        public void OnClick_TrainigPopupOK(TrainingPopup _popup)
        {
            // Keeps the training ID the popup reports, then moves on to support selection.
            tempDatabase.trainingID = _popup.trainingID;
            DyScene.Instance.MenuTransition(UIAssetManager.Type.TrainingSupportSelect, true);
        }

        public void OnClick_TrainigPopupCancel(TrainingPopup _popup)
        {
            DyScene.Instance.PrevTransition();
        }

        public void OnClick_TrainigPopupSkillDetail(TrainingPopup _popup)
        {
            int skillID = _popup.skillID;
            // The skill description is always built for level 1.
            int level = 1;
            // Returns before touch is disabled, so a missing message bank leaves input as it was
            // and opens no popup.
            if (!MessageManager.Instance.IsExistBank("day") || !MessageManager.Instance.IsExistBank("common"))
                return;
            // 操作を無効にしてポップアップ表示
            MenuTouchManager touchMng = MenuTouchManager.Instance;
            touchMng.SetEnableApply(MenuTouchManager.Key.Popup, false);

            // メッセージ
            string cap = MessageManager.Instance.GetMessage("common", "window_title_skill");
            string msg = MessageManager.Instance.GetMessage("day", "gacha_character_skill_detail");
            msg = string.Format(msg, DyUtility.GetSkillDesc(skillID, level, false));

            // ウィンドウ
            PopupWindow popup = GameManager.Instance.systemPopup;
            popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
            popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
            popup.SetupText(cap, msg);
            popup.onClosed = () =>
            {
                popup.onClosed = null;
                touchMng.SetEnableApply(MenuTouchManager.Key.Popup, true);
            };
            popup.Open();
        }

        #endregion
    }
}
