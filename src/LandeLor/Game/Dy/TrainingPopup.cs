/*
 * Confirmation popup for a training run. Callers fill the one static ConfigStatus with the
 * character, its training data, the chosen training, an executable flag and button callbacks
 * before opening the popup. Setup waits for the TrnPopView to be ready and routes the view's OK,
 * Cancel and skill-detail taps back to this popup. The entry transition copies the ConfigStatus
 * data into the view, waits for its refresh and then runs the base transition. Each tap calls the
 * matching ConfigStatus callback with this popup, so the handler can read trainingID and skillID
 * from it.
 */
using System;
using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// トレーニング確認ポップアップ.
    /// </summary>
    public class TrainingPopup : WindowMenuBase
    {
        //Class member variable
        private TrnPopView m_myView = null;

        //トレーニングポップアップの設定用ステータス
        public static ConfigStatus configStatus = new ConfigStatus();

        /// <summary>
        /// TrainingPopupのビューをMenuViewから取り出す用途
        /// </summary>
        private TrnPopView myView
        {
            get
            {
                if (m_myView == null)
                {
                    // Cached after the first successful cast. While m_menuView is not a TrnPopView
                    // the cast yields null and is retried on the next access.
                    m_myView = m_menuView as TrnPopView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// セットアップ処理.
        /// </summary>
        protected override IEnumerator ExecuteSetup()
        {
            //ビューのセットアップ完了まで待つ
            myView.Setup(null);
            // Until this point the view's callbacks are unset, so its OnClick handlers do nothing.
            while (!myView.isReady)
            {
                yield return null;
            }
            //コールバック関数をビューに定義
            myView.onClickOK = this.OnClick_OK;
            myView.onClickCancel = this.OnClick_Cancel;
            myView.onClickSkillDetail = this.OnClick_SkillDetail;
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            // configStatus is static, so the popup shows whatever was stored there when this
            // transition starts.
            myView.SetCharacterData(configStatus.charaData);
            myView.SetCanExecute(configStatus.canExecute);
            myView.SetCharaTrainingData(configStatus.charaTainigData);
            myView.SetTrainingData(configStatus.trainigData);

            //refresh
            myView.Refresh();
            // Co_Refresh has no yield before its end, so this loop normally ends at once. It keeps
            // the base transition from starting before the view is filled.
            while (myView.isRefreshing_)
            {
                yield return null;
            }

            //transition
            yield return StartCoroutine(base.ExecuteEntryTransition());
        }

        #region filter
        //get the training ID from myview
        public int trainingID
        {
            get
            {
                // -1 when the view has no training data.
                return this.myView.trainingID;
            }
        }

        //get the trainingSkillID
        public int skillID
        {
            get
            {
                return this.myView.skillID;
            }

        }
        #endregion

        #region コールバック
        //popのためコールバック関数の設定
        public void OnClick_OK()
        {
            // Each handler receives this popup, so it can read trainingID and skillID. If the
            // callback is unset, the tap is a no-op.
            if (configStatus.onClickOk != null)
            {
                configStatus.onClickOk(this);
            }
        }

        public void OnClick_Cancel()
        {
            if (configStatus.onClickCancel != null)
            {
                configStatus.onClickCancel(this);
            }
        }

        public void OnClick_SkillDetail()
        {
            if (configStatus.onClickSkillDetail != null)
            {
                configStatus.onClickSkillDetail(this);
            }
        }
        #endregion

        /// <summary>
        /// 設定用プロパティー群
        /// </summary>
        public class ConfigStatus
        {
            public ConfigStatus()
            {
                // A new instance starts with canExecute false and every data reference null.
                this.Clear();
            }
            #region コールバック
            /// <summary>
            /// OKボタンタップ時コールバック
            /// </summary>
            /// <value>The on click Ok.</value>
            public Action<TrainingPopup> onClickOk { get; set; }

            /// <summary>
            /// Cancelボタンタップ時コールバック
            /// </summary>
            /// <value>The on click cancel.</value>
            public Action<TrainingPopup> onClickCancel { get; set; }

            /// <summary>
            /// スキルの詳細表示時（スキル説明ウィンドウ）
            /// </summary>
            /// <value>The on click skill detail.</value>
            public Action<TrainingPopup> onClickSkillDetail { get; set; }
            #endregion
            public bool canExecute;
            public CharacterData charaData;
            public NetCharacterTrainingData charaTainigData;
            public NetTrainingData trainigData;
            public void Clear()
            {
                // Resets the shared static instance so a later popup does not show the previous
                // character's data.
                this.canExecute = false;
                this.charaData = null;
                this.charaTainigData = null;
                this.trainigData = null;
                this.onClickOk = null;
                this.onClickCancel = null;
            }
        }
    }

} //namespace
