/*
 * View behind the training confirmation popup. It is given a character, that character's training
 * data, the chosen training and a flag saying whether the training can run. Refresh copies these
 * into the title, history and parameter sub-views and sets the OK button. On appear it plays the
 * in animation and, when the training cannot run, opens the shared system popup with a shortage
 * message. Button parts call its OnClick methods, which forward to Action callbacks set by the
 * owning popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    //トレーニング確認ポップアップのビュー
    public class TrnPopView : UIObject
    {
        [SerializeField]
        private Text m_uiTitle;
        [SerializeField]
        private TrnTrainingHistoryView m_uiHistory;
        [SerializeField]
        private TrnTrainingParamView m_uiParameter;

        [SerializeField]
        private List<TrnPopViewBtnParts> m_btnPartsList;


        /// <summary>
        /// Decides both the OK button state in Co_Refresh and whether Co_Appear shows the shortage
        /// message.
        /// </summary>
        private bool m_canExecute = false;
        private CharacterData m_charaData;
        private NetCharacterTrainingData m_charaTrainingData;
        private NetTrainingData m_trainingData;

        #region コールバック
        /// <summary>
        /// Oｋボタンタップ時.
        /// </summary>
        /// <value>true to on click o.</value>
        public Action onClickOK { get; set; }

        /// <summary>
        /// Cancelボタンタップ時処理.
        /// </summary>
        public Action onClickCancel { get; set; }

        /// <summary>
        /// スキル詳細ボタンタップ時（スキル説明ウィンドウに行く）.
        /// </summary>
        public Action onClickSkillDetail { get; set; }
        #endregion

        #region Fallen_Dynasty_Move
        ///<summary>
        /// レイアウトの初期化.
        ///</summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            //イン・アウトアニメーションを行うレイアウトを取得
            m_animInOutAbs = layout.FindViewByExId("root_training_select_pop_pop") as AbsoluteLayout;
            // The title stays blank until Co_Refresh writes the training name.
            m_uiTitle.text = string.Empty;

            return true;
        }

        /// <summary>
        /// 表示の再開処理.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // The refresh count calls bracket the setup, so the view counts as refreshing until
            // the parameter view is ready and restarted.
            AddRefreshCount();
            yield return StartCoroutine(Co_SetupParameter());
            SubRefreshCount();
        }

        /// <summary>
        /// 表示の初期化処理.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            m_uiParameter.Clear();
            while (m_uiParameter.doRefreshing)
            {
                yield return null;
            }

            SubRefreshCount();
        }

        /// <summary>
        /// パラメータ表示のセットアップ.
        /// </summary>
        private IEnumerator Co_SetupParameter()
        {
            m_uiParameter.Setup(null);
            // Setup must report isReady before Restart is called. Each wait checks once per frame.
            while (!m_uiParameter.isReady) { yield return null; }

            m_uiParameter.Restart();
            while (m_uiParameter.doRefreshing) { yield return null; }
        }
        #endregion


        #region filter
        /// <summary>
        /// 選択されているトレーニングのID.
        /// </summary>
        public int trainingID
        {
            get
            {
                // -1 stands for no training data; skillID uses the same convention.
                return m_trainingData != null ? m_trainingData.id : -1;
            }
        }

        /// <summary>
        /// 選択されているトレーニングの名称.
        /// </summary>
        public string trainingName
        {
            get
            {
                return m_trainingData != null ? DyUtility.GetTrainingName(this.trainingID) : string.Empty;
            }
        }

        /// <summary>
        /// トレーニング中に取得するスキル.
        /// </summary>
        /// <value>The skill I.</value>
        public int skillID
        {
            get
            {
                return m_trainingData != null ? m_trainingData.skillID : -1;
            }
        }
        #endregion

        #region 設定関数
        /// <summary>
        /// The setters only store values. Nothing on screen changes until Refresh is called.
        /// </summary>
        public void SetCanExecute(bool _flg)
        {
            m_canExecute = _flg;
        }

        public void SetCharacterData(CharacterData _data)
        {
            m_charaData = _data;
        }

        public void SetCharaTrainingData(NetCharacterTrainingData _data)
        {
            m_charaTrainingData = _data;
        }

        public void SetTrainingData(NetTrainingData _data)
        {
            m_trainingData = _data;
        }
        #endregion

        /// <summary>
        /// データを元に表示更新を開始.
        /// </summary>
        public void Refresh()
        {
            StartCoroutine(Co_Refresh());
        }

        /// <summary>
        /// データを元に表示更新.
        /// </summary>
        /// <returns>The refresh.</returns>
        private IEnumerator Co_Refresh()
        {
            // Co_Refresh has no yield before its end, so StartCoroutine runs it to completion
            // inside Refresh, and isRefreshing_ is already false when Refresh returns.
            isRefreshing_ = true;

            m_uiTitle.text = this.trainingName;
            m_uiHistory.charaTrainingData = m_charaTrainingData;
            m_uiHistory.UpdateDisplay();
            m_uiParameter.charaData = m_charaData;
            m_uiParameter.charaTrainingData = m_charaTrainingData;
            m_uiParameter.trainingData = m_trainingData;
            m_uiParameter.UpdateDisplay();
            
            // OKボタンの状態を更新する.
            for (int i = 0; i < m_btnPartsList.Count; ++i)
            {
                var btn = m_btnPartsList[i];
                // Only the first OK part in the list is updated; the loop stops there. When
                // execution is allowed the button is forced to idle, otherwise it is shown as
                // untouchable, and touch is enabled to match.
                if (btn.partsType == TrnPopViewBtnParts.PartsType.OK)
                {
                    if (m_canExecute)
                    {
                        btn.ForceOffIdle();
                    }
                    else
                    {
                        btn.SetImpossibleTouch();
                    }

                    btn.SetEnableTouch(m_canExecute);
                    break;
                }
            }

            isRefreshing_ = false;

            yield break;
        }

        /// <summary>
        /// 前面の表示状態にします.
        /// </summary>
        public override void AppearMain()
        {
            StartCoroutine(Co_Appear());
        }

        /// <summary>
        /// 出現実行コルーチン.
        /// </summary>
        /// <returns>The appear.</returns>
        private IEnumerator Co_Appear()
        {
            // Uses the layout found in InitializeFromLayout. The shortage check waits until the in
            // animation stops playing.
            m_animInOutAbs.StartSiblingAnimIn();
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            if (!m_canExecute)
            {
                var popup = GameManager.Instance.systemPopup;
                var message = Singleton<MessageManager>.Instance.GetMessage("day", "training_warning_shortage_tp");
                // The message template receives the user's current training points cast to int,
                // then the training's cost.
                message = string.Format(message, (int)SingletonBehaviour<Database>.Instance.user.trainingPoint, m_trainingData.trainingCost);
                popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                popup.SetupText(string.Empty, message);
                // Both handlers remove themselves so they do not stay attached to the shared
                // system popup for its next user.
                popup.onClick =
                    (int idx) =>
                    {
                        popup.onClick = null;
                    };
                popup.onClosed = () =>
                    {
                        popup.onClosed = null;
                    };
                popup.Open();
                // Co_Appear ends only after the player dismisses the message.
                while (popup.visible)
                {
                    yield return null;
                }
            }
        }

        #region コールバック
        /// <summary>
        /// Oｋボタンタップ.
        /// </summary>
        public void OnClick_OK()
        {
            // TrainingPopup sets these callbacks once its setup completes; before that, taps do
            // nothing.
            if (onClickOK != null)
            {
                onClickOK();
            }
        }

        /// <summary>
        /// Cancelボタンタップ.　
        /// </summary>
        public void OnClick_Cancel()
        {
            if (onClickCancel != null)
            {
                onClickCancel();
            }
        }

        /// <summary>
        /// スキル詳細ボタンタップ時.
        /// </summary>
        public void OnClick_SkillDetail()
        {
            if (onClickSkillDetail != null)
            {
                onClickSkillDetail();
            }
        }
        #endregion
    }

}
